/*
 * Hosts a grid of widgets on a home screen and keeps their placement in a user setting.
 * loadWidgetLayout reads stored entries of the form column, separator, row, separator, widget id
 * (optionally followed by separator and instance id), looks each id up in the application's widget
 * repository and hands it to AddWidget. AddWidget loads a widget proxy, wraps its interface in a
 * sized WidgetContainer and registers and places it on WidgetSurface. saveWidgetLayout rebuilds
 * the same entries from the visible containers and runs only when edit mode is switched off. The
 * application object and WidgetSurface are the state every method shares.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Resources;
using branolix.m.Gui;
using branolix.m.Sdk;
using System.IO;
using branolix.m.Gui.Controls;
using branolix.m.AppLoader;
using branolix.m.Native;
using branolix.m.Common;
using System.Windows.Media;
using System.Reflection;
using System.Text;

namespace branolix.Home
{
    /// <summary>
    /// Interaction logic for HomeUserControl.xaml
    /// </summary>
    public partial class HomeUserControl : UserControl
    {
        /// <summary>
        /// Supplies settings, the widget service, dialogs and process start for every method here.
        /// </summary>
        private Application app; //Anwendung

        /// <summary>
        /// Sets up the XAML parts and hooks the surface's add button. It does not restore widgets;
        /// loadWidgetLayout must be called separately.
        /// </summary>
        public HomeUserControl(Application app)
        {
            InitializeComponent();
            this.app = app;

            //Hide welcome info
            if (app.Settings.DefaultSettings[Resource.SettingsKey_ShowHelpInfo].GetValue<bool>(false))
            {
                WelcomeBorder.Visibility = Visibility.Hidden;
            }

            // The add button opens the widget catalog through widgetArea_AddWidgetButtonClick.
            WidgetSurface.AddWidgetButtonClick += new WidgetArea.WidgetAreaAddWidgetEventHandler(widgetArea_AddWidgetButtonClick);
            
        }

        /// <summary>
        /// Rebuilds the widget surface from the stored layout. It parses all entries first and
        /// resolves them afterwards.
        /// </summary>
        public void loadWidgetLayout()
        {
            List<WidgetPosition> positions;
            List<string> widgetLayout;

            string layoutEntry;
            string[] layoutParts;
            WidgetPosition position;
            string widgetID;
            string widgetInstance;
            int indx;
            WidgetInfo winfo;
            try
            {
                positions = new List<WidgetPosition>();
                try
                {
                    // With a missing setting the default null is returned and nothing is placed.
                    widgetLayout = app.Settings.UserSettings[Resource.SettingsKey_WidgetLayout].GetValue<List<string>>(null);
                    if (widgetLayout != null)
                        foreach (string layout in widgetLayout)
                        {
                            layoutEntry = layout;
                            // The limit of 3 keeps any further separators inside the third part,
                            // so "2<sep>1<sep>id<sep>inst" yields "2", "1" and "id<sep>inst".
                            layoutParts = layoutEntry.Split(Resource.SettingsSeparator.ToCharArray(), 3);
                            // Entries with fewer than three parts are skipped silently.
                            if(layoutParts.Length == 3)
                            {
                                position = new WidgetPosition();
                                // int.Parse throws on non-numeric text. The catch below then
                                // discards every position parsed so far, so one bad entry restores
                                // nothing.
                                position.Column = int.Parse(layoutParts[0].Trim());
                                position.Row = int.Parse(layoutParts[1].Trim());
                                position.WidgetID = layoutParts[2].Trim();
                                positions.Add(position);
                            }
                        }
                }
                catch
                {
                    positions = new List<WidgetPosition>();
                }

                // Without a service or repository the parsed positions are dropped and the surface
                // stays empty.
                if (app.widgetService == null || app.widgetService.WidgetRepository == null)
                    return;

                foreach(WidgetPosition pos in positions)
                {
                    widgetID = pos.WidgetID;
                    widgetInstance = null;
                    // The first separator divides the stored id into widget id and instance id.
                    // Entries without one get a null instance.
                    if (pos.WidgetID.Contains(Resource.SettingsSeparator))
                    {
                        indx = pos.WidgetID.IndexOf(Resource.SettingsSeparator);
                        widgetID = pos.WidgetID.Substring(0, indx);
                        // The instance id is the tail that begins one character past the
                        // separator's index.
                        widgetInstance = pos.WidgetID.Substring((indx + 1), pos.WidgetID.Length - 1 - indx);
                    }
                        

                    winfo = app.widgetService.WidgetRepository.FindWidgetByApplicationID(widgetID);
                    if (winfo != null){ 
                        // Stores the bare id, which AddWidget compares against already visible
                        // widgets.
                        winfo.WidgetId = widgetID;
                        AddWidget(winfo, pos.Column, pos.Row, widgetInstance);
                    }
                }

            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Speichert die Position der angeheffteten Steuerelemente
        /// </summary>
        private void saveWidgetLayout()
        {
            // Writes the current placement back to the widget layout user setting.
            List<WidgetPosition> positions;
            StringBuilder layout;
            List<string> widgetLayout;
            try
            {
                positions = new List<WidgetPosition>();
                // Each container's Tag is read as a WidgetProxy. Instance ids are appended with
                // the separator so loadWidgetLayout can split them again.
                foreach (WidgetContainer container in WidgetSurface.VisibleWidgets)
                    if (string.IsNullOrEmpty((container.Tag as WidgetProxy).WidgetInstance))
                        positions.Add(new WidgetPosition { Column = Grid.GetColumn(container), Row = Grid.GetRow(container), WidgetID = (container.Tag as WidgetProxy).WidgetID });
                    else
                        positions.Add(new WidgetPosition { Column = Grid.GetColumn(container), Row = Grid.GetRow(container), WidgetID = (container.Tag as WidgetProxy).WidgetID + Resource.SettingsSeparator + (container.Tag as WidgetProxy).WidgetInstance });

                layout = new StringBuilder();

                widgetLayout = new List<string>();
                // Entry format is column, separator, row, separator, id. This is the same order
                // loadWidgetLayout parses.
                foreach (WidgetPosition p in positions)
                    widgetLayout.Add(
                        p.Column.ToString() + 
                        Resource.SettingsSeparator + 
                        p.Row.ToString() + 
                        Resource.SettingsSeparator + 
                        p.WidgetID);
                
                app.Settings.UserSettings[Resource.SettingsKey_WidgetLayout].SetValue(widgetLayout);
            }
            catch (Exception ee)
            {
                throw;
            }
        }

        /// <summary>
        /// Column and row of -1 request automatic placement. guid becomes the widget's instance id,
        /// and null loads a widget without one.
        /// </summary>
        public void AddWidget(WidgetInfo widgetInfo, int col = -1, int row = -1, string guid = null)
        {
            try
            {
                if (widgetInfo == null)
                    return;
                // A single-instance widget is not added again when a visible container already
                // carries the same widget id.
                if (!widgetInfo.AllowMultiInstance)
                    foreach (WidgetContainer container in WidgetSurface.VisibleWidgets)
                        if (container.Tag != null) {
                            if ((container.Tag as WidgetProxy).WidgetID == widgetInfo.WidgetId)
                                return;
                        }
                WidgetProxy widget = app.widgetService.LoadWidget(widgetInfo, guid);

                if (widget == null)
                    return;

                FrameworkElement wuc = widget.GetUserInterface();
                if (wuc == null)
                    return;

                // Widget pixel size is turned into grid units of 100 rounded half away from zero.
                // A 250×150 interface gives 3 columns and 2 rows.
                int rows = (int)Math.Round(wuc.Height / 100, MidpointRounding.AwayFromZero);
                int columns = (int)Math.Round(wuc.Width / 100, MidpointRounding.AwayFromZero);


                WidgetContainer wc =
                    new WidgetContainer(columns, rows);

                // The button icon is a bare Control whose look comes from a style resource.
                // Because it is a resource reference, it follows later changes to that resource.
                Control content = new Control();

                content.Foreground = Brushes.WhiteSmoke;
                content.Margin = new Thickness(4);
                content.SetResourceReference(Control.StyleProperty, Resource.StyleKey_iEditWidgets);
                wc.SettingsButton.Content = content;
                wc.SettingsButton.Width = 36;
                wc.SettingsButton.Height = 36;
                wc.SettingsButton.Padding = new Thickness(4);

                // A fresh Control is needed because one element cannot be the content of two
                // buttons.
                content = new Control();
                content.Foreground = Brushes.Black;
                content.Margin = new Thickness(6);
                content.SetResourceReference(Control.StyleProperty, Resource.StyleKey_iNavigationClose);
                wc.RemoveButton.Content = content;
                wc.RemoveButton.Width = 36;
                wc.RemoveButton.Height = 36;
                wc.RemoveButton.Padding = new Thickness(4);
                wc.RemoveButton.SetResourceReference(Control.BackgroundProperty, Resource.ThemeBrushKey_ApplicationBackground);
              
                wc.SetControl(wuc);
                // The proxy in Tag is what the duplicate check, the save and the button handlers
                // read back.
                wc.Tag = widget;
                wc.HasSettingsButton = widget.HasSettingsDialog;
                wc.Removable = !widget.WidgetInfo.NotRemovable;
                wc.CloseButtonClick += new WidgetContainer.WidgetContainerEventHandler(container_CloseButtonClick);
                wc.SettingsButtonClick += new WidgetContainer.WidgetContainerEventHandler(container_SettingsButtonClick);
                // Registration comes before placement.
                WidgetSurface.RegisterWidget(wc);
                
                // Only when both values are -1 does the surface pick the cell. A single -1 still
                // goes to explicit placement.
                if (col == -1 && row == -1)
                    WidgetSurface.PlaceWidget(wc);
                else
                    WidgetSurface.PlaceWidget(wc, col, row);

            }
            catch (Exception ee)
            {
                throw;
            }
        }
        

        #region Event Handlers

        /// <summary>
        /// EventHandler Methode für den "WidgetSurface"s AddWidgetButtonClick-Event
        /// </summary>
        private void widgetArea_AddWidgetButtonClick(object sender, WidgetArea.WidgetAreaAddWigetEventArgs e)
        {
            //Verfügbare Steuerungselemente laden

            try
            {
                // The catalog lists every widget in the repository.
                WidgetCatalog wc = new WidgetCatalog();
                wc.gridWidgetCatalog.DataContext = app.widgetService.WidgetRepository.Widgets;

                ResourceManager resourceManager
                          = new ResourceManager("branolix.Home.i18n.basic",
                                                this.GetType().Assembly);
                DialogResult dr;

                // On Windows 7 and 8 the dialog gets an extra key argument. Other versions use the
                // plain three-argument call.
                if(Windows.Version != Windows.WindowsVersion.Windows7 && Windows.Version != Windows.WindowsVersion.Windows8)
                    dr = app.ShowDialog(resourceManager.GetString("SelectWidget"), wc, DialogButtons.Cancel | DialogButtons.Add | DialogButtons.OpenWidgetStore);
                else
                    dr = app.ShowDialog(resourceManager.GetString("SelectWidget"), wc, DialogButtons.Cancel | DialogButtons.Add | DialogButtons.OpenWidgetStore, "WritingWidgetsNotSupported");
                if (dr == DialogResult.OpenWidgetStore)
                {
                    // Flips edit mode before starting the store program. If the surface was in
                    // edit mode, this ends it and saves the layout.
                    toggleEditMode();
                    app.StartProcess(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"zalmeLix AppStore\AppStore.exe"), "Widgetstore", "", false, false);
                }
                else if (dr == DialogResult.Add)
                {
                    // Choosing Add with no widget selected does nothing.
                    if (wc.lwWidgetList.SelectedItem is WidgetInfo)
                    {
                        WidgetInfo widgetInfo = wc.lwWidgetList.SelectedItem as WidgetInfo;

                        //Widget instanziieren und zur Widget-Auswahl hinzufügen
                        AddWidget(widgetInfo, e.Column, e.Row, Guid.NewGuid().ToString());
                    }
                }

            }
            catch (Exception ee)
            {
                throw;
            }
        }

        private void container_SettingsButtonClick(object sender, WidgetContainer.WidgetContainerEventArgs e)
        {
            try
            {              
                ResourceManager resourceManager
                          = new ResourceManager("branolix.Home.i18n.basic",
                                                this.GetType().Assembly);

                // The widget supplies its own settings interface. The dialog is shown without
                // standard buttons.
                FrameworkElement settingsUI = (e.WidgetContainer.Tag as WidgetProxy).GetSettingsInterface();
                DialogResult dr = app.ShowDialog(resourceManager.GetString("WidgetOptions"), settingsUI, DialogButtons.None);

                // Only an Ok result applies settings. Every other result, including closing the
                // dialog, is reported as Cancel.
                if (DialogResult.Ok == dr)
                    (e.WidgetContainer.Tag as WidgetProxy).OnSettingsDialogResult(Widget.SettingsDialogResultEnum.Apply);
                else
                    (e.WidgetContainer.Tag as WidgetProxy).OnSettingsDialogResult(Widget.SettingsDialogResultEnum.Cancel);
            }
            catch (Exception ee)
            {
                throw;
            }
        }

        /// <summary>
        /// Container schließen
        /// </summary>
        private void container_CloseButtonClick(object sender, WidgetContainer.WidgetContainerEventArgs e)
        {
            try
            {
                // Removal happens in the reverse order of AddWidget's register-then-place. The
                // stored layout changes only when edit mode is next turned off.
                WidgetSurface.RemoveWidget(e.WidgetContainer);
                WidgetSurface.UnregisterWidget(e.WidgetContainer);
            }
            catch (Exception ee)
            {
                throw;
            }
        }

        /// <summary>
        /// Bearbeitungsmodus umschalten
        /// </summary>
        private void btnEditWidgets_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                toggleEditMode();
            }
            catch (Exception ee)
            {
                throw;
            }
        }
     
        #endregion


        /// <summary>
        /// Leaving edit mode switches the button to the edit icon and persists the layout. Entering
        /// it switches the button to the save icon.
        /// </summary>
        private void toggleEditMode()
        {
            try
            {
                WidgetSurface.EditMode = !WidgetSurface.EditMode;
                if (!WidgetSurface.EditMode)
                {
                    EditModeControl.SetResourceReference(Control.StyleProperty, Resource.StyleKey_iEditWidgets);
                    saveWidgetLayout();
                }
                else
                    EditModeControl.SetResourceReference(Control.StyleProperty, Resource.StyleKey_iSave);
                
            }
            catch (Exception ee)
            {
                throw;
            }
        }

        /// <summary>
        /// Setzt die Breite und Höhe der Widget-Area.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Cells are 116 pixels. Flooring keeps the surface inside the control, so 600×350
                // gives 5 columns and 3 rows, and a 580×348 surface.
                int columns = (int)Math.Floor(ActualWidth / 116);
                int rows = (int)Math.Floor(ActualHeight / 116);
                WidgetSurface.Width = columns * 116;
                WidgetSurface.Height = rows * 116;
                WidgetSurface.VerticalAlignment = VerticalAlignment.Center;
                WidgetSurface.HorizontalAlignment = HorizontalAlignment.Center;

                // Loaded can fire again when the control re-enters the visual tree. Unsubscribing
                // keeps the sizing to the first load.
                this.Loaded -= UserControl_Loaded;
            }
            catch (Exception ee)
            {
                throw;
            }
        }


        /// <summary>
        /// One stored layout entry. WidgetID may include the separator and an instance id.
        /// </summary>
        public class WidgetPosition
        {
            public string WidgetID { get; set; }
            public int Column { get; set; }
            public int Row { get; set; }
        }
    }
}
