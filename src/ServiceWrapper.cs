using System.ServiceModel;



namespace KactusDiscovery
{
    /// <summary>
    /// Opens a channel of contract T to the app server at net.tcp://{valueA}:{valueB}/, where
    /// valueA is the server's host name or address and valueB its TCP port. The binding carries
    /// the session that the contract requires, without Windows transport security.
    /// </summary>
    public class ServiceWrapper<T>
    {
        #region variables globales del objeto

        T channel;
        #endregion

        public ServiceWrapper(string valueA, string valueB)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/");

            channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }

        public T Channel
        {
            get { return channel; }
        }
    }
}
