namespace Garlario.IoT.Client.ConfigurationTool.Model
{
    /// <summary>
    /// Each model has no setter, so holders cannot swap one out.
    /// </summary>
    public interface IModelHolder
    {
        ISettingsModel SettingsModel { get; }
        ICommunicationSettingsModel CommunicationSettingsModel { get; }
        IObfuscationModel ObfuscationModel { get; }
    }
}
