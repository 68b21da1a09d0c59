/*
 * One immunisation in an encounter segment; its dose may be null.
 */
namespace RenmeraAPI.DataObjects
{
    public class EncounterImmunisation
    {
        public int? Dose { get; set; }
        public string Description { get; set; }
        public string Comment { get; set; }
    }
}
