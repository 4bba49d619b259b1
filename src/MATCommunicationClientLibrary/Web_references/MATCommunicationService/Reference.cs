namespace MATCommunicationClientLibrary.MATCommunicationService {
    using System;

    [System.ServiceModel.ServiceContractAttribute(Namespace="http://tempuri.org/", ConfigurationName="MATCommunicationService.IMATService", CallbackContract=typeof(IMATServiceCallback), SessionMode=System.ServiceModel.SessionMode.Required)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface IMATService {

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMATService/Login", ReplyAction="http://tempuri.org/IMATService/LoginResponse")]
        int Login(out byte[] xmlzResult, string userName, string password, int status, byte[] data);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMATService/GuestLogin", ReplyAction="http://tempuri.org/IMATService/GuestLoginResponse")]
        int GuestLogin(out byte[] xmlzResult, string userName, int status, byte[] data);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMATService/KeepAlive", ReplyAction="http://tempuri.org/IMATService/KeepAliveResponse")]
        int KeepAlive();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMATService/Logout", ReplyAction="http://tempuri.org/IMATService/LogoutResponse")]
        int Logout();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMATService/PingServer", ReplyAction="http://tempuri.org/IMATService/PingServerResponse")]
        int PingServer(byte[] ping_data);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMATService/PongServer", ReplyAction="http://tempuri.org/IMATService/PongServerResponse")]
        int PongServer(byte[] ping_data);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMATService/PingUser", ReplyAction="http://tempuri.org/IMATService/PingUserResponse")]
        int PingUser(int pinged_userid, byte[] ping_data);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMATService/PongUser", ReplyAction="http://tempuri.org/IMATService/PongUserResponse")]
        int PongUser(int pinging_userid, byte[] ping_data);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMATService/UpdateUserStatus", ReplyAction="http://tempuri.org/IMATService/UpdateUserStatusResponse")]
        int UpdateUserStatus(out byte[] xmlzResult, int new_status);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMATService/UpdateUserData", ReplyAction="http://tempuri.org/IMATService/UpdateUserDataResponse")]
        int UpdateUserData(out byte[] xmlzResult, byte[] new_data);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMATService/UpdateUserAttributes", ReplyAction="http://tempuri.org/IMATService/UpdateUserAttributesResponse")]
        int UpdateUserAttributes(out byte[] xmlzResult, byte[] new_attributes);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMATService/NewMessage", ReplyAction="http://tempuri.org/IMATService/NewMessageResponse")]
        int NewMessage(out byte[] xmlzResult, int dest_user_id, int msg_type, byte[] data);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMATService/NewCall", ReplyAction="http://tempuri.org/IMATService/NewCallResponse")]
        int NewCall(out byte[] xmlzResult, int dest_user_id, int call_type, byte[] data);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMATService/NewRelation", ReplyAction="http://tempuri.org/IMATService/NewRelationResponse")]
        int NewRelation(out byte[] xmlzResult, int dest_user_id, int relation_type, byte[] data);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMATService/MessageResponse", ReplyAction="http://tempuri.org/IMATService/MessageResponseResponse")]
        int MessageResponse(out byte[] xmlzResult, int msg_id, int response, byte[] data);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMATService/CallResponse", ReplyAction="http://tempuri.org/IMATService/CallResponseResponse")]
        int CallResponse(out byte[] xmlzResult, int call_id, int response, byte[] data);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMATService/RelationResponse", ReplyAction="http://tempuri.org/IMATService/RelationResponseResponse")]
        int RelationResponse(out byte[] xmlzResult, int relation_id, int response, byte[] data);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMATService/UpdateRelationStatus", ReplyAction="http://tempuri.org/IMATService/UpdateRelationStatusResponse")]
        int UpdateRelationStatus(out byte[] xmlzResult, int peer_user_id, int relation_type, int new_status, byte[] data);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMATService/GetUserData", ReplyAction="http://tempuri.org/IMATService/GetUserDataResponse")]
        int GetUserData(out byte[] xmlzResult, int user_id);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMATService/GetUserDataByAccaId", ReplyAction="http://tempuri.org/IMATService/GetUserDataByAccaIdResponse")]
        int GetUserDataByAccaId(out byte[] xmlzResult, int acca_id);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMATService/GetUserDataByName", ReplyAction="http://tempuri.org/IMATService/GetUserDataByNameResponse")]
        int GetUserDataByName(out byte[] xmlzResult, string userName);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMATService/GetMessageData", ReplyAction="http://tempuri.org/IMATService/GetMessageDataResponse")]
        int GetMessageData(out byte[] xmlzResult, int msg_id);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMATService/GetCallData", ReplyAction="http://tempuri.org/IMATService/GetCallDataResponse")]
        int GetCallData(out byte[] xmlzResult, int call_id);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMATService/GetRelationData", ReplyAction="http://tempuri.org/IMATService/GetRelationDataResponse")]
        int GetRelationData(out byte[] xmlzResult, int relation_id);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMATService/GetEstablishedRelations", ReplyAction="http://tempuri.org/IMATService/GetEstablishedRelationsResponse")]
        int GetEstablishedRelations(out byte[] xmlzResult, int relation_type);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMATService/GetPendingRelations", ReplyAction="http://tempuri.org/IMATService/GetPendingRelationsResponse")]
        int GetPendingRelations(out byte[] xmlzResult, int relation_type);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMATService/GetPendingMessages", ReplyAction="http://tempuri.org/IMATService/GetPendingMessagesResponse")]
        int GetPendingMessages(out byte[] xmlzResult, int message_type);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public interface IMATServiceCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IMATService/PingServer")]
        void OnPingServer(byte[] ping_data);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IMATService/PongServer")]
        void OnPongServer(byte[] ping_data);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IMATService/PingUser")]
        void OnPingUser(int pinging_userid, byte[] ping_data);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IMATService/PongUser")]
        void OnPongUser(int pinged_userid, byte[] ping_data);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IMATService/LoggedOff")]
        void OnLoggedOff(byte[] data);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IMATService/MessageStatusChange")]
        void OnMessageStatusChange(int peer_user_id, int msg_id, int msg_type, int new_status, byte[] data);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IMATService/UserStatusChange")]
        void OnUserStatusChange(int user_id, int user_type, int new_status, byte[] data);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IMATService/UserRelationChange")]
        void OnUserRelationChange(int peer_user_id, int relation_id, int relation_type, int new_status, byte[] data);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IMATService/CallStatusChange")]
        void OnCallStatusChange(int peer_user_id, int call_id, int call_type, int new_status, byte[] data);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IMATService/ClientLogInfo")]
        void OnClientLogInfo(int logLevel, byte[] data);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MATServiceClient : System.ServiceModel.DuplexClientBase<IMATService>, IMATService {
        
        public MATServiceClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }
        
        public MATServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }
        
        public MATServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public MATServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public MATServiceClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }
        
        public int Login(out byte[] xmlzResult, string userName, string password, int status, byte[] data) {
            return base.Channel.Login(out xmlzResult, userName, password, status, data);
        }
        
        public int GuestLogin(out byte[] xmlzResult, string userName, int status, byte[] data) {
            return base.Channel.GuestLogin(out xmlzResult, userName, status, data);
        }
        
        public int KeepAlive() {
            return base.Channel.KeepAlive();
        }
        
        public int Logout() {
            return base.Channel.Logout();
        }
        
        public int PingServer(byte[] ping_data) {
            return base.Channel.PingServer(ping_data);
        }
        
        public int PongServer(byte[] ping_data) {
            return base.Channel.PongServer(ping_data);
        }
        
        public int PingUser(int pinged_userid, byte[] ping_data) {
            return base.Channel.PingUser(pinged_userid, ping_data);
        }
        
        public int PongUser(int pinging_userid, byte[] ping_data) {
            return base.Channel.PongUser(pinging_userid, ping_data);
        }
        
        public int UpdateUserStatus(out byte[] xmlzResult, int new_status) {
            return base.Channel.UpdateUserStatus(out xmlzResult, new_status);
        }
        
        public int UpdateUserData(out byte[] xmlzResult, byte[] new_data) {
            return base.Channel.UpdateUserData(out xmlzResult, new_data);
        }
        
        public int UpdateUserAttributes(out byte[] xmlzResult, byte[] new_attributes) {
            return base.Channel.UpdateUserAttributes(out xmlzResult, new_attributes);
        }
        
        public int NewMessage(out byte[] xmlzResult, int dest_user_id, int msg_type, byte[] data) {
            return base.Channel.NewMessage(out xmlzResult, dest_user_id, msg_type, data);
        }
        
        public int NewCall(out byte[] xmlzResult, int dest_user_id, int call_type, byte[] data) {
            return base.Channel.NewCall(out xmlzResult, dest_user_id, call_type, data);
        }
        
        public int NewRelation(out byte[] xmlzResult, int dest_user_id, int relation_type, byte[] data) {
            return base.Channel.NewRelation(out xmlzResult, dest_user_id, relation_type, data);
        }
        
        public int MessageResponse(out byte[] xmlzResult, int msg_id, int response, byte[] data) {
            return base.Channel.MessageResponse(out xmlzResult, msg_id, response, data);
        }
        
        public int CallResponse(out byte[] xmlzResult, int call_id, int response, byte[] data) {
            return base.Channel.CallResponse(out xmlzResult, call_id, response, data);
        }
        
        public int RelationResponse(out byte[] xmlzResult, int relation_id, int response, byte[] data) {
            return base.Channel.RelationResponse(out xmlzResult, relation_id, response, data);
        }
        
        public int UpdateRelationStatus(out byte[] xmlzResult, int peer_user_id, int relation_type, int new_status, byte[] data) {
            return base.Channel.UpdateRelationStatus(out xmlzResult, peer_user_id, relation_type, new_status, data);
        }
        
        public int GetUserData(out byte[] xmlzResult, int user_id) {
            return base.Channel.GetUserData(out xmlzResult, user_id);
        }
        
        public int GetUserDataByAccaId(out byte[] xmlzResult, int acca_id) {
            return base.Channel.GetUserDataByAccaId(out xmlzResult, acca_id);
        }
        
        public int GetUserDataByName(out byte[] xmlzResult, string userName) {
            return base.Channel.GetUserDataByName(out xmlzResult, userName);
        }
        
        public int GetMessageData(out byte[] xmlzResult, int msg_id) {
            return base.Channel.GetMessageData(out xmlzResult, msg_id);
        }
        
        public int GetCallData(out byte[] xmlzResult, int call_id) {
            return base.Channel.GetCallData(out xmlzResult, call_id);
        }
        
        public int GetRelationData(out byte[] xmlzResult, int relation_id) {
            return base.Channel.GetRelationData(out xmlzResult, relation_id);
        }
        
        public int GetEstablishedRelations(out byte[] xmlzResult, int relation_type) {
            return base.Channel.GetEstablishedRelations(out xmlzResult, relation_type);
        }
        
        public int GetPendingRelations(out byte[] xmlzResult, int relation_type) {
            return base.Channel.GetPendingRelations(out xmlzResult, relation_type);
        }
        
        public int GetPendingMessages(out byte[] xmlzResult, int message_type) {
            return base.Channel.GetPendingMessages(out xmlzResult, message_type);
        }
    }
}
