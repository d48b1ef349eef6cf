using System.Windows.Media;

namespace branolix.Dev.AppStarter
{
    /// <summary>
    /// An entry of the launcher's Windows menus: a link, a folder or the way back.
    /// </summary>
    public abstract class MenuItem
    {
        protected string name;
        protected ImageSource icon;

        public string Name
        {
            get { return name; }
        }

        public abstract ImageSource Icon { get; }

        public MenuType Type { get; set; }

        public bool ShowAddButton { get; set; }
    }
}
