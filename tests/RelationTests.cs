/*
 * Follows one relation of type 7 through its request, its acceptance and a later status change.
 * After each step the test checks both users' events and the server's lists. The pending list
 * holds the request until it is answered. The established list contains the relation after it is
 * accepted with status 1, but not after it moves to status 2.
 */
using Xunit;

namespace MATCommunicationClientLibrary.Tests
{
    [Collection("MAT server")]
    public class RelationTests
    {
        [Fact]
        public void ARelationIsRequestedEstablishedAndChanged()
        {
            using (TestClient alice = TestClient.LoggedIn("alice"))
            using (TestClient bob = TestClient.LoggedIn("bob"))
            {
                string relationData, pending, answer, established, changed, stored;
                Assert.True(alice.Client.NewRelation(bob.Id, 7, "<NOTE>friends?</NOTE>", out relationData));
                int id = TestClient.Attribute(relationData, "id");
                // Status 0 marks the new request, and the receiver sees the requester's id as the
                // peer.
                Assert.NotNull(bob.WaitFor(string.Format("UserRelationChange {0} {1} 7 0 <MATRELATION", alice.Id, id)));
                Assert.True(bob.Client.GetPendingRelations(7, out pending));
                Assert.Contains(string.Format("<MATRELATION id=\"{0}\"", id), pending);

                Assert.True(bob.Client.RelationResponse(id, 1, "<NOTE>yes</NOTE>", out answer));
                Assert.NotNull(alice.WaitFor(string.Format("UserRelationChange {0} {1} 7 1 <MATRELATION", bob.Id, id)));
                Assert.True(alice.Client.GetEstablishedRelations(7, out established));
                Assert.Contains(string.Format("<MATRELATION id=\"{0}\"", id), established);

                // UpdateRelationStatus takes the other user's id and the type rather than the
                // relation id, yet the other side's event still carries the same relation id.
                Assert.True(alice.Client.UpdateRelationStatus(bob.Id, 7, 2, "<NOTE>paused</NOTE>", out changed));
                Assert.NotNull(bob.WaitFor(string.Format("UserRelationChange {0} {1} 7 2 <MATRELATION", alice.Id, id)));
                Assert.True(bob.Client.GetRelationData(id, out stored));
                Assert.Equal(2, TestClient.Attribute(stored, "status"));
                Assert.True(alice.Client.GetEstablishedRelations(7, out established));
                Assert.DoesNotContain(string.Format("<MATRELATION id=\"{0}\"", id), established);
            }
        }
    }
}
