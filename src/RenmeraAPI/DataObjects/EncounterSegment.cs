/*
 * One segment of a patient encounter: its id and type, its texts and notes, and lists of the
 * immunisations, referrals and scripts it holds.
 */
using System.Collections.Generic;

namespace RenmeraAPI.DataObjects
{
    public class EncounterSegment
    {
        public int SegmentID { get; set; }
        public string SegmentType { get; set; }
        public string AllergyText { get; set; }
        public string RFEText { get; set; }
        public string ProblemText { get; set; }
        public string Notes { get; set; }
        /// <summary>
        /// No initializer is set on these lists, so each stays null until it is assigned.
        /// </summary>
        public List<EncounterImmunisation> Immunisations { get; set; }
        public List<EncounterReferral> Referrals { get; set; }
        public List<EncounterScript> Scripts { get; set; }
    }
}
