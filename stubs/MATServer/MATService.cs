// Stand-in for the MAT communication server: IMATService with its callback contract, one session per
// client, in memory. Users are the accounts of accounts.txt and the guests that log in. Its XML forms are
// its own plain ones; every blob goes in and out through BelroTia.MATCompression, as the client's do.
// Each operation returns >= 0 on success (the new id for a New* call) and a negative code on failure,
// and on a failure it also pushes the reason to that session with OnClientLogInfo.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Xml.Linq;
using BelroTia;
using MATCommunicationClientLibrary.MATCommunicationService;

namespace MATServer
{
    class MATUser
    {
        public const int ACCOUNT = 0;
        public const int GUEST = 1;

        public int id;
        public int cyveliaId;
        public int type;
        public int status;
        public string name;
        public string password;
        public MATService session;

        public XElement ToXml()
        {
            return new XElement("MATUSER", new XAttribute("id", id), new XAttribute("cyvelia_id", cyveliaId),
                new XAttribute("name", name), new XAttribute("type", type), new XAttribute("status", status));
        }
    }

    class MATServerData
    {
        public readonly List<MATUser> users = new List<MATUser>();

        public MATServerData(string accountsFile)
        {
            foreach (string line in File.ReadAllLines(accountsFile))
            {
                string[] fields = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length == 3 && !line.StartsWith("#"))
                {
                    AddUser(fields[0], fields[1], int.Parse(fields[2]), MATUser.ACCOUNT);
                }
            }
        }

        public MATUser AddUser(string name, string password, int cyveliaId, int type)
        {
            MATUser user = new MATUser { id = users.Count + 1, name = name, password = password, cyveliaId = cyveliaId, type = type };
            users.Add(user);
            return user;
        }

