/*
 * A result's list of pages, with the first page's data included.
 */
using System.Collections.Generic;

namespace RenmeraAPI.DataObjects
{
    public class ResultContents
    {
        public List<ResultPage> Pages { get; set; }
        public ResultPageData FirstPage { get; set; }
    }
}
