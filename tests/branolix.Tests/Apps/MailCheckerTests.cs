/*
 * These tests check Pop3MailClient against a POP3 responder running in this process on a loopback
 * port the OS picks. A background thread serves one connection at a time and answers CAPA, USER,
 * PASS, STAT, LIST and QUIT from the mailbox array, which the tests replace between polls. Each
 * poll connects, reads the message count and total size through GetMailboxStats, and disconnects.
 * The tests check the connection state, the Warning event and a refused login.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using branolix.MailChecker;
using MailKit.Security;
using Xunit;

namespace branolix.Tests.Apps
{
    /// <summary>
    /// The mail checker's POP3 client against a plain POP3 responder on 127.0.0.1 whose mailbox
    /// holds the message sizes the test sets and that accepts one user and password.
    /// </summary>
    public class MailCheckerTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the OS choose a free port, read back through Port once the listener has
        /// started.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// Volatile so the responder thread sees the array the test thread assigns. Arrays are
        /// replaced whole, never changed in place.
        /// </summary>
        private volatile int[] mailbox = new int[0];

        public MailCheckerTests()
        {
            listener.Start();
            // A background thread, so a blocked AcceptTcpClient cannot keep the test process
            // alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                // Dispose stops the listener, which makes AcceptTcpClient throw, and that ends the
                // loop and the thread.
                try { client = listener.AcceptTcpClient(); }
                catch { return; }
                // One client is served fully, until QUIT or a closed stream, before the next one
                // is accepted.
                using (client)
                using (var reader = new StreamReader(client.GetStream()))
                using (var writer = new StreamWriter(client.GetStream()) { NewLine = "\r\n", AutoFlush = true })
                {
                    // POP3 clients wait for this greeting before sending a command.
                    writer.WriteLine("+OK ready");
                    string user = null, line;
                    bool loggedIn = false;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Splits at the first space only, so an argument that contains spaces
                        // stays whole.
                        string[] parts = line.Split(new[] { ' ' }, 2);
                        string command = parts[0].ToUpperInvariant(), argument = parts.Length > 1 ? parts[1] : "";
                        // Each command reads a single snapshot of the mailbox, even if the test
                        // swaps it meanwhile.
                        int[] box = mailbox;
                        // Advertising only USER leads the client to log in with USER and PASS.
                        if (command == "CAPA")
                            writer.Write("+OK\r\nUSER\r\n.\r\n");
                        else if (command == "USER")
                        { user = argument; writer.WriteLine("+OK"); }
                        else if (command == "PASS" && user == "anna" && argument == "secret")
                        { loggedIn = true; writer.WriteLine("+OK logged in"); }
                        else if (command == "STAT" && loggedIn)
                            writer.WriteLine("+OK " + box.Length + " " + Sum(box));
                        else if (command == "LIST" && loggedIn)
                        {
                            // A multi-line reply: "+OK", one "index size" line per message counted
                            // from 1, then a lone "." to end it. For example, {100, 250} gives "1
                            // 100" and "2 250".
                            writer.WriteLine("+OK");
                            for (int i = 0; i < box.Length; i++)
                                writer.WriteLine((i + 1) + " " + box[i]);
                            writer.WriteLine(".");
                        }
                        else if (command == "QUIT")
                        { writer.WriteLine("+OK bye"); break; }
                        else
                            writer.WriteLine("-ERR refused");
                    }
                }
            }
        }

        /// <summary>
        /// The total octets for STAT, so {100, 250} gives 350.
        /// </summary>
        private static int Sum(int[] sizes)
        {
            int sum = 0;
            foreach (int size in sizes)
                sum += size;
            return sum;
        }

        public void Dispose()
        {
            listener.Stop();
        }

        [Fact]
        public void Each_poll_reads_the_mailbox_count_and_size_anew()
        {
            var client = new Pop3MailClient("127.0.0.1", Port, false, "anna", "secret");
            string warning = null;
            // Stays null through both polls, as the last assertion checks.
            client.Warning += (message, detail) => warning = message;
            mailbox = new[] { 100, 250 };

            int count, size;
            client.Connect();
            Assert.Equal(Pop3ConnectionStateEnum.Connected, client.Pop3ConnectionState);
            Assert.True(client.GetMailboxStats(out count, out size));
            client.Disconnect();
            Assert.Equal(2, count);
            Assert.Equal(350, size);
            Assert.Equal(Pop3ConnectionStateEnum.Disconnected, client.Pop3ConnectionState);

            // A third message of 40 between polls, so the second poll must read 3 and 390, which
            // shows the client keeps nothing from the first poll.
            mailbox = new[] { 100, 250, 40 };
            client.Connect();
            client.GetMailboxStats(out count, out size);
            client.Disconnect();
            Assert.Equal(3, count);
            Assert.Equal(390, size);
            Assert.Null(warning);
        }

        [Fact]
        public void A_refused_login_throws_and_leaves_the_client_disconnected()
        {
            // The responder answers the wrong password with "-ERR refused". The client throws
            // MailKit's AuthenticationException and falls back to Disconnected.
            var client = new Pop3MailClient("127.0.0.1", Port, false, "anna", "wrong");

            Assert.Throws<AuthenticationException>(() => client.Connect());
            Assert.Equal(Pop3ConnectionStateEnum.Disconnected, client.Pop3ConnectionState);
        }
    }
}
