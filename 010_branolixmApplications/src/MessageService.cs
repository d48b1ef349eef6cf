using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using branolix.m.Sdk;
using System.Threading;
using System.Windows.Threading;
using System.Reflection;

namespace branolix.m.Applications
{
    public class MessageService
    {
        /// <summary>
        /// Guards MessageTypes only; the message queue is locked on the list instance instead.
        /// </summary>
        private Object lockObject = new Object();
        private Thread guiThread;
        private MessageEventHandler MessageSentHandler;

        private List<MessageType> _MessageTypes;
        private List<Message> _MessageQueue;

        /// <summary>
        /// MessageService Constructor
        /// </summary>
        /// <param name="guiThread">if not empty, <see cref="Message"/> will be sent to the thread for delivery if the <see cref="MessageWorker"/> is marked with <see cref="STAThreadAttribute"/></param>
        public MessageService(Thread guiThread = null)
        {
            MessageQueue = new List<Message>();
            MessageTypes = new List<MessageType>();
            this.guiThread = guiThread;
        }

        public event MessageEventHandler MessageSent
        {
            // Combine and Remove are not atomic here; adding and removing listeners from several
            // threads at once can lose a change.
            add { MessageSentHandler = (MessageEventHandler)Delegate.Combine(MessageSentHandler, value); }
            remove { MessageSentHandler = (MessageEventHandler)Delegate.Remove(MessageSentHandler, value); }
        }

        public List<MessageType> MessageTypes
        {
            get { return _MessageTypes; }
            set { _MessageTypes = value; }
        }

        public List<Message> MessageQueue
        {
            get { return _MessageQueue; }
            set { _MessageQueue = value; }
        }

        /// <summary>
        /// Finds the <see cref="MessageType"/> within the <see cref="MessageTypes"/> collection that matches the type, receiver and receiver instance of the <paramref name="Message"/>.
        /// </summary>
        private MessageType getMessageType(Message Message)
        {
            // The first match on all three keys wins, so registering the same type, receiver and
            // instance twice leaves the later entry unreachable. A null instance only matches a
            // message whose instance is also null.
            lock (lockObject)
            {
                foreach (var t in MessageTypes)
                {
                    if (t.Name == Message.Type)
                    {
                        if (t.Receiver == Message.Receiver)
                        {
                            if (t.ReceiverInstance == Message.ReceiverInstance)
                            {
                                return t;
                            }
                        }
                    }
                }
            } return null;
        }

        /// <summary>
        /// Adds the given <see cref="MessageType"/> items to the <see cref="MessageTypes"/> collection.
        /// </summary>
        public void AddMessageTypes(List<MessageType> messageTypes)
        {
            lock (lockObject)
            {
                // Types already listed are skipped, so linking an app's list again adds only the
                // new ones.
                this.MessageTypes.AddRange(messageTypes.Except(this.MessageTypes).ToList());
            }
        }

        /// <summary>
        /// process message, checking if the receiving worker (<see cref="MessageWorker"/>)  is STA or MTA
        /// </summary>
        /// <param name="Message"></param>
        private void processMessage(object message)
        {
            // Takes object so it can serve as the Action<object> for Task.Factory.StartNew; any
            // other argument type is ignored.
            if (!(message is Message))
                return;
            MessageType mType = getMessageType(message as Message);
            // A message with no registered handler is silently dropped.
            if (mType != null)
            {
                // The attribute check runs on every delivery, since the worker delegate is looked
                // up per message.
                var attributes = mType.MessageWorker.Method.GetCustomAttributes(true);
                bool isSTA=false;
                foreach (var attr in attributes)
                {
                    if(attr is System.STAThreadAttribute)
                    {isSTA=true;break;}
                }
                // Only a worker method carrying STAThreadAttribute, and only when a GUI thread was
                // passed to the constructor, is marshalled; otherwise the worker runs on the
                // calling thread, even if it is STA-marked.
                if (isSTA && guiThread!=null) // is the receiving worker is a STA thread, we invoke the message delivery
                {
                    var disp=Dispatcher.FromThread(guiThread);
                    // BeginInvoke queues the call and returns at once, so the caller (and
                    // ProcessMessage, which then removes the message) does not wait for the worker
                    // to finish.
                    disp.BeginInvoke(new Action(() => mType.MessageWorker(message as Message)), null);
                    return;
                }
                mType.MessageWorker(message as Message);
            }

        }

        /// <summary>
        /// Sends a message to the <paramref name="Receiver"/>
        /// </summary>
        /// <param name="Type">the message-type as string, must be known by the application</param>
        /// <param name="Content">the string message-content</param>
        /// <param name="Sender">the module that sends this message</param>
        /// <param name="Receiver">the module that receives this message</param>
        /// <param name="quiet">if true, the MessageSent-Event will not be fired</param>
        /// <param name="SenderInstance">if defined, the instance-identifier of the <paramref name="Sender"/></param>
        /// <param name="ReceiverInstance">if defined, the instance-identifier of the  <paramref name="Receiver"/></param>
        public void SendMessage(string Type, string Content, string Sender, string Receiver, bool quiet = false, string SenderInstance = null, string ReceiverInstance = null)
        {
            Message message = new Message();
            message.Type = Type;
            message.Content = Content;
            message.Receiver = Receiver;
            message.Sender = Sender;
            message.ReceiverInstance = ReceiverInstance;
            message.SenderInstance = SenderInstance;
            SendMessage(message, quiet);
        }

