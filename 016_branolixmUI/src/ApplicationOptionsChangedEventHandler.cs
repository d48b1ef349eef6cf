/*
 * Event-handler delegate that receives the sender and an ApplicationOptionsChangedEventArgs
 * instance.
 */
namespace branolix.m.UI {
	public delegate void ApplicationOptionsChangedEventHandler(object sender, ApplicationOptionsChangedEventArgs e);
}
