namespace RenmeraAPI.Configuration
{
    /// <summary>
    /// What a Renmera client on another machine needs to reach the server's databases and services.
    /// </summary>
    public interface IClientConfiguration
    {
        string SuperplusDbPath { get; }
        string ClinplusDbPath { get; }
        string DatabaseUser { get; }
        string DatabasePassword { get; }
        string CrsServicePort { get; }
        string HiServicePort { get; }
        string ClinicalServicePort { get; }
    }
}
