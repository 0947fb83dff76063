using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a channel of T to the app server at net.tcp://host:port/.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            Channel = new ChannelFactory<T>(new NetTcpBinding(), new EndpointAddress("net.tcp://" + host + ":" + port + "/")).CreateChannel();
        }
    }
}
