/*
 * Selects which of the two databases a raw table request reads.
 */
namespace RenmeraAPI.Providers.RawTables
{
    public enum UseDB
    {
        Superplus,
        Clinplus
    }
}
