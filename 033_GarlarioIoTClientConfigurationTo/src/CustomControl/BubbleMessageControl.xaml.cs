/*
 * User control that shows a message bubble whose text is rendered with clickable links, plus an
 * optional button. Setting Text runs the static change callback. That callback asks the control's
 * own converter for a Span and swaps it into the text block. It then wires each top-level
 * hyperlink so that it opens its address through the Windows shell.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using Garlario.IoT.Client.ConfigurationTool.Converter;
using Application = System.Windows.Application;

namespace Garlario.IoT.Client.ConfigurationTool.CustomControl
{
    /// <summary>
    /// Interaction logic for BubbleMessageControl.xaml
    /// </summary>
    public partial class BubbleMessageControl : UserControl
    {
        /// <summary>
        /// Text is the only property registered with a change callback, so setting it is what
        /// rebuilds the shown inlines; the null default never runs it.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(BubbleMessageControl),
                new PropertyMetadata(null, PropertyChangedCallback));

        public static readonly DependencyProperty ArrowDistanceProperty =
            DependencyProperty.Register("ArrowDistance", typeof(int), typeof(BubbleMessageControl),
                new PropertyMetadata(7));

        public static readonly DependencyProperty ButtonCommandProperty =
            DependencyProperty.Register("ButtonCommand", typeof(ICommand), typeof(BubbleMessageControl),
                new PropertyMetadata(null));

        public static readonly DependencyProperty ButtonContentProperty =
            DependencyProperty.Register("ButtonContent", typeof(object), typeof(BubbleMessageControl),
                new PropertyMetadata(null));

        /// <summary>
        /// Defaults to Visible, so the button must be hidden explicitly.
        /// </summary>
        public static readonly DependencyProperty ButtonVisibilityProperty =
            DependencyProperty.Register("ButtonVisibility", typeof(Visibility), typeof(BubbleMessageControl),
                new PropertyMetadata(Visibility.Visible));
        
        /// <summary>
        /// Each control gets its own converter, which the static callback reaches through the
        /// sender.
        /// </summary>
        private readonly TextToHyperlinkConverter _textToHyperlinkConverter = new TextToHyperlinkConverter();
        
        public BubbleMessageControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Text shown in the bubble. Links in the text are shown as hyperlinks.
        /// </summary>
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Defines the offset of the bubble arrow.
        /// </summary>
        public int ArrowDistance
        {
            get => (int) GetValue(ArrowDistanceProperty);
            set => SetValue(ArrowDistanceProperty, value);
        }

        /// <summary>
        /// Defines the button command if button is visible.
        /// </summary>
        public ICommand ButtonCommand
        {
            get => (ICommand)GetValue(ButtonCommandProperty);
            set => SetValue(ButtonCommandProperty, value);
        }

        /// <summary>
        /// Content of the button if the button is visible.
        /// </summary>
        public object ButtonContent
        {
            get => GetValue(ButtonContentProperty);
            set => SetValue(ButtonContentProperty, value);
        }

        /// <summary>
        /// Defines the visibility of the button.
        /// </summary>
        public Visibility ButtonVisibility
        {
            get => (Visibility)GetValue(ButtonVisibilityProperty);
            set => SetValue(ButtonVisibilityProperty, value);
        }

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue == e.NewValue)
                return;
            // The callback is static and shared, so it casts the sender to reach this instance's
            // converter and text block.
            if(d is not BubbleMessageControl control)
                return;

            // Target type, parameter and culture are fixed placeholders; only the new text drives
            // the conversion, and any non-Span result becomes null.
            var convertedSpan = control._textToHyperlinkConverter.Convert(e.NewValue, typeof(object), new object(), 
                System.Globalization.CultureInfo.InvariantCulture) as Span;
            // When no Span comes back, the old inlines are left untouched.
            if(convertedSpan is not null)
            {
                // Clearing first keeps only the newest conversion instead of appending to earlier
                // ones.
                control.BubbleTextBlock.Inlines.Clear();
                control.BubbleTextBlock.Inlines.Add(convertedSpan);

                // Only direct children of the span are checked, so a hyperlink nested inside
                // another inline gets no handler.
                foreach(var inline in convertedSpan.Inlines)
                {
                    if(inline is Hyperlink hyperlink)
                        hyperlink.RequestNavigate += RequestNavigate;
                }
            }
        }

        /// <summary>
        /// Hands the link's URI to the url.dll FileProtocolHandler entry point via rundll32, which
        /// opens it with the system's default handler.
        /// </summary>
        private static void RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start("rundll32", $"url.dll,FileProtocolHandler {e.Uri}");
            // Marking the event handled stops it from routing further.
            e.Handled = true;
        }
    }
}
