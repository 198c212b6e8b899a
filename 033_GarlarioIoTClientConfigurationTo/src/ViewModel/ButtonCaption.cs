namespace Garlario.IoT.Client.ConfigurationTool.ViewModel
{
    /// <summary>
    /// Button captions of the tabs.
    /// </summary>
    internal static class ButtonCaption
    {
        public const string Refresh = "Refresh";
    }
}
