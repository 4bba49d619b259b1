namespace MATCommunicationClientLibrary.MATCommunicationService
{
using System;
using System.CodeDom.Compiler;
using System.ServiceModel;



/// <summary>
///	callback standard interface...
/// </summary>
[GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
[System.Runtime.InteropServices.ComVisible(false)]
public interface IMATServiceCallback
{
    #region ping function.

    [OperationContractAttribute
    (	IsOneWay=true,	Action="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATSession/OnPingServer"	)]
    void OnPingServer(byte[] ping_data);
	
    [OperationContractAttribute
    (   IsOneWay=true,	Action="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATSession/OnPongServer"    )]
    void OnPongServer(byte[] ping_data);
	
    [OperationContractAttribute
    (   IsOneWay=true,	Action="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATSession/OnPingUser"    )]
    void OnPingUser(
        int pinging_userid, 
        byte[] ping_data);
	
    [OperationContractAttribute
    (   IsOneWay=true,	Action="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATSession/OnPongUser"    )]
    void OnPongUser(
        int pinged_userid, 
        byte[] ping_data);

    #endregion

    #region message function.

    // message from server, in asynchronous way

    [OperationContractAttribute
    (   IsOneWay=true,	Action="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATSession/OnLoggedOff"    )]
    void OnLoggedOff(byte[] data);
	
	 [OperationContractAttribute
    (   IsOneWay=true,	Action="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATSession/OnMessageStatusChange"    )]
	void OnMessageStatusChange(
        int peer_user_id, 
        int msg_id, 
        int msg_type, 
        int new_status, 
        byte[] data);

    [OperationContractAttribute
    (IsOneWay = true, Action = "urn:CYVELIA/MAT/1.0/MATSERVICE/IMATSession/OnUserStatusChange")]
    void OnUserStatusChange(
        int user_id, 
        int user_type, 
        int new_status,  
        byte[] data);
	
    [OperationContractAttribute
    (IsOneWay = true, Action = "urn:CYVELIA/MAT/1.0/MATSERVICE/IMATSession/OnUserRelationChange")]
    void OnUserRelationChange(
        int peer_user_id, 
        int relation_id, 
        int relation_type, 
        int new_status, 
        byte[] data);

    [OperationContractAttribute
    (IsOneWay = true, Action = "urn:CYVELIA/MAT/1.0/MATSERVICE/IMATSession/OnCallStatusChange")]
    void OnCallStatusChange(
        int peer_user_id,
        int call_id,
        int call_type,
        int new_status,
        byte[] data);

    [OperationContractAttribute
    (IsOneWay = true, Action = "urn:CYVELIA/MAT/1.0/MATSERVICE/IMATSession/OnClientLogInfo")]
    void OnClientLogInfo(int logLevel, byte[] data);
    
    #endregion

}


}
