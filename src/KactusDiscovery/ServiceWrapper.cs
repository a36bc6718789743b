using System.ServiceModel;


namespace KactusDiscovery
{
    /// <summary>
    /// Abre el canal WCF hacia el servidor de aplicaciones pStServidor, en el puerto pStPuerto.
    /// </summary>
    public class ServiceWrapper<T> where T : class
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string pStServidor, string pStPuerto)
        {
            ChannelFactory<T> lObjFactory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport),
                new EndpointAddress("net.tcp://" + pStServidor + ":" + pStPuerto + "/" + typeof(T).Name));
            Channel = lObjFactory.CreateChannel();
        }
    }
}
