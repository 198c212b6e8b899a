namespace Garlario.Utilities.Gui.Controls
{
    using System.Windows.Forms;

    /// <summary>
    /// datagrid subclass with disabled sorting ability (a kind of)
    /// </summary>
    public sealed class DataGridNoSorting : DataGrid
    {
        /// <summary>
        /// Mouse-down on a column header never reaches the base grid, so a header click cannot
        /// start a sort. All other hits pass through.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            var hitPoint = new System.Drawing.Point(e.X, e.Y);
            var hti = HitTest(hitPoint);
            if (hti.Type == HitTestType.ColumnHeader)
            {
                return;
            }
            base.OnMouseDown(e);
        }
    }
}
