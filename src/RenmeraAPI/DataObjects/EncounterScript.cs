/*
 * One script in an encounter segment: its description and dosage.
 */
namespace RenmeraAPI.DataObjects
{
    public class EncounterScript
    {
        public string Description { get; set; }
        public string Dosage { get; set; }
    }
}
