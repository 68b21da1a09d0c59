/*
 * Maps one FHIR Patient onto a fresh RenmeraPatient field by field, taking the first matching
 * name, address and contact point for each target field. The id is checked first; a non-numeric id
 * ends the conversion with an OperationOutcome and no patient. Every other field falls back to
 * null when the FHIR data lacks it.
 */
using System;
using System.Globalization;
using System.Linq;
using Hl7.Fhir.Model;
using Microsoft.Extensions.Logging;
using RenmeraAPI.DataObjects;

namespace RenmeraAPI.Providers.DataObjects
{
    /// <summary>
    /// Turns a FHIR Patient into a RenmeraPatient: its numeric id, name (the official one first), gender
    /// (M, F, O, U), birth date, email, phones and addresses (a postal one is the mailing address).
    /// </summary>
    public class RenmeraPatientConverter
    {
        private readonly IRenmeraPatientFactory factory;
        private readonly ILogger<RenmeraPatientConverter> logger;

        public RenmeraPatientConverter(IRenmeraPatientFactory factory, ILogger<RenmeraPatientConverter> logger)
        {
            this.factory = factory;
            this.logger = logger;
        }

        /// <summary>
        /// The converted patient, or null with the outcome saying why.
        /// </summary>
        public RenmeraPatient ConvertFromFhir(Patient patient, out OperationOutcome outcome)
        {
            RenmeraPatient result = factory.CreatePatient();
            outcome = null;
            // Example: id "1042" converts; "abc" or a missing id fails, and the outcome marks the
            // issue as a required value.
            if (!int.TryParse(patient.Id, out int id))
            {
                logger.LogWarning("FHIR patient without a numeric id: {Id}", patient.Id);
                outcome = OperationOutcome.ForMessage("The patient has no numeric id", OperationOutcome.IssueType.Required);
                return null;
            }

            // With no names at all, name is null and the family, given and title fields stay null.
            HumanName name = patient.Name.FirstOrDefault(n => n.Use == HumanName.NameUse.Official) ?? patient.Name.FirstOrDefault();
            // Any address whose type is not postal, untyped ones included, can be the home
            // address.
            Address home = patient.Address.FirstOrDefault(a => a.Type != Address.AddressType.Postal);
            Address mailing = patient.Address.FirstOrDefault(a => a.Type == Address.AddressType.Postal);
            result.Id = id;
            result.FamilyName = name?.Family;
            result.GivenName = name?.Given.FirstOrDefault();
            result.Title = name?.Prefix.FirstOrDefault();
            // The first letter of the gender's enum name, so Female gives F.
            result.Gender = patient.Gender?.ToString().Substring(0, 1);
            // The birth date text is read in the invariant culture; text that will not parse
            // leaves it null.
            result.BirthDate = DateTime.TryParse(patient.BirthDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime birth) ? birth : null;
            result.Email = Telecom(patient, ContactPoint.ContactPointSystem.Email, null);
            result.HomePhone = Telecom(patient, ContactPoint.ContactPointSystem.Phone, ContactPoint.ContactPointUse.Home);
            result.WorkPhone = Telecom(patient, ContactPoint.ContactPointSystem.Phone, ContactPoint.ContactPointUse.Work);
            result.MobilePhone = Telecom(patient, ContactPoint.ContactPointSystem.Phone, ContactPoint.ContactPointUse.Mobile);
            // Only the first two lines are kept; ElementAtOrDefault gives null for a missing line.
            result.HomeAddressLine1 = home?.Line.ElementAtOrDefault(0);
            result.HomeAddressLine2 = home?.Line.ElementAtOrDefault(1);
            result.HomeSuburb = home?.City;
            result.HomePostcode = home?.PostalCode;
            result.MailingAddressLine1 = mailing?.Line.ElementAtOrDefault(0);
            result.MailingAddressLine2 = mailing?.Line.ElementAtOrDefault(1);
            result.MailingSuburb = mailing?.City;
            result.MailingPostcode = mailing?.PostalCode;
            return result;
        }

        private static string Telecom(Patient patient, ContactPoint.ContactPointSystem system, ContactPoint.ContactPointUse? use)
        {
            // A null use matches a contact point of any use, so the email is the first email
            // found.
            return patient.Telecom.FirstOrDefault(t => t.System == system && (use == null || t.Use == use))?.Value;
        }
    }
}
