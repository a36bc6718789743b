// Stand-in for the Kactus application server: hosts the library's IKNmGcxpsWCF contract over
// net.tcp and answers from a SQLite database, which kactus.sql fills when it has no tables.
using System;
using System.IO;
using System.ServiceModel;
using KNmGcxpsBD.ServiceReference;
using Microsoft.Data.Sqlite;


namespace KactusServer
{
    public class KactusHost : ServiceHost
    {
        public string Base { get; private set; }

        public KactusHost(string pStBase) : base(typeof(KactusService))
        {
            Base = pStBase;
        }
    }

    public static class Program
    {
        public static ServiceHost Abrir(int pInPuerto, string pStBase)
        {
            using (SqliteConnection lObjConexion = new SqliteConnection("Data Source=" + pStBase))
            {
                lObjConexion.Open();
                SqliteCommand lObjComando = lObjConexion.CreateCommand();
                lObjComando.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table'";
                if ((long)lObjComando.ExecuteScalar() == 0)
                {
                    lObjComando.CommandText = new StreamReader(typeof(Program).Assembly.GetManifestResourceStream("KactusServer.kactus.sql")).ReadToEnd();
                    lObjComando.ExecuteNonQuery();
                }
            }

            KactusHost lObjHost = new KactusHost(pStBase);
            lObjHost.AddServiceEndpoint(typeof(IKNmGcxpsWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + pInPuerto + "/IKNmGcxpsWCF");
            lObjHost.Open();
            return lObjHost;
        }

        public static void Main(string[] args)
        {
            ServiceHost lObjHost = Abrir(args.Length > 0 ? int.Parse(args[0]) : 8091, args.Length > 1 ? args[1] : "kactus.db");
            Console.WriteLine("Servidor Kactus en " + lObjHost.Description.Endpoints[0].Address);
            while (Console.ReadLine() != null)
            {
            }
            lObjHost.Close();
        }
    }
}
