/*
 * Thrown when the session argument or a required INI setting is invalid or missing.
 */
using System;

namespace RenmeraAPI.Configuration
{
    public class AppConfigurationException : Exception
    {
        public AppConfigurationException(string message) : base(message)
        {
        }
    }
}
