/*
 * Groups the settings, communication-settings and masking models so they travel together. Each is
 * fixed at construction, so every read returns the same instance.
 */
namespace Garlario.IoT.Client.ConfigurationTool.Model
{
    internal class ModelHolder : IModelHolder
    {
        public ISettingsModel SettingsModel { get; }

        public ICommunicationSettingsModel CommunicationSettingsModel { get; }

        public IObfuscationModel ObfuscationModel { get; }

        public ModelHolder(ISettingsModel settingModel, ICommunicationSettingsModel communicationSettingsModel, IObfuscationModel obfuscationModel)
        {
            this.SettingsModel = settingModel;
            this.CommunicationSettingsModel = communicationSettingsModel;
            this.ObfuscationModel = obfuscationModel;
        }
    }
}
