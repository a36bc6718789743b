/*
 * Declares a COM-visible interface with a fixed GUID. Its methods take and return untyped object
 * values, which the implementing class casts to arrays before calling the service.
 */
using System;
using System.Runtime.InteropServices;


namespace KNmGcxpsBD
{
    [ComVisible(true)]
    [Guid("EAFF8FA1-04E9-40DC-8B28-948F4AEE5DBB")]
    public interface IAppServerProxy
    {
        /// <summary>
        /// Must be called first, because the implementing class builds its service channel here and
        /// keeps both values for reconnecting.
        /// </summary>
        void Set_Appserver(string pStServidor, string pStPuerto);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int GenericMethod(object pDataIn, out object pDataOut, out string pStError);
    }
}
