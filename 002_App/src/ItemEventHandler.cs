/*
 * Defines the callback shape for item events: a sender plus ItemEventArgs.
 */
namespace App {
    internal delegate void ItemEventHandler(object sender, ItemEventArgs e);
}
