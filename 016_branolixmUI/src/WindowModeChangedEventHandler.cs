/*
 * Event-handler delegate that receives the sender and a WindowModeChangedEventArgs instance.
 */
namespace branolix.m.UI {
	public delegate void WindowModeChangedEventHandler(object sender, WindowModeChangedEventArgs e);
}
