// Stand-in for the Kactus application server: one instance a session, its answers read from and
// written to the SQLite database. A data packet is a DataTable's XML with its schema, as a byte[].
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.ServiceModel;
using KNmGcxpsBD.ServiceReference;
using Microsoft.Data.Sqlite;


namespace KactusServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KactusService : IKNmGcxpsWCF
    {
        private string gStUsuario;
        private string gStEmpresa;

        private void Ingresado()
        {
            if (gStUsuario == null)
                throw new FaultException("La sesion no ha ingresado: llame primero a ProgramLogin");
        }

        // Corre pStSql con pObjValores[pInDesde...] como @p1, @p2... y devuelve las filas leidas.
        private DataTable Consulta(string pStSql, object[] pObjValores, int pInDesde)
        {
            using (SqliteConnection lObjConexion = new SqliteConnection("Data Source=" + ((KactusHost)OperationContext.Current.Host).Base))
            using (SqliteCommand lObjComando = new SqliteCommand(pStSql, lObjConexion))
            {
                for (int i = pInDesde; pObjValores != null && i < pObjValores.Length; i++)
                    lObjComando.Parameters.AddWithValue("@p" + (i - pInDesde + 1), pObjValores[i] ?? DBNull.Value);
                lObjConexion.Open();
                DataTable lObjTabla = new DataTable("Datos");
                using (SqliteDataReader lObjLector = lObjComando.ExecuteReader())
                    lObjTabla.Load(lObjLector);
                return lObjTabla;
            }
        }

        private static byte[] Paquete(DataTable pObjTabla)
        {
            MemoryStream lObjFlujo = new MemoryStream();
            pObjTabla.WriteXml(lObjFlujo, XmlWriteMode.WriteSchema);
            return lObjFlujo.ToArray();
        }

        private static DataTable Tabla(object pObjPaquete)
        {
            DataTable lObjTabla = new DataTable();
            lObjTabla.ReadXml(new MemoryStream((byte[])pObjPaquete));
            return lObjTabla;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Ingresado();
            DataTable lObjDelta = Tabla(Delta);
            string lStSql = "INSERT OR REPLACE INTO " + ProviderName + " (" + string.Join(",", lObjDelta.Columns.Cast<DataColumn>().Select(c => c.ColumnName))
                + ") VALUES (" + string.Join(",", lObjDelta.Columns.Cast<DataColumn>().Select(c => "@p" + (c.Ordinal + 1))) + ")";
            List<string> lObjErrores = new List<string>();
            foreach (DataRow lObjFila in lObjDelta.Rows)
            {
                try
                {
                    Consulta(lStSql, lObjFila.ItemArray, 0);
                }
                catch (SqliteException ex)
                {
                    lObjErrores.Add(ex.Message);
                }
            }
            ErrorCount = lObjErrores.Count;
            return ErrorCount == 0 ? null : string.Join("\n", lObjErrores);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Ingresado();
            DataTable lObjTabla = Consulta(string.IsNullOrEmpty(CommandText) ? "SELECT * FROM " + ProviderName : CommandText, Params, 0);
            while (Count >= 0 && lObjTabla.Rows.Count > Count)
                lObjTabla.Rows.RemoveAt(Count);
            RecsOut = lObjTabla.Rows.Count;
            return Paquete(lObjTabla);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Ingresado();
            string lStCondicion = Convert.ToString(Data[0]);
            return Convert.ToInt32(Consulta("SELECT COUNT(*) FROM " + ProviderName + (lStCondicion == "" ? "" : " WHERE " + lStCondicion), Data, 1).Rows[0][0]);
        }

        public object AS_GetProviderNames()
        {
            Ingresado();
            return string.Join(",", Consulta("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name", null, 0).Rows.Cast<DataRow>().Select(f => f[0]));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Ingresado();
            return Paquete(Consulta("SELECT * FROM " + ProviderName + " LIMIT 0", null, 0));
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Ingresado();
            DataTable lObjFila = Tabla(Row);
            return Paquete(Consulta("SELECT * FROM " + ProviderName + " WHERE " + lObjFila.Columns[0].ColumnName + " = @p1", new object[] { lObjFila.Rows[0][0] }, 0));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Ingresado();
            Consulta(CommandText, new object[] { Params }, 0);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            DataTable lObjUsuario = Consulta("SELECT CODIGO, NOMBRE FROM USUARIOS WHERE CODIGO = @p1 AND CLAVE = @p2", pDataIN, 0);
            if (lObjUsuario.Rows.Count == 0)
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave no validos";
                return 1;
            }
            gStUsuario = Convert.ToString(lObjUsuario.Rows[0][0]);
            pDataOUT = lObjUsuario.Rows[0].ItemArray;
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Ingresado();
            DataTable lObjTabla = Consulta(Convert.ToString(pDataIN[0]), pDataIN, 1);
            pDataOUT = lObjTabla.Rows.Count == 0 ? new object[0] : lObjTabla.Rows[0].ItemArray.Select(v => v is DBNull ? null : v).ToArray();
            return lObjTabla.Rows.Count;
        }

        public DateTime BuscarFechaServidor()
        {
            Ingresado();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Ingresado();
            Consulta("INSERT INTO SALIDAS (PROGRAMA, USUARIO, EMPRESA, FECHA) VALUES (@p1, @p2, @p3, @p4)",
                new object[] { pStCodProg, gStUsuario, gStEmpresa, DateTime.Now.ToString("s") }, 0);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Ingresado();
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
            {
                DataTable lObjRuta = Consulta("SELECT RUTA FROM PROGRAMAS WHERE CODIGO = @p1", new object[] { pArrPrograma[i] }, 0);
                pDataOUT[i] = lObjRuta.Rows.Count == 0 ? "" : lObjRuta.Rows[0][0] + (string.IsNullOrEmpty(pStParams) ? "" : " " + pStParams);
            }
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Ingresado();
            Consulta("INSERT INTO RMT (EMPRESA, USUARIO, DATOS) VALUES (@p1, @p2, @p3)", new object[] { gStEmpresa, gStUsuario, string.Join(";", pDataIN) }, 0);
            return Convert.ToInt32(Consulta("SELECT COUNT(*) FROM RMT WHERE EMPRESA = @p1", new object[] { gStEmpresa }, 0).Rows[0][0]);
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Ingresado();
            if (Consulta("SELECT CODIGO FROM EMPRESAS WHERE CODIGO = @p1", pDataIN, 0).Rows.Count == 0)
                throw new FaultException("La empresa " + pDataIN[0] + " no existe");
            gStEmpresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Ingresado();
            try
            {
                pDataOUT = new object[] { Paquete(Consulta(Convert.ToString(pDataIN[0]), pDataIN, 1)) };
                pStError = "";
                return 0;
            }
            catch (SqliteException ex)
            {
                pDataOUT = new object[0];
                pStError = ex.Message;
                return 1;
            }
        }

        public int GenericMethod(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            try
            {
                pStError = "";
                return Generic(pDataIn, out pDataOut);
            }
            catch (SqliteException ex)
            {
                pDataOut = new object[0];
                pStError = ex.Message;
                return 1;
            }
        }
    }
}
