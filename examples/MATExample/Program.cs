// What a host program does with the library: point it at the MAT front end, log two users in,
// have one ping the other and the other answer, send a message and answer it, print what comes back and
// the events, log out.
//
//   mono MATExample.exe [frontEndAddress]
//
// Under Mono an event handler must not call the client back (the call would wait for its reply until the
// send timeout): the handlers here only print and signal, and the main thread answers.
using System;
using System.Threading;
using System.Xml.Linq;
using MATCommunicationClientLibrary;
using Microsoft.Win32;

class Program
{
    /// <summary>
    /// Each handler prints with the client's name in front, so the two clients' lines can be told
    /// apart. Main later adds more handlers to the same events, and both run on each event.
    /// </summary>
    static MATClient NewClient(string name)
    {
        MATClient client = new MATClient();
        client.OnMATLoggedOff += xml => Console.WriteLine("{0}: OnMATLoggedOff {1}", name, xml);
        client.OnMATPingServer += xml => Console.WriteLine("{0}: OnMATPingServer {1}", name, xml);
        client.OnMATPongServer += xml => Console.WriteLine("{0}: OnMATPongServer {1}", name, xml);
        client.OnMATPingUser += (id, xml) => Console.WriteLine("{0}: OnMATPingUser {1} {2}", name, id, xml);
        client.OnMATPongUser += (id, xml) => Console.WriteLine("{0}: OnMATPongUser {1} {2}", name, id, xml);
        client.OnMATMessageStatusChange += (peer, id, type, status, xml) => Console.WriteLine("{0}: OnMATMessageStatusChange {1} {2} {3} {4} {5}", name, peer, id, type, status, xml);
        client.OnMATUserStatusChange += (id, type, status, xml) => Console.WriteLine("{0}: OnMATUserStatusChange {1} {2} {3} {4}", name, id, type, status, xml);
        client.OnMATUserRelationChange += (peer, id, type, status, xml) => Console.WriteLine("{0}: OnMATUserRelationChange {1} {2} {3} {4} {5}", name, peer, id, type, status, xml);
        client.OnMATCallStatusChange += (peer, id, type, status, xml) => Console.WriteLine("{0}: OnMATCallStatusChange {1} {2} {3} {4} {5}", name, peer, id, type, status, xml);
        // Log lines below level 100 are dropped; only levels of 100 and above are printed.
        client.OnMATClientLogInfo += (level, text) => { if (level >= 100) Console.WriteLine("{0}: OnMATClientLogInfo {1} {2}", name, level, text); };
        return client;
    }

    static int Main(string[] args)
    {
        string frontEndAddress = args.Length > 0 ? args[0] : "http://localhost:8731/MATFrontend/MATFrontEnd.svc";
        // Writes the front-end address to HKEY_CURRENT_USER\Software\BelroTia\AWS before any
        // client is created. That is the same root RegistryHandler reads from, with AWS as the
        // section and FrontEndAddress as the value name.
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\BelroTia\AWS"))
        {
            key.SetValue("FrontEndAddress", frontEndAddress);
        }

        MATClient alice = NewClient("alice");
        MATClient bob = NewClient("bob");
        // Each AutoResetEvent lets exactly one WaitOne through per Set and then resets itself. A
        // signal that arrives before the main thread waits is therefore kept, not lost.
        AutoResetEvent bobPinged = new AutoResetEvent(false), alicePonged = new AutoResetEvent(false);
        AutoResetEvent bobGotMessage = new AutoResetEvent(false), aliceGotAnswer = new AutoResetEvent(false);
        bob.OnMATPingUser += (id, xml) => bobPinged.Set();
        alice.OnMATPongUser += (id, xml) => alicePonged.Set();
        bob.OnMATMessageStatusChange += (peer, id, type, status, xml) => bobGotMessage.Set();
        alice.OnMATMessageStatusChange += (peer, id, type, status, xml) => aliceGotAnswer.Set();

        string aliceData, bobData;
        // Because || short-circuits, bob's login is not tried when alice's fails. bobData stays
        // unassigned then, which only matters if the method went on, and it returns.
        if (!alice.Login("alice", "alice-pw", 1, "<MATLOGIN />", out aliceData) || !bob.Login("bob", "bob-pw", 1, "<MATLOGIN />", out bobData))
        {
            Console.WriteLine("Login failed: is the MAT server at {0}?", frontEndAddress);
            return 1;
        }
        Console.WriteLine("alice logged in: {0}", aliceData);
        Console.WriteLine("bob logged in: {0}", bobData);
        // The login result must be XML with an id attribute on its root. Without that attribute,
        // Attribute returns null and .Value throws a NullReferenceException.
        int aliceId = int.Parse(XElement.Parse(aliceData).Attribute("id").Value);
        int bobId = int.Parse(XElement.Parse(bobData).Attribute("id").Value);

        Console.WriteLine("alice PingUser: {0}", alice.PingUser(bobId, "<PING text=\"hello bob\" />"));
        // WaitOne(10000) gives up after ten seconds, and its false result is ignored. A lost event
        // only slows the run by that much; the next call still goes ahead.
        bobPinged.WaitOne(10000);
        Console.WriteLine("bob PongUser: {0}", bob.PongUser(aliceId, "<PONG text=\"hello alice\" />"));
        alicePonged.WaitOne(10000);

        string messageData, answerData;
        Console.WriteLine("alice NewMessage: {0}", alice.NewMessage(bobId, 1, "<TEXT>Lunch at noon?</TEXT>", out messageData));
        Console.WriteLine("  {0}", messageData);
        bobGotMessage.WaitOne(10000);
        // The id bob answers with is read from the XML that NewMessage returned to alice.
        int messageId = int.Parse(XElement.Parse(messageData).Attribute("id").Value);
        Console.WriteLine("bob MessageResponse: {0}", bob.MessageResponse(messageId, 1, "<TEXT>Yes, see you there.</TEXT>", out answerData));
        // Logging out only after alice's status-change event has arrived keeps her session open
        // long enough to receive bob's answer.
        aliceGotAnswer.WaitOne(10000);

        Console.WriteLine("alice Logout: {0}", alice.Logout());
        Console.WriteLine("bob Logout: {0}", bob.Logout());
        return 0;
    }
}
