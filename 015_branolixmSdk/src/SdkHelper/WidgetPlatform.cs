using System.Collections.Generic;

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
    /// Keeps the list of running widget instances: a widget registers under its id when it is
    /// initialized and leaves the list when it is disposed.
    /// </summary>
    public class WidgetPlatform
    {
        private static readonly List<Widget> runningWidgets = new List<Widget>();
        private readonly Widget widget;

        internal WidgetPlatform(Widget widget)
        {
            this.widget = widget;
        }

        public void RegisterWidget(string widgetId)
        {
            widget.WidgetID = widgetId;
            lock (runningWidgets)
                if (!runningWidgets.Contains(widget))
                    runningWidgets.Add(widget);
        }

        public void UnregisterWidget()
        {
            lock (runningWidgets)
                runningWidgets.Remove(widget);
        }
    }
}
