/*
 * Edits the category list that UserControl1 shares and saves it after each change; removing a
 * category also drops its groups from AppStarter.CategorizedApps and saves the favourites.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace branolix.Dev.AppStarter
{
    /// <summary>
    /// Adds and removes the user's categories; a removed category takes its favourites along.
    /// </summary>
    public partial class ucEditCategories : UserControl
    {
        public ucEditCategories()
        {
            InitializeComponent();
            lbCategories.ItemsSource = UserControl1.Categories;
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(tbName.Text))
                return;
            // A GUID gives the category an ID of its own, so favourites stored under it stay apart
            // even when two categories share a name.
            UserControl1.Categories.Add(new Category { ID = Guid.NewGuid().ToString(), Name = tbName.Text, Icon = string.Empty });
            UserControl1.SaveCategories();
            tbName.Text = string.Empty;
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            var category = lbCategories.SelectedItem as Category;
            if (category == null)
                return;
            UserControl1.Categories.Remove(category);
            UserControl1.SaveCategories();
            // ToList copies the matches first, since removing from the collection while
            // enumerating it would throw.
            foreach (var data in AppStarter.CategorizedApps.Where(c => c.ID == category.ID).ToList())
                AppStarter.CategorizedApps.Remove(data);
            UserControl1.appStarter.SaveMyFavorites();
        }
    }
}
