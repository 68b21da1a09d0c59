/*
 * Signals an unknown table or a failed query build or search parse, keeping the cause as its inner
 * exception.
 */
using System;

namespace RenmeraAPI.Providers.RawTables
{
    public class RawTableException : Exception
    {
        public RawTableException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
