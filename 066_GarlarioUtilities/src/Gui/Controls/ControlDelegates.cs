/*
 * Declares handler signatures for combo clicks and value changes, cell formatting and numeric
 * up-down value changes.
 */
namespace Garlario.Utilities.Gui.Controls
{
    public delegate void ComboClickEventHandler();

    public delegate void ComboValueChangedEventHandler(int changingRow, object newValue);

    public delegate void FormatCellEventHandler(object sender, DataGridFormatCellEventArgs e);

    public delegate void NumericUpDownValueChangedEventHandler(decimal newValue);
}
