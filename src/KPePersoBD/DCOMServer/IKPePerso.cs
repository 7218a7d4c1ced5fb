/*
 * COM-visible contract for the KPePerso class. It covers connection setup, login and the business
 * calls that the class forwards to the remote service, and the Guid attribute gives COM clients a
 * fixed interface identity.
 */
using System;
using System.Runtime.InteropServices;
using Midas;

namespace KPePersoBD
{
    // INTERFAZ CLASE 'KPePerso'
    [Guid("0381A98F-7461-4A80-9F74-22D85AAF658C")]
    [ComVisible(true)]

    public interface IKPePerso
    {
        /// <summary>
        /// In the implementation this must be called before any other member, because it builds the
        /// channel the others use.
        /// </summary>
        void Set_Appserver (string servidor, string puerto);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);
        
        System.DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);            
        
    }
}
