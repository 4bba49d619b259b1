/*
 * Covers login, guest login, keep-alive, logout and the release of an unused client, then a second
 * login by the same user, reconnection after a server restart and the registry mapping of
 * handed-out addresses. The fixture is injected so that tests can stop and restart the shared
 * server. Each test that does so starts it again on the fixture's server port, so later tests find
 * it where they expect. KeepAlive serves throughout as the probe for whether a session is still
 * live.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Microsoft.Win32;
using Xunit;

namespace MATCommunicationClientLibrary.Tests
{
    [Collection("MAT server")]
    public class SessionTests
    {
        private readonly MATServerFixture fixture;

        public SessionTests(MATServerFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void LoginWithNameAndPasswordRefusesAWrongPassword()
        {
            using (TestClient client = new TestClient())
            {
                string userData;
                Assert.False(client.Client.Login("alice", "wrong", 1, "<MATLOGIN />", out userData));
                // A refused login leaves no session, so KeepAlive returns false.
                Assert.False(client.Client.KeepAlive());

                Assert.True(client.Client.Login("alice", "alice-pw", 1, "<MATLOGIN />", out userData));
                XElement user = XElement.Parse(userData);
                Assert.Equal("alice", user.Attribute("name").Value);
                Assert.Equal("1001", user.Attribute("cyvelia_id").Value);
                // Type 0 marks an account login, against type 1 for the guest login in the next
                // test.
                Assert.Equal("0", user.Attribute("type").Value);
            }
        }

        [Fact]
        public void GuestLoginAdmitsANameThatIsNoAccount()
        {
            using (TestClient client = new TestClient())
            {
                string userData;
                Assert.True(client.Client.GuestLogin("visitor", 1, "<MATLOGIN />", out userData));

                XElement user = XElement.Parse(userData);
                Assert.Equal("visitor", user.Attribute("name").Value);
                Assert.Equal("1", user.Attribute("type").Value);
            }
        }

        [Fact]
        public void KeepAliveHoldsTheSession()
        {
            using (TestClient client = TestClient.LoggedIn("bob"))
            {
                Assert.True(client.Client.KeepAlive());
            }

            // A host that subscribes to no event.
            MATClient quiet = new MATClient();
            string userData;
            // With no event subscribed, login, keep-alive and logout must still succeed.
            Assert.True(quiet.GuestLogin("quiet", 1, "<MATLOGIN />", out userData));
            Assert.True(quiet.KeepAlive());
            Assert.True(quiet.Logout());
        }

        [Fact]
        public void AReleasedClientIsDestroyed()
        {
            List<string> log = new List<string>();
            // The client is created in a separate method that is never inlined, so no local in
            // this method keeps it reachable when collection runs.
            ReleaseAClient(log);

            // Runs up to five rounds of collection and finalization, stopping early once the
            // client's destruction log line appears.
            for (int i = 0; i < 5 && !log.Exists(text => text.EndsWith("Client destroyed.")); i++)
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            Assert.Contains(log, text => text.EndsWith("Client destroyed."));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ReleaseAClient(List<string> log)
        {
            MATClient client = new MATClient();
            // The log list is locked because the finalizer thread may write to it.
            client.OnMATClientLogInfo += (level, text) => { lock (log) log.Add(text); };
        }

        [Fact]
        public void LogoutEndsTheSessionForGood()
        {
            using (TestClient client = TestClient.LoggedIn("bob"))
            {
                Assert.True(client.Client.Logout());

                Assert.False(client.Client.KeepAlive());
                // A second Logout after the session has ended returns false, and it must still log
                // no FAILED or EXCEPTION line.
                Assert.False(client.Client.Logout());
                Assert.DoesNotContain(client.Events, e => e.Contains("FAILED") || e.Contains("EXCEPTION"));
            }
        }

        [Fact]
        public void ASecondLoginOfTheSameUserLogsTheFirstOffAndStopsItsAutologin()
        {
            using (TestClient first = TestClient.LoggedIn("carol"))
            using (TestClient second = TestClient.LoggedIn("carol"))
            {
                // The first client gets code -1 with this reason when the same account logs in
                // through the second.
                Assert.NotNull(first.WaitFor("LoggedOff <MATLOGOFF code=\"-1\" reason=\"Logged in elsewhere\""));

                Assert.False(first.Client.KeepAlive());
                // KeepAlive is called twice to show that the session stays dead, since no
                // autologin revived it between the calls.
                Assert.False(first.Client.KeepAlive());
                Assert.True(second.Client.KeepAlive());
            }
        }

        [Fact]
        public void AutologinReconnectsAfterTheServerComesBack()
        {
            using (TestClient client = TestClient.LoggedIn("dave"))
            {
                // Restarting on the same ports drops the session; up to three KeepAlive calls give
                // the client's autologin room to log in again.
                fixture.Server.Stop();
                fixture.Start("localhost:" + fixture.ServerPort);

                bool back = false;
                for (int i = 0; i < 3 && !back; i++)
                {
                    back = client.Client.KeepAlive();
                }
                Assert.True(back);
                // The autologin log line names the user in square brackets.
                Assert.Contains(client.Events, e => e.Contains("AutoLogin OK ([dave]"));
            }
        }

        [Fact]
        public void TheProxiesSettingMapsTheAddressThatTheFrontEndHandsOut()
        {
            // A port that nothing listens on is handed out, so logins fail until the address is
            // mapped.
            string handedOut = "localhost:" + MATServerFixture.FreePort();
            fixture.Server.Stop();
            fixture.Start(handedOut);
            try
            {
                using (TestClient client = new TestClient())
                {
                    string userData;
                    Assert.False(client.Client.Login("erin", "erin-pw", 1, "<MATLOGIN />", out userData));

                    // The value stored under the handed-out address maps it to the real server
                    // address, and the same client then logs in.
                    Registry.CurrentUser.CreateSubKey(@"Software\BelroTia\Proxies").SetValue(handedOut, "localhost:" + fixture.ServerPort);
                    Assert.True(client.Client.Login("erin", "erin-pw", 1, "<MATLOGIN />", out userData));
                }
                // An address with no mapping reads back as the given default, null.
                Assert.Null(new BelroTia.RegistryHandler("Proxies").GetValue("localhost:1", null));
            }
            finally
            {
                // The finally block removes the mapping and restores the normal server even when
                // an assert fails, so later tests see the usual setup.
                Registry.CurrentUser.CreateSubKey(@"Software\BelroTia\Proxies").DeleteValue(handedOut, false);
                fixture.Server.Stop();
                fixture.Start("localhost:" + fixture.ServerPort);
            }
        }
    }
}
