namespace GatewayHelper
{
    /// <summary>The side of the gateway a connection serves.</summary>
    public enum Destination
    {
        Practice
    }
}
