using System;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

namespace branolix.Common.Gui
{
		/// <summary>
		/// Provides means to ensure that only a single instance of an application is running.
		/// </summary>
		public class SingleInstance
		{
				/// <summary>
				/// Created already owned by this process; only the first instance should hold it
				/// until ReleaseMutex is called.
				/// </summary>
				private Mutex mutex;
				private IChannel channel;
				private bool first;

				/// <summary>
				/// Detects if it is the first
				/// instance of the application and registers the IPC objects.
				/// </summary>
				/// <param name="form">The form that is notified when another instance is started.</param>
				/// <param name="args">The command line arguments for the instance.</param>
				public SingleInstance(ISingleInstanceForm form, string[] args)
				{
						// Any failure, such as a channel that cannot be registered or a running
						// instance that does not answer, is swallowed, so First keeps whatever
						// value it had when the failure occurred.
						try
						{
								// This is set before anything else so that the form can reach this
								// object even if a later step throws.
								form.SingleInstance = this;
								// Create a mutex with a unique name for this application.
								string strUniqueName = Application.ProductName + "_" + Environment.UserName;
								// The name joins the product name and the user name, so separate
								// users can each run their own copy.
								mutex = new Mutex(true, strUniqueName, out first);
								// Another process created the mutex first, so this one waits up to
								// one second in case that process is shutting down and releases
								// it.
								if (first == false)
										// It may take a while before the first instance releases this.
										// One left by a crashed instance is abandoned: WaitOne then takes it over, throwing.
										try { first = mutex.WaitOne(1000, false); } catch (AbandonedMutexException) { first = true; }
								// Name of the remoting object.
								string strWorkerName = "SingleInstanceWorker";
								// Create a URI for connecting to the remoting object.
								string strURI = string.Format("ipc://{0}/{1}", strUniqueName, strWorkerName);
								// The server channel takes the same name as the mutex, so its URI
								// matches the one a later instance builds.
								if (first)
								{
										// Connect the instance channel with the object
										// that provides the remoting service.
										// Same parameters as when creating the client channel.
										channel = new IpcServerChannel(strUniqueName);
										// Register the channel.
										ChannelServices.RegisterChannel(channel, false);
										// Register the remoting service.
										RemotingConfiguration.RegisterWellKnownServiceType
										(
												typeof(IpcObject),
												strWorkerName,
												WellKnownObjectMode.Singleton
										);
										// Create an instance of the remoting object.
										IpcObject obj = new IpcObject(new NewInstanceHandler(form.SecondInstanceStarted));
										// Publishes this particular object under the worker name,
										// so client calls reach the handler of the form instead of
										// a new default object.
										ObjRef objref = RemotingServices.Marshal(obj, strWorkerName);
								}
								else
								{
										// Create a new channel.
										channel = new IpcClientChannel();
										// Register the new channel.
										ChannelServices.RegisterChannel(channel, false);
										// Attempt to connect to an existing instance
										// of this application using the given URI.
										IpcObject obj = Activator.GetObject(typeof(IpcObject), strURI) as IpcObject;
										// Signal to the first instance that a new instance was created,
										// and send the command line arguments of this instance.
										obj.SignalNewInstance(args);
								}
						}
						catch
						{
						}
				}
				/// <summary>
				/// Indicates if the application can initialize (if it's the only application that's running) or not.
				/// </summary>
				public bool First
				{
						// When true, the application should start; when false, the arguments have
						// already gone to the running copy and this copy should exit.
						get { return first; }
				}
				/// <summary>
				/// Releases the reference to the mutex.
				/// </summary>
				public void ReleaseMutex()
				{
						// Call this only when First is true; a process that does not own the mutex
						// gets an ApplicationException.
						mutex.ReleaseMutex();
				}
		}
}
