namespace Garlario.MCS.Devices
{
    /// <summary>
    /// A participant of the MCS message bus, known by its name.
    /// </summary>
    public abstract class Device
    {
        public abstract string Name { get; }
    }
}
