namespace MATCommunicationClientLibrary.MATFrontEnd {
    using System;
    
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="MATFrontEnd.IMATFrontEnd")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface IMATFrontEnd {
        
        [System.ServiceModel.OperationContractAttribute(
            Action = "http://tempuri.org/IMATFrontEnd/GetServerAddress", 
            ReplyAction = "http://tempuri.org/IMATFrontEnd/GetServerAddressResponse")]
        string GetServerAddress(int serverType);
        
    }
    
}
