/*
 * Declares the WCF service contract that the COM wrapper calls through its channel, with one
 * operation per wrapper member. Each operation has fixed request and reply action names under the
 * contract namespace, and these must match the server's names for messages to be routed.
 * Operations that take or return object-typed values list object[] as a known type, so arrays can
 * be serialized where the declared type is object. SessionMode.Required means each channel carries
 * one server session, which is why a rebuilt channel needs a new login.
 */
namespace KNmPocofBD.ServiceReference {
    
    
    /// <summary>
    /// The attribute marks the interface as tool-generated, so regenerating the service reference
    /// overwrites hand edits made here.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmPocofWCF", SessionMode=global::System.ServiceModel.SessionMode.Required)]
    public interface IKNmPocofWCF {
        
        /// <summary>
        /// ErrorCount comes back in the reply, and OwnerData travels in both directions.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPocofWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmPocofWCF/AS_ApplyUpdatesResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        /// <summary>
        /// Params is a typed array here, while the COM member takes a single object; the wrapper
        /// wraps that object into an array before calling.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPocofWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmPocofWCF/AS_GetRecordsResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        /// <summary>
        /// Data is an array; the wrapper turns a Null variant into [""] before calling.
        /// </summary>
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPocofWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmPocofWCF/AS_DataRequestResponse")]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        /// <summary>
        /// Declared as object, so the provider name list can arrive as an object[].
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPocofWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmPocofWCF/AS_GetProviderNamesResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetProviderNames();
        
        /// <summary>
        /// OwnerData is sent to the server and replaced by the value in the reply.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPocofWCF/AS_GetParams", ReplyAction="http://kactus/IKNmPocofWCF/AS_GetParamsResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        /// <summary>
        /// Row is declared as object, and the known type lets it carry an object[].
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPocofWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmPocofWCF/AS_RowRequestResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        /// <summary>
        /// Both ref parameters come back in the reply, even though the operation returns nothing.
        /// </summary>
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPocofWCF/AS_Execute", ReplyAction="http://kactus/IKNmPocofWCF/AS_ExecuteResponse")]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        /// <summary>
        /// The returned int is the status that InicializaServer checks for 1, and pStError carries
        /// the server's message.
        /// </summary>
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPocofWCF/ProgramLogin", ReplyAction="http://kactus/IKNmPocofWCF/ProgramLoginResponse")]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        /// <summary>
        /// Generic request and response arrays; their layout is set by the server, not by this
        /// contract.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPocofWCF/Generic", ReplyAction="http://kactus/IKNmPocofWCF/GenericResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        /// <summary>
        /// No known-type attribute is needed, since only a DateTime comes back.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPocofWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmPocofWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        /// <summary>
        /// Only a string is sent and nothing is returned, so no known type is listed.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPocofWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmPocofWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        /// <summary>
        /// The result comes back only through the out array.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPocofWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmPocofWCF/BuscarPathProgramaArregloResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        /// <summary>
        /// The returned int goes back to the COM caller unchanged.
        /// </summary>
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPocofWCF/GenerarRMT", ReplyAction="http://kactus/IKNmPocofWCF/GenerarRMTResponse")]
        int GenerarRMT(object[] pDataIN);
        
        /// <summary>
        /// One-way in content only: the call still waits for the reply message.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPocofWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmPocofWCF/AsignaEmpresaResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        /// <summary>
        /// Status, output array and error text all come back in a single reply, which the wrapper
        /// resends once after a reconnect.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPocofWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmPocofWCF/EjecutarSQLResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
