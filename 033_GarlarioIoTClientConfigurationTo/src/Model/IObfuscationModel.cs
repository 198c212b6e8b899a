using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Garlario.IoT.Client.ConfigurationTool.ViewModel;
using Garlario.IoT.Client.Parser.Contracts;

namespace Garlario.IoT.Client.ConfigurationTool.Model
{
    public interface IObfuscationModel : IModel
    {
        Dictionary<string, ObfuscationConfigurationProperty> Obfuscations { get; }
        Dictionary<string, ObfuscationSelectionViewModel> ViewModels { get; set; }
        ObfuscationSelectionViewModel Selection { get; set; }
        bool IsObfuscationEnabled { get; set; }
        JObject SelectedSerializedObfuscation { get; set; }
        /// <summary>
        /// This Serialize returns a JObject, unlike the string Serialize of other models.
        /// </summary>
        JObject Serialize();
        bool IsDataChange();
        bool RetrieveObfuscationConfiguration();
        bool SaveObfuscationConfiguration();
    }
}
