#region Using

using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using branolix.m.Common;
using branolix.m.Sdk;
using System.Web;

#endregion

namespace branolix.Widget.WebSearch
{
    /// <summary>
    /// Interaction logic for WidgetUserControl.xaml
    /// </summary>
    public partial class WidgetUserControl : UserControl
    {
        /// <summary>
        /// A instance of hte Widget
        /// </summary>
        private m.Sdk.Widget _widget;

        /// <summary>
        /// Instantiates a new WidgetUserControl based on your Widget
        /// </summary>
        /// <param name="widget">You widget which extends m.Sdk.Widget</param>
        public WidgetUserControl(m.Sdk.Widget widget)
        {
            // Must run first; the named elements used below are null until the XAML is loaded.
            InitializeComponent();

            // Set saved Selection
            this.EngineSelector.SelectedIndex = widget.Settings.UserSettings["SelectedSearchEngine"].GetValue<int>(0);
            // hide the entry that isn't available on Windows Vista
            if (Windows.Version == Windows.WindowsVersion.WinVista) this.WindowsOnlyItem.Visibility = Visibility.Collapsed;
            this._widget = widget;
        }

        /// <summary>
        /// Manual check if enter is pressed in the searchterm
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbSearchTerm_KeyUp(object sender, KeyEventArgs e)
        {   
            if (e.Key == Key.Return)
            {
                Search();
            }
        }

        /// <summary>
        /// Performs the web search in the specified Search engine
        /// </summary>
        private void Search()
        {
            string url = "";
            // get the search term
            var searchterm = SearchTermBox.Text;
            // An empty box opens nothing, but a term made only of spaces still goes on.
            if (SearchTermBox.Text == String.Empty) return;
            // encode the searchterm
            searchterm = Uri.EscapeDataString(searchterm);

            // Engines are matched by the item's display text, so renaming an entry in the XAML
            // sends it to the default branch unless the matching case is renamed too.
            var selected = (EngineSelector.SelectedItem as ComboBoxItem).Content.ToString();

            switch (selected)
            {
                case "Google":
                    url = String.Format("http://www.google.com/search?hl=en&q={0}&btnI=I", searchterm);
                    break;
                case "Bing":
                    url = String.Format("http://www.bing.com/search?q={0}", searchterm);
                    break;
                // This entry starts an external handler and returns, so OpenURL is never called
                // for it.
                case "Skype":
                    url = String.Format("skype:{0}", searchterm);
                    ProcessStartInfo psi = new ProcessStartInfo();
                    psi.FileName = "skype:";
                    psi.Arguments = url;
                    psi.WindowStyle = ProcessWindowStyle.Maximized;
                    Process p = Process.Start(psi);
                    return;
                case "Wikipedia":
                    url = String.Format("http://en.wikipedia.org/wiki/Special:WhatLinksHere/{0}", searchterm);
                    break;
                case "Youtube":
                    url = String.Format("http://www.youtube.com/results?search_query={0}", searchterm);
                    break;
                case "Folgen Suche":
                    url = String.Format("http://www.google.co.jp/search?q={0}+%E3%82%A2%E3%83%8B%E3%83%A1%E7%85%A7%E4%BC%9A", searchterm);
                    break;
                case "Google (Deutschland)":
                    url = String.Format("http://www.google.de/search?hl=de&q={0}&btnI=I", searchterm);
                    break;
                case "Microsoft":
                    url = String.Format("http://www.bing.com/search?q={0}%20site:microsoft.com", searchterm);
                    break;
                case "Medien & Partner":
                    url = String.Format("http://www.bing.com/search?q={0}%20site:microsoft.com%20%E2%80%9C%20aar%20OR%20(aar%20%2Bdomain_suffix:microsoft.com)%20OR%20ms.aarpU%20OR%20mssearch.aarpU%20OR%20(aar%20%2Bdomain_suffix:live.com)%2F%E2%80%9D%20OR%20(site:msn.com%20%2Bexplorer%20%2BAbout)", searchterm);
                    break;
                default:
                    url = String.Format("http://www.google.com/search?hl=en&q={0}&btnI=I", searchterm);
                    break;
            }

            // Every branch except the one that returns leaves a non-empty URL here.
            _widget.OpenURL(url);
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // The engine is saved only on a button click; pressing Enter searches without
            // remembering the choice.
            this._widget.Settings.UserSettings["SelectedSearchEngine"].SetValue(this.EngineSelector.SelectedIndex);
            Search();
        }

        
    }
}
