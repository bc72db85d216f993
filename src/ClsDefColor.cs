/*
 * Shared background colors for card-read grid rows: white when checked, light gray when not.
 */
using System.Drawing;

namespace ETCPRO6
{
    public class ClsDefColor
    {
        /// <summary>
        /// チェックあり背景色
        /// </summary>
        public static Color ColDgvCardReadCheck = Color.White;

        /// <summary>
        /// チェックなし背景色
        /// </summary>
        public static Color ColDgvCardReadNoCheck = Color.LightGray;
    }
}
