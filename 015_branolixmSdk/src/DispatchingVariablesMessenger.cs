using System.Xml.Serialization;
using System.Windows.Markup;
using System.Windows;

using branolix.m.Common;
using branolix.m.Messages;

namespace branolix.m.Sdk
{
    /// <summary>
    /// A collection of Event Arguments for when a message is received through the Message Gateway
    /// </summary>
    /// <param name="e"> The Event Arguments for when a message is received through the Message Gateway</param>
    public delegate void MessageEventHandler(MessageEventArgs e);

    /// <summary>
    /// Represents a class capable of handling Messages that are received over the Message Gateway.
    /// </summary>
    /// <param name="Message">The message that was received over the Messge Gateway</param>
    public delegate void MessageWorker(Message Message);
}
