/*
 * User control for a header entry that exposes a title and a three-valued status as bindable
 * dependency properties. The constructor only loads the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Garlario.IoT.Client.ConfigurationTool.CustomControl
{
    /// <summary>
    /// Interaction logic for HeaderElementControl.xaml
    /// </summary>
    public partial class HeaderElementControl : UserControl
    {
        public static readonly DependencyProperty TitleTextProperty =
            DependencyProperty.Register("TitleText", typeof(string), typeof(HeaderElementControl),
            new PropertyMetadata(null));

        /// <summary>
        /// Status starts as Disabled until it is set or bound. It has no change callback, so any
        /// visual reaction to it is left to the markup.
        /// </summary>
        public static readonly DependencyProperty StatusProperty =
            DependencyProperty.Register("Status", typeof(StatusStates), typeof(HeaderElementControl),
                new PropertyMetadata(StatusStates.Disabled));
     
        public HeaderElementControl()
        {
            InitializeComponent();
        }

        public string TitleText
        {
            get => (string) GetValue(TitleTextProperty);
            set => SetValue(TitleTextProperty, value);
        }

        public StatusStates Status
        {
            get => (StatusStates) GetValue(StatusProperty);
            set => SetValue(StatusProperty, value);
        }

        /// <summary>
        /// Nested inside the control, so code outside it refers to these values through the
        /// control's name.
        /// </summary>
        public enum StatusStates
        {
            Disabled,
            Available,
            NotAvailable
        }
    }
}
