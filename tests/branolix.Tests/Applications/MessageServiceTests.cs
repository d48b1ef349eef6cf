/*
 * These tests check MessageService, which holds the message types registered by widgets, a queue
 * and a MessageSent event. A widget registers a handler per type with RegisterMessageType and
 * hands its MessageTypes to AddMessageTypes. With no listener on MessageSent, SendMessage delivers
 * at once. With a listener, it announces the message and queues it until ProcessMessages or
 * ProcessMessage delivers it, unless the second argument asks for direct delivery. Delivery needs
 * the type, receiver and instance to match.
 */
using System.Collections.Generic;
using branolix.m.Applications;
using branolix.m.Sdk;
using Xunit;

namespace branolix.Tests.Applications
{
    /// <summary>
    /// The shell's message bus, as the shell joins it: apps and widgets link their message types,
    /// the shell listens to MessageSent and delivers with ProcessMessage.
    /// </summary>
    public class MessageServiceTests
    {
        /// <summary>
        /// Leaving instance null sends the message without a ReceiverInstance.
        /// </summary>
        private static Message To(string type, string receiver, string instance = null, bool isAsync = false)
        {
            return new Message { Type = type, Receiver = receiver, ReceiverInstance = instance, IsAsync = isAsync };
        }

        [Fact]
        public void A_message_reaches_only_the_worker_of_its_type_receiver_and_instance()
        {
            var service = new MessageService();
            var widget = new Widget { WidgetID = "w", WidgetInstance = "1" };
            var received = new List<string>();
            widget.RegisterMessageType("UpdateWidget", m => received.Add("update " + m.Content));
            service.AddMessageTypes(widget.MessageTypes);
            widget.RegisterMessageType("Common", m => received.Add("common " + m.Content));
            // The widget's whole MessageTypes, UpdateWidget included, is added a second time, yet
            // the service ends with two types, not three, and "update a" arrives once.
            service.AddMessageTypes(widget.MessageTypes);

            Message update = To("UpdateWidget", "w", "1");
            update.Content = "a";
            service.SendMessage(update);
            // A wrong receiver, a wrong instance, no instance and a type nobody registered are
            // each dropped without an error, so only the first message of these arrives.
            service.SendMessage(To("UpdateWidget", "other", "1"));
            service.SendMessage(To("UpdateWidget", "w", "2"));
            service.SendMessage(To("UpdateWidget", "w"));
            service.SendMessage(To("SettingChanged", "w", "1"));
            // Marked asynchronous, yet "common b" is in the list by the time the assertion runs.
            Message common = To("Common", "w", "1", true);
            common.Content = "b";
            service.SendMessage(common);

            Assert.Equal(new[] { "update a", "common b" }, received);
            Assert.Equal(2, service.MessageTypes.Count);
            // With no MessageSent listener, nothing is left waiting in the queue.
            Assert.Empty(service.MessageQueue);
        }

        [Fact]
        public void A_listened_message_waits_in_the_queue_until_processed_and_a_quiet_one_does_not()
        {
            var service = new MessageService();
            var widget = new Widget { WidgetID = "w" };
            var received = new List<Message>();
            widget.RegisterMessageType("Common", received.Add);
            service.AddMessageTypes(widget.MessageTypes);
            var announced = new List<Message>();
            // Attaching a listener is what turns SendMessage into announce-and-queue.
            service.MessageSent += e => announced.Add(e.Message);

            Message queued = To("Common", "w");
            service.SendMessage(queued);
            Assert.Equal(new[] { queued }, announced);
            Assert.Empty(received);
            Assert.Equal(new[] { queued }, service.MessageQueue);

            Message quiet = To("Common", "w");
            // True as the second argument delivers directly, skipping both the queue and
            // MessageSent.
            service.SendMessage(quiet, true);
            Assert.Equal(new[] { quiet }, received);
            Assert.Single(announced);

            service.ProcessMessages();
            // The queued message is delivered only now, so it comes after the quiet one.
            Assert.Equal(new[] { quiet, queued }, received);
            Assert.Empty(service.MessageQueue);
        }

        [Fact]
        public void A_widget_message_goes_through_the_shells_listener_to_the_receiving_widget()
        {
            var service = new MessageService();
            // The shell's wiring: its listener delivers each announced message at once, which is
            // why the queue ends empty.
            service.MessageSent += e => service.ProcessMessage(e.Message);
            var sender = new Widget { WidgetID = "sender" };
            // Forwarded with false, so the message passes through the service's listener. The
            // widget fills in Sender with its WidgetID, as checked below.
            sender.MessageSent += e => service.SendMessage(e.Message, false);
            var receiver = new Widget { WidgetID = "receiver" };
            var received = new List<Message>();
            receiver.RegisterMessageType("WidgetInterCom", received.Add);
            service.AddMessageTypes(receiver.MessageTypes);

            sender.SendMessage("WidgetInterCom", "hello", "receiver");

            Message message = Assert.Single(received);
            Assert.Equal("hello", message.Content);
            Assert.Equal("sender", message.Sender);
            Assert.Empty(service.MessageQueue);
        }
    }
}
