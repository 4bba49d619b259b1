/*
 * Checks user-level calls made through two clients. These cover status broadcasts, the storage of
 * profile data and attributes, lookup by name and by the second numeric id, and the logging of a
 * failed call. Private attributes must be visible only to their owner. The tests read users back
 * as XML and compare their attributes.
 */
using System.Xml.Linq;
using Xunit;

namespace MATCommunicationClientLibrary.Tests
{
    [Collection("MAT server")]
    public class UserTests
    {
        [Fact]
        public void AStatusChangeReachesTheOtherUsers()
        {
            using (TestClient alice = TestClient.LoggedIn("alice"))
            using (TestClient bob = TestClient.LoggedIn("bob"))
            {
                Assert.True(alice.Client.UpdateUserStatus(3));

                // The event shows the user's id, type 0 and the new status 3.
                string change = bob.WaitFor(string.Format("UserStatusChange {0} 0 3 <MATUSER", alice.Id));
                Assert.NotNull(change);
                Assert.Contains("status=\"3\"", change);
            }
        }

        [Fact]
        public void ProfileDataAndAttributesAreStoredAndPrivateAttributesStayPrivate()
        {
            using (TestClient alice = TestClient.LoggedIn("alice"))
            using (TestClient bob = TestClient.LoggedIn("bob"))
            {
                Assert.True(alice.Client.UpdateUserData("Ali", "likes tea"));
                // The first argument is stored as the private attributes and the second as the
                // public ones, as the reads below show.
                Assert.True(alice.Client.UpdateUserAttributes("secret", "open"));

                string own, seen;
                Assert.True(alice.Client.GetUserData(alice.Id, out own));
                Assert.True(bob.Client.GetUserData(alice.Id, out seen));
                XElement ownUser = XElement.Parse(own), seenUser = XElement.Parse(seen);
                Assert.Equal("Ali", ownUser.Attribute("nickname").Value);
                Assert.Equal("likes tea", seenUser.Attribute("description").Value);
                Assert.Equal("open", seenUser.Attribute("public_attributes").Value);
                Assert.Equal("secret", ownUser.Attribute("private_attributes").Value);
                // The other user's view leaves the private attribute out entirely rather than
                // showing it empty.
                Assert.Null(seenUser.Attribute("private_attributes"));
            }
        }

        [Fact]
        public void UsersAreFoundByNameAndByCyveliaId()
        {
            using (TestClient alice = TestClient.LoggedIn("alice"))
            {
                string byName, byCyveliaId;
                Assert.True(alice.Client.GetUserDataByName("carol", out byName));
                Assert.True(alice.Client.GetUserDataByCyveliaId(1003, out byCyveliaId));

                Assert.Equal("carol", XElement.Parse(byName).Attribute("name").Value);
                // Both lookups must lead to the same user id.
                Assert.Equal(TestClient.Attribute(byName, "id"), TestClient.Attribute(byCyveliaId, "id"));
            }
        }

        [Fact]
        public void AFailedCallLogsTheClientsWarningAndTheServersReason()
        {
            using (TestClient alice = TestClient.LoggedIn("alice"))
            {
                string xmlResult;
                Assert.False(alice.Client.GetUserData(9999, out xmlResult));

                // Level 100 entries carry both the server's reason, prefixed with "MATServer:",
                // and the client's own FAILED warning for the call.
                Assert.NotNull(alice.WaitFor("Log 100 MATServer: unknown user 9999"));
                Assert.Contains(alice.Events, e => e.StartsWith("Log 100 ") && e.Contains("GetUserData FAILED"));
            }
        }
    }
}
