/*
 * Draws a grid column whose cells show only an icon from an ImageList. The icon for each row is
 * chosen by a delegate, supplied by the caller, that maps a row number to an image index.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Garlario.Utilities.Gui.Controls
{
    public delegate int DelegateGetIconIndexForRow(int row);

    public sealed class DataGridIconOnlyColumn : DataGridFormattableTextBoxColumn
    {
        #region Fields

        public const string MAPPING_NAME = "Icon";
        ImageList _icons;
        DelegateGetIconIndexForRow _getIconIndex;

        #endregion

        #region Constructor

        public DataGridIconOnlyColumn(ImageList Icons, DelegateGetIconIndexForRow getIconIndex)
        {
            _icons = Icons;
            _getIconIndex = getIconIndex;
        }

        #endregion

        #region Methods

        /// <summary>
        /// A column whose MappingName is Icon opens no editor; any other column edits as the base
        /// column does.
        /// </summary>
        protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
        {
            // if this is a controlColumn, we don't want to edit it
            if (MappingName == MAPPING_NAME)
                return;

            base.Edit(source, rowNum, bounds, readOnly, instantText, cellIsVisible);
        }

        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
        {
            // The whole cell is cleared with the back brush, then the image is drawn at its
            // ImageList size, 4 pixels in from the left. For example, a cell at X=100 with 16x16
            // images draws at X=104, 16 by 16.
            g.FillRectangle(backBrush, bounds);

            // draw image for this row
            System.Drawing.Size sizeImg = _icons.ImageSize;
            bounds.Width = sizeImg.Width;   // set to icon width
            bounds.Height = _icons.ImageSize.Height;   // set to icon height
            bounds.X = bounds.X + 4;

            // The index returned by the delegate must lie within the ImageList's images.
            g.DrawImage(_icons.Images[_getIconIndex(rowNum)], bounds);
        }

        #endregion
    }
}
