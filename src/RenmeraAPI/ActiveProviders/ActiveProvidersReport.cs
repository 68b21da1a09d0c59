/*
 * The JSON body of one day's active-provider count, posted to the report URL.
 */
using System;

namespace RenmeraAPI.ActiveProviders
{
    public class ActiveProvidersReport
    {
        public DateTime Date { get; set; }
        public int DatabaseId { get; set; }
        public int TotalActiveProviders { get; set; }
    }
}
