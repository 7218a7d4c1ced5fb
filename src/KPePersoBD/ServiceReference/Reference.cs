/*
 * WCF client contract for the remote service that KPePerso forwards to. Each operation maps to a
 * fixed SOAP action and reply action, and SessionMode.Required means the channel must run over a
 * session-capable binding. Its signatures use object[] where the COM interface uses object, which
 * is why KPePerso casts or wraps its inputs before calling. ServiceKnownType(object[]) lets
 * object-typed parameters and results carry arrays through the serializer.
 */
namespace KPePersoBD.ServiceReference {
    
    
    /// <summary>
    /// Configuration refers to this contract by its ConfigurationName rather than by its CLR type
    /// name.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKPePersoWCF", SessionMode=global::System.ServiceModel.SessionMode.Required)]
    public interface IKPePersoWCF {
        
        /// <summary>
        /// The out ErrorCount and the ref OwnerData travel back in the reply message together with
        /// the returned object.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPePersoWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKPePersoWCF/AS_ApplyUpdatesResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        /// <summary>
        /// Params is ref object[] here, but ref object in the COM interface; KPePerso wraps
        /// non-array values before calling.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPePersoWCF/AS_GetRecords", ReplyAction="http://kactus/IKPePersoWCF/AS_GetRecordsResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        /// <summary>
        /// Data is typed as an array, so KPePerso sends [""] when the COM caller passes DBNull.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPePersoWCF/AS_DataRequest", ReplyAction="http://kactus/IKPePersoWCF/AS_DataRequestResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        /// <summary>
        /// Declares no known types; the result is typed only as object.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPePersoWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKPePersoWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPePersoWCF/AS_GetParams", ReplyAction="http://kactus/IKPePersoWCF/AS_GetParamsResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPePersoWCF/AS_RowRequest", ReplyAction="http://kactus/IKPePersoWCF/AS_RowRequestResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPePersoWCF/AS_Execute", ReplyAction="http://kactus/IKPePersoWCF/AS_ExecuteResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        /// <summary>
        /// Returns an int status alongside the output array and the error text; InicializaServer
        /// treats a status of 1 as a failed login.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPePersoWCF/ProgramLogin", ReplyAction="http://kactus/IKPePersoWCF/ProgramLoginResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        /// <summary>
        /// Single entry point taking and returning object arrays; KPePerso maps DBNull input to
        /// [""] before calling it.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPePersoWCF/Generic", ReplyAction="http://kactus/IKPePersoWCF/GenericResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        /// <summary>
        /// Returns the server's DateTime directly, so no known-type attribute is needed.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPePersoWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKPePersoWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPePersoWCF/ActualizarSalidas", ReplyAction="http://kactus/IKPePersoWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        /// <summary>
        /// The out array reaches COM as the object-typed pDataOUT of the wrapper.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPePersoWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKPePersoWCF/BuscarPathProgramaArregloResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPePersoWCF/GenerarRMT", ReplyAction="http://kactus/IKPePersoWCF/GenerarRMTResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPePersoWCF/AsignaEmpresa", ReplyAction="http://kactus/IKPePersoWCF/AsignaEmpresaResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        /// <summary>
        /// Returns an int status with the result array and an error text; KPePerso retries this
        /// operation once after reconnecting.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPePersoWCF/EjecutarSQL", ReplyAction="http://kactus/IKPePersoWCF/EjecutarSQLResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
