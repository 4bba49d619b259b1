namespace MATCommunicationClientLibrary.MATCommunicationService
{
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;

/// <summary>
/// the standard proxy client...
/// </summary>
[GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.Runtime.InteropServices.ComVisible(false)]
public class MATServiceClient : DuplexClientBase<IMATService>, IMATService
{

    /// <summary>
    /// constructor.
    /// </summary>
    /// <param name="instanceContext"></param>
    /// <param name="binding"></param>
    /// <param name="remoteAddress"></param>
    public MATServiceClient(
        InstanceContext instanceContext, 
        Binding binding, 
        EndpointAddress remoteAddress) 
        : base(instanceContext, binding, remoteAddress)
	{}


    #region session function...

    /// <summary>
    /// login...
    /// </summary>
    /// <param name="xmlzResult"></param>
    /// <param name="userName"></param>
    /// <param name="password"></param>
    /// <param name="status"></param>
    /// <param name="data"></param>
    /// <returns></returns>
    public int Login(out byte[] xmlzResult, string userName, string password, int status, byte[] data)
    {
        return base.Channel.Login(out xmlzResult, userName, password, status, data);
    }


    /// <summary>
    /// guest login...
    /// </summary>
    /// <param name="xmlzResult"></param>
    /// <param name="userName"></param>
    /// <param name="status"></param>
    /// <param name="data"></param>
    /// <returns></returns>
    public int GuestLogin(out byte[] xmlzResult, string userName, int status, byte[] data)
    {
        return base.Channel.GuestLogin(out xmlzResult, userName, status, data);
    }


    /// <summary>
    /// keep alive...
    /// </summary>
    /// <returns></returns>
    public int KeepAlive()
    {
        return base.Channel.KeepAlive();
    }


    /// <summary>
    /// logout ...
    /// </summary>
    /// <returns></returns>
    public int Logout()
    {
        return base.Channel.Logout();
    }

    #endregion


    #region ping function.

    public int PingServer(byte[] ping_data)
    {
        return base.Channel.PingServer(ping_data);
    }

    public int PongServer(byte[] ping_data)
    {
        return base.Channel.PongServer(ping_data);
    }

    public int PingUser(int pinged_userid, byte[] ping_data)
    {
        return base.Channel.PingUser(pinged_userid, ping_data);
    }

    public int PongUser(int pinging_userid, byte[] ping_data)
    {
        return base.Channel.PongUser(pinging_userid, ping_data);
    }

	#endregion


	#region action function.

	// send message to server.

	public int UpdateUserStatus(out byte[] xmlzResult, int new_status)
	{
		return base.Channel.UpdateUserStatus(out xmlzResult, new_status);
	}

	public int UpdateUserData(out byte[] xmlzResult, byte[] new_data)
	{
		return base.Channel.UpdateUserData(out xmlzResult, new_data);
	}

    public int UpdateUserAttributes(out byte[] xmlzResult, byte[] new_attributes)
    {
        return base.Channel.UpdateUserAttributes(out xmlzResult, new_attributes);
    }


	
	public int NewMessage(out byte[] xmlzResult, int dest_user_id, int msg_type, byte[] data)
	{
		return base.Channel.NewMessage(out xmlzResult, dest_user_id, msg_type, data);
    }

    public int NewCall(out byte[] xmlzResult, int dest_user_id, int call_type, byte[] data)
    {
        return base.Channel.NewCall(out xmlzResult, dest_user_id, call_type, data);
    }

	public int NewRelation(out byte[] xmlzResult, int dest_user_id, int relation_type, byte[] data)
	{
		return base.Channel.NewRelation(out xmlzResult, dest_user_id, relation_type, data);
	}

	public int MessageResponse(out byte[] xmlzResult, int msg_id, int response, byte[] data)
	{
		return base.Channel.MessageResponse(out xmlzResult, msg_id, response, data);
	}

    public int CallResponse(out byte[] xmlzResult, int call_id, int response, byte[] data)
    {
        return base.Channel.CallResponse(out xmlzResult, call_id, response, data);
    }

    public int RelationResponse(out byte[] xmlzResult, int relation_id, int response, byte[] data)
    {
        return base.Channel.RelationResponse(out xmlzResult, relation_id, response, data);
    }

	public int UpdateRelationStatus(out byte[] xmlzResult, int peer_user_id, int relation_type, int new_status, byte[] data)
	{
		return base.Channel.UpdateRelationStatus(out xmlzResult, peer_user_id, relation_type, new_status, data);
	}

	#endregion


	#region retrieve data...

	// send request to server.

	public int GetUserData(out byte[] xmlzResult, int user_id)
	{
		return base.Channel.GetUserData(out xmlzResult, user_id);
	}
	public int GetUserDataByCyveliaId(out byte[] xmlzResult, int cyvelia_id)
	{
		return base.Channel.GetUserDataByCyveliaId(out xmlzResult, cyvelia_id);
	}

	public int GetUserDataByName(out byte[] xmlzResult, string userName)
	{
		return base.Channel.GetUserDataByName(out xmlzResult, userName);
	}

	public int GetMessageData(out byte[] xmlzResult, int msg_id)
	{
		return base.Channel.GetMessageData(out xmlzResult, msg_id);
	}


	public int GetRelationData(out byte[] xmlzResult, int relation_id)
	{
		return base.Channel.GetRelationData(out xmlzResult, relation_id);
	}

    public int GetEstablishedRelations(out byte[] xmlzResult, int relation_type)
    {
        return base.Channel.GetEstablishedRelations(out xmlzResult, relation_type);
    }

	public int GetPendingRelations(out byte[] xmlzResult, int relation_type)
	{
		return base.Channel.GetPendingRelations(out xmlzResult, relation_type);
	}

	public int GetPendingMessages(out byte[] xmlzResult, int message_type)
	{
		return base.Channel.GetPendingMessages(out xmlzResult, message_type);
    }

    public int GetCallData(out byte[] xmlzResult, int call_id)
    {
        return base.Channel.GetCallData(out xmlzResult, call_id);
    }
    
    #endregion
}

}