        /// <summary>
        /// Sends a message to the <paramref name="Receiver"/>
        /// </summary>
        /// <param name="Type">the message-type as string, must be known by the application</param>
        /// <param name="Content">the string message-content</param>
        /// <param name="DataContent">the optional class, struct or other object to send</param>
        /// <param name="Sender">the module that sends this message</param>
        /// <param name="Receiver">the module that receives this message</param>
        /// <param name="quiet">if true, the MessageSent-Event will not be fired</param>
        /// <param name="SenderInstance">if defined, the instance-identifier of the <paramref name="Sender"/></param>
        /// <param name="ReceiverInstance">if defined, the instance-identifier of the  <paramref name="Receiver"/></param>
        public void SendMessage(string Type, string Content, object DataContent, string Sender, string Receiver, bool quiet = false, string SenderInstance = null, string ReceiverInstance = null)
        {
            Message message = new Message();
            message.Type = Type;
            message.Content = Content;
            message.DataContent = DataContent;
            message.Receiver = Receiver;
            message.Sender = Sender;
            message.ReceiverInstance = ReceiverInstance;
            message.SenderInstance = SenderInstance;
            SendMessage(message, quiet);
        }


        /// <summary>
        /// Sends a message to the <paramref name="Receiver"/>
        /// </summary>
        /// <param name="Type">the message-type as string, must be known by the application</param>
        /// <param name="Content">the string message-content</param>
        /// <param name="DataContent">the optional class, struct or other object to send</param>
        /// <param name="ReferencedMessage">the preceding message</param>
        /// <param name="Sender">the module that sends this message</param>
        /// <param name="Receiver">the module that receives this message</param>
        /// <param name="quiet">if true, the MessageSent-Event will not be fired</param>
        /// <param name="SenderInstance">if defined, the instance-identifier of the <paramref name="Sender"/></param>
        /// <param name="ReceiverInstance">if defined, the instance-identifier of the  <paramref name="Receiver"/></param>
        public void SendMessage(string Type, string Content, object DataContent, Message ReferencedMessage, string Sender, string Receiver, bool quiet = false, string SenderInstance = null, string ReceiverInstance = null)
        {
            Message message = new Message();
            message.Type = Type;
            message.Content = Content;
            message.DataContent = DataContent;
            message.ReferencedMessage = ReferencedMessage;
            message.Receiver = Receiver;
            message.Sender = Sender;
            message.ReceiverInstance = ReceiverInstance;
            message.SenderInstance = SenderInstance;
            SendMessage(message, quiet);
        }

        /// <summary>
        /// Sends a message, processing asynchronously it if the Receiving module (<see cref="MessageWorker"/>) is marked as asynchronous (async, Tasks)
        /// </summary>
        /// <param name="Message"></param>
        /// <param name="quiet">if true, the MessageSent-Event will not be fired</param>
        public void SendMessage(Message Message, bool quiet=false)
        {
            // The queue list itself is the lock here, while the type list uses lockObject;
            // replacing MessageQueue through its setter swaps the lock that other callers take.
            lock (this.MessageQueue)
            {
                this.MessageQueue.Add(Message);
            }

            // When a listener exists and the send is not quiet, the message is only queued and
            // announced, not delivered; it stays in the queue until ProcessMessage or
            // ProcessMessages picks it up. Quiet sends, or sends with no listener, are delivered
            // at once.
            if (MessageSentHandler != null && !quiet)
            {
                // Copying the delegate first keeps the null check and the call on the same handler
                // list if a listener is removed meanwhile.
                var messageSent = MessageSentHandler;
                var messageSentArgs = new MessageEventArgs();
                messageSentArgs.Message = Message;
                messageSent(messageSentArgs);
            }
            else
            {
                ProcessMessage(Message);
            }
        }

        /// <summary>
        /// Starts to process a message given, in an asynchronously thread, if the <see cref="MessageWorker"/> is marked with the async attribute (async, Task)
        /// </summary>
        /// <param name="message"></param>
        public void ProcessMessage(Message Message)
        {
            // The task is waited on immediately, so an async message still blocks the sender until
            // the worker has run; only the thread that runs it differs.
            if (Message.IsAsync == true)
            {
                var tp = Task.Factory.StartNew(new Action<object>(processMessage), Message);
                tp.Wait();
            }
            else
            {
                processMessage(Message);
            }
            // Runs after delivery (or after queuing the dispatcher call), so an unmatched message
            // is also dropped from the queue rather than retried.
            RemoveMessage(Message);
        }

        /// <summary>
        /// removes a message from the message queue, if it exists in the queue
        /// </summary>
        /// <param name="Message"></param>
        public void RemoveMessage(Message Message)
        {
            lock (this.MessageQueue)
            {
                this.MessageQueue.Remove(Message);
            }
        }

        /// <summary>
        /// Start processing all messages in the messagequeue
        /// </summary>
        public void ProcessMessages()
        {
            // A snapshot is processed so that ProcessMessage can remove entries from the queue
            // without changing the list being iterated; messages sent during the loop wait for the
            // next call.
            Message[] allMessages;
            lock (this.MessageQueue)
            {
               allMessages = this.MessageQueue.ToArray();
            }
            foreach (var message in allMessages)
            {
                ProcessMessage(message);
            }
        }

    }
}
