/*
 * Event data that exposes a Message and a sender string as public fields.
 */
using System;
using System.Xml.Serialization;

namespace branolix.m.Sdk
{
    public class MessageEventArgs : EventArgs
    {
        public Message Message;

        public string Sender;
    }
}
