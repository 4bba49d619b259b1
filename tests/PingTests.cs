/*
 * Checks pings in both directions, first with the server and then between two users, as seen
 * through the events that TestClient records.
 */
using Xunit;

namespace MATCommunicationClientLibrary.Tests
{
    [Collection("MAT server")]
    public class PingTests
    {
        [Fact]
        public void PingAndPongWithTheServer()
        {
            using (TestClient client = TestClient.LoggedIn("alice"))
            {
                // The server pings soon after login, and the test waits for that ping before it
                // answers with PongServer.
                Assert.NotNull(client.WaitFor("PingServer <MATPING"));
                Assert.True(client.Client.PongServer("<PONG answer=\"1\" />"));

                Assert.True(client.Client.PingServer("<PING question=\"2\" />"));

                // The XML sent with PingServer comes back in a PongServer event, while the earlier
                // PongServer call raises no event, as the next assert checks.
                Assert.NotNull(client.WaitFor("PongServer <PING question=\"2\" />"));
                Assert.DoesNotContain(client.Events, e => e.StartsWith("PongServer <PONG"));
            }
        }

        [Fact]
        public void PingAndPongBetweenTwoUsers()
        {
            using (TestClient alice = TestClient.LoggedIn("alice"))
            using (TestClient bob = TestClient.LoggedIn("bob"))
            {
                Assert.True(alice.Client.PingUser(bob.Id, "<PING text=\"hello bob\" />"));
                // The receiving event carries the sender's id ahead of the XML.
                Assert.NotNull(bob.WaitFor(string.Format("PingUser {0} <PING text=\"hello bob\" />", alice.Id)));

                Assert.True(bob.Client.PongUser(alice.Id, "<PONG text=\"hello alice\" />"));
                Assert.NotNull(alice.WaitFor(string.Format("PongUser {0} <PONG text=\"hello alice\" />", bob.Id)));
            }
        }
    }
}
