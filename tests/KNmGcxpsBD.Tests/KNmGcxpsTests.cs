/*
 * Runs KNmGcxps end to end as a Delphi client would. xUnit builds a new instance for each test,
 * which starts the KactusServer host on a free loopback port over a new temporary SQLite file, and
 * Dispose closes both, so every test starts from the rows kactus.sql seeds. Every test but the
 * login one first calls Ingresar, because the server refuses any other call until ProgramLogin
 * succeeds. Packets are byte[] holding a DataTable's XML with its schema: Tabla reads one back and
 * Empleados builds one. The assertions pin what KNmGcxps turns server answers into, such as server
 * faults arriving as COMException.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;


namespace KNmGcxpsBD.Tests
{
    // Cada prueba usa KNmGcxps como el cliente Delphi, contra el servidor suplente en un puerto libre y una base nueva.
    public class KNmGcxpsTests : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates an empty file, so Abrir finds no tables in it and runs
        /// kactus.sql.
        /// </summary>
        private readonly string gStBase = Path.GetTempFileName();
        private readonly int gInPuerto;
        private ServiceHost gObjHost;
        private readonly KNmGcxps gObjBD = new KNmGcxps();
        /// <summary>
        /// Passed by ref to each provider call; KactusService never reads or sets it.
        /// </summary>
        private object gObjOwnerData = null;

        public KNmGcxpsTests()
        {
            // Port 0 lets the OS choose a free port; the listener stops at once so the host can
            // take that port.
            TcpListener lObjLibre = new TcpListener(IPAddress.Loopback, 0);
            lObjLibre.Start();
            gInPuerto = ((IPEndPoint)lObjLibre.LocalEndpoint).Port;
            lObjLibre.Stop();
            gObjHost = KactusServer.Program.Abrir(gInPuerto, gStBase);
        }

        public void Dispose()
        {
            gObjBD.Dispose();
            gObjHost.Close();
            File.Delete(gStBase);
        }

        private void Ingresar()
        {
            object lObjUsuario;
            string lStError;
            gObjBD.Set_Appserver("localhost", gInPuerto.ToString());
            Assert.Equal(0, gObjBD.ProgramLogin(new object[] { "ADMIN", "kactus" }, out lObjUsuario, out lStError));
        }

        private DataTable Registros(string pStCommandText, object pObjParams)
        {
            int lInFilas;
            // Count -1 keeps every row. An empty or null CommandText makes the server read SELECT
            // * FROM EMPLEADOS; otherwise the Params bind in order as @p1, @p2 and so on.
            return Tabla(gObjBD.AS_GetRecords("EMPLEADOS", -1, out lInFilas, 0, pStCommandText, ref pObjParams, ref gObjOwnerData));
        }

        private static DataTable Tabla(object pObjPaquete)
        {
            DataTable lObjTabla = new DataTable();
            lObjTabla.ReadXml(new MemoryStream((byte[])pObjPaquete));
            return lObjTabla;
        }

        private static byte[] Empleados(params object[][] pObjFilas)
        {
            DataTable lObjTabla = new DataTable("EMPLEADOS");
            lObjTabla.Columns.Add("CODIGO", typeof(long));
            lObjTabla.Columns.Add("NOMBRE", typeof(string));
            lObjTabla.Columns.Add("SALARIO", typeof(double));
            foreach (object[] lObjFila in pObjFilas)
                lObjTabla.Rows.Add(lObjFila);
            MemoryStream lObjFlujo = new MemoryStream();
            lObjTabla.WriteXml(lObjFlujo, XmlWriteMode.WriteSchema);
            return lObjFlujo.ToArray();
        }

        [Fact]
        public void ProgramLogin_IngresaConLaClaveCorrecta()
        {
            object lObjUsuario;
            string lStError;
            gObjBD.Set_Appserver("localhost", gInPuerto.ToString());
            Assert.Equal(1, gObjBD.ProgramLogin(new object[] { "JPEREZ", "mala" }, out lObjUsuario, out lStError));
            Assert.Equal("Usuario o clave no validos", lStError);
            Assert.Equal(0, gObjBD.ProgramLogin(new object[] { "JPEREZ", "clave1" }, out lObjUsuario, out lStError));
            Assert.Equal(new object[] { "JPEREZ", "Juan Perez" }, (object[])lObjUsuario);

            gObjBD.Dispose();
            // After Dispose, the test expects calls to fail with a COMException.
            Assert.Throws<COMException>(() => gObjBD.BuscarFechaServidor());
        }

        [Fact]
        public void LeerProveedor()
        {
            int lInFilas;
            Ingresar();
            Assert.Contains("EMPLEADOS", ((string)gObjBD.AS_GetProviderNames()).Split(','));

            object lObjParams = DBNull.Value;
            // With Count 2, the server removes the row at index 2 until two rows remain, so four
            // rows become two and RecsOut is 2.
            Assert.Equal(2, Tabla(gObjBD.AS_GetRecords("EMPLEADOS", 2, out lInFilas, 0, null, ref lObjParams, ref gObjOwnerData)).Rows.Count);
            Assert.Equal(2, lInFilas);
            // A call made with DBNull.Value as Params is expected to hand back an empty string in
            // it.
            Assert.Equal("", lObjParams);

            DataTable lObjTabla = Registros("SELECT NOMBRE FROM EMPLEADOS WHERE SALARIO > @p1 ORDER BY CODIGO", new object[] { 3000000 });
            Assert.Equal(new object[] { "Luis Diaz", "Sofia Vargas" }, lObjTabla.Rows.Cast<DataRow>().Select(f => f[0]));

            Assert.Equal(new[] { "CODIGO", "NOMBRE", "SALARIO" }, Tabla(gObjBD.AS_GetParams("EMPLEADOS", ref gObjOwnerData)).Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // Only the first column of the first row is used as the key, so the nulls do not
            // matter and CODIGO 3 selects Carlos Ruiz.
            Assert.Equal("Carlos Ruiz", Tabla(gObjBD.AS_RowRequest("EMPLEADOS", Empleados(new object[] { 3L, null, null }), 0, ref gObjOwnerData)).Rows[0]["NOMBRE"]);
        }

        [Fact]
        public void EscribirProveedor()
        {
            int lInErrores;
            Ingresar();
            object lObjDelta = Empleados(new object[] { 5L, "Pedro Leon", 2000000.0 }, new object[] { 1L, "Ana Rojas", 2700000.0 });
            // The server writes each row with INSERT OR REPLACE and answers null when no row
            // fails; the test expects that null as DBNull.Value, with zero errors.
            Assert.Equal(DBNull.Value, gObjBD.AS_ApplyUpdates("EMPLEADOS", lObjDelta, -1, out lInErrores, ref gObjOwnerData));
            Assert.Equal(0, lInErrores);
            DataTable lObjTabla = Registros("SELECT NOMBRE, SALARIO FROM EMPLEADOS WHERE CODIGO IN (1, 5) ORDER BY CODIGO", DBNull.Value);
            Assert.Equal(2700000.0, lObjTabla.Rows[0]["SALARIO"]);
            Assert.Equal("Pedro Leon", lObjTabla.Rows[1]["NOMBRE"]);

            object lObjParams = 2;
            // The single Params value binds to @p1, so employee 2 is deleted.
            gObjBD.AS_Execute("EMPLEADOS", "DELETE FROM EMPLEADOS WHERE CODIGO = @p1", ref lObjParams, ref gObjOwnerData);
            Assert.Equal(0, Registros("SELECT * FROM EMPLEADOS WHERE CODIGO = 2", DBNull.Value).Rows.Count);
        }

        [Fact]
        public void AS_DataRequest_CuentaFilas()
        {
            Ingresar();
            // Data[0] is the WHERE condition and the later items bind from @p1, so two rows are
            // above 3000000; DBNull.Value below counts all four.
            Assert.Equal(2, gObjBD.AS_DataRequest("EMPLEADOS", new object[] { "SALARIO > @p1", 3000000 }));
            Assert.Equal(4, gObjBD.AS_DataRequest("EMPLEADOS", DBNull.Value));
        }

        [Fact]
        public void EmpresaSalidasYRMT()
        {
            object lObjSalida;
            string lStError;
            Ingresar();
            // The server faults on an unknown company, and the fault's text is expected inside the
            // COMException message.
            Assert.Contains("999 no existe", Assert.Throws<COMException>(() => gObjBD.AsignaEmpresa(new object[] { "999" })).Message);

            gObjBD.AsignaEmpresa(new object[] { "002" });
            gObjBD.ActualizarSalidas("NOMINA");
            // Each call stores the items joined by ';' (here "A;1") under the current company and
            // user, then returns that company's RMT count: 1, then 2.
            Assert.Equal(1, gObjBD.GenerarRMT(new object[] { "A", 1 }));
            Assert.Equal(2, gObjBD.GenerarRMT(new object[] { "B" }));

            // @p1 appears twice but binds once, to "002". The one NOMINA exit row pairs with both
            // RMT rows, which rowid keeps in insertion order, and it carries ADMIN as the user.
            gObjBD.EjecutarSQL(new object[] { "SELECT R.DATOS, S.USUARIO FROM RMT R, SALIDAS S WHERE R.EMPRESA = @p1 AND S.EMPRESA = @p1 AND S.PROGRAMA = 'NOMINA' ORDER BY R.rowid", "002" }, out lObjSalida, out lStError);
            DataTable lObjTabla = Tabla(((object[])lObjSalida)[0]);
            Assert.Equal(new object[] { "A;1", "B" }, lObjTabla.Rows.Cast<DataRow>().Select(f => f[0]));
            Assert.Equal("ADMIN", lObjTabla.Rows[0]["USUARIO"]);
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DaLasRutas()
        {
            object lObjRutas;
            Ingresar();
            // The stub ignores the user type and code. A known program gets its path plus a space
            // and the parameters; an unknown one gets an empty string.
            gObjBD.BuscarPathProgramaArreglo(new object[] { "NOMINA", "NADA" }, "/e 002", "A", "ADMIN", out lObjRutas);
            Assert.Equal(new object[] { @"C:\Kactus\Nomina.exe /e 002", "" }, (object[])lObjRutas);
        }

        [Fact]
        public void ConsultasSQL()
        {
            object lObjSalida;
            string lStError;
            Ingresar();
            Assert.Equal(0, gObjBD.EjecutarSQL(new object[] { "SELECT NOMBRE FROM EMPLEADOS WHERE CODIGO = @p1", 4 }, out lObjSalida, out lStError));
            Assert.Equal("Sofia Vargas", Tabla(((object[])lObjSalida)[0]).Rows[0][0]);
            // Generic returns the row count (4) but passes back only the first row's values.
            Assert.Equal(4, gObjBD.Generic(new object[] { "SELECT CODIGO, NOMBRE FROM EMPLEADOS ORDER BY CODIGO" }, out lObjSalida));
            Assert.Equal(new object[] { 1L, "Ana Rojas" }, (object[])lObjSalida);
            Assert.Equal(1, gObjBD.GenericMethod(new object[] { "SELECT NOMBRE FROM EMPLEADOS WHERE CODIGO = @p1", 2 }, out lObjSalida, out lStError));
            Assert.Equal(new object[] { "Luis Diaz" }, (object[])lObjSalida);

            // SQLite errors are not thrown here: both methods return 1 and put the SQLite message
            // in pStError.
            Assert.Equal(1, gObjBD.EjecutarSQL(new object[] { "SELEC mal" }, out lObjSalida, out lStError));
            Assert.Contains("syntax error", lStError);
            Assert.Equal(1, gObjBD.GenericMethod(new object[] { "SELECT * FROM NADA" }, out lObjSalida, out lStError));
            Assert.Contains("no such table", lStError);
        }

        [Fact]
        public void BuscarFechaServidor_DaLaHora()
        {
            Ingresar();
            Assert.InRange(gObjBD.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void SesionPerdida_SeReabreYReingresa()
        {
            Ingresar();
            // Reopening the host on the same port and file drops the server session. The test
            // expects the next call to reconnect and sign in again, which is why it still reads
            // four rows.
            gObjHost.Close();
            gObjHost = KactusServer.Program.Abrir(gInPuerto, gStBase);
            Assert.Equal(4, Registros("", DBNull.Value).Rows.Count);

            KNmGcxps lObjSinIngreso = new KNmGcxps();
            lObjSinIngreso.Set_Appserver("localhost", gInPuerto.ToString());
            // A client that never signed in gets the server's refusal, whose message names
            // ProgramLogin.
            Assert.Contains("ProgramLogin", Assert.Throws<COMException>(() => lObjSinIngreso.BuscarFechaServidor()).Message);
            lObjSinIngreso.Dispose();
        }
    }
}
