using System;

namespace Garlario.ErrorHandling.MCS
{
    /// <summary>
    /// Generic MCS device class, to be able to post <see cref="ErrorMessageData"/> when the target is known.
    /// </summary>
    internal class GenericMCSDevice : Garlario.MCS.Devices.Device
    {
        /// <summary>
        /// The device name.
        /// </summary>
        /// <value>The unique device name.</value>
        public override string Name
        {
            get { return this._name; }
        }
        /// <summary>
        /// The device name.
        /// </summary>
        private string _name;

    
        /// <summary>
        /// Initializes a new instance of the <see cref="GenericMCSDevice"/> class with a symbolic name.
        /// </summary>
        /// <see cref="Garlario.MCS.Devices.Device">Device (concept)</see>
        internal GenericMCSDevice()
        {
            // Each instance starts with a unique generated name until SetName replaces it.
            this._name = "Alien_" + Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Sets the device name.
        /// </summary>
        /// <value>New device name.</value>
        internal void SetName(string newDeviceName)
        {
            if (string.IsNullOrEmpty(newDeviceName))
            {
                throw new ArgumentException("Parameter 'newDeviceName' must not be null or empty.");
            }

            this._name = newDeviceName;
        }

    }
}
