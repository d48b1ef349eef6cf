/*
 * Exposes the widget to the host SDK and builds its user control lazily. The first
 * GetUserInterface call creates a UserControl1 bound to this widget, and later calls return that
 * same cached instance.
 */
using branolix.m.Sdk;
using Exporter;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

[assembly: AppType("Widget")]

namespace branolix.Widget.WindowsRun
{
    public class Widget : branolix.m.Sdk.Widget
    {
        UserControl1 UI;

        public Widget()
        {

        }

        #region Methods

        public override FrameworkElement GetUserInterface()
        {
            try
            {
                if (UI == null)
                    UI = new UserControl1(this);

                return UI;
            }
            catch (Exception e)
            {
                ErrorReporter.Error(e, this);
                throw;
            }
        }

        #endregion
    }
}
