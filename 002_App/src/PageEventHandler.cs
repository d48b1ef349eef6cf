/*
 * Declares the signature that page event handlers must match, receiving the sender and a
 * PageEventArgs.
 */
namespace App
{
    internal delegate void PageEventHandler(object sender, PageEventArgs e);
}