        public MATUser Online(int userId)
        {
            return users.FirstOrDefault(u => u.id == userId && u.session != null);
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class MATService : IMATService
    {
        private const int NOT_LOGGED_IN = -1;
        private const int BAD_CREDENTIALS = -2;
        private const int NOT_FOUND = -3;
        private const int NOT_ONLINE = -4;

        internal static MATServerData Data;
        private readonly IMATServiceCallback callback = OperationContext.Current.GetCallbackChannel<IMATServiceCallback>();
        private MATUser user;

        private static byte[] Compress(XElement xml)
        {
            return MATCompression.Compress(xml.ToString(SaveOptions.DisableFormatting));
        }

        // One-way callback to this session's client; a client that is gone is taken offline.
        private void Push(Action<IMATServiceCallback> send)
        {
            try
            {
                send(callback);
            }
            catch (Exception)
            {
                lock (Data)
                {
                    if (user != null && user.session == this) user.session = null;
                    user = null;
                }
            }
        }

        private int Fail(int code, string reason)
        {
            Push(c => c.OnClientLogInfo(100, MATCompression.Compress(string.Format("MATServer: {0} ({1})", reason, code))));
            return code;
        }

        private int Enter(MATUser newUser, int status, out byte[] xmlzResult)
        {
            MATService previous = newUser.session;
            if (previous != null && previous != this)
            {
                previous.user = null;
                previous.Push(c => c.OnLoggedOff(Compress(new XElement("MATLOGOFF", new XAttribute("code", -1), new XAttribute("reason", "Logged in elsewhere")))));
            }
            newUser.session = this;
            newUser.status = status;
            user = newUser;
            xmlzResult = Compress(user.ToXml());
            ThreadPool.QueueUserWorkItem(delegate { Push(c => c.OnPingServer(Compress(new XElement("MATPING", new XAttribute("time", DateTime.Now.ToString("HH:mm:ss")))))); });
            return user.id;
        }

        #region session

        public int Login(out byte[] xmlzResult, string userName, string password, int status, byte[] data)
        {
            xmlzResult = null;
            lock (Data)
            {
                MATUser account = Data.users.FirstOrDefault(u => u.name == userName && u.type == MATUser.ACCOUNT);
                if (account == null || account.password != password) return Fail(BAD_CREDENTIALS, "bad credentials");
                return Enter(account, status, out xmlzResult);
            }
        }

        public int GuestLogin(out byte[] xmlzResult, string userName, int status, byte[] data)
        {
            xmlzResult = null;
            lock (Data)
            {
                MATUser guest = Data.users.FirstOrDefault(u => u.name == userName);
                if (guest == null) guest = Data.AddUser(userName, null, 0, MATUser.GUEST);
                if (guest.type != MATUser.GUEST) return Fail(BAD_CREDENTIALS, "the name belongs to an account");
                return Enter(guest, status, out xmlzResult);
            }
        }

        public int KeepAlive()
        {
            return user == null ? Fail(NOT_LOGGED_IN, "not logged in") : 0;
        }

        public int Logout()
        {
            lock (Data)
            {
                if (user == null) return Fail(NOT_LOGGED_IN, "not logged in");
                user.session = null;
                user = null;
                return 0;
            }
        }

        #endregion

        #region ping

        public int PingServer(byte[] ping_data)
        {
            if (user == null) return Fail(NOT_LOGGED_IN, "not logged in");
            Push(c => c.OnPongServer(ping_data));
            return 0;
        }

        public int PongServer(byte[] ping_data)
        {
            return user == null ? Fail(NOT_LOGGED_IN, "not logged in") : 0;
        }

        public int PingUser(int pinged_userid, byte[] ping_data)
        {
            return ToUser(pinged_userid, (peer, sender) => peer.OnPingUser(sender, ping_data));
        }

        public int PongUser(int pinging_userid, byte[] ping_data)
        {
            return ToUser(pinging_userid, (peer, sender) => peer.OnPongUser(sender, ping_data));
        }

        private int ToUser(int userId, Action<IMATServiceCallback, int> send)
        {
            lock (Data)
            {
                if (user == null) return Fail(NOT_LOGGED_IN, "not logged in");
                MATUser peer = Data.Online(userId);
                if (peer == null) return Fail(NOT_ONLINE, "user " + userId + " is not online");
                int sender = user.id;
                peer.session.Push(c => send(c, sender));
                return 0;
            }
        }

        #endregion

        public int UpdateUserStatus(out byte[] xmlzResult, int new_status) { throw new NotImplementedException(); }
        public int UpdateUserData(out byte[] xmlzResult, byte[] new_data) { throw new NotImplementedException(); }
        public int UpdateUserAttributes(out byte[] xmlzResult, byte[] new_attributes) { throw new NotImplementedException(); }
        public int NewMessage(out byte[] xmlzResult, int dest_user_id, int msg_type, byte[] data) { throw new NotImplementedException(); }
        public int NewCall(out byte[] xmlzResult, int dest_user_id, int call_type, byte[] data) { throw new NotImplementedException(); }
        public int NewRelation(out byte[] xmlzResult, int dest_user_id, int relation_type, byte[] data) { throw new NotImplementedException(); }
        public int MessageResponse(out byte[] xmlzResult, int msg_id, int response, byte[] data) { throw new NotImplementedException(); }
        public int CallResponse(out byte[] xmlzResult, int call_id, int response, byte[] data) { throw new NotImplementedException(); }
        public int RelationResponse(out byte[] xmlzResult, int relation_id, int response, byte[] data) { throw new NotImplementedException(); }
        public int UpdateRelationStatus(out byte[] xmlzResult, int peer_user_id, int relation_type, int new_status, byte[] data) { throw new NotImplementedException(); }
        public int GetUserData(out byte[] xmlzResult, int user_id) { throw new NotImplementedException(); }
        public int GetUserDataByCyveliaId(out byte[] xmlzResult, int cyvelia_id) { throw new NotImplementedException(); }
        public int GetUserDataByName(out byte[] xmlzResult, string userName) { throw new NotImplementedException(); }
        public int GetMessageData(out byte[] xmlzResult, int msg_id) { throw new NotImplementedException(); }
        public int GetCallData(out byte[] xmlzResult, int call_id) { throw new NotImplementedException(); }
        public int GetRelationData(out byte[] xmlzResult, int relation_id) { throw new NotImplementedException(); }
        public int GetEstablishedRelations(out byte[] xmlzResult, int relation_type) { throw new NotImplementedException(); }
        public int GetPendingRelations(out byte[] xmlzResult, int relation_type) { throw new NotImplementedException(); }
        public int GetPendingMessages(out byte[] xmlzResult, int message_type) { throw new NotImplementedException(); }
    }
}
