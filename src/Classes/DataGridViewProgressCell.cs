/*
 * Paints an integer cell value as a filled bar plus a percent label inside a grid cell. The
 * constructor makes the value type int. GetFormattedValue hands the base image cell a blank
 * one-pixel image, so the base draws no picture of its own. Paint draws the grid through the base,
 * then a bar scaled to value over 100, then the text placed by the cell style's alignment. The bar
 * color lives in one static field shared by every instance, and both Clone and SetProgressBarColor
 * write that field.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Free_Youtube_Downloader.Classes
{
    class DataGridViewProgressCell : DataGridViewImageCell
    {
        /// <summary>
        /// Created once for the type and returned for every value, so formatting never allocates a
        /// new image.
        /// </summary>
        static Image emptyImage;
        /// <summary>
        /// Static: a color set through any cell's property becomes the color every progress cell
        /// paints its bar with.
        /// </summary>
        private static Color _ProgressBarColor;

        public Color ProgressBarColor
        {
            get
            {
                return _ProgressBarColor;
            }
            set
            {
                _ProgressBarColor = value;
            }

        }

        static DataGridViewProgressCell()
        {
            // Builds the shared 1x1 32-bit ARGB image once, before any cell is created.
            emptyImage = new Bitmap(1, 1, PixelFormat.Format32bppArgb);
        }
        public DataGridViewProgressCell()
        {
            // Grid values are typed as int, but Paint still converts whatever object arrives.
            this.ValueType = typeof(int);
        }
        protected override object GetFormattedValue(object value,
            int rowIndex, ref DataGridViewCellStyle cellStyle,
            TypeConverter valueTypeConverter,
            TypeConverter formattedValueTypeConverter,
            DataGridViewDataErrorContexts context)
        {
            // The value itself is ignored here: the base image cell only ever gets this blank
            // image, and the visible content comes from Paint.
            return emptyImage;
        }

        protected override void Paint(Graphics g, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // Null also reaches this branch, because Convert.ToInt16 returns 0 for null, so both
            // cases are painted as 0%.
            if (Convert.ToInt16(value) == 0 || value==null)
            {
                value = 0;
            }
            int progressVal = Convert.ToInt32(value);
            float percentage = ((float)progressVal / 100.0f); //Need to convert to float before division; otherwise C# returns int which is 0 for anything but 100%.
            Brush foreColorBrush = new SolidBrush(cellStyle.ForeColor);

            // Draws the cell grid
            base.Paint(g, clipBounds, cellBounds,
                        rowIndex, cellState, value, formattedValue, errorText,
                        cellStyle, advancedBorderStyle,
                        paintParts & ~DataGridViewPaintParts.ContentBackground);

            // The top-left corner is the default text origin, and the switch below moves it by the
            // measured label size.
            float x = cellBounds.X;
            float y = cellBounds.Y;
            // Both sizes are measured from the same label, such as "45%", in the cell's font, so
            // the text can be centered or pushed against an edge.
            float percentageTextWidth = TextRenderer.MeasureText(progressVal.ToString() + "%", cellStyle.Font).Width;
            float percentageTextHeight = TextRenderer.MeasureText(progressVal.ToString() + "%", cellStyle.Font).Height;
            // Worked MiddleCenter case: a cell at X=10 with Width=101 and text 30 wide gives x =
            // 10 + (50 - 15) = 45. Width / 2 is integer division, done before the float
            // subtraction.
            switch (cellStyle.Alignment)
            {
                case DataGridViewContentAlignment.BottomCenter:
                    x = cellBounds.X + ((cellBounds.Width / 2) - (percentageTextWidth / 2));
                    y = cellBounds.Y + cellBounds.Height - percentageTextHeight;
                    break;
                case DataGridViewContentAlignment.BottomLeft:
                    x = cellBounds.X;
                    y = cellBounds.Y + cellBounds.Height - percentageTextHeight;
                    break;
                case DataGridViewContentAlignment.BottomRight:
                    x = cellBounds.X + cellBounds.Width - percentageTextWidth;
                    y = cellBounds.Y + cellBounds.Height - percentageTextHeight;
                    break;
                case DataGridViewContentAlignment.MiddleCenter:
                    x = cellBounds.X + ((cellBounds.Width / 2) - (percentageTextWidth / 2));
                    y = cellBounds.Y + ((cellBounds.Height / 2) - (percentageTextHeight / 2));
                    break;
                case DataGridViewContentAlignment.MiddleLeft:
                    x = cellBounds.X;
                    y = cellBounds.Y + ((cellBounds.Height / 2) - (percentageTextHeight / 2));
                    break;
                case DataGridViewContentAlignment.MiddleRight:
                    x = cellBounds.X + cellBounds.Width - percentageTextWidth;
                    y = cellBounds.Y + ((cellBounds.Height / 2) - (percentageTextHeight / 2));
                    break;
                case DataGridViewContentAlignment.TopCenter:
                    x = cellBounds.X + ((cellBounds.Width / 2) - (percentageTextWidth / 2));
                    y = cellBounds.Y;
                    break;
                case DataGridViewContentAlignment.TopLeft:
                    x = cellBounds.X;
                    y = cellBounds.Y;
                    break;
                case DataGridViewContentAlignment.TopRight:
                    x = cellBounds.X + cellBounds.Width - percentageTextWidth;
                    y = cellBounds.Y;
                    break;
                default:
                    x = cellBounds.X;
                    y = cellBounds.Y;
                    break;

            }
            // Zero and positive values draw a bar inset 2 px from the left and top, then the
            // label. For example, value 45 in a 104 px cell gives 0.45 * 100 = 45 px wide and
            // Height - 5 tall. Only negative values skip the bar and draw the label alone, in the
            // selection color when this row is the current row.
            if (percentage >= 0)
            {
                //Draw the progress bar and the text
                using (Brush progressBrush = new SolidBrush(_ProgressBarColor))
                    g.FillRectangle(progressBrush, cellBounds.X + 2, cellBounds.Y + 2, Convert.ToInt32((percentage * (cellBounds.Width - 4))), cellBounds.Height - 5);
                g.DrawString(progressVal.ToString() + "%", cellStyle.Font, foreColorBrush, x, y);
            }
            else
            {
                //draw the text
                if (this.DataGridView.CurrentRow.Index == rowIndex)
                    using (Brush selectionBrush = new SolidBrush(cellStyle.SelectionForeColor))
                        g.DrawString(progressVal.ToString() + "%", cellStyle.Font, selectionBrush, x, y);
                else

                    g.DrawString(progressVal.ToString() + "%", cellStyle.Font, foreColorBrush, x, y);
            }
            // Disposed by hand because this brush is shared by both branches and is not wrapped in
            // a using block.
            foreColorBrush.Dispose();
        }
        #region ICloneable Members

        public override object Clone()
        {
            // The as-cast yields null if the base returns another type. Because the color field is
            // static, copying it writes the shared color back to itself.
            DataGridViewProgressCell myClone = base.Clone() as DataGridViewProgressCell;
            if (myClone != null)
            {
                myClone.ProgressBarColor = this.ProgressBarColor;
            }
            return myClone;
        }

        #endregion

        /// <summary>
        /// Writes the shared static color, so the new color shows in every progress cell the next
        /// time it repaints.
        /// </summary>
        internal void SetProgressBarColor(int rowIndex, Color value)
        {
            this.ProgressBarColor = value;
        }
    }
}
