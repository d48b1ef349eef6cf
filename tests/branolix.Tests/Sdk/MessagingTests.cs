/*
 * Checks that a widget sends a query to the core as a message naming the widget as sender. It also
 * checks that message types are registered once each per receiver and instance.
 */
using System.Collections.Generic;
using branolix.m.Messages;
using branolix.m.Sdk;
using Xunit;

namespace branolix.Tests.Sdk
{
    public class MessagingTests
    {
        [Fact]
        public void A_widget_query_goes_to_the_core_with_the_widget_as_sender()
        {
            var widget = new Widget { WidgetID = "branolix.Widget.Weather", WidgetInstance = "2" };
            var sent = new List<MessageEventArgs>();
            widget.MessageSent += e => sent.Add(e);

            // One SendQuery is expected to raise MessageSent exactly once, with the query's name
            // as both the message's type and its content.
            widget.SendQuery(Queries.AppRepository);

            Message message = Assert.Single(sent).Message;
            Assert.Equal("AppRepository", message.Type);
            Assert.Equal("AppRepository", message.Content);
            Assert.Equal("branolix.FrontFace.Core", message.Receiver);
            Assert.Equal("Widget", message.SenderType);
            Assert.Equal("branolix.Widget.Weather", message.Sender);
            Assert.Equal("2", message.SenderInstance);
            Assert.Equal("branolix.Widget.Weather", sent[0].Sender);
        }

        [Fact]
        public void A_widget_registers_each_message_type_once_for_its_id_and_instance()
        {
            var widget = new Widget { WidgetID = "w", WidgetInstance = "1" };
            var changed = new List<string>();
            widget.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            MessageWorker worker = m => { };

            widget.RegisterMessageType("UpdateWidget", worker);
            // The second registration under the same name is expected to change nothing: one entry
            // stays and PropertyChanged fires only once.
            widget.RegisterMessageType("UpdateWidget", worker);

            MessageType type = Assert.Single(widget.MessageTypes);
            Assert.Equal("UpdateWidget", type.Name);
            Assert.Equal("w", type.Receiver);
            Assert.Equal("1", type.ReceiverInstance);
            Assert.Same(worker, type.MessageWorker);
            Assert.Equal(new[] { "MessageTypes" }, changed);

            var types = new List<MessageType>();
            // Create reports whether it added the type. A different instance ("other") counts as
            // new, while repeating the first call with a null instance is refused.
            Assert.True(MessageType.Create("Common", "app", worker, "id", null, types));
            Assert.True(MessageType.Create("Common", "app", worker, "id", "other", types));
            Assert.False(MessageType.Create("Common", "app", worker, "id", null, types));
        }
    }
}
