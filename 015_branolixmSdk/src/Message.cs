/*
 * Defines a message that carries routing fields (receiver and sender with their instances), a text
 * payload, an object payload, a link to another message and an async flag. It also defines an
 * assembly-level attribute holding one type name.
 */
using System;
using System.Xml.Serialization;

namespace branolix.m.Sdk
{
	public class Message
	{
		public Message() {
        }

        public string Type { get; set; }
        public string Receiver { get; set; }
        public string ReceiverInstance { get; set; }

        // SenderType is not Serialized as a member ('Sender') is already responsible for delivering the Sender's type
        [XmlIgnore]
        public string SenderType { get; internal set; }

        public string Sender { get; set; }
        public string SenderInstance { get; set; }

        public string Content { get; set; }
		public object DataContent { get; set; }

		/// <summary>
		/// Lets one message point to another, so messages can form a chain.
		/// </summary>
		public Message ReferencedMessage { get; set; }
		public bool IsAsync { get; set; }
	}

	/// <summary>
	/// Allowed only on assemblies, and at most once each, since AllowMultiple defaults to false.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly)]
    public class AppTypeAttribute : Attribute
    {
        public readonly string TypeName;
        public AppTypeAttribute(string typeName)
        {
            TypeName = typeName;
        }
	}
}
