namespace MATCommunicationClientLibrary.MATCommunicationService
{
using System;
using System.CodeDom.Compiler;
using System.ServiceModel;


[ServiceContract(
    Namespace="urn:CYVELIA/MAT/1.0/MATSERVICE",
    ConfigurationName="MATCommunicationService.IMATService", 
    SessionMode = SessionMode.Required,
    CallbackContract=typeof(IMATServiceCallback))]
[GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
[System.Runtime.InteropServices.ComVisible(false)]
public interface IMATService
{
   
    #region session function.

    // login, logout, keepAlive, these are connection-oriented functions.

    /// <summary>
	/// login...
	/// </summary>
	/// <param name="xmlzResult"></param>
	/// <param name="userName"></param>
	/// <param name="password"></param>
	/// <param name="status"></param>
	/// <param name="data"></param>
	/// <returns></returns>
	[OperationContract
	(Action="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATSession/Login", 
        ReplyAction="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATSession/LoginResponse"    )]
    int Login(
        out byte[] xmlzResult, 
        string userName, 
        string password, 
        int status, 
        byte[] data);


    /// <summary>
	/// guest login...
	/// </summary>
	/// <param name="xmlzResult"></param>
	/// <param name="userName"></param>
	/// <param name="status"></param>
	/// <param name="data"></param>
	/// <returns></returns>
	[OperationContract
	(Action="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATSession/GuestLogin", 
        ReplyAction="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATSession/GuestLoginResponse"    )]
	int GuestLogin(
        out byte[] xmlzResult, 
        string userName,
        int status, 
        byte[] data);

    /// <summary>
    /// keep connection alive...
    /// </summary>
    [OperationContract(
        IsInitiating = false,Action="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATSession/KeepAlive", 
        ReplyAction="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATSession/KeepAliveResponse"    )]
	int KeepAlive();

    /// <summary>
    /// logout...
    /// </summary>
    [OperationContract(
        IsTerminating=true,IsInitiating = false, Action="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATSession/Logout", 
        ReplyAction="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATSession/LogoutResponse"    )]
	int Logout();
 
    #endregion


    #region ping function.

    [OperationContract(
        Action = "urn:CYVELIA/MAT/1.0/MATSERVICE/IMATPing/PingServer",
        ReplyAction = "urn:CYVELIA/MAT/1.0/MATSERVICE/IMATPing/PingServerResponse")]
	int PingServer(byte[] ping_data);
	
	[OperationContractAttribute
    (Action = "urn:CYVELIA/MAT/1.0/MATSERVICE/IMATPing/PongServer", 
        ReplyAction = "urn:CYVELIA/MAT/1.0/MATSERVICE/IMATPing/PongServerResponse")]
	int PongServer(byte[] ping_data);
	
	[OperationContractAttribute
    (Action = "urn:CYVELIA/MAT/1.0/MATSERVICE/IMATPing/PingUser", 
        ReplyAction = "urn:CYVELIA/MAT/1.0/MATSERVICE/IMATPing/PingUserResponse")]
	int PingUser(int pinged_userid, byte[] ping_data);
	
	[OperationContractAttribute
    (Action = "urn:CYVELIA/MAT/1.0/MATSERVICE/IMATPing/PongUser", 
        ReplyAction = "urn:CYVELIA/MAT/1.0/MATSERVICE/IMATPing/PongUserResponse")]
	int PongUser(int pinging_userid, byte[] ping_data);

    #endregion

	
	#region action function.

	// send message to server.

	[OperationContractAttribute
    (Action="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATAction/UpdateUserStatus", 
        ReplyAction="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATAction/UpdateUserStatusResponse"    )]
    int UpdateUserStatus(out byte[] xmlzResult, int new_status);


	[OperationContractAttribute
    (Action="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATAction/UpdateUserData", 
        ReplyAction="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATAction/UpdateUserDataResponse"    )]
    int UpdateUserData(out byte[] xmlzResult, byte[] new_data);
    
    [OperationContractAttribute
    (Action="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATAction/UpdateUserAttributes", 
        ReplyAction="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATAction/UpdateUserAttributesResponse"    )]
    int UpdateUserAttributes(out byte[] xmlzResult, byte[] new_attributes);


	[OperationContractAttribute
    (Action="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATAction/NewMessage", 
        ReplyAction="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATAction/NewMessageResponse"    )]
    int NewMessage(out byte[] xmlzResult, int dest_user_id, int msg_type, byte[] data);

    [OperationContractAttribute
    (Action="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATAction/NewCall", 
        ReplyAction="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATAction/NewCallResponse"    )]
    int NewCall(out byte[] xmlzResult, int dest_user_id, int call_type, byte[] data);

	[OperationContractAttribute
    (Action="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATAction/NewRelation", 
        ReplyAction="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATAction/NewRelationResponse"    )]
	int NewRelation(out byte[] xmlzResult, int dest_user_id, int relation_type, byte[] data);

	[OperationContractAttribute
    (Action="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATAction/MessageResponse", 
        ReplyAction="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATAction/MessageResponseResponse"    )]
	int MessageResponse(out byte[] xmlzResult, int msg_id, int response, byte[] data);

    [OperationContractAttribute
    (Action="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATAction/CallResponse", 
        ReplyAction="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATAction/CallResponseResponse"    )]
    int CallResponse(out byte[] xmlzResult, int call_id, int response, byte[] data);

    [OperationContractAttribute
    (Action="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATAction/RelationResponse", 
        ReplyAction="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATAction/RelationResponseResponse"    )]
    int RelationResponse(out byte[] xmlzResult, int relation_id, int response, byte[] data);

	[OperationContractAttribute
    (Action="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATAction/UpdateRelationStatus", 
        ReplyAction="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATAction/UpdateRelationStatusResponse"    )]
	int UpdateRelationStatus(out byte[] xmlzResult, int peer_user_id, int relation_type, int new_status, byte[] data);

	#endregion


	#region retrieve data...

	// send request to server.

	[OperationContractAttribute
    (Action="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATRetrieveData/GetUserData", 
        ReplyAction="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATRetrieveData/GetUserDataResponse"    )]
    int GetUserData(out byte[] xmlzResult, int user_id);

	[OperationContractAttribute
    (Action = "urn:CYVELIA/MAT/1.0/MATSERVICE/IMATRetrieveData/GetUserDataByCyveliaId",
        ReplyAction = "urn:CYVELIA/MAT/1.0/MATSERVICE/IMATRetrieveData/GetUserDataByCyveliaIdResponse")]
	int GetUserDataByCyveliaId(out byte[] xmlzResult, int cyvelia_id);

	[OperationContractAttribute
    (Action = "urn:CYVELIA/MAT/1.0/MATSERVICE/IMATRetrieveData/GetUserDataByName", 
        ReplyAction="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATRetrieveData/GetUserDataByNameResponse"    )]
	int GetUserDataByName(out byte[] xmlzResult,string userName);

	[OperationContractAttribute
    (Action="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATRetrieveData/GetMessageData", 
        ReplyAction="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATRetrieveData/GetMessageDataResponse"    )]
    int GetMessageData(out byte[] xmlzResult, int msg_id);

    [OperationContractAttribute
    (Action = "urn:CYVELIA/MAT/1.0/MATSERVICE/IMATRetrieveData/GetCallData",
        ReplyAction = "urn:CYVELIA/MAT/1.0/MATSERVICE/IMATRetrieveData/GetCallDataResponse")]
    int GetCallData(out byte[] xmlzResult, int call_id);

	[OperationContractAttribute
    (Action="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATRetrieveData/GetRelationData", 
        ReplyAction="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATRetrieveData/GetRelationDataResponse"    )]
    int GetRelationData(out byte[] xmlzResult, int relation_id);

    [OperationContractAttribute
    (Action = "urn:CYVELIA/MAT/1.0/MATSERVICE/IMATRetrieveData/GetEstablishedRelations",
        ReplyAction = "urn:CYVELIA/MAT/1.0/MATSERVICE/IMATRetrieveData/GetEstablishedRelationsResponse")]
    int GetEstablishedRelations(out byte[] xmlzResult, int relation_type);

	[OperationContractAttribute
    (Action="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATRetrieveData/GetPendingRelations", 
        ReplyAction="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATRetrieveData/GetPendingRelationsResponse"    )]
	int GetPendingRelations(out byte[] xmlzResult, int relation_type);

	[OperationContractAttribute
    (Action="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATRetrieveData/GetPendingMessages", 
        ReplyAction="urn:CYVELIA/MAT/1.0/MATSERVICE/IMATRetrieveData/GetPendingMessagesResponse"    )]
	int GetPendingMessages(out byte[] xmlzResult, int message_type);

    #endregion


}

}
