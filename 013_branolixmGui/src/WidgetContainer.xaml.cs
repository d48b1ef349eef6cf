/*
 * Wraps one widget element in a grid cell and switches between showing that content and showing
 * edit buttons. The constructor sets the spans and assigns EditMode true and then false, so the
 * visibility rules run both ways. The container therefore starts with its content visible and both
 * buttons collapsed. Edit-mode changes and clicks on the settings and remove buttons become events
 * that carry the container itself, so one host handler can serve many containers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace branolix.m.Gui
{
    /// <summary>
    /// Interaktionslogik für WidgetContainer.xaml
    /// </summary>
    public partial class WidgetContainer : UserControl
    {
        #region Members

        private bool editMode;
        private bool hasSettingsButton;
        private bool removable;

        BitmapImage DeleteWidget;
        BitmapImage WidgetSettings;

        #endregion

        #region Constructors

        public WidgetContainer() : this(1, 1) { }

        public WidgetContainer(int colSpan, int rowSpan)
        {
            this.InitializeComponent();

            // Pack URIs resolve these images from the Resources folder of the branolix.m.Gui
            // assembly.
            DeleteWidget = new BitmapImage(new Uri("pack://application:,,,/branolix.m.Gui;component/Resources/remove_widget.png"));
            WidgetSettings = new BitmapImage(new Uri("pack://application:,,,/branolix.m.Gui;component/Resources/widget_settings.png"));

            // Both flags are false when edit mode is first entered, so neither button is revealed
            // during construction.
            HasSettingsButton = false;
            EditMode = true;

            // Spans below one are raised to one by the setters, so (0, 3) gives a container one
            // column wide and three rows tall.
            this.ColSpan = colSpan;
            this.RowSpan = rowSpan;

            // Leaving edit mode makes the content visible and collapses both buttons, whatever the
            // XAML set first.
            EditMode = false;
        }

        #endregion

        #region Properties

        public Button SettingsButton { get { return this.settingsBtn; } set { this.settingsBtn = value; } }

        public Button RemoveButton { get { return this.removeBtn; } set { this.removeBtn = value; } }

        public bool EditMode
        {
            get { return this.editMode; }
            // The setter reapplies visibility on every assignment but raises EditModeChanged only
            // when the value differs. Setting Removable and then assigning true again while
            // already in edit mode reveals the remove button without raising the event.
            set
            {
                bool changed = this.editMode != value;
                this.editMode = value;

                if (this.editMode)
                {
                    this.contentGrid.Visibility = System.Windows.Visibility.Collapsed;

                    if (this.HasSettingsButton)
                        this.settingsBtn.Visibility = System.Windows.Visibility.Visible;

                    if (this.Removable)
                        this.removeBtn.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.contentGrid.Visibility = System.Windows.Visibility.Visible;

                    this.removeBtn.Visibility = this.settingsBtn.Visibility = System.Windows.Visibility.Collapsed;
                }

                if (changed)
                    OnEditModeChanged();
            }
        }

        /// <summary>
        /// The number of widget area cells the container spans; at least one.
        /// </summary>
        public int ColSpan
        {
            // The span is stored as the Grid attached property, so it only affects layout when the
            // container's parent is a Grid.
            get { return Grid.GetColumnSpan(this); }
            set { Grid.SetColumnSpan(this, Math.Max(1, value)); }
        }

        public int RowSpan
        {
            get { return Grid.GetRowSpan(this); }
            set { Grid.SetRowSpan(this, Math.Max(1, value)); }
        }

        /// <summary>
        /// Changing this flag alone does not update the button; it is applied on the next EditMode
        /// assignment.
        /// </summary>
        public bool HasSettingsButton
        {
            get { return this.hasSettingsButton; }
            set { this.hasSettingsButton = value; }
        }

        public bool Removable
        {
            get { return this.removable; }
            set { this.removable = value; }
        }

        #endregion
 
        #region Public Methods

        /// <summary>
        /// Each call adds another child to the same grid instead of replacing the current one.
        /// </summary>
        public void SetControl(FrameworkElement control)
        {
            this.contentGrid.Children.Add(control);
        }

        #endregion

        #region Events

        public delegate void WidgetContainerEventHandler(object sender, WidgetContainerEventArgs e);

        public class WidgetContainerEventArgs : EventArgs
        {
            public WidgetContainerEventArgs() : base() { }

            public WidgetContainer WidgetContainer { get; set; }
        }

        public event WidgetContainerEventHandler EditModeChanged;
        public event WidgetContainerEventHandler SettingsButtonClick;
        public event WidgetContainerEventHandler CloseButtonClick;

        /// <summary>
        /// Nothing is raised when no handler is subscribed; otherwise the container is passed both
        /// as sender and in the arguments.
        /// </summary>
        protected virtual void OnEditModeChanged()
        {
            if (EditModeChanged != null)
            {
                WidgetContainerEventArgs e = new WidgetContainerEventArgs();
                e.WidgetContainer = this;

                EditModeChanged(this, e);
            }
        }

        protected virtual void OnSettingsButtonClick()
        {
            if (SettingsButtonClick != null)
            {
                WidgetContainerEventArgs e = new WidgetContainerEventArgs();
                e.WidgetContainer = this;

                SettingsButtonClick(this, e);
            }
        }

        protected virtual void OnCloseButtonClick()
        {
            if (CloseButtonClick != null)
            {
                WidgetContainerEventArgs e = new WidgetContainerEventArgs();
                e.WidgetContainer = this;
                CloseButtonClick(this, e);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Forwards to the virtual raiser, so a subclass can change what a click does.
        /// </summary>
        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            this.OnSettingsButtonClick();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.OnCloseButtonClick();
        }

        #endregion
    }
}
