/*
 * Runs the home app on the branolix SDK. It builds the HomeUserControl on first request and loads
 * its widget layout. It also asks for a WidgetService and loads the layout again when that answer
 * arrives. When the UI is made visible, it hides top-level desktop windows whose class name
 * contains "Qt5QWindowIcon", or contains "Chrome" unless titled "Easybreentdecken", and shows them
 * again when the UI is hidden. A "CloseWidget" message removes the visible widget whose proxy ID
 * matches.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using branolix.m.Sdk;
using branolix.m.Native;
using branolix.m.Messages;

using Base = branolix.m.Sdk.App;
using branolix.m.AppLoader;
using branolix.m.Applications;
using branolix.m.Gui;

namespace branolix.Home
{
    public class Application : Base
    {
        private HomeUserControl _homeWindow = null;
        public WidgetService widgetService; 
        List<IntPtr> windows;

        public Application()
        {
            // Both handlers are attached in the constructor, before GetUserInterface sends the
            // query, so its answer cannot be missed.
            UIVisibilityChanged += new branolix.m.Sdk.App.UIVisibilityChangedEventHandler(Application_UIVisibilityChanged);
            Result += new QueryEventHandler(Application_Result);
        }

        private void Application_Result(object sender, QueryEventArgs e)
        {
         
                // Every query answer arrives here; only the WidgetService answer is handled.
                if (e.Query == Queries.WidgetService.ToString())
                {

                    // The "as" cast gives null if the result is not a WidgetService.
                    widgetService = e.Result as WidgetService;
                    
                    // If the answer arrives before the UI exists, GetUserInterface loads the
                    // layout itself.
                    if (_homeWindow != null)
                        _homeWindow.loadWidgetLayout();
                }
        }

        void Application_UIVisibilityChanged(branolix.m.Sdk.App.UIVisbilityEventArgs e)
        {

            if (e.newValue == Visibility.Visible)
            {

                // Visible hides the matched windows and Hidden shows them, while any other value,
                // such as Collapsed, changes nothing.
                setOldEasybreEntdeckenWindowHidden(true);
                
            }else if (e.newValue == Visibility.Hidden)
            {

                setOldEasybreEntdeckenWindowHidden(false);
            }
        }
        
        public override void Main(object args)
        {
           
        }

        public override FrameworkElement GetUserInterface()
        {
            if (_homeWindow == null)
            {
                _homeWindow = new HomeUserControl(this);
                // The layout is loaded here once, then again in Application_Result when the
                // WidgetService arrives.
                _homeWindow.loadWidgetLayout();
                SendQuery(Queries.WidgetService, true);
            }

            return _homeWindow;
        }

        public override void AppInterComMessage(Message message)
        {
            if (message.Content == "CloseWidget")
            {

                if (_homeWindow == null)
                    return;

                string id = message.DataContent as string;
                // Only the first widget with a matching ID is removed, and the break stops the
                // loop from running on after the collection changes.
                foreach(WidgetContainer widget in _homeWindow.WidgetSurface.VisibleWidgets )
                {
                    WidgetProxy appLoaderWidget = widget.Tag as WidgetProxy;
                    
                    if (appLoaderWidget.WidgetID == id)
                    {
                        _homeWindow.WidgetSurface.RemoveWidget(widget);
                        
                        _homeWindow.WidgetSurface.UnregisterWidget(widget);
                        break;
                    }

                }
            }
        }

        public void EnumWindows()
        {
            this.windows.Clear();

            // Interop.EnumWindows calls enumCallback for each top-level window, which fills
            // windows.
            bool hasResult = Interop.EnumWindows(enumCallback, IntPtr.Zero);
        }

        private bool enumCallback(IntPtr hWnd, IntPtr lParam)
        {
            string className = Interop.GetClassName(hWnd);
            string text = "";

            // Only windows whose class contains "Chrome" have their title read; for all others
            // text stays empty.
            if(className.Contains("Chrome"))
                 text = Interop.GetWindowText(hWnd);
            
            if (className.Contains("Qt5QWindowIcon") || (className.Contains("Chrome") && text != "Easybreentdecken"))
                this.windows.Add(hWnd);

            // Returning true lets the enumeration go on through every window.
            return true;
        }

        private void setOldEasybreEntdeckenWindowHidden(bool hide)
        {
            // A new list is made on each call, so the list is built fresh for each visibility
            // change.
            this.windows = new List<IntPtr>();
            this.EnumWindows();
            foreach (IntPtr window in windows)
            {
                if (!hide)
                {
                    int set = Interop.ShowWindow(window, Interop.ShowWindowStyles.SW_SHOW);
                    int set2 = Interop.ShowWindow(window, Interop.ShowWindowStyles.SW_SHOW);
                }
                else
                {
                    int set = Interop.ShowWindow(window, Interop.ShowWindowStyles.SW_HIDE);
                }
            }
        }
    }
}
