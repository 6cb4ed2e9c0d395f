/*
 * Declares, under a fixed COM GUID, the login, data and server-call operations that KBpActiv
 * exposes to COM clients. Arguments are plain objects so variants can cross COM, and KBpActiv
 * converts them to the object arrays the service contract takes.
 */
using System;
using System.Runtime.InteropServices;

namespace KBpActivBD
{
    [ComVisibleAttribute(true)]
    [Guid("1DD979D0-D8B6-46E9-B53A-50F2480D9A1C")]
    public interface IKBpActiv
    {
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError);
    }
}
