/*
 * Checks the HTML that RawSchemaProvider renders for a table schema and for a table list, with the
 * underlying IRawGeneralProvider replaced by a Moq mock. The constructor stubs the schema lookup
 * for one Superplus table with two fields. Each test compares the provider's output exactly
 * against a fixed markup string, so any change in whitespace, line endings or styles makes it
 * fail.
 */
using Xunit;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using System.Collections.Generic;
using RenmeraAPI.Providers.RawTables;
using static RenmeraAPI.Providers.RawTables.Search;
using Moq;
using Microsoft.Extensions.Logging;
using EF6Model.Superplus;

namespace UnitTests.RawAccessTests {
    public class RawSchemaTests {

        private readonly RawSchemaProvider schemaProvider;
        private readonly Mock<IRawGeneralProvider> mockRawGeneralProvider;
        private readonly Mock<ILogger<RawSchemaProvider>> mockLogger;

        /// <summary>
        /// Must match both the mock setup and the heading text in the expected schema HTML.
        /// </summary>
        private const string _testTblName = "TESTTABLE";

        public RawSchemaTests() {
            mockRawGeneralProvider = new Mock<IRawGeneralProvider>();
            mockLogger = new Mock<ILogger<RawSchemaProvider>>();
            //set up the mocked schema result
            List<FieldSchema> schemaList = new List<FieldSchema> {
                new FieldSchema {
                    // The two fields cover both forms of each column: a string with a size that is
                    // not a key, and an int with a null size that is the key.
                    Name = "Test Field 1",
                    Type = typeof(string),
                    Size = 66,
                    PrimaryKey = false
                }
                ,
                new FieldSchema {
                    Name = "Test Field 2",
                    Type = typeof(int),
                    Size = null,
                    PrimaryKey = true
                }
            };

            // The setup matches only Superplus with this table name, and no setup is made for
            // listing table names.
            mockRawGeneralProvider.Setup(x => x.GetTableSchema(UseDB.Superplus, _testTblName))
                .Returns(schemaList);
            schemaProvider = new RawSchemaProvider(mockRawGeneralProvider.Object, mockLogger.Object);
        }

        /// <summary>
        /// Not much complexity, just test to see if the formatting is exactly what we expect given a
        /// schema input.
        /// </summary>
        [Fact]
        public void TestFormatFromSchema() {
            string result = schemaProvider.GetTableSchemaHtml(UseDB.Superplus, _testTblName);
            Assert.Equal(_schemaResultHTML, result);
        }
        /// <summary>
        /// Type cells hold the short CLR name (String, Int32), the null Size renders as an empty
        /// cell and booleans render as False or True; lines end in CRLF with tab indents.
        /// </summary>
        private const string _schemaResultHTML = "<html>\r\n\t<head>\r\n\t\t<style>\r\n\t\t\th1   { font-family: sans-serif; }\r\n\t\t\ttable    { font-family: sans-serif; padding: 0; border-spacing: 0 }\r\n\t\t\ttd, th    { padding-right: 2em; }\r\n\t\t\tthead { font-weight: bold; }\r\n\t\t\ttr:nth-child(even) { background: lightgray; }\r\n\r\n\t\t</style>\r\n\t</head><body>\r\n\t\t<h1>\r\n\t\t\tSchema for table: TESTTABLE\r\n\r\n\t\t</h1><table>\r\n\t\t\t<thead>\r\n\t\t\t\t<tr>\r\n\t\t\t\t\t<td>Name</td><td>Type</td><td>Size</td><td>PrimaryKey</td>\r\n\t\t\t\t</tr>\r\n\t\t\t</thead><tbody>\r\n\t\t\t\t<tr>\r\n\t\t\t\t\t<td>Test Field 1</td><td>String</td><td>66</td><td>False</td>\r\n\t\t\t\t</tr><tr>\r\n\t\t\t\t\t<td>Test Field 2</td><td>Int32</td><td></td><td>True</td>\r\n\t\t\t\t</tr>\r\n\t\t\t</tbody>\r\n\t\t</table>\r\n\t</body>\r\n</html>";
        [Fact]
        /// <summary>
        /// When no table names are available, test the conversion to HTML for the expected
        /// output
        /// </summary>
        public void TestFormatFromTableList() {
                string result = schemaProvider.GetTableNamesHtml(UseDB.Superplus);
                Assert.Equal(_tableListHTML, result);
        }
        /// <summary>
        /// With no table names set up on the mock, the table element has no header or rows, and the
        /// heading names the database in upper case.
        /// </summary>
        private const string _tableListHTML = "<html>\r\n\t<head>\r\n\t\t<style>\r\n\t\t\th1   { font-family: sans-serif; }\r\n\t\t\ttable    { font-family: sans-serif; padding: 0; border-spacing: 0 }\r\n\t\t\ttd, th    { padding-right: 2em; }\r\n\t\t\tthead { font-weight: bold; }\r\n\t\t\ttr:nth-child(even) { background: lightgray; }\r\n\r\n\t\t</style>\r\n\t</head><body>\r\n\t\t<h1>\r\n\t\t\tColumns in database: SUPERPLUS\r\n\r\n\t\t</h1><table>\r\n\r\n\t\t</table>\r\n\t</body>\r\n</html>";
    }
}
