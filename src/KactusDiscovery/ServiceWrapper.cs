using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Abre un canal WCF del contrato T hacia el servidor de aplicaciones
    /// net.tcp://{servidor}:{puerto}/{nombre del contrato}.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel;

        public ServiceWrapper(String servidor, String puerto)
        {
            // El contrato exige sesiones; net.tcp las tiene.
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress direccion = new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/" + typeof(T).Name);
            ChannelFactory<T> factory = new ChannelFactory<T>(binding, direccion);
            Channel = factory.CreateChannel();
        }
    }
}
