using System.Collections.ObjectModel;
using Garlario.IoT.Client.Parser.Contracts;

namespace Garlario.IoT.Client.ConfigurationTool.Model
{
    /// <summary>
    /// One masking choice. Replacements can be swapped for a new collection, and Serialize yields a
    /// string.
    /// </summary>
    public interface IObfuscationSelectionModel : IModel
    {
        ObfuscationModes ObfuscationMode { get; set; }
        string Mask { get; set; }
        bool IsObfuscationSelected { get; set; }
        ObservableCollection<ObfuscationConfigurationPropertyEntry> Replacements { get; set; }
        string MethodName { get; set; }
        string Serialize();
    }
}
