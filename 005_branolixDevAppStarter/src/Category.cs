namespace branolix.Dev.AppStarter
{
    /// <summary>
    /// A category the user made for apps and links, stored as "ID|Name|Icon".
    /// </summary>
    public class Category
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public string Icon { get; set; }
    }
}
