using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using System.Windows;

namespace branolix.m.Gui
{
    /// <summary>
    /// An application that is told the command line of a second start.
    /// </summary>
    public interface ISingleInstanceApp
    {
        bool SignalExternalCommandLineArgs(IList<string> args);
    }

    /// <summary>
    /// Lets one instance of a WPF application run per user: the first instance holds a named
    /// mutex and an IPC channel of the same name; a later instance hands its command line to the
    /// first one over that channel and is told to end.
    /// </summary>
    public static class SingleInstance<TApplication> where TApplication : Application, ISingleInstanceApp
    {
        private const string ServiceName = "SingleInstanceService";
        private static Mutex singleInstanceMutex;
        private static IChannel channel;

        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            string applicationIdentifier = uniqueName + "_" + Environment.UserName;
            bool first;
            singleInstanceMutex = new Mutex(true, applicationIdentifier, out first);
            try
            {
                if (first)
                {
                    channel = new IpcServerChannel(applicationIdentifier);
                    ChannelServices.RegisterChannel(channel, false);
                    RemotingServices.Marshal(new SingleInstanceService(), ServiceName);
                }
                else
                {
                    channel = new IpcClientChannel();
                    ChannelServices.RegisterChannel(channel, false);
                    var service = (SingleInstanceService)Activator.GetObject(typeof(SingleInstanceService),
                        string.Format("ipc://{0}/{1}", applicationIdentifier, ServiceName));
                    service.SignalFirstInstance(Environment.GetCommandLineArgs());
                }
            }
            catch (RemotingException)
            {
            }

            return first;
        }

        public static void Cleanup()
        {
            if (channel != null)
            {
                ChannelServices.UnregisterChannel(channel);
                channel = null;
            }

            if (singleInstanceMutex != null)
            {
                singleInstanceMutex.Close();
                singleInstanceMutex = null;
            }
        }
    }

    /// <summary>
    /// The first instance's remoting object; it passes the arguments of a later start to the
    /// running application on its dispatcher.
    /// </summary>
    internal class SingleInstanceService : MarshalByRefObject
    {
        public void SignalFirstInstance(IList<string> args)
        {
            Application application = Application.Current;
            if (application != null)
                application.Dispatcher.BeginInvoke((Action)(() => ((ISingleInstanceApp)application).SignalExternalCommandLineArgs(args)));
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
