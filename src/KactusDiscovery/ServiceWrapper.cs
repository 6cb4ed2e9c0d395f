using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the WCF channel to one service of the application server, over net.tcp with no
    /// security and the binding's default quotas and timeouts.
    /// </summary>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// The proxy made by the channel factory. It also implements IClientChannel, and it opens
        /// itself on its first call.
        /// </summary>
        public T Channel { get; private set; }

        /// <summary>
        /// valueA is the application server's host:port, valueB the service's name on it.
        /// </summary>
        public ServiceWrapper(string valueA, string valueB)
        {
            var binding = new NetTcpBinding(SecurityMode.None);
            var address = new EndpointAddress("net.tcp://" + valueA + "/" + valueB);
            var factory = new ChannelFactory<T>(binding, address);
            Channel = factory.CreateChannel();
        }
    }
}
