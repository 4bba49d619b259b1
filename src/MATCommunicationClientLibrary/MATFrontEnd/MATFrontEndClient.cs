namespace MATCommunicationClientLibrary.MATFrontEnd {
    using System.ServiceModel;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MATFrontEndClient : System.ServiceModel.ClientBase<MATFrontEnd.IMATFrontEnd>, MATFrontEnd.IMATFrontEnd {
        
        public MATFrontEndClient() {
        }
        
        public MATFrontEndClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public MATFrontEndClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MATFrontEndClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MATFrontEndClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string GetServerAddress(int serverType) {
            return base.Channel.GetServerAddress(serverType);
        }
    }
}
