/*
 * Runs one MATServer on loopback for every test class in the "MAT server" collection, and wraps
 * MATClient so each of its events is recorded as a line of text. The fixture picks two free ports
 * and starts the server so that its front end hands out the server's own port. It then stores the
 * front end address in the current user's registry. TestClient turns each event into a "Name arg
 * arg ... xml" string. WaitFor blocks on the same lock that Add pulses, so a test can wait for an
 * event raised on another thread. Tests match these strings by prefix, so the formats in the
 * constructor and the patterns in the tests must change together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using Microsoft.Win32;
using Xunit;

namespace MATCommunicationClientLibrary.Tests
{
    /// <summary>
    /// The MAT server stand-in on loopback, shared by the client tests, which run one after another.
    /// The front end address is written once, before the first client reads it.
    /// </summary>
    public class MATServerFixture : IDisposable
    {
        /// <summary>
        /// Both ports are chosen once, when the fixture is built, and Start reuses them, so a
        /// restarted server listens on the same ports.
        /// </summary>
        public readonly int FrontEndPort = FreePort();
        public readonly int ServerPort = FreePort();
        /// <summary>
        /// Start replaces this field, so a test that restarts the server must read Server from the
        /// fixture again rather than keep an older reference.
        /// </summary>
        public MATServer.MATServer Server;

        public MATServerFixture()
        {
            // The handed-out address is the server port itself, so a client that asks the front
            // end is sent straight to this server.
            Start("localhost:" + ServerPort);
            Registry.CurrentUser.CreateSubKey(@"Software\BelroTia\AWS").SetValue("FrontEndAddress", Server.FrontEndAddress);
        }

        /// <summary>
        /// Port 0 lets the operating system choose an unused loopback port; the listener is stopped
        /// at once so that the number can be given to the server.
        /// </summary>
        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// handedOutAddress is the server address that the front end gives to clients; an address
        /// nothing listens on makes logins fail until a mapping is added, as the proxies test
        /// shows.
        /// </summary>
        public void Start(string handedOutAddress)
        {
            Server = new MATServer.MATServer(FrontEndPort, ServerPort, handedOutAddress);
            Server.Start();
        }

        public void Dispose()
        {
            // Stops whichever server Start created last.
            Server.Stop();
        }
    }

    [CollectionDefinition("MAT server")]
    public class MATServerCollection : ICollectionFixture<MATServerFixture>
    {
    }

    /// <summary>
    /// A MATClient as a host program holds it: every event subscribed and recorded, logged out at the end.
    /// </summary>
    public class TestClient : IDisposable
    {
        public readonly MATClient Client = new MATClient();
        /// <summary>
        /// LoggedIn sets this from the id attribute of the login reply; it stays 0 for clients made
        /// with the plain constructor.
        /// </summary>
        public int Id;
        /// <summary>
        /// Handlers write to this list from other threads, so every access takes its lock.
        /// </summary>
        private readonly List<string> events = new List<string>();

        public TestClient()
        {
            // Each handler joins its arguments with spaces and puts the XML last; for example, a
            // call event with peer 4, id 9, type 1 and status 0 becomes "CallStatusChange 4 9 1 0
            // <MATCALL ...".
            Client.OnMATLoggedOff += xml => Add("LoggedOff " + xml);
            Client.OnMATPingServer += xml => Add("PingServer " + xml);
            Client.OnMATPongServer += xml => Add("PongServer " + xml);
            Client.OnMATPingUser += (id, xml) => Add(string.Format("PingUser {0} {1}", id, xml));
            Client.OnMATPongUser += (id, xml) => Add(string.Format("PongUser {0} {1}", id, xml));
            Client.OnMATUserStatusChange += (id, type, status, xml) => Add(string.Format("UserStatusChange {0} {1} {2} {3}", id, type, status, xml));
            Client.OnMATMessageStatusChange += (peer, id, type, status, xml) => Add(string.Format("MessageStatusChange {0} {1} {2} {3} {4}", peer, id, type, status, xml));
            Client.OnMATCallStatusChange += (peer, id, type, status, xml) => Add(string.Format("CallStatusChange {0} {1} {2} {3} {4}", peer, id, type, status, xml));
            Client.OnMATUserRelationChange += (peer, id, type, status, xml) => Add(string.Format("UserRelationChange {0} {1} {2} {3} {4}", peer, id, type, status, xml));
            Client.OnMATClientLogInfo += (level, text) => Add(string.Format("Log {0} {1}", level, text));
        }

        /// <summary>A client logged in as one of the stand-in's accounts (password: name-pw).</summary>
        public static TestClient LoggedIn(string name)
        {
            TestClient client = new TestClient();
            string userData;
            // The login is asserted, so a test fails here if the account or its password is
            // refused.
            Assert.True(client.Client.Login(name, name + "-pw", 1, "<MATLOGIN />", out userData));
            client.Id = Attribute(userData, "id");
            return client;
        }

        public static int Attribute(string xml, string name)
        {
            // Throws if the XML does not parse, if the attribute is missing or if its value is not
            // an integer.
            return int.Parse(XElement.Parse(xml).Attribute(name).Value);
        }

        private void Add(string text)
        {
            lock (events)
            {
                events.Add(text);
                // Wakes any thread blocked in WaitFor so that it scans the list again.
                Monitor.PulseAll(events);
            }
        }

        public string[] Events
        {
            // Returns a copy, so callers can enumerate it while new events arrive.
            get { lock (events) return events.ToArray(); }
        }

        /// <summary>The first event that starts with start, waited for up to ten seconds; null if none came.</summary>
        public string WaitFor(string start)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            lock (events)
            {
                while (true)
                {
                    // The scan starts from the beginning each time, so an event recorded before
                    // the call is found at once and the earliest match wins.
                    string found = events.FirstOrDefault(e => e.StartsWith(start));
                    TimeSpan left = end - DateTime.Now;
                    if (found != null || left <= TimeSpan.Zero) return found;
                    // Monitor.Wait releases the lock while it waits and takes it back before the
                    // loop scans again; the remaining time shrinks each round, so the whole wait
                    // stays within ten seconds.
                    Monitor.Wait(events, left);
                }
            }
        }

        public void Dispose()
        {
            // The result of Logout is ignored, so disposing a client that already logged out or
            // was logged off does not fail the test.
            Client.Logout();
        }
    }
}
