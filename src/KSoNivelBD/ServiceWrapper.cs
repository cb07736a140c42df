using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    //Abre el canal WCF del contrato T hacia el servidor de aplicaciones pServidor : pPuerto
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(String pServidor, String pPuerto)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport),
                new EndpointAddress("net.tcp://" + pServidor + ":" + pPuerto + "/" + typeof(T).Name));
            Channel = factory.CreateChannel();
        }
    }
}
