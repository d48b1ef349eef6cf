using System.Collections.Generic;
using System.Linq;

namespace branolix.m.Sdk
{
    /// <summary>
    /// A message type an app or widget receives: messages of type Name to Receiver (and
    /// ReceiverInstance) go to MessageWorker. The message service routes by these three keys.
    /// </summary>
    public class MessageType
    {
        public string Name { get; set; }

        public string Receiver { get; set; }

        public string ReceiverInstance { get; set; }

        public MessageWorker MessageWorker { get; set; }

        /// <summary>
        /// Adds the type to an app's list; false when the list already has that type for the
        /// same receiver and instance. The app id is not part of the key.
        /// </summary>
        public static bool Create(string name, string receiver, MessageWorker worker, string applicationId, string receiverInstance, List<MessageType> messageTypes)
        {
            lock (messageTypes)
            {
                if (messageTypes.Any(t => t.Name == name && t.Receiver == receiver && t.ReceiverInstance == receiverInstance))
                    return false;
                messageTypes.Add(new MessageType { Name = name, Receiver = receiver, MessageWorker = worker, ReceiverInstance = receiverInstance });
                return true;
            }
        }

        /// <summary>
        /// As Create, for the widget that starts the registration.
        /// </summary>
        public static bool CreateType(string name, string receiver, MessageWorker worker, string receiverInstance, object starter)
        {
            return Create(name, receiver, worker, null, receiverInstance, ((Widget)starter).MessageTypes);
        }
    }
}
