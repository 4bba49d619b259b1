namespace MATCommunicationClientLibrary
{
using System.Runtime.InteropServices;

/// <summary>
/// COM-facing counterpart of IMATService. XML travels here as a string where the service contract
/// uses byte[], and each call reports success as a bool where the service returns an int.
/// </summary>
[ComVisible(true)]
public interface IMATClient
{
    #region session function.

    /// <summary>
    /// The service contract requires a session and marks KeepAlive and Logout as non-initiating, so
    /// Login or GuestLogin has to come before either of them.
    /// </summary>
    bool Login(string userName, string password, int status, string xmlData, out string userData);


    bool GuestLogin(string userName, int status, string xmlData, out string userData);

    /// <summary>
    /// keep connection alive...  (1 min)
    /// 
    /// </summary>
    bool KeepAlive();

    /// <summary>
    /// logout...
    /// </summary>
    bool Logout();
 
    #endregion

    #region ping

    bool PingServer(string xmlData);


    bool PongServer(string xmlData);


    /// <summary>
    /// pinged_userid is the user being pinged. PongUser takes pinging_userid instead, the sender to
    /// answer, as delivered by OnMATPingUser.
    /// </summary>
    bool PingUser(int pinged_userid, string xmlData);


    bool PongUser(int pinging_userid, string xmlData);

    #endregion

    #region  action

    /// <summary>
    /// update user status.
    /// </summary>
    /// <param name="new_status"></param>
    /// <returns></returns>
    bool UpdateUserStatus(int new_status);

    /// <summary>
    /// update user data.
    /// </summary>
    /// <param name="nickname"></param>
    /// <param name="public_description"></param>
    /// <returns></returns>
    bool UpdateUserData(string nickname, string public_description);

    /// <summary>
    /// update user attributes
    /// </summary>
    /// <param name="private_attributes"></param>
    /// <param name="public_attributes"></param>
    /// <returns></returns>
    bool UpdateUserAttributes(string private_attributes, string public_attributes);

    /// <summary>
    /// new message...
    /// </summary>
    /// <param name="dest_user_id"></param>
    /// <param name="msg_type"></param>
    /// <param name="xmlData"></param>
    /// <param name="messageData"></param>
    /// <returns></returns>
    bool NewMessage(int dest_user_id, int msg_type, string xmlData, out string messageData);


    bool NewCall(int dest_user_id, int call_type, string xmlData, out string callData);


    /// <summary>
    /// new relation...
    /// </summary>
    /// <param name="dest_user_id"></param>
    /// <param name="relation_type"></param>
    /// <param name="xmlData"></param>
    /// <param name="relationData"></param>
    /// <returns></returns>
    bool NewRelation(int dest_user_id, int relation_type, string xmlData, out string relationData);

    /// <summary>
    /// These reply by id rather than by user. msg_id, call_id and relation_id are the ids carried
    /// by the matching OnMAT status or relation change events.
    /// </summary>
    bool MessageResponse(int msg_id, int response, string xmlData, out string xmlResult);

    bool CallResponse(int call_id, int response, string xmlData, out string xmlResult);

    bool RelationResponse(int relation_id, int response, string xmlData, out string xmlResult);


    /// <summary>
    /// update relation status... 
    /// </summary>
    /// <param name="peer_user_id"></param>
    /// <param name="relation_type"></param>
    /// <param name="new_status"></param>
    /// <param name="xmlData"></param>
    /// <param name="xmlResult"></param>
    /// <returns></returns>
    bool UpdateRelationStatus(int peer_user_id, int relation_type, int new_status, string xmlData, out string xmlResult);

  
    #endregion

    #region retrieve data...

    /// <summary>
    /// retrieve user data...
    /// </summary>
    /// <param name="userName"></param>
    /// <param name="xmlResult"></param>
    /// <returns></returns>
    bool GetUserDataByName(string userName, out string xmlResult);
    bool GetUserDataByCyveliaId(int cyvelia_id, out string xmlResult);
    bool GetUserData(int user_id, out string xmlResult);


    bool GetMessageData(int msg_id, out string xmlResult);

    bool GetCallData(int call_id, out string xmlResult);

    bool GetRelationData(int relation_id, out string xmlResult);


    bool GetPendingMessages(int message_type, out string xmlResult);

    bool GetPendingRelations(int relation_type, out string xmlResult);

    bool GetEstablishedRelations(int relation_type, out string xmlResult);
        
    #endregion
}

}
