/*
 * Builds a user control and fetches three values from the host through queries. GetUserInterface
 * creates the control once and sends the queries. App_Result stores each reply in a static field,
 * chosen by matching the query string. Once the control exists and all three fields are set, it
 * runs the control's load handler.
 */
namespace branolix.Market
{
    using branolix.m.Applications;
    using branolix.m.Messages;using System;
    using System.Windows;
    using Support;

    public class Application : branolix.m.Sdk.App
    {
        UserControl1 userInterface;
        public static AppRepository AppRepository;
        public static WidgetRepository WidgetRepository;
        public static string FrontFaceVersion;

        public Application()
        {
            this.Result += new QueryEventHandler(this.App_Result);
        }

        /// <summary>
        /// Replies can arrive in any order. The readiness check runs after every reply, so the load
        /// handler runs on the reply that completes the set.
        /// </summary>
        void App_Result(object sender, QueryEventArgs e)
        {
            if (e.Query == Queries.AppRepository.ToString())
            {
                AppRepository = e.Result as AppRepository;
            }
            else if (e.Query == StringDecoder.Decode(1))
            {
                WidgetRepository = e.Result as WidgetRepository;
            }
            else if (e.Query == StringDecoder.Decode(34))
            {
                FrontFaceVersion = (e.Result as Version).ToString(3);
            }

            if (userInterface != null && AppRepository != null && WidgetRepository != null && FrontFaceVersion != null)
            {
                userInterface.UserControl1_Loaded(null, null);
            }
        }

        public override void Main(object args)
        {

        }

        public override FrameworkElement GetUserInterface()
        {
            // The control is created before the queries are sent, so userInterface is already
            // non-null when replies reach the readiness check.
            if (userInterface == null)
            {
                userInterface = new UserControl1(this);
                this.SendQuery(Queries.AppRepository, true);
                this.SendQuery(StringDecoder.Decode(1), true);
                this.SendQuery(StringDecoder.Decode(34), true);
            }

            return userInterface;
        }
    }
}
