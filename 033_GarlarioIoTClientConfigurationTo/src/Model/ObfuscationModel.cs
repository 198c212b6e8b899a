using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Garlario.IoT.Client.ConfigurationTool.Services;
using Garlario.IoT.Client.ConfigurationTool.ViewModel;
using Garlario.IoT.Client.Parser.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.ConfigurationTool.Model
{
    internal class ObfuscationModel : ModelBase, IObfuscationModel
    {
        /// <summary>
        /// JSON keys, taken from the member names so the serialized keys follow those members.
        /// </summary>
        private const string VIEW_MODELS = nameof(ViewModels);
        private const string IS_OBFUSCATION_ENABLED = nameof(IsObfuscationEnabled);
        private readonly ILoggingChannel _loggingChannel;
        private readonly IObfuscationService _obfuscationService;

        public Dictionary<string, ObfuscationConfigurationProperty> Obfuscations { get; set; }

        public Dictionary<string, ObfuscationSelectionViewModel> ViewModels { get; set; }

        public bool IsObfuscationEnabled { get; set; }

        public ObfuscationSelectionViewModel Selection { get; set; }

        public JObject SelectedSerializedObfuscation { get; set; }

        public ObfuscationModel(ILoggingChannelFactory loggingChannelFactory, IObfuscationService obfuscationService) : base(obfuscationService)
        {
            _obfuscationService = obfuscationService;

            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(ObfuscationModel));
            ViewModels = new Dictionary<string, ObfuscationSelectionViewModel>();
        }

        public JObject Serialize()
        {
            return new JObject
            {
                new JProperty(IS_OBFUSCATION_ENABLED, IsObfuscationEnabled),
                new JProperty(VIEW_MODELS, new JArray(ViewModels.Select(viewModel => new JObject
                {
                    new JProperty(nameof(ObfuscationSelectionViewModel.IsObfuscationSelected), viewModel.Value.IsObfuscationSelected)
                })))
            };
        }

        public bool IsDataChange()
        {
            var serialized = Serialize();
            // Turning masking on or off is a change by itself; the selections are compared only
            // while masking is enabled.
            var hasChanges = !JToken.DeepEquals(SelectedSerializedObfuscation[IS_OBFUSCATION_ENABLED], serialized[IS_OBFUSCATION_ENABLED]);

            // The flag is read back as text and matched with "True"; a missing flag gives null
            // through ?. and skips the selection comparison.
            if (!hasChanges && serialized[IS_OBFUSCATION_ENABLED]?.ToString() == true.ToString(CultureInfo.InvariantCulture))
            {
                hasChanges = !JToken.DeepEquals(SelectedSerializedObfuscation[VIEW_MODELS], serialized[VIEW_MODELS]);
            }

            _loggingChannel.Log(() => $"Successfully checked for data change {hasChanges}.");

            return hasChanges;
        }

        /// <summary>
        /// Masking counts as enabled when any entry has a mode other than None, so an empty
        /// configuration gives false. The method returns true whenever the service call returns.
        /// </summary>
        public bool RetrieveObfuscationConfiguration()
        {
            Obfuscations = _obfuscationService.RetrieveObfuscationConfiguration();

            IsObfuscationEnabled = Obfuscations.Any(p => p.Value.ObfuscationMode != ObfuscationModes.None);

            _loggingChannel.Log(() => "Successfully retrieved obfuscation configuration.");

            return true;
        }

        /// <summary>
        /// Builds a name-to-setting map from the view models. Their keys come from a dictionary, so
        /// Add cannot meet a duplicate.
        /// </summary>
        public bool SaveObfuscationConfiguration()
        {
            var obfuscations = new Dictionary<string, ObfuscationConfigurationProperty>();
            foreach (var viewModel in ViewModels)
            {
                var obfuscation = viewModel.Value.GetSelectedObfuscation();

                obfuscations.Add(viewModel.Key, obfuscation);
            }

            var isSuccess = _obfuscationService.SaveObfuscationConfiguration(IsObfuscationEnabled, obfuscations);
            if (isSuccess)
            {
                // After a failed save the old snapshot stays in place, so IsDataChange keeps
                // reporting the edits.
                SelectedSerializedObfuscation = Serialize();
            }

            _loggingChannel.Log(() => $"Saved obfuscation configuration status {isSuccess}.");

            return isSuccess;
        }
    }
}
