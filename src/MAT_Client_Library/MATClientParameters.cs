/*
 * Resolves service addresses from the registry: the front-end address is read from the "AWS" key
 * once, cached statically and defaulted to a built-in URI, while proxy lookup returns a server's
 * "Proxies" entry or the address itself.
 */
using System;
using BelroTia;

namespace MAT_Client_Library
{
    public class MATClientParameters
    {
        private const String FRONTEND_ADDRESS_URI = "http://frontend.example/MATFrontend/MATFrontEnd.svc";
        private static String frontEndAddress = "";
        public static String FrontEndAddress
        {
            get
            {
                if (frontEndAddress == "")
                {
                    frontEndAddress = new BelroTia.RegistryHandler("AWS").GetValue("FrontEndAddress", FRONTEND_ADDRESS_URI);
                }
                // An empty stored value also gets the default, so the cache stays filled and later
                // reads skip the registry.
                if (frontEndAddress == "")
                {
                    frontEndAddress = FRONTEND_ADDRESS_URI;
                }
                return frontEndAddress;
            }
        }

        public static string ProxyServerAddress(string serverAddress)
        {
            string address = new RegistryHandler("Proxies").GetValue(serverAddress,"");
            
            if (address == "")
            {
                address = serverAddress;
            }

            return address;
        }
    }
}
