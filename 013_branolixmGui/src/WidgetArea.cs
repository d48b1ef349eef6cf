using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace branolix.m.Gui
{
    /// <summary>
    /// The Home screen's surface of square cells (116 pixels each) on which WidgetContainers are
    /// placed by Grid column and row. In edit mode every free cell shows a button that asks for a
    /// widget to add there.
    /// </summary>
    public class WidgetArea : Grid
    {
        public const double CellSize = 116;

        private readonly List<WidgetContainer> widgets = new List<WidgetContainer>();
        private readonly List<Button> addButtons = new List<Button>();
        private bool editMode;

        public delegate void WidgetAreaAddWidgetEventHandler(object sender, WidgetAreaAddWigetEventArgs e);

        public class WidgetAreaAddWigetEventArgs : EventArgs
        {
            public int Column { get; set; }

            public int Row { get; set; }
        }

        public event WidgetAreaAddWidgetEventHandler AddWidgetButtonClick;

        public WidgetArea()
        {
            SizeChanged += (s, e) => UpdateCells();
        }

        /// <summary>
        /// The registered widgets that are placed on the surface.
        /// </summary>
        public IEnumerable<WidgetContainer> VisibleWidgets
        {
            get { return widgets.Where(w => Children.Contains(w)).ToList(); }
        }

        public bool EditMode
        {
            get { return editMode; }
            set
            {
                editMode = value;
                foreach (WidgetContainer widget in widgets)
                    widget.EditMode = value;
                UpdateCells();
            }
        }

        private int Columns
        {
            get { return Math.Max(1, (int)Math.Floor((double.IsNaN(Width) ? ActualWidth : Width) / CellSize)); }
        }

        private int Rows
        {
            get { return (int)Math.Floor((double.IsNaN(Height) ? ActualHeight : Height) / CellSize); }
        }

        public void RegisterWidget(WidgetContainer widget)
        {
            if (!widgets.Contains(widget))
                widgets.Add(widget);
            widget.EditMode = editMode;
        }

        public void UnregisterWidget(WidgetContainer widget)
        {
            widgets.Remove(widget);
        }

        /// <summary>
        /// Places the widget in the first free block of its size, row by row; below the others
        /// when the surface is full.
        /// </summary>
        public void PlaceWidget(WidgetContainer widget)
        {
            for (int row = 0; ; row++)
                for (int column = 0; column + widget.ColSpan <= Math.Max(Columns, widget.ColSpan); column++)
                    if (IsFree(column, row, widget.ColSpan, widget.RowSpan, widget))
                    {
                        PlaceWidget(widget, column, row);
                        return;
                    }
        }

        public void PlaceWidget(WidgetContainer widget, int column, int row)
        {
            Grid.SetColumn(widget, Math.Max(0, column));
            Grid.SetRow(widget, Math.Max(0, row));
            if (!Children.Contains(widget))
                Children.Add(widget);
            UpdateCells();
        }

        public void RemoveWidget(WidgetContainer widget)
        {
            Children.Remove(widget);
            UpdateCells();
        }

        private bool IsFree(int column, int row, int colSpan, int rowSpan, UIElement except)
        {
            return !widgets.Where(w => w != except && Children.Contains(w)).Any(w =>
                Grid.GetColumn(w) < column + colSpan && column < Grid.GetColumn(w) + w.ColSpan &&
                Grid.GetRow(w) < row + rowSpan && row < Grid.GetRow(w) + w.RowSpan);
        }

        /// <summary>
        /// Keeps one column and row definition per cell (enough for every placed widget) and, in
        /// edit mode, an add button on each free cell of the visible surface.
        /// </summary>
        private void UpdateCells()
        {
            int columns = Columns, rows = Rows;
            foreach (WidgetContainer widget in VisibleWidgets)
            {
                columns = Math.Max(columns, Grid.GetColumn(widget) + widget.ColSpan);
                rows = Math.Max(rows, Grid.GetRow(widget) + widget.RowSpan);
            }
            while (ColumnDefinitions.Count < columns)
                ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(CellSize) });
            while (RowDefinitions.Count < rows)
                RowDefinitions.Add(new RowDefinition { Height = new GridLength(CellSize) });

            foreach (Button button in addButtons)
                Children.Remove(button);
            addButtons.Clear();
            if (!editMode)
                return;

            for (int row = 0; row < Rows; row++)
                for (int column = 0; column < Columns; column++)
                    if (IsFree(column, row, 1, 1, null))
                    {
                        var args = new WidgetAreaAddWigetEventArgs { Column = column, Row = row };
                        var button = new Button { Content = "+", Margin = new Thickness(8) };
                        button.Click += (s, e) =>
                        {
                            if (AddWidgetButtonClick != null)
                                AddWidgetButtonClick(this, args);
                        };
                        Grid.SetColumn(button, column);
                        Grid.SetRow(button, row);
                        addButtons.Add(button);
                        Children.Add(button);
                    }
        }
    }
}
