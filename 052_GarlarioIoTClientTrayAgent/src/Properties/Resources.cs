using System.Drawing;

namespace Garlario.IoT.Client.TrayAgent.Properties
{
    /// <summary>
    /// The tray's resources (its resx was not shipped). Every icon is the blank placeholder
    /// Properties\blank.ico; the menu item names only need to differ from each other.
    /// </summary>
    internal static class Resources
    {
        internal static Icon info => BlankIcon();

        internal static Icon settings => BlankIcon();

        internal static Icon service => BlankIcon();

        internal static Icon register_icon => BlankIcon();

        internal static Icon introspect_green => BlankIcon();

        internal static Icon introspect_red => BlankIcon();

        internal static string statusInformation => "statusInformation";

        internal static string changeDefaultSettings => "changeDefaultSettings";

        internal static string startStopService => "startStopService";

        internal static string register => "register";

        internal static string serviceName => "Garlario Introspect Client";

        private static Icon BlankIcon()
        {
            return new Icon(typeof(Resources).Assembly.GetManifestResourceStream("Garlario.IoT.Client.TrayAgent.Properties.blank.ico"));
        }
    }
}
