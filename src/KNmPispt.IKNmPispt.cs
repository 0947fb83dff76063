/*
 * Declares the COM contract, under a fixed GUID, for login, generic data exchange, server date,
 * program path lookup and SQL execution calls. Array arguments are typed object so COM clients can
 * pass variant arrays, and the implementing class casts them to object[].
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;
using System.ServiceModel;

namespace KNmPisptBD
{
    [ComVisible(true)]
    [Guid("3692037D-EFDC-4F46-9968-EB3979028708")]
    public interface IKNmPispt
    {
        void Set_Appserver(string valueA, string valueB);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

    }
}
