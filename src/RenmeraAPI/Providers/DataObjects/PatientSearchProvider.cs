/*
 * Builds a Firebird condition text and its parameter list from free-typed name text, then runs one
 * distinct-patient query and maps each row to a search result. A comma switches to
 * family-then-given matching; without one, every word is matched against all three name columns.
 * Each condition is a group of prefix tests joined by OR, and the groups are handed to
 * PatientQuery.JoinConditions. Parameters are numbered in the order the conditions are built, so
 * the condition texts and the parameter list must grow together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FirebirdSql.Data.FirebirdClient;
using Microsoft.Extensions.Logging;
using RenmeraAPI.DataObjects;
using RenmeraAPI.Providers.Database;

namespace RenmeraAPI.Providers.DataObjects
{
    /// <summary>
    /// Finds patients by name text. "Family,Given": the family text on the family name (its leading words on any name),
    /// then each growing run of given words on the given or popular name. Free order: each word, and each word after
    /// the first joined to the word before it, on any name.
    /// </summary>
    public class PatientSearchProvider
    {
        /// <summary>
        /// Column names go straight into the SQL text; only the search values go in as parameters.
        /// </summary>
        private static readonly string[] CAnyName = { "given_name", "popular_name", "family_name" };
        private static readonly string[] CGivenName = { "given_name", "popular_name" };
        private static readonly string[] CFamilyName = { "family_name" };

        private readonly IPatientQuery patientQuery;
        private readonly ILogger<PatientSearchProvider> logger;

        public PatientSearchProvider(IPatientQuery patientQuery, ILogger<PatientSearchProvider> logger)
        {
            this.patientQuery = patientQuery;
            this.logger = logger;
        }

        public List<PatientSearchResult> SearchPatients(string searchText, int take, int? from)
        {
            var parameters = new List<FbParameter>();
            var conditions = new List<string>();
            // Only the first two comma parts are read. Example: "Smith Jones,John Paul" gives
            // SMITH on any name, SMITH JONES on the family name, then JOHN and JOHN PAUL on the
            // given or popular name.
            string[] parts = searchText.Split(',');
            if (parts.Length > 1)
            {
                string[] family = Words(parts[0]);
                string[] given = Words(parts[1]);
                for (int i = 0; i < family.Length; i++)
                {
                    conditions.Add(Condition(parameters, i < family.Length - 1 ? CAnyName : CFamilyName, Run(family, 0, i)));
                }
                for (int i = 0; i < given.Length; i++)
                {
                    conditions.Add(Condition(parameters, CGivenName, Run(given, 0, i)));
                }
            }
            else
            {
                string[] words = Words(searchText);
                for (int i = 0; i < words.Length; i++)
                {
                    // Example: "john smith" gives p0 JOHN on any name, then p1 SMITH or p2 JOHN
                    // SMITH on any name, so the pair also matches a two-word name.
                    conditions.Add(i == 0
                        ? Condition(parameters, CAnyName, words[i])
                        : Condition(parameters, CAnyName, words[i], Run(words, i - 1, i)));
                }
            }

            logger.LogDebug("Patient search {SearchText}", searchText);
            // The row window is passed as from, then take; a null answer from the query gives
            // null, not an empty list.
            return patientQuery.DistinctPatients(PatientQuery.JoinConditions(conditions), parameters, from, take)?
                .Select(p => new PatientSearchResult
                {
                    Id = p.Id,
                    Title = p.Title,
                    GivenName = p.GivenName,
                    FamilyName = p.FamilyName,
                    Gender = p.Gender,
                    BirthDate = p.BirthDate,
                    Age = p.Age,
                    HomeAddressLine1 = p.HomeAddressLine1,
                    HomeSuburb = p.HomeSuburb,
                    HomePostcode = p.HomePostcode
                })
                .ToList();
        }

        private static string[] Words(string text)
        {
            // Splits on spaces only and drops empties, so "  Smith  " is one word.
            return text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        }

        private static string Run(string[] words, int first, int last)
        {
            return string.Join(" ", words, first, last - first + 1);
        }

        /// <summary>
        /// "Any of the fields starts with any of the values", each value upper-cased as the next parameter (p0, p1 …).
        /// </summary>
        private static string Condition(List<FbParameter> parameters, string[] fields, params string[] values)
        {
            var terms = new List<string>();
            foreach (string value in values)
            {
                // The name comes from the list's count, so each value gets a fresh name across all
                // conditions of one search.
                string name = "p" + parameters.Count;
                parameters.Add(new FbParameter(name, value.ToUpper()));
                terms.AddRange(fields.Select(f => "UPPER(" + f + ") STARTS WITH @" + name));
            }
            return string.Join(" \r\n    OR ", terms);
        }
    }
}
