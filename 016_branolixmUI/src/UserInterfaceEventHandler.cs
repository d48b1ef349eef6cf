/*
 * Event-handler delegate that receives the sender and a UserInterfaceEventArgs instance.
 */
namespace branolix.m.UI {
	public delegate void UserInterfaceEventHandler(object sender, UserInterfaceEventArgs e);
}
