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
        public string nickname = "";
        public string description = "";
        public string privateAttributes = "";
        public string publicAttributes = "";
        public MATService session;

        // The private attributes go only to the user himself.
        public XElement ToXml(bool own)
        {
            XElement xml = new XElement("MATUSER", new XAttribute("id", id), new XAttribute("cyvelia_id", cyveliaId),
                new XAttribute("name", name), new XAttribute("type", type), new XAttribute("status", status),
                new XAttribute("nickname", nickname), new XAttribute("description", description),
                new XAttribute("public_attributes", publicAttributes));
            if (own) xml.Add(new XAttribute("private_attributes", privateAttributes));
            return xml;
        }
    }

    /// <summary>A message, call or relation between two users; kind is its element name.</summary>
    class MATItem
    {
        public string kind;
        public int id;
        public int type;
        public int status;
        public MATUser from;
        public MATUser to;
        public string data;

        // <KIND id=".." ...>content</KIND>, the content as the client gave it.
        public string ToXml(string content)
        {
            string xml = new XElement(kind, new XAttribute("id", id), new XAttribute("type", type), new XAttribute("status", status),
                new XAttribute("from", from.id), new XAttribute("to", to.id), "").ToString(SaveOptions.DisableFormatting);
            return xml.Replace("</" + kind + ">", content + "</" + kind + ">");
        }
    }

    class MATServerData
    {
        public readonly List<MATUser> users = new List<MATUser>();
        public readonly List<MATItem> items = new List<MATItem>();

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
        private const int BAD_DATA = -5;
        private const string MESSAGE = "MATMESSAGE";
        private const string CALL = "MATCALL";
        private const string RELATION = "MATRELATION";

        internal static MATServerData Data;
        // Mono's WCF caches its serializers without a lock: callbacks go out one at a time.
        private static readonly object SendLock = new object();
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
                lock (SendLock)
                {
                    send(callback);
                }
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
            xmlzResult = Compress(user.ToXml(true));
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

        #region presence and profile

        public int UpdateUserStatus(out byte[] xmlzResult, int new_status)
        {
            xmlzResult = null;
            lock (Data)
            {
                if (user == null) return Fail(NOT_LOGGED_IN, "not logged in");
                user.status = new_status;
                MATUser changed = user;
                foreach (MATUser other in Data.users.Where(u => u.session != null && u != changed))
                {
                    other.session.Push(c => c.OnUserStatusChange(changed.id, changed.type, new_status, Compress(changed.ToXml(false))));
                }
                xmlzResult = Compress(user.ToXml(true));
                return 0;
            }
        }

        public int UpdateUserData(out byte[] xmlzResult, byte[] new_data)
        {
            return UpdateUser(out xmlzResult, new_data, (u, nickname, description) => { u.nickname = nickname; u.description = description; });
        }

        public int UpdateUserAttributes(out byte[] xmlzResult, byte[] new_attributes)
        {
            return UpdateUser(out xmlzResult, new_attributes, (u, privateAttributes, publicAttributes) => { u.privateAttributes = privateAttributes; u.publicAttributes = publicAttributes; });
        }

        // The blob joins two texts (MATCompression.Compress(string, string)).
        private int UpdateUser(out byte[] xmlzResult, byte[] data, Action<MATUser, string, string> update)
        {
            xmlzResult = null;
            lock (Data)
            {
                if (user == null) return Fail(NOT_LOGGED_IN, "not logged in");
                string first, second;
                if (!MATCompression.Decompress(data, out first, out second)) return Fail(BAD_DATA, "bad data");
                update(user, first ?? "", second ?? "");
                xmlzResult = Compress(user.ToXml(true));
                return 0;
            }
        }

        #endregion

        #region messages, calls and relations

        public int NewMessage(out byte[] xmlzResult, int dest_user_id, int msg_type, byte[] data)
        {
            return NewItem(MESSAGE, dest_user_id, msg_type, data, out xmlzResult,
                (c, item) => c.OnMessageStatusChange(item.from.id, item.id, item.type, item.status, MATCompression.Compress(item.ToXml(item.data))));
        }

        // The callee gets two parts, the <MATCALL> and the caller's own data, which its client merges.
        public int NewCall(out byte[] xmlzResult, int dest_user_id, int call_type, byte[] data)
        {
            return NewItem(CALL, dest_user_id, call_type, data, out xmlzResult,
                (c, item) => c.OnCallStatusChange(item.from.id, item.id, item.type, item.status, MATCompression.JoinBuffers(MATCompression.Compress(item.ToXml("")), data)));
        }

        public int NewRelation(out byte[] xmlzResult, int dest_user_id, int relation_type, byte[] data)
        {
            return NewItem(RELATION, dest_user_id, relation_type, data, out xmlzResult,
                (c, item) => c.OnUserRelationChange(item.from.id, item.id, item.type, item.status, MATCompression.Compress(item.ToXml(item.data))));
        }

        public int MessageResponse(out byte[] xmlzResult, int msg_id, int response, byte[] data)
        {
            return Respond(MESSAGE, msg_id, response, data, out xmlzResult,
                (c, item, xml) => c.OnMessageStatusChange(item.to.id, item.id, item.type, item.status, xml));
        }

        public int CallResponse(out byte[] xmlzResult, int call_id, int response, byte[] data)
        {
            return Respond(CALL, call_id, response, data, out xmlzResult,
                (c, item, xml) => c.OnCallStatusChange(item.to.id, item.id, item.type, item.status, xml));
        }

        public int RelationResponse(out byte[] xmlzResult, int relation_id, int response, byte[] data)
        {
            return Respond(RELATION, relation_id, response, data, out xmlzResult,
                (c, item, xml) => c.OnUserRelationChange(item.to.id, item.id, item.type, item.status, xml));
        }

        public int UpdateRelationStatus(out byte[] xmlzResult, int peer_user_id, int relation_type, int new_status, byte[] data)
        {
            xmlzResult = null;
            lock (Data)
            {
                if (user == null) return Fail(NOT_LOGGED_IN, "not logged in");
                MATItem relation = Data.items.FirstOrDefault(i => i.kind == RELATION && i.type == relation_type
                    && ((i.from == user && i.to.id == peer_user_id) || (i.to == user && i.from.id == peer_user_id)));
                if (relation == null) return Fail(NOT_FOUND, "no relation of type " + relation_type + " with user " + peer_user_id);
                relation.status = new_status;
                string xml = relation.ToXml(MATCompression.DecompressString(data) ?? "");
                MATUser peer = relation.from == user ? relation.to : relation.from;
                int sender = user.id;
                if (peer.session != null) peer.session.Push(c => c.OnUserRelationChange(sender, relation.id, relation.type, new_status, MATCompression.Compress(xml)));
                xmlzResult = MATCompression.Compress(xml);
                return 0;
            }
        }

        // A new item from this user to dest, at status 0; dest hears of it where online.
        private int NewItem(string kind, int dest, int type, byte[] data, out byte[] xmlzResult, Action<IMATServiceCallback, MATItem> notify)
        {
            xmlzResult = null;
            lock (Data)
            {
                if (user == null) return Fail(NOT_LOGGED_IN, "not logged in");
                MATUser to = Data.users.FirstOrDefault(u => u.id == dest);
                if (to == null) return Fail(NOT_FOUND, "unknown user " + dest);
                MATItem item = new MATItem { kind = kind, id = Data.items.Count + 1, type = type, from = user, to = to, data = MATCompression.DecompressString(data) ?? "" };
                Data.items.Add(item);
                if (to.session != null) to.session.Push(c => notify(c, item));
                xmlzResult = MATCompression.Compress(item.ToXml(item.data));
                return item.id;
            }
        }

        // The addressee answers: the item takes the response as its status, and its sender hears of it.
        private int Respond(string kind, int id, int response, byte[] data, out byte[] xmlzResult, Action<IMATServiceCallback, MATItem, byte[]> notify)
        {
            xmlzResult = null;
            lock (Data)
            {
                if (user == null) return Fail(NOT_LOGGED_IN, "not logged in");
                MATItem item = Data.items.FirstOrDefault(i => i.kind == kind && i.id == id && i.to == user);
                if (item == null) return Fail(NOT_FOUND, "no " + kind + " " + id + " addressed to you");
                item.status = response;
                xmlzResult = MATCompression.Compress(item.ToXml(MATCompression.DecompressString(data) ?? ""));
                byte[] xml = xmlzResult;
                if (item.from.session != null) item.from.session.Push(c => notify(c, item, xml));
                return 0;
            }
        }

        #endregion

        #region retrieve data

        public int GetUserData(out byte[] xmlzResult, int user_id)
        {
            return GetUser(out xmlzResult, u => u.id == user_id, "unknown user " + user_id);
        }

        public int GetUserDataByCyveliaId(out byte[] xmlzResult, int cyvelia_id)
        {
            return GetUser(out xmlzResult, u => u.type == MATUser.ACCOUNT && u.cyveliaId == cyvelia_id, "unknown Cyvelia id " + cyvelia_id);
        }

        public int GetUserDataByName(out byte[] xmlzResult, string userName)
        {
            return GetUser(out xmlzResult, u => u.name == userName, "unknown user " + userName);
        }

        private int GetUser(out byte[] xmlzResult, Func<MATUser, bool> which, string unknown)
        {
            xmlzResult = null;
            lock (Data)
            {
                if (user == null) return Fail(NOT_LOGGED_IN, "not logged in");
                MATUser found = Data.users.FirstOrDefault(which);
                if (found == null) return Fail(NOT_FOUND, unknown);
                xmlzResult = Compress(found.ToXml(found == user));
                return found.id;
            }
        }

        public int GetMessageData(out byte[] xmlzResult, int msg_id)
        {
            return GetItem(MESSAGE, msg_id, out xmlzResult);
        }

        public int GetCallData(out byte[] xmlzResult, int call_id)
        {
            return GetItem(CALL, call_id, out xmlzResult);
        }

        public int GetRelationData(out byte[] xmlzResult, int relation_id)
        {
            return GetItem(RELATION, relation_id, out xmlzResult);
        }

        public int GetEstablishedRelations(out byte[] xmlzResult, int relation_type)
        {
            return GetList(RELATION, i => i.type == relation_type && i.status == 1 && (i.from == user || i.to == user), out xmlzResult);
        }

        public int GetPendingRelations(out byte[] xmlzResult, int relation_type)
        {
            return GetList(RELATION, i => i.type == relation_type && i.status == 0 && i.to == user, out xmlzResult);
        }

        public int GetPendingMessages(out byte[] xmlzResult, int message_type)
        {
            return GetList(MESSAGE, i => i.type == message_type && i.status == 0 && i.to == user, out xmlzResult);
        }

        // An item that this user sent or received.
        private int GetItem(string kind, int id, out byte[] xmlzResult)
        {
            xmlzResult = null;
            lock (Data)
            {
                if (user == null) return Fail(NOT_LOGGED_IN, "not logged in");
                MATItem item = Data.items.FirstOrDefault(i => i.kind == kind && i.id == id && (i.from == user || i.to == user));
                if (item == null) return Fail(NOT_FOUND, "unknown " + kind + " " + id);
                xmlzResult = MATCompression.Compress(item.ToXml(item.data));
                return item.id;
            }
        }

        // The list wrapped in one element, <MATMESSAGES> or <MATRELATIONS>; the result is its length.
        private int GetList(string kind, Func<MATItem, bool> which, out byte[] xmlzResult)
        {
            xmlzResult = null;
            lock (Data)
            {
                if (user == null) return Fail(NOT_LOGGED_IN, "not logged in");
                MATItem[] found = Data.items.Where(i => i.kind == kind && which(i)).ToArray();
                xmlzResult = MATCompression.Compress("<" + kind + "S>" + string.Concat(found.Select(i => i.ToXml(i.data))) + "</" + kind + "S>");
                return found.Length;
            }
        }

        #endregion
    }
}
