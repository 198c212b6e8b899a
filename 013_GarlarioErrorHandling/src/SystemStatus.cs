namespace Garlario.ErrorHandling
{
    /// <summary>System status, affects what kind of error dialog will be shown</summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum SystemStatus
    {
        /// <summary>Night will show only one message box per text error ID</summary>
        NightMode = 1,
        /// <summary>CFRCompliance Run will allow comments to be entered.</summary>
        CFRCompliance = 2,
        /// <summary>Normal status of system.</summary>
        Normal = 3,
        /// <summary>Sets status to API.</summary>
        API = 4
    }

}
