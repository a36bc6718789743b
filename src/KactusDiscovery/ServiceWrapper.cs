using System.ServiceModel;


namespace KactusDiscovery
{
    /// <summary>
    /// Abre el canal WCF hacia el servidor de aplicaciones: valueA es el host, valueB el puerto.
    /// </summary>
    public class ServiceWrapper<T> where T : class
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> lObjFactory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name));
            Channel = lObjFactory.CreateChannel();
        }
    }
}
