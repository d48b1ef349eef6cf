/*
 * Shows the host application's running apps as a grid of buttons, a page at a time, leaving out
 * this control's own app and any entry with the ID "RunningApps". ShowApps wraps the host's
 * RunningApps collection in a filtered view. It then snapshots the unpaged result into
 * listOfAppProxy, works out the page size from the list's on-screen size, and adds a paging filter
 * that accepts items by their index in that snapshot. Collection changes, resizes and the next and
 * previous buttons rebuild or refresh this state, and app clicks are passed to the host as
 * messages.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using System.Collections.Specialized;
using System.Linq;
using branolix.m.AppLoader;
using branolix.m.Messages;

namespace branolix.RunningApps
{
    /// <summary>
    /// Interaction logic for UserControl1.xaml
    /// </summary>
    public partial class UserControl1 : UserControl
    {

        private Application OurApp;
        /// <summary>
        /// Created by ShowApps and null until then, so the handlers that refresh it either check
        /// for null or rely on ShowApps having run.
        /// </summary>
        private System.Windows.Data.CollectionViewSource ourCollectionView;
        private int currentPage = 0;
        private int totalPages = 0;
        /// <summary>
        /// Snapshot of the self-excluded but unpaged view; view_Filter uses an item's position here
        /// to decide which page it falls on.
        /// </summary>
        private List<AppProxy> listOfAppProxy;
        /// <summary>
        /// Starting value only, replaced by updateButtonsPerPage once the list has a size.
        /// </summary>
        private int buttonsPerPage=1*4; 

        public UserControl1(Application app)
        {
            this.InitializeComponent();
            OurApp = app;

            SizeChanged += UserControl1_SizeChanged;
            Loaded += UserControl1_Loaded;
        }

        void UserControl1_Loaded(object sender, RoutedEventArgs e)
        {
            // ActualWidth and ActualHeight are only meaningful after layout, so the page size is
            // first worked out here rather than in the constructor.
            updateButtonsPerPage();

            OurApp.SendQuery(Queries.RunningAppsList,true); //This is horrible and shouldn't work, but it works
        }

        void UserControl1_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            updateButtonsPerPage();
            if (ourCollectionView != null)
            {
                ourCollectionView.View.Refresh();
            }
        }

        /// <summary>
        /// Recomputes the page size from the list's current size, recounts pages and keeps the
        /// current page among them, so it must run after listOfAppProxy changes and after any resize.
        /// </summary>
        void updateButtonsPerPage()
        {
            int buttonWidth = 104*4;
            int buttonHeight = 89*4;
            int tempVertButttons;
            int tempHorButtons;
            int totalApps;

            // With 416 by 356 pixel cells, a 900 by 400 list gives 2 columns and 1 row, so 2
            // buttons per page; five apps then give 5 / 2 = 2 pages plus 1 for the remainder, so 3
            // pages.
            tempHorButtons = (int)(AppsList.ActualWidth / buttonWidth);
            tempVertButttons = (int)(AppsList.ActualHeight / buttonHeight);

            // Keeps at least one button per page so the division below never divides by zero on a
            // small or unlaid-out list.
            tempHorButtons = Math.Max(tempHorButtons, 1);
            tempVertButttons = Math.Max(tempVertButttons, 1);

            buttonsPerPage = tempHorButtons * tempVertButttons;
            totalApps = (listOfAppProxy == null) ? 0 : listOfAppProxy.Count;
            totalPages = totalApps / buttonsPerPage;

            if (totalApps % buttonsPerPage != 0)
            {
                totalPages += 1;
            }

            // When apps close or a resize fits more per page and pages disappear, the current page
            // is clamped to the last one, or to 0 when nothing is left.
            if (currentPage >= totalPages)
            {
                currentPage = Math.Max(totalPages - 1, 0); //If the current page is greater than the total it will lock
            }

            if (totalPages <= 1)
            {
                PreviousButton.Visibility = System.Windows.Visibility.Hidden;
                NextButton.Visibility = System.Windows.Visibility.Hidden;
            }
            else 
            {
                PreviousButton.Visibility = System.Windows.Visibility.Visible;
                NextButton.Visibility = System.Windows.Visibility.Visible; 
            }
            
        }


        public void ShowApps() {
            if (OurApp.RunningApps == null) {
                OurApp.SendQuery(Queries.RunningAppsList,true); //This is horrible and shouldn't work, but it works
                return;
            }
            ourCollectionView = new System.Windows.Data.CollectionViewSource();
            ourCollectionView.Source = OurApp.RunningApps;
            OurApp.RunningApps.CollectionChanged += RunningApps_CollectionChanged;

            ourCollectionView.Filter += ExcludeSelf_Filter;
            ourCollectionView.View.Refresh();

            // The paging filter is not attached yet, so this snapshot holds every visible app
            // rather than one page; page counts and indices depend on that.
            listOfAppProxy = ourCollectionView.View.Cast<AppProxy>().ToList();

            updateButtonsPerPage();
            
            ourCollectionView.Filter  += view_Filter;
            AppsList.DataContext = ourCollectionView;
        }

        void RunningApps_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Detaching the paging filter first lets the refresh produce the full list for the new
            // snapshot, and re-adding it afterwards pages the view again.
            ourCollectionView.Filter  -= view_Filter;
            ourCollectionView.View.Refresh();
            listOfAppProxy = ourCollectionView.View.Cast<AppProxy>().ToList();

            updateButtonsPerPage();

            ourCollectionView.Filter += view_Filter;
            ourCollectionView.View.Refresh();
        }

        void view_Filter(object sender, FilterEventArgs e)
        {
            int i;

            // Apps rejected by ExcludeSelf_Filter are missing from the snapshot, so IndexOf gives
            // -1, which fails the lower bound and keeps them hidden. With 4 per page, page 1
            // accepts indices 4 to 7.
            i = listOfAppProxy.IndexOf((AppProxy)e.Item); 

            if ((i >= (buttonsPerPage * currentPage)) && (i < (buttonsPerPage * (currentPage + 1))))
            {
		        e.Accepted = true;
            }
	        else
            {
		        e.Accepted = false;
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Pages run from 0 to totalPages - 1, so the last page ignores further clicks.
            if (currentPage < totalPages - 1)
            {
                currentPage += 1;
                ourCollectionView.View.Refresh();
            }

        }

        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            if (currentPage > 0)
            {
                currentPage -= 1;
                ourCollectionView.View.Refresh();
            }

        }

        private void btnApp_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void btnCloseApp_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true; //Prevent the surrounding app button from handling the click
            AppProxy clicked;
            // The close button's DataContext is the AppProxy bound to its template, which
            // identifies the app to close.
            clicked = (e.Source as Button).DataContext as AppProxy; 
            OurApp.SendMessage(MessageTypes.ViewEvent, "CloseRunningApp", "", clicked, true, null); //Name of close button is "btnCloseApp"
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            AppProxy clicked;
            clicked = (e.Source as FrameworkElement).DataContext as AppProxy; 
            OurApp.SendMessage(MessageTypes.Event, "ShowRunningApp", "", clicked, false, null);

            
        }

        private void ExcludeSelf_Filter(object o, FilterEventArgs e)
        {
            if ((e.Item as AppProxy).ApplicationID != "RunningApps" && (e.Item as AppProxy).ApplicationID != OurApp.ApplicationID)
            {
                e.Accepted = true;
            } else
            {
                e.Accepted = false;
            }
        }
    }
}
