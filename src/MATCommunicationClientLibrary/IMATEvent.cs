/*
 * Declares the library's late-bound COM event interface; its ten methods match
 * IMATServiceCallback's ten callbacks, with the same integer arguments and a string xmlData where
 * the callback takes a byte array.
 */
namespace MATCommunicationClientLibrary
{
using System.Runtime.InteropServices;

/// <summary>
/// This is IDispatch only, so COM clients bind by DispId, and renumbering or reusing an id breaks
/// existing clients.
/// </summary>
[ComVisible(true)] 
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IMATEvent
{

    // event.

    [DispId(1)]
	void OnMATPingServer(string xmlData);

	[DispId(2)]
	void OnMATPongServer(string xmlData);

	[DispId(3)]
	void OnMATPingUser(int pinging_userid, string xmlData);

	[DispId(4)]
	void OnMATPongUser(int pinged_userid, string xmlData);

	[DispId(5)]
	void OnMATLoggedOff(string xmlData);

	[DispId(6)]
	void OnMATMessageStatusChange(int peer_user_id, int msg_id, int msg_type, int new_status, string xmlData);

	[DispId(7)]
	void OnMATUserStatusChange(int user_id, int user_type, int new_status, string xmlData);

	[DispId(8)]
	void OnMATUserRelationChange(int peer_user_id, int relation_id, int relation_type, int new_status, string xmlData);

    [DispId(9)]
    void OnMATCallStatusChange(int peer_user_id, int call_id, int call_type, int new_status, string xmlData);

    [DispId(10)]
    void OnMATClientLogInfo(int logLevel, string xmlData);
	
}

}
