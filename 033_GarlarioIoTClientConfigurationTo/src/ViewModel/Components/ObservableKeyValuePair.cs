using System.ComponentModel;

namespace Garlario.IoT.Client.ConfigurationTool.ViewModel.Components
{
    /// <summary>
    /// ObservableKeyValuePair
    /// </summary>
    public class ObservableKeyValuePair<TKey, TValue> : INotifyPropertyChanged
    {
        #region Members

        /// <summary>
        /// Key.
        /// </summary>
        private TKey _key;

        /// <summary>
        /// Value.
        /// </summary>
        private TValue _value;

        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="Garlario.IoT.Client.ConfigurationTool.ViewModel.Components.ObservableKeyValuePair"/> class.
        /// </summary>
        public ObservableKeyValuePair()
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="Garlario.IoT.Client.ConfigurationTool.ViewModel.Components.ObservableKeyValuePair"/> class.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public ObservableKeyValuePair(TKey key, TValue value)
        {
            // Assigning through the properties raises PropertyChanged, but no handler can be
            // attached yet, so nothing is notified.
            Key = key;
            Value = value;
        }

        #endregion


        #region Events

        /// <summary>
        /// Event for property changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion


        #region Event Handlers

        /// <summary>
        /// On property changed.
        /// </summary>
        /// <param name="name">Name.</param>
        public void OnPropertyChanged(string name)
        {
            // The handler is read once, so the null check and the call use the same delegate; with
            // no subscribers nothing is raised.
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion


        #region Properties

        /// <summary>
        /// Key.
        /// </summary>
        public TKey Key
        {
            get
            {
                return _key;
            }
            set
            {
                // The event is raised on every set, even when the new value equals the old one.
                _key = value;
                // The name must match the property name exactly, or bound views will not refresh.
                OnPropertyChanged("Key");
            }
        }

        /// <summary>
        /// Value.
        /// </summary>
        public TValue Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }

        #endregion
    }
}
