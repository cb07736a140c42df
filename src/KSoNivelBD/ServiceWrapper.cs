using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    //Abre el canal WCF del contrato T hacia el servidor de aplicaciones valueA (host) : valueB (puerto)
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(String valueA, String valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name));
            Channel = factory.CreateChannel();
        }
    }
}
