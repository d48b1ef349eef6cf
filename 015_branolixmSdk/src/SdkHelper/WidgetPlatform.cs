namespace branolix.m.Sdk.SdkHelper
{
    /// <summary>
    /// A widget's link to the platform that runs it.
    /// </summary>
    public static class WidgetExtensions
    {
        public static WidgetPlatform GetPlatform(this Widget widget)
        {
            return new WidgetPlatform(widget);
        }

        public static string GetWidgetInstance(this Widget widget)
        {
            return widget.WidgetInstance;
        }

        /// <summary>
        /// The object that registers the widget's message types: the widget itself.
        /// </summary>
        public static object GetStarter(this Widget widget)
        {
            return widget;
        }
    }

    /// <summary>
    /// Registers a widget under its id when it is initialized; the id is the receiver of its
    /// message types. Nothing is held for it, so unregistering has nothing to release.
    /// </summary>
    public class WidgetPlatform
    {
        private readonly Widget widget;

        internal WidgetPlatform(Widget widget)
        {
            this.widget = widget;
        }

        public void RegisterWidget(string widgetId)
        {
            widget.WidgetID = widgetId;
        }

        public void UnregisterWidget()
        {
        }
    }
}
