namespace Garlario.MAP.Services.DataStore
{
    /// <summary>
    /// Where the data store keeps its files: &lt;BaseDirectory&gt;\&lt;ApplicationName&gt;; a null
    /// BaseDirectory means %ProgramData%\Garlario\DataStore. Handed in by the host program.
    /// </summary>
    public interface IDataStoreConfiguration
    {
        string ApplicationName { get; }

        string BaseDirectory { get; }
    }
}
