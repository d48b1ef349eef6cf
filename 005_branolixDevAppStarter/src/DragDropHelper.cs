/*
 * Setting IsDragSource on an ItemsControl hooks mouse handlers that remember where the left button
 * went down and, once the pointer has moved far enough with the button held, start a move drag
 * carrying the item under the pointer. Setting IsDropTarget turns on AllowDrop and hooks Drop,
 * which moves the dragged item onto the dropped-on item's index in the control's
 * ObservableCollection<object>. One static press point serves every source control.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace branolix.Dev.AppStarter
{
    /// <summary>
    /// Lets the items of an ItemsControl be dragged onto one another to reorder its
    /// ObservableCollection&lt;object&gt; (a category's favourites).
    /// </summary>
    public static class DragDropHelper
    {
        public static readonly DependencyProperty IsDragSourceProperty =
            DependencyProperty.RegisterAttached("IsDragSource", typeof(bool), typeof(DragDropHelper), new PropertyMetadata(false, IsDragSourceChanged));

        public static readonly DependencyProperty IsDropTargetProperty =
            DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool), typeof(DragDropHelper), new PropertyMetadata(false, IsDropTargetChanged));

        /// <summary>
        /// The format under which MouseMove stores the dragged item and Drop reads it back.
        /// </summary>
        private static readonly string Format = typeof(DragDropHelper).FullName;

        /// <summary>
        /// Window-relative point of the last left-button press, from which MouseMove measures the
        /// drag distance.
        /// </summary>
        private static Point startPoint;

        public static void SetIsDragSource(UIElement element, bool value)
        {
            element.SetValue(IsDragSourceProperty, value);
        }

        public static void SetIsDropTarget(UIElement element, bool value)
        {
            element.SetValue(IsDropTargetProperty, value);
        }

        private static void IsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ItemsControl)d;
            // Unhooking first keeps a repeated true from adding the handlers twice.
            control.PreviewMouseLeftButtonDown -= MouseDown;
            control.PreviewMouseMove -= MouseMove;
            if ((bool)e.NewValue)
            {
                control.PreviewMouseLeftButtonDown += MouseDown;
                control.PreviewMouseMove += MouseMove;
            }
        }

        private static void IsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ItemsControl)d;
            control.AllowDrop = (bool)e.NewValue;
            control.Drop -= Drop;
            if ((bool)e.NewValue)
                control.Drop += Drop;
        }

        private static void MouseDown(object sender, MouseButtonEventArgs e)
        {
            startPoint = e.GetPosition(null);
        }

        private static void MouseMove(object sender, MouseEventArgs e)
        {
            Vector moved = startPoint - e.GetPosition(null);
            // The drag starts only with the button held and a move past the minimum on either
            // axis; with minimums of 4, a move of (3, 2) is ignored and (5, 0) starts a drag.
            if (e.LeftButton != MouseButtonState.Pressed ||
                (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance))
                return;
            object item = ItemAt((ItemsControl)sender, e.OriginalSource);
            if (item != null)
                DragDrop.DoDragDrop((DependencyObject)sender, new DataObject(Format, item), DragDropEffects.Move);
        }

        private static void Drop(object sender, DragEventArgs e)
        {
            var control = (ItemsControl)sender;
            var items = control.ItemsSource as ObservableCollection<object>;
            object dragged = e.Data.GetData(Format);
            object target = ItemAt(control, e.OriginalSource);
            // A drop between tiles or of an item from another collection changes nothing; dragging
            // the item at 0 onto the one at 2 turns a, b, c into b, c, a.
            if (items != null && target != null && items.Contains(dragged))
                items.Move(items.IndexOf(dragged), items.IndexOf(target));
        }

        /// <summary>
        /// Null when the source lies outside every item container of the control.
        /// </summary>
        private static object ItemAt(ItemsControl control, object source)
        {
            var element = source as DependencyObject;
            var container = element == null ? null : ItemsControl.ContainerFromElement(control, element);
            return container == null ? null : control.ItemContainerGenerator.ItemFromContainer(container);
        }
    }
}
