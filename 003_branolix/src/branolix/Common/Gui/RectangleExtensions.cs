/*
 * Converts a Rectangle to a RectangleF as an extension method.
 */
using System.Drawing;

namespace branolix.Common.Gui
{
    internal static class RectangleExtensions
    {
        public static RectangleF ToRectangleF(this Rectangle rectangle)
        {
            // Implicit conversion.
            return rectangle;
        }
    }
}
