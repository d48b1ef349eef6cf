using System.Windows;
using System.Windows.Controls;

namespace branolix.Dev.AppStarter
{
    /// <summary>
    /// The hint shown above a category's tiles while they can be reordered.
    /// </summary>
    public class DragDropInfoText : TextBlock
    {
        public DragDropInfoText()
        {
            Text = "Drag the tiles to change their order.";
            HorizontalAlignment = HorizontalAlignment.Left;
        }
    }
}
