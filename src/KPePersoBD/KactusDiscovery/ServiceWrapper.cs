using System.ServiceModel;

namespace KactusDiscovery
{
    // CANAL WCF AL SERVIDOR DE APLICACIONES KACTUS: net.tcp://{servidor}:{puerto}/{contrato}
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string servidor, string puerto)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress direccion = new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/" + typeof(T).Name);
            Channel = new ChannelFactory<T>(binding, direccion).CreateChannel();
        }
    }
}
