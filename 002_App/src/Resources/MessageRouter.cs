/*
 * Routes messages and queries that arrive through the shell's message service to handler methods,
 * and sends answers back to whoever asked. RegisterHandlers binds each message or query name to a
 * worker through Register and AddWorker. These store entries on the shared MessageService and skip
 * exact duplicates. Query workers read shell state from MainWindow and answer the sender through
 * Reply; subscribe queries also record the sender in QueryReceivers, so ForwardToReceivers can
 * push later updates to each subscriber. Message workers act on the app manager, work area,
 * notifications, widgets, license dialog and user interface, and some of them send follow-up
 * messages of their own.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using branolix.m.Applications;
using branolix.m.Messages;
using branolix.m.Sdk;
using branolix.m.Common;
using branolix.m.UI;
using branolix.m.AppLoader;
using branolix.LicenseManager;

namespace App.Resources
{
	/// <summary>
	/// Registers the message workers of the shell and routes messages and queries.
	/// </summary>
	public class MessageRouter
	{

		#region Constructor
		/// <summary>
		/// Requires a non-null window and takes the window's message service at this point, so
		/// MainWindow.MessageService must already be set when the router is built. The subscriber
		/// list starts empty.
		/// </summary>
		public MessageRouter(MainWindow mainWindow)
		{
			if (mainWindow == null)
				throw new ArgumentNullException();

			this.MainWindow = mainWindow;
			this.MessageService = mainWindow.MessageService;
			this.QueryReceivers = new SafeList<KeyValuePair<string, Queries>>();
		}
		#endregion

		#region Private Const (String)
		/// <summary>
		/// Source name stamped on every message this router sends. It is also the receiver name
		/// under which Register stores every worker, so Unregister must pass it to remove those
		/// workers.
		/// </summary>
		private const string SOURCE = "branolix.FrontFace.Core";
		private const string SearchUrlFormat = "http://www.google.com/search?q={0}";
		#endregion


		#region Fields
		private MessageService messageService;
		private MainWindow mainWindow;
		/// <summary>
		/// Pairs of receiver name and query kind. One receiver may appear under several query
		/// kinds, but AddQueryReceiver keeps each exact pair only once.
		/// </summary>
		private SafeList<KeyValuePair<string, Queries>> queryReceivers;
		#endregion

		#region Properties
		public MessageService MessageService
		{
			get { return messageService; }
			set { messageService = value; }
		}

		public MainWindow MainWindow
		{
			get { return mainWindow; }
			set { mainWindow = value; }
		}

		public SafeList<KeyValuePair<string, Queries>> QueryReceivers
		{
			get { return queryReceivers; }
			set { queryReceivers = value; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Registers the message workers.
		/// </summary>
		public void RegisterHandlers()
		{
			// Enum-based names are registered by their ToString text, so senders must use the same
			// member names for dispatch to match.
			Register(MessageTypes.OpenApp, OpenApp);
			Register(MessageTypes.ActivateApp, ActivateApp);
			Register(MessageTypes.StartApp, StartApp);
			Register(MessageTypes.CloseApp, CloseApp);
			Register(MessageTypes.CloseAllApps, CloseAllApps);
			Register(MessageTypes.WorkArea, SetWorkArea);
			Register(MessageTypes.ResetWorkArea, ResetWorkArea);
			Register(MessageTypes.UserNotification, ShowNotification);
			Register(MessageTypes.Search, Search);
			// These names come from decoded strings and are stored exactly like the enum-based
			// names above.
			Register(StringDecoder.Decode(2744), ClearNotifications);
			Register(StringDecoder.Decode(2787), PreloadApp);
			Register(StringDecoder.Decode(2802), HandleExitHook);
			Register(StringDecoder.Decode(2835), HandleWidgetRefresh);
			Register(StringDecoder.Decode(2860), HandleWidgetUpdate);
			Register(StringDecoder.Decode(2891), HandleWidgetAdd);
			Register(StringDecoder.Decode(2924), HandleUserInterfaceMessage);
			Register(StringDecoder.Decode(2953), HandleUserInterfaceCommand);
			Register(StringDecoder.Decode(2992), ShowLicense);

			#region QueryMethods
			// Query workers go into the same registered list as message workers, and only the name
			// tells them apart.
			Register(Queries.ActiveAppInfo, SendActiveAppInfo);
			Register(Queries.ActiveApp, SendActiveApp);
			Register(Queries.SubscribeActiveAppInfo, SubscribeActiveAppInfo);
			Register(Queries.SubscribeActiveApp, SubscribeActiveApp);
			Register(Queries.SystemState, SendSystemState);
			Register(Queries.AppData, HandleAppData);
			Register(Queries.AppList, SendAppList);
			Register(Queries.AppCommand, HandleAppCommand);
			Register(Queries.AppSettings, HandleAppSettings);
			Register(Queries.AppState, HandleAppState);
			Register(Queries.ProductVersion, SendProductVersion);
			Register(Queries.DisplayInfo, SendDisplayInfo);
			Register(Queries.LicenseInfo, SendLicenseInfo);
			Register(Queries.AppInfos, SendAppInfos);
			Register(StringDecoder.Decode(3019), SendWidgetManager);
			Register(Queries.WidgetHost, SendWidgetHost);
			Register(Queries.Notifications, SendNotifications);
			Register(StringDecoder.Decode(3052), SendAllAppInfos);
			Register(StringDecoder.Decode(3097), SendAllWidgetInfos);
			Register(StringDecoder.Decode(3132), SendUserInterfaceLayout);
			Register(StringDecoder.Decode(3147), SendSystemInfo);
			Register(StringDecoder.Decode(3170), RefreshAppStatus);
			#endregion
		}

		/// <summary>
		/// Converts the enum member to its name, so enum-based and string-based registrations share
		/// one key space; for example Queries.AppList is stored under the name "AppList".
		/// </summary>
		public void Register(Queries queryType, MessageWorker worker)
		{
			Register(queryType.ToString(), worker);
		}

		public void Register(MessageTypes messageType, MessageWorker worker)
		{
			Register(messageType.ToString(), worker);
		}

		public void Register(string messageName, MessageWorker worker)
		{
			AddWorker(messageName, worker, SOURCE);
		}

		/// <summary>
		/// Appends a registration only when no entry with the same name, receiver and worker
		/// delegate exists, so calling RegisterHandlers a second time adds nothing. Delegate ==
		/// compares both target and method, so the same method bound to a different router instance
		/// counts as a new worker.
		/// </summary>
		public void AddWorker(string messageName, MessageWorker worker, string receiver)
		{
			MessageType registeredmethod = null;

			MessageType messageType = new MessageType();
			messageType.Name = messageName;
			messageType.Receiver = receiver;
			messageType.MessageWorker = worker;

			registeredmethod = MessageService.RegisteredMessageTypes.Find(t => t.Name == messageType.Name
																			   && t.Receiver == messageType.Receiver
																			   && t.MessageWorker == messageType.MessageWorker);

			if (registeredmethod == null)
			{
				MessageService.RegisteredMessageTypes.Add(messageType);
			}
		}

		/// <summary>
		/// Removes the first entry that matches all three values. When nothing matches, the call
		/// does nothing.
		/// </summary>
		public void Unregister(string messageName, MessageWorker worker, string receiver)
		{
			MessageType registeredmethod = null;

			registeredmethod = MessageService.RegisteredMessageTypes.Find(t => t.Name == messageName
																			   && t.Receiver == receiver
																			   && t.MessageWorker == worker);

			if (registeredmethod != null)
			{
				MessageService.RegisteredMessageTypes.Remove(registeredmethod);
			}
		}

		/// <summary>
		/// Sends the data to every receiver that subscribed to the query.
		/// </summary>
		/// <param name="data">The data to send.</param>
		/// <param name="queryType">The type of the query.</param>
		public void ForwardToReceivers(object data, Queries queryType)
		{
			// Builds a separate response for each subscriber of this query kind and names it after
			// the query, so it looks like a direct reply to that query. When the kind has no
			// subscribers, nothing is sent.
			foreach (KeyValuePair<string, Queries> queryReceiver in QueryReceivers)
			{
				if (queryReceiver.Value == queryType)
				{
					Message message = new Message();
					message.Name = queryType.ToString();
					message.Data = data;
					message.Destination = queryReceiver.Key;
					message.Source = SOURCE;
					message.Type = MessageTypes.Response.ToString();
					MessageService.SendMessage(message, false);
				}
			}
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Sends an answer with the data back to the sender of the message.
		/// </summary>
		/// <param name="receivedMessage">The received message.</param>
		/// <param name="data">The data to send.</param>
		private void Reply(Message receivedMessage, object data)
		{
			// Copies the request's name and sends the answer to the request's Source, so the
			// sender can match the reply to its request by name.
			Message message = new Message();
			message.Name = receivedMessage.Name;
			message.Data = data;
			message.Destination = receivedMessage.Source;
			message.Source = SOURCE;
			message.Type = MessageTypes.Response.ToString();
			MessageService.SendMessage(message, false);
		}

		/// <summary>
		/// Adds a receiver for a query unless it is already registered.
		/// </summary>
		/// <param name="receiver">The name of the receiver.</param>
		/// <param name="queryType">The type of the query.</param>
		private void AddQueryReceiver(string receiver, Queries queryType)
		{
			// Scans the list for an existing pair and returns early on a repeat subscription, so a
			// receiver that subscribes twice still gets one copy per forwarded update.
			foreach (KeyValuePair<string, Queries> queryReceiver in QueryReceivers)
			{
				if (queryReceiver.Key == receiver && queryReceiver.Value == queryType)
				{
					return;
				}
			}

			QueryReceivers.Add(new KeyValuePair<string, Queries>(receiver, queryType));
		}
		#endregion

		#region QUERIES

		/// <summary>
		/// Replies with the shared singleton list itself, not an entry taken from the app manager.
		/// </summary>
		private void SendAllAppInfos(Message message)
		{
			Reply(message, AppInfoList.Instance);
		}

		private void SendAllWidgetInfos(Message message)
		{
			Reply(message, WidgetInfoList.Instance);
		}

		/// <summary>
		/// Sends the info of the active app.
		/// </summary>
		/// <param name="message">The message.</param>
		private void SendActiveAppInfo(Message message)
		{
			// Each guard returns without replying, so the requester gets no answer at all when
			// there is no app manager, no app, or an active index out of range. For example,
			// ActiveAppIndex -1 with three apps fails the range check.
			if (MainWindow.AppManager == null)
			{
				return;
			}

			if (MainWindow.AppManager.Apps.Count == 0)
			{
				return;
			}

			if (MainWindow.AppManager.ActiveAppIndex < 0 || MainWindow.AppManager.ActiveAppIndex >= MainWindow.AppManager.Apps.Count)
			{
				return;
			}

			// A null app at a valid active index also produces no reply.
			if (MainWindow.AppManager.Apps[MainWindow.AppManager.ActiveAppIndex] != null)
			{
				Reply(message, MainWindow.AppManager.Apps[MainWindow.AppManager.ActiveAppIndex].AppInfo);
			}
		}

		/// <summary>
		/// Sends the active app.
		/// </summary>
		/// <param name="message">The message.</param>
		private void SendActiveApp(Message message)
		{
			// Has the same guards as SendActiveAppInfo but no null check on the slot, so a null
			// app at the active index is sent back as null data.
			if (MainWindow.AppManager == null)
			{
				return;
			}

			if (MainWindow.AppManager.Apps.Count == 0)
			{
				return;
			}

			if (MainWindow.AppManager.ActiveAppIndex < 0 || MainWindow.AppManager.ActiveAppIndex >= MainWindow.AppManager.Apps.Count)
			{
				return;
			}

			Reply(message, MainWindow.AppManager.Apps[MainWindow.AppManager.ActiveAppIndex]);
		}

		/// <summary>
		/// Records the sender before answering, so it gets the current value now and later updates
		/// through ForwardToReceivers. If the active app cannot be resolved, the sender stays
		/// subscribed but gets no immediate reply.
		/// </summary>
		private void SubscribeActiveAppInfo(Message message)
		{
			AddQueryReceiver(message.Source, Queries.ActiveAppInfo);
			SendActiveAppInfo(message);
		}

		private void SubscribeActiveApp(Message message)
		{
			AddQueryReceiver(message.Source, Queries.ActiveApp);
			SendActiveApp(message);
		}

		/// <summary>
		/// Sends the current state as its name text, not as the enum value.
		/// </summary>
		private void SendSystemState(Message message)
		{
			Reply(message, SystemState.Current.ToString());
		}

		private void HandleAppData(Message message)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Unlike the active-app queries, this does not check AppManager for null before reading
		/// Apps.
		/// </summary>
		private void SendAppList(Message message)
		{
			Reply(message, MainWindow.AppManager.Apps);
		}

		private void HandleAppCommand(Message message)
		{
			throw new NotSupportedException();
		}

		private void HandleAppSettings(Message message)
		{
			throw new NotSupportedException();
		}

		private void HandleAppState(Message message)
		{
			throw new NotSupportedException();
		}

		private void SendLicenseInfo(Message message)
		{
			Reply(message, LicenseInfo.Current);
		}

		/// <summary>
		/// Answers the version query with the edition's name text.
		/// </summary>
		private void SendProductVersion(Message message)
		{
			Reply(message, ProductInfo.Edition.ToString());
		}

		private void SendDisplayInfo(Message message)
		{
			Reply(message, MainWindow.DisplayInfo);
		}

		private void SendWidgetHost(Message message)
		{
			Reply(message, MainWindow.WidgetHost);
		}

		/// <summary>
		/// Reads Host.UserInterface without the null check that the user interface message handlers
		/// perform.
		/// </summary>
		private void SendUserInterfaceLayout(Message message)
		{
			Reply(message, MainWindow.Host.UserInterface.Layout);
		}

		/// <summary>
		/// Triggers a refresh on the window and sends no reply.
		/// </summary>
		private void RefreshAppStatus(Message message)
		{
			MainWindow.RefreshAppStatus();
		}

		private void SendAppInfos(Message message)
		{
			Reply(message, MainWindow.AppManager.AppInfos);
		}

		private void SendWidgetManager(Message message)
		{
			Reply(message, MainWindow.WidgetHost.WidgetManager);
		}

		private void SendSystemInfo(Message message)
		{
			Reply(message, SystemInfo.Current);
		}
		#endregion

		#region Private Methods Messages

		/// <summary>
		/// Sets the work area to the rectangle in the message.
		/// </summary>
		/// <param name="message">The message.</param>
		private void SetWorkArea(Message message)
		{
			// Only a boxed Rect is accepted, and any other data is ignored. The int casts truncate
			// toward zero, so X 10.7 becomes 10 and Width 1919.9 becomes 1919.
			Rect rect;

			if (message.Data is Rect)
			{
				rect = (Rect)message.Data;
				NativeMethods.SetWorkArea((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
			}
		}

		private void ResetWorkArea(Message message)
		{
			NativeMethods.ResetWorkArea();
		}

		/// <summary>
		/// Activates the app in the message or the default app.
		/// </summary>
		/// <param name="message">The message.</param>
		[STAThread]
		private void ActivateApp(Message message)
		{
			// With data, activates that app. The second argument is false only when the message
			// name equals one particular decoded name and true for any other name. Data that is
			// not an AppProxy reaches Activate as null through the as cast. Without data, the
			// default app is activated.
			bool filterArgument = false;

			if (message.Data != null)
			{
				filterArgument = !string.Equals(message.Name, StringDecoder.Decode(3185));
				MainWindow.AppManager.Activate(message.Data as AppProxy, filterArgument);
				return;
			}

			MainWindow.AppManager.ActivateDefaultApp();
		}

		[STAThread]
		private void StartApp(Message message)
		{
			// Data that is not an AppProxy becomes null through the as cast before Show is called.
			MainWindow.AppManager.Show(message.Data as AppProxy, true);
		}

		[STAThread]
		private void CloseApp(Message message)
		{
			// Ignores the message contents and closes whichever app is active.
			MainWindow.AppManager.CloseActiveApp();
		}

		[STAThread]
		private void CloseAllApps(Message message)
		{
			MainWindow.AppManager.CloseAllApps();
		}

		/// <summary>
		/// Opens the app named in the message and creates it if necessary.
		/// </summary>
		/// <param name="message">The message.</param>
		[STAThread]
		private void OpenApp(Message message)
		{
			// Reuses an existing proxy found by the message name. Only when none exists does it
			// look up the app info and create a proxy, passing the message data, which may first
			// be rewritten. Either way, the resulting proxy is shown.
			AppProxy activeApp = null;
			AppInfo info = null;
			string settingValue = null;
			string firstExtraValue = null;
			string secondExtraValue = null;

			activeApp = MainWindow.AppManager.GetAppProxy(message.Name);

			if (activeApp == null)
			{
				info = MainWindow.AppManager.AppInfos.Find(message.Name);

				// Only for this one app name is the incoming data wrapped in fixed text together
				// with a setting value; a boolean setting picks between the two forms.
				if (string.Equals(message.Name, StringDecoder.Decode(3196)))
				{
					settingValue = MainWindow.Host.UserInterface.Settings.GetSetting(StringDecoder.Decode(3235)).Value.GetValue<string>(StringDecoder.Decode(3274));

					// When the boolean setting is false, only settingValue is added. When it is
					// true, the two extra settings are included as well.
					if (!MainWindow.Host.UserInterface.Settings.GetSetting(StringDecoder.Decode(3343)).Value.GetValue<bool>(false))
					{
						message.Data = string.Concat(StringDecoder.Decode(3394), message.Data, StringDecoder.Decode(3415), settingValue, StringDecoder.Decode(423));
					}
					else
					{
						firstExtraValue = MainWindow.Host.UserInterface.Settings.GetSetting(StringDecoder.Decode(3436)).Value.GetValue<string>(string.Empty);
						secondExtraValue = MainWindow.Host.UserInterface.Settings.GetSetting(StringDecoder.Decode(3477)).Value.GetValue<string>(string.Empty);

						// When the first extra value is null, the data is passed to CreateAppProxy
						// unchanged.
						if (firstExtraValue != null)
						{
							message.Data = string.Concat(StringDecoder.Decode(3394), message.Data, StringDecoder.Decode(3532), firstExtraValue, StringDecoder.Decode(3543), secondExtraValue, StringDecoder.Decode(3562), settingValue, StringDecoder.Decode(423));
						}
					}
				}

				// info comes from Find and may be null when no app info has this name.
				activeApp = MainWindow.AppManager.CreateAppProxy(info, message.Data);
			}

			// Show is skipped when neither an existing nor a newly created proxy is available.
			if (activeApp != null)
			{
				MainWindow.AppManager.Show(activeApp, true);
			}
		}

		/// <summary>
		/// Creates the app named in the message without showing it.
		/// </summary>
		/// <param name="message">The message.</param>
		[STAThread]
		private void PreloadApp(Message message)
		{
			// Uses the same lookup as OpenApp, but without the data rewrite and without Show, so a
			// created proxy stays hidden. If a proxy already exists, nothing happens.
			AppProxy activeApp = null;
			AppInfo info = null;

			activeApp = MainWindow.AppManager.GetAppProxy(message.Name);

			if (activeApp == null)
			{
				info = MainWindow.AppManager.AppInfos.Find(message.Name);
				activeApp = MainWindow.AppManager.CreateAppProxy(info, message.Data);
			}
		}

		private void ShowNotification(Message message)
		{
			// Data that is not a UserNotification is passed on as null through the as cast.
			MainWindow.NotificationArea.Notifications.Show(message.Data as UserNotification);
		}

		private void SendNotifications(Message message)
		{
			Reply(message, MainWindow.NotificationArea.Notifications);
		}

		private void ClearNotifications(Message message)
		{
			// Removes every notification, whatever the message contains.
			MainWindow.NotificationArea.Remove(NotificationFilters.All);
		}

		/// <summary>
		/// Sends an open message for the search app with the search text.
		/// </summary>
		/// <param name="message">The message.</param>
		private void Search(Message message)
		{
			// Does not open an app directly. It posts an OpenApp message back to this router, with
			// source and destination both SOURCE, using the same name that OpenApp checks for.
			// That message therefore goes through OpenApp's settings-based rewrite. The search
			// text is taken from message.Name; Data only decides whether an extra suffix is added.
			Message searchMessage = new Message();
			searchMessage.Type = MessageTypes.OpenApp.ToString();
			searchMessage.Source = SOURCE;
			searchMessage.Destination = SOURCE;
			searchMessage.Name = StringDecoder.Decode(3196);
			searchMessage.Data = string.Concat(StringDecoder.Decode(3585), message.Name, StringDecoder.Decode(3598));

			if (string.Equals(message.Data as string, StringDecoder.Decode(3603)))
			{
				searchMessage.Data = string.Concat(searchMessage.Data, StringDecoder.Decode(3616));
			}

			MainWindow.MessageService.SendMessage(searchMessage, false);
		}

		/// <summary>
		/// Reloads the apps and the widgets.
		/// </summary>
		/// <param name="message">The message.</param>
		[STAThread]
		public void HandleWidgetAdd(Message message)
		{
			// Reloads and then refreshes the app infos first, then does the same for the widgets.
			MainWindow.AppManager.AppInfos.Reload();
			MainWindow.AppManager.AppInfos.Refresh();
			MainWindow.WidgetHost.WidgetManager.Reload();
			MainWindow.WidgetHost.WidgetManager.Refresh();
		}

		/// <summary>
		/// Closes and removes the app named in the message.
		/// </summary>
		/// <param name="message">The message.</param>
		[STAThread]
		public void HandleWidgetRefresh(Message message)
		{
			AppInfo info = null;
			AppProxy activeApp = null;
			Message removeMessage = null;

			// Does nothing unless an app info with the message name exists. The steps are: close a
			// running proxy, drop the entry from the shared AppInfoList, send a removal notice,
			// delete the app folder, then reload and refresh the infos.
			info = MainWindow.AppManager.AppInfos.Find(message.Name);

			if (info != null)
			{
				activeApp = MainWindow.AppManager.GetAppProxy(message.Name);

				if (activeApp != null)
				{
					MainWindow.AppManager.Close(activeApp);
				}

				// Looks the entry up again in the AppInfoList singleton and removes that entry.
				AppInfoList.Instance.Remove(AppInfoList.Instance.Find(message.Name));

				removeMessage = new Message();
				// The notice is marked as not needing a response, and it is sent with true where
				// replies pass false.
				removeMessage.NeedsResponse = false;
				removeMessage.Type = StringDecoder.Decode(3645);
				removeMessage.Destination = StringDecoder.Decode(3668);
				removeMessage.Name = StringDecoder.Decode(3707);
				removeMessage.Data = message.Name;
				MainWindow.MessageService.SendMessage(removeMessage, true);

				if (Directory.Exists(info.Path))
				{
					// Deletes the folder recursively. Directory.Delete throws when a file is
					// locked or access is denied, and the exception then skips the reload below.
					Directory.Delete(info.Path, true);
				}

				MainWindow.AppManager.AppInfos.Reload();
				MainWindow.AppManager.AppInfos.Refresh();
			}
		}

		/// <summary>
		/// Removes the widget named in the message.
		/// </summary>
		/// <param name="message">The message.</param>
		[STAThread]
		public void HandleWidgetUpdate(Message message)
		{
			WidgetInfo info = null;
			Message removeMessage = null;

			// Widget counterpart of HandleWidgetRefresh. Here the removal notice is sent before
			// the list entry is removed, and no running instance is closed first.
			info = MainWindow.WidgetHost.WidgetManager.Find(message.Name);

			if (info != null)
			{
				removeMessage = new Message();
				removeMessage.NeedsResponse = false;
				removeMessage.Destination = StringDecoder.Decode(3726);
				removeMessage.Type = StringDecoder.Decode(3645);
				removeMessage.Name = StringDecoder.Decode(3753);
				removeMessage.Data = message.Name;
				MainWindow.MessageService.SendMessage(removeMessage, true);

				WidgetInfoList.Instance.Remove(WidgetInfoList.Instance.Find(message.Name));

				if (Directory.Exists(info.Path))
				{
					Directory.Delete(info.Path, true);
				}

				MainWindow.WidgetHost.WidgetManager.Reload();
				MainWindow.WidgetHost.WidgetManager.Refresh();
			}
		}

		/// <summary>
		/// Shuts the application down.
		/// </summary>
		/// <param name="message">The message.</param>
		[STAThread]
		public void HandleExitHook(Message message)
		{
			// The Exit handler is attached before Shutdown is requested, so it is in place when
			// Exit is raised and the process is started while the application ends.
			Application application = Application.Current;
			application.Exit += (sender, e) => Process.Start(StringDecoder.Decode(3778));
			Application.Current.Shutdown();
		}

		private void HandleUserInterfaceMessage(Message message)
		{
			MessageEventArgs eventArgs = null;

			// Forwards the whole message unchanged to the user interface. When there is no user
			// interface, the message is dropped.
			if (MainWindow.Host.UserInterface != null)
			{
				UserInterface userInterface = MainWindow.Host.UserInterface;
				eventArgs = new MessageEventArgs();
				eventArgs.Message = message;
				userInterface.OnMessageReceived(eventArgs);
			}
		}

		private void HandleUserInterfaceCommand(Message message)
		{
			MessageEventArgs eventArgs = null;

			// Raises the same OnMessageReceived event as HandleUserInterfaceMessage, with the
			// message unchanged.
			if (MainWindow.Host.UserInterface != null)
			{
				UserInterface userInterface = MainWindow.Host.UserInterface;
				eventArgs = new MessageEventArgs();
				eventArgs.Message = message;
				userInterface.OnMessageReceived(eventArgs);
			}
		}

		[STAThread]
		private void ShowLicense(Message message)
		{
			LicenseManager licenseManager = null;

			// Uses the license manager singleton and shows no dialog when it is null. Both dialog
			// flags are passed as false.
			licenseManager = LicenseManager.Instance;

			if (licenseManager != null)
			{
				licenseManager.ShowDialog(false, false);
			}
		}
		#endregion
	}
}
