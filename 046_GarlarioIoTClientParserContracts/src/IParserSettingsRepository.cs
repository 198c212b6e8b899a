/*
 * Exposes settable parser settings as Data, with save and delete operations.
 */
namespace Garlario.IoT.Client.Parser.Contracts
{
    public interface IParserSettingsRepository
    {
        bool Delete();

        IParserSettings Data { get; set; }

        void SaveChanges();
    }
}
