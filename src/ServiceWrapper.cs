using System.ServiceModel;



namespace KactusDiscovery
{
    /// <summary>
    /// Opens a channel of contract T to the app server at net.tcp://{host}:{port}/, where host
    /// is the server's host name or address and port its TCP port. The binding carries the
    /// session that the contract requires, without Windows transport security.
    /// </summary>
    public class ServiceWrapper<T>
    {
        #region variables globales del objeto

        T channel;
        #endregion

        public ServiceWrapper(string host, string port)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + host + ":" + port + "/");

            channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }

        public T Channel
        {
            get { return channel; }
        }
    }
}
