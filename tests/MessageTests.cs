/*
 * Checks the round trips of messages and calls between two logged-in users. Each test sends an
 * item from one client and waits for the other client to get a status-change event carrying the
 * sender's id and the item's id, type and status. The receiver then answers, and the test waits
 * for the sender to see the new status. Finally the stored item is read back to confirm that the
 * server kept the answered status.
 */
using Xunit;

namespace MATCommunicationClientLibrary.Tests
{
    [Collection("MAT server")]
    public class MessageTests
    {
        [Fact]
        public void AMessageArrivesWaitsAsPendingAndItsAnswerReachesTheSender()
        {
            using (TestClient alice = TestClient.LoggedIn("alice"))
            using (TestClient bob = TestClient.LoggedIn("bob"))
            {
                string messageData, pending, answer, stored;
                Assert.True(alice.Client.NewMessage(bob.Id, 5, "<TEXT>hi bob</TEXT>", out messageData));
                int id = TestClient.Attribute(messageData, "id");
                // Status 0 marks a new item, and the type 5 given to NewMessage comes back in the
                // event.
                Assert.NotNull(bob.WaitFor(string.Format("MessageStatusChange {0} {1} 5 0 <MATMESSAGE", alice.Id, id)));
                Assert.True(bob.Client.GetPendingMessages(5, out pending));
                Assert.Contains(string.Format("<MATMESSAGE id=\"{0}\"", id), pending);

                // The answer carries status 2, and the sender's event below must show that same
                // status.
                Assert.True(bob.Client.MessageResponse(id, 2, "<TEXT>hi alice</TEXT>", out answer));

                string change = alice.WaitFor(string.Format("MessageStatusChange {0} {1} 5 2 <MATMESSAGE", bob.Id, id));
                Assert.NotNull(change);
                Assert.Contains("<TEXT>hi alice</TEXT></MATMESSAGE>", change);
                Assert.True(bob.Client.GetPendingMessages(5, out pending));
                // Once answered, the message drops out of the receiver's pending list.
                Assert.DoesNotContain(string.Format("<MATMESSAGE id=\"{0}\"", id), pending);
                Assert.True(alice.Client.GetMessageData(id, out stored));
                Assert.Equal(2, TestClient.Attribute(stored, "status"));
            }
        }

        [Fact]
        public void ACallReachesTheCalleeMergedAndItsAnswerReachesTheCaller()
        {
            using (TestClient alice = TestClient.LoggedIn("alice"))
            using (TestClient bob = TestClient.LoggedIn("bob"))
            {
                string callData, answer, stored;
                Assert.True(alice.Client.NewCall(bob.Id, 1, "<SDP>offer</SDP>", out callData));
                int id = TestClient.Attribute(callData, "id");

                string call = bob.WaitFor(string.Format("CallStatusChange {0} {1} 1 0 <MATCALL", alice.Id, id));
                Assert.NotNull(call);
                // The callee's event must end with the caller's payload inside the MATCALL
                // element, so the offer travels merged into the call rather than apart from it.
                Assert.EndsWith("><SDP>offer</SDP></MATCALL>", call);

                Assert.True(bob.Client.CallResponse(id, 1, "<SDP>answer</SDP>", out answer));
                // The answer arrives with the callee's id as the peer and with status 1, the
                // status given to CallResponse.
                string response = alice.WaitFor(string.Format("CallStatusChange {0} {1} 1 1 <MATCALL", bob.Id, id));
                Assert.NotNull(response);
                Assert.EndsWith("><SDP>answer</SDP></MATCALL>", response);
                Assert.True(alice.Client.GetCallData(id, out stored));
                Assert.Equal(1, TestClient.Attribute(stored, "status"));
            }
        }
    }
}
