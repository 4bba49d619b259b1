/*
 * Receives the service's one-way callbacks, turns each compressed byte payload into a string with
 * BelroTia.MATCompression.DecompressString, and passes it with the numeric arguments to the
 * matching public event. Every callback method follows the same path: a level-0 trace through the
 * String overload of OnClientLogInfo, the decompress-and-invoke step inside a try, a catch that
 * reports any exception at a high log level, and a closing level-0 trace. That String overload is
 * the shared logging funnel: it forwards entries to the OnMATClientLogInfo subscribers and appends
 * level-999 entries to InternalExceptions. OnCallStatusChange alone splits its payload into two
 * compressed parts and merges them before forwarding.
 */
using System;
using System.ServiceModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MATCommunicationClientLibrary
{
  /// <summary>
  /// UseSynchronizationContext = false lets WCF run these callbacks on its own threads instead of
  /// marshalling them to the thread that opened the channel. Subscribers therefore run off the UI
  /// thread and must marshal any UI work themselves, and events can fire while other threads are
  /// subscribing or unsubscribing.
  /// </summary>
  [ComVisible(false)]
  [CallbackBehavior(UseSynchronizationContext = false)]
  public class MATClientCallback : MATCommunicationService.IMATServiceCallback
  {

    [ComVisible(false)]
    public delegate void OnMATPingServerTarget(string xmlData);
    /// <summary>
    /// Backing multicast delegate for OnMATPingServer, null while nobody is subscribed; every event
    /// below repeats this pattern of a private field plus explicit accessors.
    /// </summary>
    private OnMATPingServerTarget OnMATPingServerTargetDelegate = null;
    public event OnMATPingServerTarget OnMATPingServer
    {
      // Synchronized on an instance accessor locks this object, so concurrent += and -= calls on
      // the backing field cannot lose a subscriber; the callback methods read the field without
      // taking that lock.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        OnMATPingServerTargetDelegate += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        OnMATPingServerTargetDelegate -= value;
      }
    }

    [ComVisible(false)]
    public delegate void OnMATPongServerTarget(string xmlData);
    private OnMATPongServerTarget OnMATPongServerTargetDelegate = null;
    public event OnMATPongServerTarget OnMATPongServer
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        OnMATPongServerTargetDelegate += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        OnMATPongServerTargetDelegate -= value;
      }
    }


    [ComVisible(false)]
    public delegate void OnMATPingUserTarget(Int32 pinging_userid, string xmlData);
    private OnMATPingUserTarget OnMATPingUserTargetDelegate = null;
    public event OnMATPingUserTarget OnMATPingUser
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        OnMATPingUserTargetDelegate += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        OnMATPingUserTargetDelegate -= value;
      }
    }


    [ComVisible(false)]
    public delegate void OnMATPongUserTarget(Int32 pinged_userid, string xmlData);
    private OnMATPongUserTarget OnMATPongUserTargetDelegate = null;
    public event OnMATPongUserTarget OnMATPongUser
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        OnMATPongUserTargetDelegate += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        OnMATPongUserTargetDelegate -= value;
      }
    }

    [ComVisible(false)]
    public delegate void OnMATLoggedOffTarget(string xmlData);
    private OnMATLoggedOffTarget OnMATLoggedOffTargetDelegate = null;
    public event OnMATLoggedOffTarget OnMATLoggedOff
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        OnMATLoggedOffTargetDelegate += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        OnMATLoggedOffTargetDelegate -= value;
      }
    }

    [ComVisible(false)]
    public delegate void OnMATMessageStatusChangeTarget(Int32 peer_user_id, Int32 msg_id, Int32 msg_type, Int32 new_status, string xmlData);
    private OnMATMessageStatusChangeTarget OnMATMessageStatusChangeTargetDelegate = null;
    public event OnMATMessageStatusChangeTarget OnMATMessageStatusChange
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        OnMATMessageStatusChangeTargetDelegate += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        OnMATMessageStatusChangeTargetDelegate -= value;
      }
    }

    [ComVisible(false)]
    public delegate void OnMATUserStatusChangeTarget(Int32 user_id, Int32 user_type, Int32 new_status, string xmlData);
    private OnMATUserStatusChangeTarget OnMATUserStatusChangeTargetDelegate = null;
    public event OnMATUserStatusChangeTarget OnMATUserStatusChange
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        OnMATUserStatusChangeTargetDelegate += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        OnMATUserStatusChangeTargetDelegate -= value;
      }
    }

    [ComVisible(false)]
    public delegate void OnMATUserRelationChangeTarget(Int32 peer_user_id, Int32 relation_id, Int32 relation_type, Int32 new_status, string xmlData);
    private OnMATUserRelationChangeTarget OnMATUserRelationChangeTargetDelegate = null;
    public event OnMATUserRelationChangeTarget OnMATUserRelationChange
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        OnMATUserRelationChangeTargetDelegate += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        OnMATUserRelationChangeTargetDelegate -= value;
      }
    }

    [ComVisible(false)]
    public delegate void OnMATCallStatusChangeTarget(Int32 peer_user_id, Int32 call_id, Int32 call_type, Int32 new_status, string xmlData);
    private OnMATCallStatusChangeTarget OnMATCallStatusChangeTargetDelegate = null;
    public event OnMATCallStatusChangeTarget OnMATCallStatusChange
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        OnMATCallStatusChangeTargetDelegate += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        OnMATCallStatusChangeTargetDelegate -= value;
      }
    }

    [ComVisible(false)]
    public delegate void OnMATClientLogInfoTarget(Int32 logLevel, string xmlData);
    private OnMATClientLogInfoTarget OnMATClientLogInfoTargetDelegate = null;
    public event OnMATClientLogInfoTarget OnMATClientLogInfo
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        OnMATClientLogInfoTargetDelegate += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        OnMATClientLogInfoTargetDelegate -= value;
      }
    }


    /// <summary>
    /// An exception from DecompressString or from a subscriber is caught and reported at level 999,
    /// so it is added to InternalExceptions instead of propagating into the WCF dispatcher.
    /// OnPongServer, OnPingUser, OnPongUser, OnMessageStatusChange and OnUserStatusChange repeat
    /// this shape.
    /// </summary>
    public void OnPingServer(byte[] ping_data)
    {
    	OnClientLogInfo(0, "IMATServiceCallback::OnPingServer CALLED");
      try
      {
        // Call the OnMATPingServerTargetDelegate
        OnMATPingServerTargetDelegate(BelroTia.MATCompression.DecompressString(ping_data));
      }
      catch (Exception e)
      {
        OnClientLogInfo(999, String.Format("IMATServiceCallback::OnPingServer Exception: {0} - {1}", e.Message, e.StackTrace));
      }
      OnClientLogInfo(0, "IMATServiceCallback::OnPingServer COMPLETED");
    }

    public void OnPongServer(byte[] ping_data)
    {
    	OnClientLogInfo(0, "IMATServiceCallback::OnPongServer CALLED");
      try
      {
        // Call the OnMATPongServerTargetDelegate
        OnMATPongServerTargetDelegate(BelroTia.MATCompression.DecompressString(ping_data));
      }
      catch (Exception e)
      {
        OnClientLogInfo(999, String.Format("IMATServiceCallback::OnPongServer Exception: {0} - {1}", e.Message, e.StackTrace));
      }
      OnClientLogInfo(0, "IMATServiceCallback::OnPongServer COMPLETED");
    }

    public void OnPingUser(Int32 pinging_userid, byte[] ping_data)
    {
    	OnClientLogInfo(0, "IMATServiceCallback::OnPingUser CALLED");
      try
      {
        // Call the OnMATPingUserTargetDelegate
        OnMATPingUserTargetDelegate(pinging_userid, BelroTia.MATCompression.DecompressString(ping_data));
      }
      catch (Exception e)
      {
        OnClientLogInfo(999, String.Format("IMATServiceCallback::OnPingUser Exception: {0} - {1}", e.Message, e.StackTrace));
      }
      OnClientLogInfo(0, "IMATServiceCallback::OnPingUser COMPLETED");
    }

    public void OnPongUser(Int32 pinged_userid, byte[] ping_data)
    {
    	OnClientLogInfo(0, "IMATServiceCallback::OnPongUser CALLED");
      try
      {
        // Call the OnMATPongUserTargetDelegate
        OnMATPongUserTargetDelegate(pinged_userid, BelroTia.MATCompression.DecompressString(ping_data));
      }
      catch (Exception e)
      {
        OnClientLogInfo(999, String.Format("IMATServiceCallback::OnPongUser Exception: {0} - {1}", e.Message, e.StackTrace));
      }
      OnClientLogInfo(0, "IMATServiceCallback::OnPongUser COMPLETED");
    }

    /// <summary>
    /// Copies the delegate into a local before the null test, so a concurrent unsubscribe between
    /// the test and the call cannot leave it null. Unlike the other callbacks it simply does
    /// nothing when there are no subscribers. Being protected virtual, it lets a subclass react to
    /// the logoff text before the event is raised or in place of it.
    /// </summary>
    protected virtual void HandleLogoff(String xmlData)
    {
      var logoutDelegate = OnMATLoggedOffTargetDelegate;
      if (logoutDelegate != null) logoutDelegate(xmlData);
    }


    /// <summary>
    /// Goes through HandleLogoff rather than invoking the field directly, so an override sees every
    /// logoff payload.
    /// </summary>
    public void OnLoggedOff(byte[] data)
    {
    	OnClientLogInfo(0, "IMATServiceCallback::OnLoggedOff CALLED");
      try
      {
        // Call the OnMATLoggedOffTargetDelegate
        HandleLogoff(BelroTia.MATCompression.DecompressString(data));
      }
      catch (Exception e)
      {
        OnClientLogInfo(999, String.Format("IMATServiceCallback::OnLoggedOff Exception: {0} - {1}", e.Message, e.StackTrace));
      }
      OnClientLogInfo(0, "IMATServiceCallback::OnLoggedOff COMPLETED");
    }

    /// <summary>
    /// The four integers are passed through unchanged; only the byte payload is decompressed.
    /// </summary>
    public void OnMessageStatusChange(Int32 peer_user_id, Int32 msg_id, Int32 msg_type, Int32 new_status, byte[] data)
    {
    	OnClientLogInfo(0, "IMATServiceCallback::OnMessageStatusChange CALLED");
      try
      {
        // Call the OnMATMessageStatusChangeTargetDelegate
        OnMATMessageStatusChangeTargetDelegate(peer_user_id, msg_id, msg_type, new_status, BelroTia.MATCompression.DecompressString(data));
      }
      catch (Exception e)
      {
        OnClientLogInfo(999, String.Format("IMATServiceCallback::OnMessageStatusChange Exception: {0} - {1}", e.Message, e.StackTrace));
      }
      OnClientLogInfo(0, "IMATServiceCallback::OnMessageStatusChange COMPLETED");
    }

    public void OnUserStatusChange(Int32 user_id, Int32 user_type, Int32 new_status, byte[] data)
    {
    	OnClientLogInfo(0, "IMATServiceCallback::OnUserStatusChange CALLED");
      try
      {
        // Call the OnMATUserStatusChangeTargetDelegate
        OnMATUserStatusChangeTargetDelegate(user_id, user_type, new_status, BelroTia.MATCompression.DecompressString(data));
      }
      catch (Exception e)
      {
        OnClientLogInfo(999, String.Format("IMATServiceCallback::OnUserStatusChange Exception: {0} - {1}", e.Message, e.StackTrace));
      }
      OnClientLogInfo(0, "IMATServiceCallback::OnUserStatusChange COMPLETED");
    }

    public void OnUserRelationChange(Int32 peer_user_id, Int32 relation_id, Int32 relation_type, Int32 new_status, byte[] data)
    {
    	OnClientLogInfo(0, "IMATServiceCallback::OnUserRelationChange CALLED");
      try
      {
        // Call the OnMATUserRelationChangeTargetDelegate
        OnMATUserRelationChangeTargetDelegate(peer_user_id, relation_id, relation_type, new_status, BelroTia.MATCompression.DecompressString(data));
      }
      catch (Exception e)
      {
        OnClientLogInfo(999, String.Format("IMATServiceCallback::OnUserRelationChange Exception: {0} - {1}", e.Message, e.StackTrace));
      }
      OnClientLogInfo(0, "IMATServiceCallback::OnUserRelationChange COMPLETED");
    }

    /// <summary>
    /// Uses its own log levels: 997 when decoding the payload fails and 998 when a subscriber
    /// throws. Neither is 999, so these failures reach OnMATClientLogInfo subscribers but are not
    /// added to InternalExceptions. The subscriber is still invoked after a decoding failure, with
    /// whatever xmlData had been built by then.
    /// </summary>
    public void OnCallStatusChange(Int32 peer_user_id, Int32 call_id, Int32 call_type, Int32 new_status, byte[] data)
    {
    	OnClientLogInfo(0, "IMATServiceCallback::OnCallStatusChange CALLED");
      // Starts empty so that a null data buffer, or a failure before anything is decoded, still
      // hands the subscriber an empty string.
      string xmlData = "";
      byte[] sdpComponent = null;
      byte[] neComponent = null;
      try
      {
        try
        {
          if (data != null)
          {
            // SplitBuffers reports whether data holds two separately compressed parts. When it
            // returns false, the whole buffer is decompressed as one string.
            if (BelroTia.MATCompression.SplitBuffers(data, out sdpComponent, out neComponent))
            {
              if (sdpComponent != null)
                xmlData += BelroTia.MATCompression.DecompressString(sdpComponent);

              if (neComponent != null)
              {
                // Places the second part inside the call element: if the first part decompresses
                // to <MATCALL id="5"></MATCALL> and the second to <NE/>, the result is <MATCALL
                // id="5"><NE/></MATCALL>.
                if (xmlData.EndsWith("</MATCALL>"))
                {
                  xmlData = xmlData.Replace("</MATCALL>", BelroTia.MATCompression.DecompressString(neComponent) + "</MATCALL>");
                }
                else
                {
                  // If there is no closing call tag, the second part is appended after the first.
                  xmlData += BelroTia.MATCompression.DecompressString(neComponent);
                }
              }
            }
            else
            {
              xmlData = BelroTia.MATCompression.DecompressString(data);
            }
          }
        }
        catch (Exception ex)
        {
          // Decoding failures are absorbed here so that the event below still fires.
          OnClientLogInfo(997, String.Format("IMATServiceCallback::OnCallStatusChange Exception: {0} - {1}", ex.Message, ex.StackTrace));
        }
        // In case of null pass it as blank to xmlData element
        if (xmlData == null)
          xmlData = "";
        // Call the OnMATCallStatusChangeTargetDelegate
        OnMATCallStatusChangeTargetDelegate(peer_user_id, call_id, call_type, new_status, xmlData);
      }
      catch (Exception e)
      {
        // Includes the xmlData that was passed, to show what the subscriber received when it
        // threw.
        OnClientLogInfo(998, String.Format("IMATServiceCallback::OnCallStatusChange ({2}) Exception: {0} - {1}", e.Message, e.StackTrace, xmlData));
      }
      OnClientLogInfo(0, "IMATServiceCallback::OnCallStatusChange COMPLETED");
    }


    /// <summary>
    /// The string literals passed to OnClientLogInfo here resolve to the protected String overload,
    /// not back to this method, so the CALLED and COMPLETED traces do not recurse. The service's
    /// own logLevel is forwarded unchanged to the same subscribers that receive those traces.
    /// </summary>
    public void OnClientLogInfo(int logLevel, byte[] data)
    {
    	OnClientLogInfo(0, "IMATServiceCallback::OnClientLogInfo CALLED");
      try
      {
        // Call the OnMATClientLogInfoTargetDelegate
        OnMATClientLogInfoTargetDelegate(logLevel, BelroTia.MATCompression.DecompressString(data));
      }
      catch (Exception e)
      {
        OnClientLogInfo(999, String.Format("IMATServiceCallback::OnClientLogInfo Exception: {0} - {1}", e.Message, e.StackTrace));
      }
      OnClientLogInfo(0, "IMATServiceCallback::OnClientLogInfo COMPLETED");
    }

    /// <summary>
    /// Logging funnel used by every callback method. A level-999 entry is appended to
    /// InternalExceptions with a *** separator before the subscriber check, so it is recorded even
    /// when nobody listens; two failures give "***first***second". A subscriber that throws is
    /// recorded there too instead of propagating, which keeps the callers' catch blocks from
    /// throwing a second time.
    /// </summary>
    protected void OnClientLogInfo(int logLevel, String xmlData)
    {
      if (logLevel == 999)
      {
        InternalExceptions += "***" + xmlData;
      }
      if (OnMATClientLogInfoTargetDelegate == null)
        return;
      try
      {
        OnMATClientLogInfoTargetDelegate(logLevel, xmlData);
      }
      catch (Exception e)
      {
        this.InternalExceptions += "***" + e.Message + " - " + e.StackTrace;
      }
    }

    /// <summary>
    /// Collects the text of each level-999 entry and each log-subscriber failure for this instance;
    /// nothing in this class clears it. It starts as an empty string so the first += produces text
    /// rather than depending on null concatenation.
    /// </summary>
    public String InternalExceptions = "";
  }

}
