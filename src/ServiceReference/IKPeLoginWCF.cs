/*
 * Declares the sessionful service contract that the KPeLogin channel is typed to. Each operation
 * maps one wrapper method to a named SOAP action, and ref and out parameters come back in the
 * reply message. SessionMode.Required ties each channel to one server session, so a rebuilt
 * channel starts a new session, and the wrapper logs in again after rebuilding. The attribute
 * marks the code as tool-generated, so regenerating it from service metadata replaces hand edits;
 * partial allows additions in another file.
 */
namespace KPeLoginBD.ServiceReference {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKPeLoginWCF", SessionMode=global::System.ServiceModel.SessionMode.Required)]
    public partial interface IKPeLoginWCF {
        
        /// <summary>
        /// Action and ReplyAction must match the service's names exactly, because the server
        /// dispatches on them. Renaming the C# method does not change the wire name while these
        /// strings stay. ServiceKnownType registers object[] as a type that object-typed parameters
        /// and results may hold during serialization.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPeLoginWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKPeLoginWCF/AS_ApplyUpdatesResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

        /// <summary>
        /// Params is ref object[] on the wire, so the wrapper wraps scalars and DBNull into an
        /// array before calling.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPeLoginWCF/AS_GetRecords", ReplyAction="http://kactus/IKPeLoginWCF/AS_GetRecordsResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, 
                    string CommandText, ref object[] Params, ref object OwnerData);

        /// <summary>
        /// Data is object[] here while the COM side takes object, so the wrapper maps DBNull to
        /// {""} and casts everything else.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPeLoginWCF/AS_DataRequest", ReplyAction="http://kactus/IKPeLoginWCF/AS_DataRequestResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);

        /// <summary>
        /// Takes no arguments; only the result is serialized.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPeLoginWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKPeLoginWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();

        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPeLoginWCF/AS_GetParams", ReplyAction="http://kactus/IKPeLoginWCF/AS_GetParamsResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);

        /// <summary>
        /// OwnerData is ref, so the server's value returns to the caller through the reply.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPeLoginWCF/AS_RowRequest", ReplyAction="http://kactus/IKPeLoginWCF/AS_RowRequestResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, 
                    ref object OwnerData);

        /// <summary>
        /// Both Params and OwnerData are ref, and the wrapper passes the caller's variables
        /// straight through.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPeLoginWCF/AS_Execute", ReplyAction="http://kactus/IKPeLoginWCF/AS_ExecuteResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, 
                    ref object OwnerData);

        /// <summary>
        /// Called first on a new channel to open the session; the wrapper treats a return of 1 as
        /// failure and pStError as its text.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPeLoginWCF/ProgramLogin", ReplyAction="http://kactus/IKPeLoginWCF/ProgramLoginResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);

        /// <summary>
        /// Returns an int status with the output array; the wrapper sends DBNull input as {""}.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPeLoginWCF/Generic", ReplyAction="http://kactus/IKPeLoginWCF/GenericResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);

        /// <summary>
        /// Returns a plain DateTime, so no known type is declared.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPeLoginWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKPeLoginWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();

        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPeLoginWCF/ActualizarSalidas", ReplyAction="http://kactus/IKPeLoginWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);

        /// <summary>
        /// The result comes back only through the out array pDataOUT.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPeLoginWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKPeLoginWCF/BuscarPathProgramaArregloResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, 
                    string pStCodUsua, out object[] pDataOUT);

        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPeLoginWCF/GenerarRMT", ReplyAction="http://kactus/IKPeLoginWCF/GenerarRMTResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);

        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPeLoginWCF/AsignaEmpresa", ReplyAction="http://kactus/IKPeLoginWCF/AsignaEmpresaResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);

        /// <summary>
        /// Same shape as ProgramLogin: an input array, an output array and error text, with an int
        /// status.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPeLoginWCF/EjecutarSQL", ReplyAction="http://kactus/IKPeLoginWCF/EjecutarSQLResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
