/*
 * One referral in an encounter segment: its type, recipient and description, with RadText and
 * PathTest.
 */
namespace RenmeraAPI.DataObjects
{
    public class EncounterReferral
    {
        public string Type { get; set; }
        public string Recipient { get; set; }
        public string Description { get; set; }
        public string RadText { get; set; }
        public string PathTest { get; set; }
    }
}
