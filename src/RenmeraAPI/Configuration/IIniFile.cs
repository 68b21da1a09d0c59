namespace RenmeraAPI.Configuration
{
    public interface IIniFile
    {
        /// <summary>
        /// The value of the key in the section, or "" when there is none.
        /// </summary>
        string Read(string key, string section);
    }
}
