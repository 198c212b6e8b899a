namespace Garlario.MCS
{
    /// <summary>
    /// Sets the name this process is known by on the MCS message bus.
    /// </summary>
    public static class DevicenameSetter
    {
        public static void SetMcsDeviceName(string deviceName)
        {
            Interface.Instance.SetDeviceName(deviceName);
        }
    }
}
