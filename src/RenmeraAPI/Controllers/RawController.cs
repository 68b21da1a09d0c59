/*
 * Exposes raw tables of the database named by the db route value: table names and a table's schema
 * as HTML, one row by id, or the rows a search term picks out. Except for the table list, a
 * RawTableException from the providers becomes a 400 carrying its message.
 */
using Microsoft.AspNetCore.Mvc;
using RenmeraAPI.Providers.RawTables;

namespace RenmeraAPI.Controllers
{
    [Route("api/v1/raw/{db}")]
    public class RawController : RenmeraController
    {
        private readonly IRawGeneralProvider rawGeneralProvider;
        private readonly RawSchemaProvider rawSchemaProvider;

        public RawController(IRawGeneralProvider rawGeneralProvider, RawSchemaProvider rawSchemaProvider)
        {
            this.rawGeneralProvider = rawGeneralProvider;
            this.rawSchemaProvider = rawSchemaProvider;
        }

        [HttpGet("tables")]
        public ActionResult Tables(UseDB db)
        {
            return Content(rawSchemaProvider.GetTableNamesHtml(db), "text/html");
        }

        [HttpGet("{table}/schema")]
        public ActionResult Schema(UseDB db, string table)
        {
            return Raw(() => Content(rawSchemaProvider.GetTableSchemaHtml(db, table), "text/html"));
        }

        [HttpGet("{table}/{id}")]
        public ActionResult Row(UseDB db, string table, string id)
        {
            // 404 when no row has that id.
            return Raw(() => Found(rawGeneralProvider.GetFromTableByID(db, table, id)));
        }

        /// <summary>
        /// The rows that the search term (base64 or JSON) picks out.
        /// </summary>
        [HttpGet("{table}")]
        public ActionResult Search(UseDB db, string table, string search)
        {
            return Raw(() => Ok(rawGeneralProvider.SearchTable(db, table, search)));
        }

        /// <summary>
        /// Runs the query inside the try, so an exception thrown while building the result is also
        /// caught; any other exception type passes through.
        /// </summary>
        private ActionResult Raw(System.Func<ActionResult> query)
        {
            try
            {
                return query();
            }
            catch (RawTableException exception)
            {
                return BadRequest(exception.Message);
            }
        }
    }
}
