/*
 * Asks a front-end service for server addresses by numeric type code. It uses an unsecured
 * WSHttpBinding to MATClientParameters.FrontEndAddress. Null or empty replies are turned into
 * exceptions, and accepted replies are passed through MATClientParameters.ProxyServerAddress. The
 * three getters differ only in type code (0, 1, 2) and error text.
 */
namespace MATCommunicationClientLibrary
{
    using MATCommunicationClientLibrary.MATFrontEnd;
    using MAT_Client_Library;
    using System;
    using System.ServiceModel;

    /// <summary>
    /// about the proxy code.
    ///  if you are using wsHttpBinding, please set security tag as "none". the others may cause error.
    /// </summary>
    internal class MATFrontEndProxy : MATFrontEndClient
    {     
        /// <summary>
        /// constructor.
        /// </summary>
        public MATFrontEndProxy() : base(new WSHttpBinding(SecurityMode.None), new EndpointAddress(MATClientParameters.FrontEndAddress))
        {
        }

        /// <summary>
        /// /********************   get a server address  ********************
        /// </summary>
        /// <returns></returns>
        public string GetFrontendServerAddress()
        {
            // This is a synchronous call on the WCF channel, so transport faults surface as
            // exceptions before the checks below; type code 0 is only used here.
            string serverAddress = this.GetServerAddress(0);

            // Null and empty replies throw distinct messages, both as plain Exception, so callers
            // must catch Exception to handle either.
            if (serverAddress == null)
            {
                throw new Exception("MATFrontEndProxy: NULL FE server address.");
            }

            if (serverAddress.Length < 1)
            {
                throw new Exception("MATFrontEndProxy: No frontend server available." );
            }

            // The caller gets the raw reply as mapped by ProxyServerAddress, not the reply itself.
            return MATClientParameters.ProxyServerAddress(serverAddress);
        }

        /// <summary>
        /// /********************   get a server address  ********************
        /// </summary>
        /// <returns></returns>
        public string GetAVServerAddress()
        {
            // The same checks and mapping as above, for type code 1.
            string serverAddress = this.GetServerAddress(1);

            if (serverAddress == null)
            {
                throw new Exception("MATFrontEndProxy: NULL AV server address.");
            }

            if (serverAddress.Length < 1)
            {
                throw new Exception("MATFrontEndProxy: No AV server available.");
            }

            return MATClientParameters.ProxyServerAddress(serverAddress);
        }

        /// <summary>
        /// /********************   get a server address  ********************
        /// </summary>
        /// <returns></returns>
        public string GetDSServerAddress()
        {
            // The same checks and mapping again, for type code 2.
            string serverAddress = this.GetServerAddress(2);

            if (serverAddress == null)
            {
                throw new Exception("MATFrontEndProxy: NULL DS server address.");
            }

            if (serverAddress.Length < 1)
            {
                throw new Exception("MATFrontEndProxy: No DS server available." );
            }

            return MATClientParameters.ProxyServerAddress(serverAddress);
        }

    }
}
