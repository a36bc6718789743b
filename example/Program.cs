// Does a Delphi client's part: creates KNmGcxps, connects, signs in and reads from the application server.
using System;
using System.Data;
using System.IO;
using KNmGcxpsBD;


namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            KNmGcxps lObjBD = new KNmGcxps();
            // Server and port come from the first two arguments, else localhost and 8091, the port
            // the KactusServer host uses by default.
            lObjBD.Set_Appserver(args.Length > 0 ? args[0] : "localhost", args.Length > 1 ? args[1] : "8091");
            object lObjUsuario;
            string lStError;
            // A non-zero result means the sign-in failed and lStError holds the reason; the
            // default user and password are the ones the tests use.
            if (lObjBD.ProgramLogin(new object[] { args.Length > 2 ? args[2] : "ADMIN", args.Length > 3 ? args[3] : "kactus" }, out lObjUsuario, out lStError) != 0)
            {
                Console.WriteLine("Error: " + lStError);
                lObjBD.Dispose();
                return 1;
            }
            Console.WriteLine("Ingreso: " + string.Join(" ", (object[])lObjUsuario));
            Console.WriteLine("Proveedores: " + lObjBD.AS_GetProviderNames());

            int lInFilas;
            object lObjParams = DBNull.Value;
            object lObjOwnerData = null;
            DataTable lObjEmpleados = new DataTable();
            // Count -1 keeps every row, and an empty CommandText reads the whole provider. The
            // answer is a byte[] holding the table's XML with its schema, which ReadXml loads.
            lObjEmpleados.ReadXml(new MemoryStream((byte[])lObjBD.AS_GetRecords("EMPLEADOS", -1, out lInFilas, 0, "", ref lObjParams, ref lObjOwnerData)));
            Console.WriteLine("EMPLEADOS (" + lInFilas + "):");
            foreach (DataRow lObjFila in lObjEmpleados.Rows)
                Console.WriteLine("  " + string.Join(" | ", lObjFila.ItemArray));

            Console.WriteLine("Fecha del servidor: " + lObjBD.BuscarFechaServidor());
            lObjBD.Dispose();
            return 0;
        }
    }
}
