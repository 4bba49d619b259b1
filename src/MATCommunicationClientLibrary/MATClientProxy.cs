namespace MATCommunicationClientLibrary
{

using MATCommunicationClientLibrary.MATCommunicationService;
using MAT_Client_Library;

using System;
using System.ServiceModel;

/// <summary>
/// about the proxy code.
///  if you are using wsHttpBinding, please set security tag as "none". the others may cause error.
/// </summary>
internal class MATClientProxy : MATServiceClient
{
    /// <summary>
    /// constructor.
    /// </summary>
    public MATClientProxy(IMATServiceCallback callbackHandler, string serverAddress)
        : base(new InstanceContext(callbackHandler), new NetTcpBinding(),
               new EndpointAddress(string.Format("net.tcp://{0}/IMATService", serverAddress)))
    {
        // transfer 설정.

        NetTcpBinding binding = (NetTcpBinding)Endpoint.Binding;

        // Buffered transfer needs this to equal MaxReceivedMessageSize, or WCF rejects the
        // binding, so change both together.
        binding.MaxBufferSize = 65536;

        binding.MaxReceivedMessageSize = 65536;

        // Byte arrays in a message are capped at 16384 elements, well below the 65536-byte message
        // limit.
        binding.ReaderQuotas.MaxArrayLength = 16384;

        binding.ReceiveTimeout = new TimeSpan(0, 1, 0);

        binding.SendTimeout = new TimeSpan(0, 0, 30);

        binding.OpenTimeout = new TimeSpan(0, 0, 15);

        binding.CloseTimeout = new TimeSpan(0, 0, 30);


        binding.TransferMode = TransferMode.Buffered;

        // security tag
        binding.Security.Mode = SecurityMode.None;

        // buffer tag.
        if (binding.ReliableSession != null)
        {
            binding.ReliableSession.Ordered = false;

            binding.ReliableSession.Enabled = false;
        }

        // session tag
        binding.TransactionFlow = false;
    }



    /// <summary>
    /// destructor...
    /// </summary>
    ~MATClientProxy()
    {
        try
        {
            // Exceptions are swallowed because one that escapes a finalizer ends the process, and
            // the channel may already be closed or faulted here.
            this.Logout();
            this.Close();
        }
        catch (Exception)
        { }
    }    
}
}
