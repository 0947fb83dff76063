using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a channel of T to the app server at net.tcp://valueA:valueB/, where valueA is the host
    /// name and valueB the port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            Channel = new ChannelFactory<T>(new NetTcpBinding(), new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/")).CreateChannel();
        }
    }
}
