using System;
using MailKit.Net.Pop3;
using MailKit.Security;

namespace branolix.MailChecker
{
    public enum Pop3ConnectionStateEnum
    {
        Disconnected,
        Connected
    }

    public delegate void WarningHandler(string message, string detail);

    /// <summary>
    /// A POP3 mailbox reached through MailKit: log in, read the message count and total size,
    /// log out. Connect throws when the server cannot be reached or refuses the login.
    /// </summary>
    public class Pop3MailClient
    {
        private readonly Pop3Client client = new Pop3Client();
        private readonly int port;
        private readonly bool useSSL;

        public Pop3MailClient(string server, int port, bool useSSL, string user, string password)
        {
            PopServer = server;
            this.port = port;
            this.useSSL = useSSL;
            Username = user;
            Password = password;
        }

        public event WarningHandler Warning;

        public string PopServer { get; }

        public string Username { get; }

        public string Password { get; }

        public Pop3ConnectionStateEnum Pop3ConnectionState
        {
            get { return client.IsAuthenticated ? Pop3ConnectionStateEnum.Connected : Pop3ConnectionStateEnum.Disconnected; }
        }

        /// <summary>
        /// With SSL the connection is encrypted from the start (e.g. port 995), otherwise it is
        /// upgraded by STLS where the server offers it (port 110).
        /// </summary>
        public void Connect()
        {
            client.Connect(PopServer, port, useSSL ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.StartTlsWhenAvailable);
            client.Authenticate(Username, Password);
        }

        /// <summary>
        /// The number of messages in the mailbox and their total size in bytes.
        /// </summary>
        public bool GetMailboxStats(out int count, out int size)
        {
            count = client.GetMessageCount();
            size = 0;
            foreach (int messageSize in client.GetMessageSizes())
                size += messageSize;
            return true;
        }

        /// <summary>
        /// Logs out; a failing logout is reported through Warning, the connection is closed anyway.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                client.Disconnect(true);
            }
            catch (Exception ex)
            {
                client.Disconnect(false);
                Warning?.Invoke(ex.Message, PopServer);
            }
        }
    }
}
