/*
 * Exposes a server session to COM clients: most public operations compress their XML arguments,
 * call the server through a proxy, decompress the reply, log it through LogToClient and return
 * success as a bool, and any exception tears the connection down through HandleServerException.
 * Session flags and stored credentials live in autologinData, which is also the single lock shared
 * by Login, GuestLogin, Logout, both timers and the server's logoff callback. Login or GuestLogin
 * must succeed first; it stores the credentials that TryAutoLogin replays whenever the proxy has
 * been dropped. That replay runs either synchronously at the start of each operation or from a
 * self-rescheduling one-shot timer that backs off from 5 to 20 seconds, while a second timer sends
 * KeepAlive every 600 seconds during a session. Connection changes reach the COM side as synthetic
 * MATLOGOFF notifications passed straight to the base HandleLogoff.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using BelroTia;

namespace MATCommunicationClientLibrary
{
  /// <summary>
  /// MAT server as a COM object instantiated by its client
  /// </summary>
  [ComVisible(true), ClassInterface(ClassInterfaceType.None),
  ComSourceInterfaces(typeof(IMATEvent))]
  [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
  public class MATClient : MATClientCallback, IMATClient
  {
    // Seconds after which the KeepAlive behavior of client is triggered
    private const int KEEPALIVE_INTERVAL_SECS = 600; // 10 minutes
    /// <summary>
    /// Delay before the first autologin tick only; every later tick is rescheduled by
    /// autologinTimerFunction with a 5 to 20 second backoff.
    /// </summary>
    private const int AUTOLOGIN_INTERVAL_SECS = 1;
    /// <summary>
    /// Proxy for all server calls; null means there is no usable connection. InitializeProxy
    /// replaces it and CleanUp drops it.
    /// </summary>
    private MATClientProxy matClient = null;
    /// <summary>
    /// Used only while InitializeProxy builds a new connection, to ask for the server address that
    /// the client proxy connects to.
    /// </summary>
    private MATFrontEndProxy matFrontend = null;

    /// <summary>
    /// Handle logoff notification from server
    /// </summary>
    protected override void HandleLogoff(string xmlData)
    {
      // Server-initiated logoff. Only code -1 is forwarded to the base handler and also switches
      // autologin off; any other code is swallowed here, and because enableAutologin is left as it
      // was, the autologin timer reconnects with the stored credentials.
      lock (autologinData)
      {
        MATLogoffData logoffData = new MATLogoffData(xmlData);
        if (logoffData.code == -1)
        {
          autologinData.enableAutologin = false;
          autologinData.connectionActive = false;
          base.HandleLogoff(xmlData);
        }
        // Runs for every code, so the proxy is always dropped. The synthetic notifications sent
        // elsewhere in this class call base.HandleLogoff directly and therefore never reach this
        // override or this CleanUp.
        CleanUp();
      }
    }

    /// <summary>
    /// Shared session state and the lock object for every stateful method here. Monitor locks are
    /// reentrant, so nested paths such as TryAutoLogin to InitializeProxy to CleanUp take it again
    /// on the same thread without deadlocking.
    /// </summary>
    private MATAutoLoginData autologinData = new MATAutoLoginData();

    /// <summary>
    /// Constructor
    /// </summary>
    public MATClient()
    {
      matClient = null;
      matFrontend = null;

      // AutoReset keeps its default here, so this timer fires every 600,000 ms for the client's
      // whole lifetime.
      System.Timers.Timer keepAliveTimer = new System.Timers.Timer( KEEPALIVE_INTERVAL_SECS*1000 );
      keepAliveTimer.Elapsed += WeakTimerHandler(this, true);
      keepAliveTimer.Start();
      // The first autologin tick fires after 1000 ms. Each tick does nothing while a session
      // exists or autologin is disabled, but it still schedules the next tick.
      System.Timers.Timer autologinTimer = new System.Timers.Timer( AUTOLOGIN_INTERVAL_SECS*1000 );
      autologinTimer.Elapsed += WeakTimerHandler(this, false);
      // One-shot, because each tick creates its own successor with a delay computed from the retry
      // count instead of repeating at a fixed interval.
      autologinTimer.AutoReset = false;
      autologinTimer.Start();
    }

    /// <summary>
    /// Timer handler that reaches the client through a weak reference, so that the timers do not keep a released
    /// client alive; once the client is gone, the timer is disposed.
    /// </summary>
    private static ElapsedEventHandler WeakTimerHandler(MATClient client, bool keepAlive)
    {
      // The returned delegate captures only this weak reference and the flag, so a running timer
      // does not hold the client.
      WeakReference weakClient = new WeakReference(client);
      return delegate(object source, ElapsedEventArgs e)
      {
        MATClient target = (MATClient)weakClient.Target;
        // Once the client has been collected, the firing timer is disposed and no successor is
        // created, which ends both the keepalive repetition and the autologin chain.
        if (target == null) ((System.Timers.Timer)source).Dispose();
        else if (keepAlive) target.keepAliveTimerFunction(source, e);
        else target.autologinTimerFunction(source, e);
      };
    }

    /// <summary>
    /// Finalizer. Calling Logout here turns off autologin and ends any open server session when the
    /// collected client still held one.
    /// </summary>
    ~MATClient()
    {
      LogInfo("Destructor", "Destroying client...");
      Logout();
      matClient = null;
      matFrontend = null;
      LogInfo("Destructor", "Client destroyed.");
    }

    /// <summary>
    /// Replays the stored login when there is no session and autologin is enabled, then always
    /// reports the resulting state. The notifyStatusChange flag is true only for timer-driven
    /// attempts; LoggedIn passes false.
    /// </summary>
    private bool TryAutoLogin(bool notifyStatusChange)
    {
      lock (autologinData)
      {
        // A dropped proxy forces loggedIn false, so a stale flag cannot skip the reconnection
        // attempt below.
        if (matClient == null)
        {
          autologinData.loggedIn = false;
        }
        if (!autologinData.loggedIn && autologinData.enableAutologin)
        {
          LogInfo("AUTOLOGIN", "Trying to reconnect...");

          try
          {
            // InitializeProxy clears enableAutologin as a side effect; the finally block below
            // sets it back so that a failed replay leaves the timer retrying.
            if (InitializeProxy())
            {
              int ret = -1;
              byte[] compressedUserData = null;
              String userData = "";
              // A null password marks a guest session, because GuestLogin stores null while Login
              // stores the given password.
              if (autologinData.password == null)
              {
                ret = matClient.GuestLogin(out compressedUserData, autologinData.userName, autologinData.status, MATCompression.Compress(autologinData.xmlInputData));
              }
              else
              {
                ret = matClient.Login(out compressedUserData, autologinData.userName, autologinData.password, autologinData.status, MATCompression.Compress(autologinData.xmlInputData));
              }
              // Decompressed before the result is checked, so the failure log also shows what the
              // server returned.
              userData = MATCompression.DecompressString(compressedUserData);
              if (ret >= 0)
              {
                autologinData.loggedIn = true;
                LogInfo("AUTOLOGIN", String.Format("AutoLogin OK ([{0}] --> {1}", autologinData.userName, userData));
              }
              else
              {
                LogWarning("AUTOLOGIN", String.Format("AutoLogin failed ([{0}] --> Error code: {1})[{2}]", autologinData.userName, ret, userData));
              }
            }
            else
            {
              LogError("AUTOLOGIN", "Failed to initialize proxy.");
            }
          }
          catch (Exception e)
          {
            LogException("AUTOLOGIN", "Client exception: " + e.Message);
          }
          finally
          {
            // This branch is entered only when autologin was enabled, so this line restores the
            // value that InitializeProxy cleared.
            autologinData.enableAutologin = true;
            // connectionActive holds the state last announced to the client. Restoration is
            // announced at once, but a loss is announced only when autoLoginRetries is already 2
            // or more while this attempt runs. That count is incremented after each failed timer
            // attempt, so the third consecutive failure (counts 0, 1, 2) is the first to report
            // the loss.
            if (notifyStatusChange && autologinData.connectionActive != autologinData.loggedIn)
            {
              if (autologinData.loggedIn)
              {
                base.HandleLogoff("<MATLOGOFF code=\"1\" reason=\"Connection restored\" />");
                autologinData.connectionActive = true;
              }
              else if (autologinData.autoLoginRetries > 1)
              {
                base.HandleLogoff("<MATLOGOFF code=\"0\" reason=\"Connection lost\" />");
                autologinData.connectionActive = false;
              }
            }
          }
        }

        // Runs on every call, including the LoggedIn check at the start of each public operation,
        // so the client receives a 100 or -100 status notification for each of those operations.
        if (autologinData.loggedIn)
        {
          base.HandleLogoff("<MATLOGOFF code=\"100\" status=\"connected\" />");
        }
        else
        {
          base.HandleLogoff("<MATLOGOFF code=\"-100\" status=\"disconnected\" />");
        }
        return autologinData.loggedIn;
      }
    }

    /// <summary>
    /// Guard used by the public operations. When there is no session it reconnects synchronously on
    /// the caller's thread, without the restored or lost notifications.
    /// </summary>
    private bool LoggedIn()
    {
      return TryAutoLogin(false);
    }

    /// <summary>
    /// Clears only the session flag and the proxies; enableAutologin and the stored credentials are
    /// kept, so the autologin timer can rebuild the connection afterwards.
    /// </summary>
    private void CleanUp()
    {
      lock (autologinData)
      {
        autologinData.loggedIn = false;
        matFrontend = null;
        matClient = null;
      }
    }

    /// <summary>
    /// Discards any current connection and builds a fresh proxy pair. It returns false only when
    /// construction throws, and in that case HandleServerException has already reported a
    /// disconnect.
    /// </summary>
    private bool InitializeProxy()
    {
      lock (autologinData)
      {
        // Cleared so that a failed manual Login or GuestLogin leaves autologin off instead of
        // retrying bad credentials. Success in those methods, and the finally block in
        // TryAutoLogin, turn it back on.
        autologinData.enableAutologin = false;
        if (autologinData.loggedIn)
        {
          autologinData.loggedIn = false;
          try
          {
            // Ends the previous server session before its proxy is dropped. Errors are ignored
            // because that proxy is discarded either way.
            if (matClient != null) matClient.Logout();
          }
          catch (Exception)
          {
          }
        }
        CleanUp();
        try
        {
          matFrontend = new MATFrontEndProxy();
          // Passing this as the callback target routes server notifications, such as HandleLogoff,
          // to this object.
          matClient = new MATClientProxy(this, matFrontend.GetFrontendServerAddress());
          return true;
        }
        catch (Exception e)
        {
          HandleServerException("InitializeProxy::CreateProxy", String.Format("{0} - {1}", e.Message, e.StackTrace));
        }
        return false;
      }
    }

    /// <summary>
    /// Body of every autologin tick; it runs entirely under the lock, so it cannot overlap a manual
    /// Login, Logout or the logoff callback.
    /// </summary>
    private void autologinTimerFunction(object source, ElapsedEventArgs e)
    {
      lock (autologinData)
      {
        try
        {
          // The return still passes through the finally block, so the next tick is scheduled even
          // when there is nothing to do.
          if (autologinData.loggedIn || !autologinData.enableAutologin)
          {
            autologinData.autoLoginRetries = 0;
            return;
          }
          // Exceptions are already caught inside TryAutoLogin, and this catch also keeps the
          // rescheduling in finally from being skipped.
          if (!TryAutoLogin(true))
          {
            autologinData.autoLoginRetries++;
          }
          else
          {
            autologinData.autoLoginRetries = 0;
          }
        }
        catch (Exception)
        {
        }
        finally
        {
          // Cap timer at twenty seconds
          int timerDelaySeconds = 5 * (autologinData.autoLoginRetries + 1);
          // Linear backoff by retry count: 0 retries gives 5 s, 1 gives 10 s, 2 gives 15 s, and 3
          // or more give 5 times 4, which is 20 s, the cap.
          if (timerDelaySeconds > 20) timerDelaySeconds = 20;
          
          // A new one-shot timer is created for each tick, each with its own weak handler, instead
          // of reusing the one that just fired.
          System.Timers.Timer autologinTimer = new System.Timers.Timer(timerDelaySeconds*1000);
          autologinTimer.Elapsed += WeakTimerHandler(this, false);
          autologinTimer.AutoReset = false;
          autologinTimer.Start();
        }
      }
    }

    private void keepAliveTimerFunction(object source, ElapsedEventArgs e)
    {
      lock (autologinData)
      {
        // Only sends while a session exists, so this timer never triggers a reconnect itself;
        // reconnection is left to the autologin timer.
        if (autologinData.loggedIn)
        {
          // KeepAlive's own LoggedIn check sees the session and only re-sends the connected status
          // before calling the server.
          this.KeepAlive();
        }
      }
    }

    /// <summary>
    /// Common failure path for every server exception. It drops the proxy and announces the
    /// disconnect but leaves enableAutologin unchanged, so an established session that breaks is
    /// rebuilt by the autologin timer. It always returns false.
    /// </summary>
    private bool HandleServerException(string where, string logmessage)
    {
      LogException(where, logmessage);
      CleanUp();
      base.HandleLogoff("<MATLOGOFF code=\"-100\" status=\"disconnected\" />");
      return false;
    }

    /// <summary>
    /// Login user
    /// </summary>
    public bool Login(String userName, String password, int status, String xmlInputData, out String userData)
    {
      // Set first so the out parameter has a defined value on every return path, including an
      // early failure of InitializeProxy.
      userData = "";
      lock (autologinData)
      {
        // Any existing session is logged out and replaced, even when the same user logs in again.
        if (!InitializeProxy()) return false;
        try
        {
          byte[] compressedUserData = null;
          // On a negative result loggedIn stays false from CleanUp and enableAutologin stays false
          // from InitializeProxy, and the previously stored credentials are left unchanged.
          int ret = matClient.Login(out compressedUserData, userName, password, status, MATCompression.Compress(xmlInputData));
          userData = MATCompression.DecompressString(compressedUserData);
          if (ret >= 0)
          {
            // These fields are exactly what TryAutoLogin replays. The XML is kept uncompressed and
            // is compressed again on each attempt.
            autologinData.enableAutologin = true;
            autologinData.connectionActive = true;
            autologinData.userName = userName;
            autologinData.password = password;
            autologinData.status = status;
            autologinData.xmlInputData = xmlInputData;
            autologinData.loggedIn = true;
            // The password is replaced by a mask in the log; the two sizes show the compressed and
            // decompressed length of the reply.
            LogInfo("LOGIN", String.Format("Login OK ([{0}][{1}]) Data ({2}>>{3}): {4}", userName, "***",compressedUserData.Length,userData.Length, userData));
          }
          else
          {
            LogWarning("LOGIN", String.Format("Login failed - bad credentials?! ([{0}][{1}] - Error code: {2})[{3}]", userName, "***", ret, userData));
          }
        }
        catch (Exception e)
        {
          HandleServerException("LOGIN::Login", String.Format("([{0}][{1}]) {2} - {3}", userName, "***", e.Message, e.StackTrace));
        }
        // Returns the session flag rather than the server code, so a failed login and an exception
        // both give false.
        return autologinData.loggedIn;
      }
    }

    /// <summary>
    /// Login user
    /// </summary>
    public bool GuestLogin(String userName, int status, String xmlData, out String userData)
    {
      userData = "";
      lock (autologinData)
      {
        // Same sequence as Login, except that no password is sent and a guest session is recorded.
        if (!InitializeProxy()) return false;
        try
        {
          byte[] compressedUserData = null;
          int ret = matClient.GuestLogin(out compressedUserData, userName, status, MATCompression.Compress(xmlData));
          userData = MATCompression.DecompressString(compressedUserData);
          if (ret >= 0)
          {
            autologinData.enableAutologin = true;
            autologinData.connectionActive = true;
            autologinData.userName = userName;
            // Storing null is what makes TryAutoLogin choose GuestLogin when it reconnects this
            // session.
            autologinData.password = null;
            autologinData.status = status;
            autologinData.xmlInputData = xmlData;
            autologinData.loggedIn = true;
            LogInfo("GUESTLOGIN", String.Format("Login OK ([{0}]) Data ({1}>>{2}): {3}", userName, compressedUserData.Length, userData.Length, userData));
          }
          else
          {
            LogWarning("GUESTLOGIN", String.Format("Login failed - bad credentials?! ([{0}] - Error code: {1})[{2}]", userName, ret, userData));
          }
        }
        catch (Exception e)
        {
          HandleServerException("GUESTLOGIN::Login", String.Format("([{0}]) {1} - {2}", userName, e.Message, e.StackTrace));
        }
        return autologinData.loggedIn;
      }
    }

    /// <summary>
    /// Keep alive
    /// </summary>
    public bool KeepAlive()
    {
      // Each public operation from here on opens with this guard, which may reconnect first; a
      // false result means no session could be obtained and nothing was sent.
      if (!LoggedIn())
      {
        return false;
      }
      try
      {
        // When called through the public interface, this and the similar server calls below run
        // outside the lock. Only the keepalive timer path holds the lock during the call.
        int ret = matClient.KeepAlive();
        // A result of zero or above counts as success throughout this class; negative values are
        // error codes from the server.
        if (ret >= 0)
        {
          LogDebug("KEEPALIVE", String.Format("KeepAlive OK ({0})", ret));
          return true;
        }
        else
        {
          // A negative result is only logged and the session is kept; only a thrown exception
          // tears the connection down.
          LogWarning("KEEPALIVE", String.Format("KeepAlive FAILED ({0})", ret));
        }
      }
      catch (Exception e)
      {
        HandleServerException("KEEPALIVE", String.Format("{0} - {1}", e.Message, e.StackTrace));
      }
      return false;
    }

    /// <summary>
    /// Logout user
    /// </summary>
    public bool Logout()
    {
      // Unlike the other operations, Logout does not use LoggedIn, so it never reconnects just to
      // log out.
      lock (autologinData)
      {
        // Cleared before the session check, so calling Logout stops autologin even when there is
        // currently no session.
        autologinData.enableAutologin = false;
        autologinData.connectionActive = false;
        if (!autologinData.loggedIn) return false;
        try
        {
          int ret = matClient.Logout();
          if (ret >= 0)
          {
            // Only a successful result clears loggedIn. A negative result leaves the session
            // flagged as open but with autologin already off.
            autologinData.loggedIn = false;
            LogDebug("LOGOUT", String.Format("Logout OK ({0})", ret));
            return true;
          }
          else
          {
            LogWarning("LOGOUT", String.Format("Logout FAILED ({0})", ret));
          }
        }
        catch (Exception e)
        {
          // After an exception the proxy is dropped and loggedIn is cleared, but autologin stays
          // off because of the lines above.
          HandleServerException("LOGOUT", String.Format("{0} - {1}", e.Message, e.StackTrace));
        }
        return false;
      }
    }

    /// <summary>
    /// Ping server
    /// </summary>
    public bool PingServer(String xmlData)
    {
      if (!LoggedIn())
      {
        return false;
      }
      try
      {
        // The XML payload is compressed before sending; the reply is only an integer code.
        int ret = matClient.PingServer(MATCompression.Compress(xmlData));
        if (ret >= 0)
        {
          LogDebug("PINGSERVER", String.Format("PingServer OK ({0}) [{1}]", ret, xmlData));
          return true;
        }
        else
        {
          LogWarning("PINGSERVER", String.Format("PingServer FAILED ({0}) [{1}]", ret, xmlData));
        }
      }
      catch (Exception e)
      {
        HandleServerException("PINGSERVER", String.Format("{0} - {1} [{2}]", e.Message, e.StackTrace, xmlData));
      }
      return false;
    }

    /// <summary>
    /// Pong server
    /// </summary>
    public bool PongServer(String xmlData)
    {
      if (!LoggedIn())
      {
        return false;
      }
      try
      {
        // Same pattern as PingServer, with the same compressed payload and integer reply.
        int ret = matClient.PongServer(MATCompression.Compress(xmlData));
        if (ret >= 0)
        {
          LogDebug("PONGSERVER", String.Format("PongServer OK ({0}) [{1}]", ret, xmlData));
          return true;
        }
        else
        {
          LogWarning("PONGSERVER", String.Format("PongServer FAILED ({0}) [{1}]", ret, xmlData));
        }
      }
      catch (Exception e)
      {
        HandleServerException("PONGSERVER", String.Format("{0} - {1} [{2}]", e.Message, e.StackTrace, xmlData));
      }
      return false;
    }

    /// <summary>
    /// Ping user
    /// </summary>
    public bool PingUser(Int32 pinged_userid, String xmlData)
    {
      if (!LoggedIn())
      {
        return false;
      }
      try
      {
        // The target user id is sent as given, uncompressed, alongside the compressed XML.
        int ret = matClient.PingUser(pinged_userid, MATCompression.Compress(xmlData));
        if (ret >= 0)
        {
          LogDebug("PINGUSER", String.Format("PingUser OK ({0}) [{1}][{2}]", ret, pinged_userid, xmlData));
          return true;
        }
        else
        {
          LogWarning("PINGUSER", String.Format("PingUser FAILED ({0}) [{1}][{2}]", ret, pinged_userid, xmlData));
        }
      }
      catch (Exception e)
      {
        HandleServerException("PINGUSER", String.Format("{0} - {1} [{2}][{3}]", e.Message, e.StackTrace, pinged_userid, xmlData));
      }
      return false;
    }

    /// <summary>
    /// Pong user
    /// </summary>
    public bool PongUser(Int32 pinging_userid, String xmlData)
    {
      if (!LoggedIn())
      {
        return false;
      }
      try
      {
        // Same pattern as PingUser, naming the user that sent the ping.
        int ret = matClient.PongUser(pinging_userid, MATCompression.Compress(xmlData));
        if (ret >= 0)
        {
          LogDebug("PONGUSER", String.Format("PongUser OK ({0}) [{1}][{2}]", ret, pinging_userid, xmlData));
          return true;
        }
        else
        {
          LogWarning("PONGUSER", String.Format("PongUser FAILED ({0}) [{1}][{2}]", ret, pinging_userid, xmlData));
        }
      }
      catch (Exception e)
      {
        HandleServerException("PONGUSER", String.Format("{0} - {1} [{2}][{3}]", e.Message, e.StackTrace, pinging_userid, xmlData));
      }
      return false;
    }

    /// <summary>
    /// Update user status
    /// </summary>
    public bool UpdateUserStatus(Int32 new_status)
    {
      if (!LoggedIn())
      {
        return false;
      }
      try
      {
        byte[] compressedXmlResult = null;
        // The new status is not copied into autologinData, so a later automatic reconnect logs in
        // with the status given to Login or GuestLogin.
        int ret = matClient.UpdateUserStatus(out compressedXmlResult, new_status);
        if (ret >= 0)
        {
          // The reply is decompressed only for logging; no result is returned to the caller.
          LogDebug("UPDATEUSERSTATUS", String.Format("UpdateUserStatus OK ({0}) [{1}][{2}]", ret, new_status, MATCompression.DecompressString(compressedXmlResult)));
          return true;
        }
        else
        {
          LogWarning("UPDATEUSERSTATUS", String.Format("UpdateUserStatus FAILED ({0}) [{1}][{2}]", ret, new_status, MATCompression.DecompressString(compressedXmlResult)));
        }
      }
      catch (Exception e)
      {
        HandleServerException("UPDATEUSERSTATUS", String.Format("{0} - {1} [{2}]", e.Message, e.StackTrace, new_status));
      }
      return false;
    }

    /// <summary>
    /// Update user data
    /// </summary>
    public bool UpdateUserData(String nickname, String public_description)
    {
      if (!LoggedIn())
      {
        return false;
      }
      try
      {
        byte[] compressedXmlResult = null;
        // The two-argument Compress packs both strings into a single payload.
        int ret = matClient.UpdateUserData(out compressedXmlResult, MATCompression.Compress(nickname, public_description));
        if (ret >= 0)
        {
          LogDebug("UPDATEUSERDATA", String.Format("UpdateUserData OK ({0}) [{1}][{2}][{3}]", ret, nickname, public_description, MATCompression.DecompressString(compressedXmlResult)));
          return true;
        }
        else
        {
          LogWarning("UPDATEUSERDATA", String.Format("UpdateUserData FAILED ({0}) [{1}][{2}][{3}]", ret, nickname, public_description, MATCompression.DecompressString(compressedXmlResult)));
        }
      }
      catch (Exception e)
      {
        HandleServerException("UPDATEUSERDATA", String.Format("{0} - {1} [{2}][{3}]", e.Message, e.StackTrace, nickname, public_description));
      }
      return false;
    }

    /// <summary>
    /// Update user attributes
    /// </summary>
    public bool UpdateUserAttributes(String private_attributes, String public_attributes)
    {
      if (!LoggedIn())
      {
        return false;
      }
      try
      {
        byte[] compressedXmlResult = null;
        // Both attribute strings travel in one compressed payload, as in UpdateUserData.
        int ret = matClient.UpdateUserAttributes(out compressedXmlResult, MATCompression.Compress(private_attributes, public_attributes));
        if (ret >= 0)
        {
          LogDebug("UPDATEUSERATTRIBUTES", String.Format("UpdateUserAttributes OK ({0}) [{1}][{2}][{3}]", ret, private_attributes, public_attributes, MATCompression.DecompressString(compressedXmlResult)));
          return true;
        }
        else
        {
          LogWarning("UPDATEUSERATTRIBUTES", String.Format("UpdateUserAttributes FAILED ({0}) [{1}][{2}][{3}]", ret, private_attributes, public_attributes, MATCompression.DecompressString(compressedXmlResult)));
        }
      }
      catch (Exception e)
      {
        HandleServerException("UPDATEUSERATTRIBUTES", String.Format("{0} - {1} [{2}][{3}]", e.Message, e.StackTrace, private_attributes, public_attributes));
      }
      return false;
    }

    /// <summary>
    /// New message
    /// </summary>
    public bool NewMessage(int dest_user_id, int msg_type, String xmlData, out String messageData)
    {
      // Empty until the server answers, so callers get an empty string when there is no session or
      // when the call throws.
      messageData = "";
      if (!LoggedIn())
      {
        return false;
      }
      try
      {
        byte[] compressedXmlResult = null;
        int ret = matClient.NewMessage(out compressedXmlResult, dest_user_id, msg_type, MATCompression.Compress(xmlData));
        // Filled before the result is checked, so on a negative code the caller still receives
        // whatever reply data the server sent.
        messageData = MATCompression.DecompressString(compressedXmlResult);
        if (ret >= 0)
        {
          LogDebug("NEWMESSAGE", String.Format("NewMessage OK ({0}) [{1}][{2}][{3}][{4}]", ret, dest_user_id, msg_type, xmlData, messageData));
          return true;
        }
        else
        {
          LogWarning("NEWMESSAGE", String.Format("NewMessage FAILED ({0}) [{1}][{2}][{3}][{4}]", ret, dest_user_id, msg_type, xmlData, messageData));
        }
      }
      catch (Exception e)
      {
        HandleServerException("NEWMESSAGE", String.Format("{0} - {1} [{2}][{3}][{4}]", e.Message, e.StackTrace, dest_user_id, msg_type, xmlData));
      }
      return false;
    }

    /// <summary>
    /// New call
    /// </summary>
    public bool NewCall(int dest_user_id, int call_type, String xmlData, out String callData)
    {
      callData = "";
      if (!LoggedIn())
      {
        return false;
      }
      try
      {
        byte[] compressedXmlResult = null;
        // Same shape as NewMessage; the reply is returned through callData whether the code is
        // positive or negative.
        int ret = matClient.NewCall(out compressedXmlResult, dest_user_id, call_type, MATCompression.Compress(xmlData));
        callData = MATCompression.DecompressString(compressedXmlResult);
        if (ret >= 0)
        {
          LogDebug("NEWCALL", String.Format("NewCall OK ({0}) [{1}][{2}][{3}][{4}]", ret, dest_user_id, call_type, xmlData, callData));
          return true;
        }
        else
        {
          LogWarning("NEWCALL", String.Format("NewCall FAILED ({0}) [{1}][{2}][{3}][{4}]", ret, dest_user_id, call_type, xmlData, callData));
        }
      }
      catch (Exception e)
      {
        HandleServerException("NEWCALL", String.Format("{0} - {1} [{2}][{3}][{4}]", e.Message, e.StackTrace, dest_user_id, call_type, xmlData));
      }
      return false;
    }

    /// <summary>
    /// New relation (new friendship)
    /// </summary>
    public bool NewRelation(int dest_user_id, int relation_type, String xmlData, out String relationData)
    {
      relationData = "";
      if (!LoggedIn())
      {
        return false;
      }
      try
      {
        byte[] compressedXmlResult = null;
        // Same shape as NewMessage; relation_type is sent uncompressed next to the compressed XML.
        int ret = matClient.NewRelation(out compressedXmlResult, dest_user_id, relation_type, MATCompression.Compress(xmlData));
        relationData = MATCompression.DecompressString(compressedXmlResult);
        if (ret >= 0)
        {
          LogDebug("NEWRELATION", String.Format("NewRelation OK ({0}) [{1}][{2}][{3}][{4}]", ret, dest_user_id, relation_type, xmlData, relationData));
          return true;
        }
        else
        {
          LogWarning("NEWRELATION", String.Format("NewRelation FAILED ({0}) [{1}][{2}][{3}][{4}]", ret, dest_user_id, relation_type, xmlData, relationData));
        }
      }
      catch (Exception e)
      {
        HandleServerException("NEWRELATION", String.Format("{0} - {1} [{2}][{3}][{4}]", e.Message, e.StackTrace, dest_user_id, relation_type, xmlData));
      }
      return false;
    }

    /// <summary>
    /// Message response
    /// </summary>
    public bool MessageResponse(int msg_id, int response, String xmlData, out String xmlResult)
    {
      xmlResult = "";
      if (!LoggedIn())
      {
        return false;
      }
      try
      {
        byte[] compressedXmlResult = null;
        // Sends the caller's response value for an existing message id; the decompressed reply is
        // returned even on failure.
        int ret = matClient.MessageResponse(out compressedXmlResult, msg_id, response, MATCompression.Compress(xmlData));
        xmlResult = MATCompression.DecompressString(compressedXmlResult);
        if (ret >= 0)
        {
          LogDebug("MESSAGERESPONSE", String.Format("MessageResponse OK ({0}) [{1}][{2}][{3}][{4}]", ret, msg_id, response, xmlData, xmlResult));
          return true;
        }
        else
        {
          LogWarning("MESSAGERESPONSE", String.Format("MessageResponse FAILED ({0}) [{1}][{2}][{3}][{4}]", ret, msg_id, response, xmlData, xmlResult));
        }
      }
      catch (Exception e)
      {
        HandleServerException("MESSAGERESPONSE", String.Format("{0} - {1} [{2}][{3}][{4}]", e.Message, e.StackTrace, msg_id, response, xmlData));
      }
      return false;
    }

    /// <summary>
    /// Call response
    /// </summary>
    public bool CallResponse(int call_id, int response, String xmlData, out String xmlResult)
    {
      xmlResult = "";
      if (!LoggedIn())
      {
        return false;
      }
      try
      {
        byte[] compressedXmlResult = null;
        // Counterpart of MessageResponse for calls; the same output and failure rules apply.
        int ret = matClient.CallResponse(out compressedXmlResult, call_id, response, MATCompression.Compress(xmlData));
        xmlResult = MATCompression.DecompressString(compressedXmlResult);
        if (ret >= 0)
        {
          LogDebug("CALLRESPONSE", String.Format("CallResponse OK ({0}) [{1}][{2}][{3}][{4}]", ret, call_id, response, xmlData, xmlResult));
          return true;
        }
        else
        {
          LogWarning("CALLRESPONSE", String.Format("CallResponse FAILED ({0}) [{1}][{2}][{3}][{4}]", ret, call_id, response, xmlData, xmlResult));
        }
      }
      catch (Exception e)
      {
        HandleServerException("CALLRESPONSE", String.Format("{0} - {1} [{2}][{3}][{4}]", e.Message, e.StackTrace, call_id, response, xmlData));
      }
      return false;
    }

    /// <summary>
    /// Relation response
    /// </summary>
    public bool RelationResponse(int relation_id, int response, String xmlData, out String xmlResult)
    {
      xmlResult = "";
      if (!LoggedIn())
      {
        return false;
      }
      try
      {
        byte[] compressedXmlResult = null;
        // Counterpart of MessageResponse for relations; the same output and failure rules apply.
        int ret = matClient.RelationResponse(out compressedXmlResult, relation_id, response, MATCompression.Compress(xmlData));
        xmlResult = MATCompression.DecompressString(compressedXmlResult);
        if (ret >= 0)
        {
          LogDebug("RELATIONRESPONSE", String.Format("RelationResponse OK ({0}) [{1}][{2}][{3}][{4}]", ret, relation_id, response, xmlData, xmlResult));
          return true;
        }
        else
        {
          LogWarning("RELATIONRESPONSE", String.Format("RelationResponse FAILED ({0}) [{1}][{2}][{3}][{4}]", ret, relation_id, response, xmlData, xmlResult));
        }
      }
      catch (Exception e)
      {
        HandleServerException("RELATIONRESPONSE", String.Format("{0} - {1} [{2}][{3}][{4}]", e.Message, e.StackTrace, relation_id, response, xmlData));
      }
      return false;
    }

    /// <summary>
    /// Update relation status
    /// </summary>
    public bool UpdateRelationStatus(int peer_user_id, int relation_type, int new_status, String xmlData, out String xmlResult)
    {
      xmlResult = "";
      if (!LoggedIn())
      {
        return false;
      }
      try
      {
        byte[] compressedXmlResult = null;
        // Three plain integers plus one compressed XML payload are sent; the reply is returned in
        // xmlResult.
        int ret = matClient.UpdateRelationStatus(out compressedXmlResult, peer_user_id, relation_type, new_status, MATCompression.Compress(xmlData));
        xmlResult = MATCompression.DecompressString(compressedXmlResult);
        if (ret >= 0)
        {
          LogDebug("UPDATERELATIONSTATUS", String.Format("UpdateRelationStatus OK ({0}) [{1}][{2}][{3}][{4}][{5}]", ret, peer_user_id, relation_type, new_status, xmlData, xmlResult));
          return true;
        }
        else
        {
          LogWarning("UPDATERELATIONSTATUS", String.Format("UpdateRelationStatus FAILED ({0}) [{1}][{2}][{3}][{4}][{5}]", ret, peer_user_id, relation_type, new_status, xmlData, xmlResult));
        }
      }
      catch (Exception e)
      {
        HandleServerException("UPDATERELATIONSTATUS", String.Format("{0} - {1} [{2}][{3}][{4}][{5}]", e.Message, e.StackTrace, peer_user_id, relation_type, new_status, xmlData));
      }
      return false;
    }

    /// <summary>
    /// Get user data
    /// </summary>
    public bool GetUserData(int user_id, out String xmlResult)
    {
      xmlResult = "";
      if (!LoggedIn())
      {
        return false;
      }
      try
      {
        byte[] compressedXmlResult = null;
        // This and the query methods below send only plain arguments; only the reply is compressed
        // and is decompressed into xmlResult.
        int ret = matClient.GetUserData(out compressedXmlResult, user_id);
        xmlResult = MATCompression.DecompressString(compressedXmlResult);
        if (ret >= 0)
        {
          LogDebug("GETUSERDATA", String.Format("GetUserData OK ({0}) [{1}][{2}]", ret, user_id, xmlResult));
          return true;
        }
        else
        {
          LogWarning("GETUSERDATA", String.Format("GetUserData FAILED ({0}) [{1}][{2}]", ret, user_id, xmlResult));
        }
      }
      catch (Exception e)
      {
        HandleServerException("GETUSERDATA", String.Format("{0} - {1} [{2}]", e.Message, e.StackTrace, user_id));
      }
      return false;
    }

    /// <summary>
    /// Get relation data
    /// </summary>
    public bool GetRelationData(int relation_id, out String xmlResult)
    {
      xmlResult = "";
      if (!LoggedIn())
      {
        return false;
      }
      try
      {
        byte[] compressedXmlResult = null;
        // Same query shape as GetUserData, keyed by relation id.
        int ret = matClient.GetRelationData(out compressedXmlResult, relation_id);
        xmlResult = MATCompression.DecompressString(compressedXmlResult);
        if (ret >= 0)
        {
          LogDebug("GETRELATIONDATA", String.Format("GetRelationData OK ({0}) [{1}][{2}]", ret, relation_id, xmlResult));
          return true;
        }
        else
        {
          LogWarning("GETRELATIONDATA", String.Format("GetRelationData FAILED ({0}) [{1}][{2}]", ret, relation_id, xmlResult));
        }
      }
      catch (Exception e)
      {
        HandleServerException("GETRELATIONDATA", String.Format("{0} - {1} [{2}]", e.Message, e.StackTrace, relation_id));
      }
      return false;
    }

    /// <summary>
    /// Get established relations
    /// </summary>
    public bool GetEstablishedRelations(int relation_type, out String xmlResult)
    {
      xmlResult = "";
      if (!LoggedIn())
      {
        return false;
      }
      try
      {
        byte[] compressedXmlResult = null;
        // The relation type is the only filter sent to the server.
        int ret = matClient.GetEstablishedRelations(out compressedXmlResult, relation_type);
        xmlResult = MATCompression.DecompressString(compressedXmlResult);
        if (ret >= 0)
        {
          LogDebug("GETESTABLISHEDRELATIONS", String.Format("GetEstablishedRelations OK ({0}) [{1}][{2}]", ret, relation_type, xmlResult));
          return true;
        }
        else
        {
          LogWarning("GETESTABLISHEDRELATIONS", String.Format("GetEstablishedRelations FAILED ({0}) [{1}][{2}]", ret, relation_type, xmlResult));
        }
      }
      catch (Exception e)
      {
        HandleServerException("GETESTABLISHEDRELATIONS", String.Format("{0} - {1} [{2}]", e.Message, e.StackTrace, relation_type));
      }
      return false;
    }

    /// <summary>
    /// Get pending relations
    /// </summary>
    public bool GetPendingRelations(int relation_type, out String xmlResult)
    {
      xmlResult = "";
      if (!LoggedIn())
      {
        return false;
      }
      try
      {
        byte[] compressedXmlResult = null;
        // Same query shape as GetEstablishedRelations for relations that are still pending.
        int ret = matClient.GetPendingRelations(out compressedXmlResult, relation_type);
        xmlResult = MATCompression.DecompressString(compressedXmlResult);
        if (ret >= 0)
        {
          LogDebug("GETPENDINGRELATIONS", String.Format("GetPendingRelations OK ({0}) [{1}][{2}]", ret, relation_type, xmlResult));
          return true;
        }
        else
        {
          LogWarning("GETPENDINGRELATIONS", String.Format("GetPendingRelations FAILED ({0}) [{1}][{2}]", ret, relation_type, xmlResult));
        }
      }
      catch (Exception e)
      {
        HandleServerException("GETPENDINGRELATIONS", String.Format("{0} - {1} [{2}]", e.Message, e.StackTrace, relation_type));
      }
      return false;
    }

    /// <summary>
    /// Get pending messages
    /// </summary>
    public bool GetPendingMessages(int message_type, out String xmlResult)
    {
      xmlResult = "";
      if (!LoggedIn())
      {
        return false;
      }
      try
      {
        byte[] compressedXmlResult = null;
        // The message type is the only filter sent to the server.
        int ret = matClient.GetPendingMessages(out compressedXmlResult, message_type);
        xmlResult = MATCompression.DecompressString(compressedXmlResult);
        if (ret >= 0)
        {
          LogDebug("GETPENDINGMESSAGES", String.Format("GetPendingMessages OK ({0}) [{1}][{2}]", ret, message_type, xmlResult));
          return true;
        }
        else
        {
          LogWarning("GETPENDINGMESSAGES", String.Format("GetPendingMessages FAILED ({0}) [{1}][{2}]", ret, message_type, xmlResult));
        }
      }
      catch (Exception e)
      {
        HandleServerException("GETPENDINGMESSAGES", String.Format("{0} - {1} [{2}]", e.Message, e.StackTrace, message_type));
      }
      return false;
    }

    /// <summary>
    /// Get user data by user name
    /// </summary>
    public bool GetUserDataByName(String userName, out String xmlResult)
    {
      xmlResult = "";
      if (!LoggedIn())
      {
        return false;
      }
      try
      {
        byte[] compressedXmlResult = null;
        // The user name is sent as a plain string, not compressed.
        int ret = matClient.GetUserDataByName(out compressedXmlResult, userName);
        xmlResult = MATCompression.DecompressString(compressedXmlResult);
        if (ret >= 0)
        {
          LogDebug("GETUSERDATABYNAME", String.Format("GetUserDataByName OK ({0}) [{1}][{2}]", ret, userName, xmlResult));
          return true;
        }
        else
        {
          LogWarning("GETUSERDATABYNAME", String.Format("GetUserDataByName FAILED ({0}) [{1}][{2}]", ret, userName, xmlResult));
        }
      }
      catch (Exception e)
      {
        HandleServerException("GETUSERDATABYNAME", String.Format("{0} - {1} [{2}]", e.Message, e.StackTrace, userName));
      }
      return false;
    }

    /// <summary>
    /// Get user data by user Cyvelia ID
    /// </summary>
    public bool GetUserDataByCyveliaId(Int32 cyvelia_id, out String xmlResult)
    {
      xmlResult = "";
      if (!LoggedIn())
      {
        return false;
      }
      try
      {
        byte[] compressedXmlResult = null;
        // Same query shape as GetUserData, keyed by the given id.
        int ret = matClient.GetUserDataByCyveliaId(out compressedXmlResult, cyvelia_id);
        xmlResult = MATCompression.DecompressString(compressedXmlResult);
        if (ret >= 0)
        {
          LogDebug("GETUSERDATABYACCAID", String.Format("GetUserDataByCyveliaId OK ({0}) [{1}][{2}]", ret, cyvelia_id, xmlResult));
          return true;
        }
        else
        {
          LogWarning("GETUSERDATABYACCAID", String.Format("GetUserDataByCyveliaId FAILED ({0}) [{1}][{2}]", ret, cyvelia_id, xmlResult));
        }
      }
      catch (Exception e)
      {
        HandleServerException("GETUSERDATABYACCAID", String.Format("{0} - {1} [{2}]", e.Message, e.StackTrace, cyvelia_id));
      }
      return false;
    }

    /// <summary>
    /// Get message data
    /// </summary>
    public bool GetMessageData(int msg_id, out String xmlResult)
    {
      xmlResult = "";
      if (!LoggedIn())
      {
        return false;
      }
      try
      {
        byte[] compressedXmlResult = null;
        // Same query shape as GetUserData, keyed by message id.
        int ret = matClient.GetMessageData(out compressedXmlResult, msg_id);
        xmlResult = MATCompression.DecompressString(compressedXmlResult);
        if (ret >= 0)
        {
          LogDebug("GETMESSAGEDATA", String.Format("GetMessageData OK ({0}) [{1}][{2}]", ret, msg_id, xmlResult));
          return true;
        }
        else
        {
          LogWarning("GETMESSAGEDATA", String.Format("GetMessageData FAILED ({0}) [{1}][{2}]", ret, msg_id, xmlResult));
        }
      }
      catch (Exception e)
      {
        HandleServerException("GETMESSAGEDATA", String.Format("{0} - {1} [{2}]", e.Message, e.StackTrace, msg_id));
      }
      return false;
    }

    /// <summary>
    /// Get call data
    /// </summary>
    public bool GetCallData(int call_id, out String xmlResult)
    {
      xmlResult = "";
      if (!LoggedIn())
      {
        return false;
      }
      try
      {
        byte[] compressedXmlResult = null;
        // Same query shape as GetMessageData, keyed by call id.
        int ret = matClient.GetCallData(out compressedXmlResult, call_id);
        xmlResult = MATCompression.DecompressString(compressedXmlResult);
        if (ret >= 0)
        {
          LogDebug("GETCALLDATA", String.Format("GetCallData OK ({0}) [{1}][{2}]", ret, call_id, xmlResult));
          return true;
        }
        else
        {
          LogWarning("GETCALLDATA", String.Format("GetCallData FAILED ({0}) [{1}][{2}]", ret, call_id, xmlResult));
        }
      }
      catch (Exception e)
      {
        HandleServerException("GETCALLDATA", String.Format("{0} - {1} [{2}]", e.Message, e.StackTrace, call_id));
      }
      return false;
    }

    
    //-------------------------------------------------------------------------------------------

    protected bool LogToClient(int logLevel, string logType, string where, string logmessage)
    {
      // Builds one fixed-width line: local time as HH:mm:ss, the type left-aligned in 15
      // characters, the location in 30, then the message. For example, "Info" at 09:05:03 becomes
      // the timestamp, "Info" plus 11 spaces, the location padded to 30, and the text.
      OnClientLogInfo(logLevel, String.Format("{0} {1,-15} {2,-30} {3}", System.DateTime.Now.ToString("HH:mm:ss"), logType, where, logmessage));
      // Returns true for levels below 100 (Trace, Debug, Info) and false from Warning upwards.
      return (logLevel < 100);
    }

    /// <summary>
    /// Fixed levels in ascending severity: 0, 20, 50, 100, 200 and 500.
    /// </summary>
    protected bool LogTrace(string where, string logmessage) { return LogToClient(0, "Trace", where, logmessage); }
    protected bool LogDebug(string where, string logmessage) { return LogToClient(20, "Debug", where, logmessage); }
    protected bool LogInfo(string where, string logmessage) { return LogToClient(50, "Info", where, logmessage); }
    protected bool LogWarning(string where, string logmessage) { return LogToClient(100, "WARNING", where, logmessage); }
    protected bool LogError(string where, string logmessage) { return LogToClient(200, "* ERROR *", where, logmessage); }
    protected bool LogException(string where, string logmessage) { return LogToClient(500, "* EXCEPTION *", where, logmessage); }    
  }
}
