namespace KBpActivBD.ServiceReference {
    
    
    /// <summary>
    /// IKBpActivWCF
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKBpActivWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKBpActivWCF {
        /// <summary>
        /// IKBpActivWCF.AS_ApplyUpdates
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpActivWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKBpActivWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        /// <summary>
        /// IKBpActivWCF.AS_GetRecords
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpActivWCF/AS_GetRecords", ReplyAction="http://kactus/IKBpActivWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        /// <summary>
        /// IKBpActivWCF.AS_DataRequest
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpActivWCF/AS_DataRequest", ReplyAction="http://kactus/IKBpActivWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        /// <summary>
        /// IKBpActivWCF.AS_GetProviderNames
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpActivWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKBpActivWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        /// <summary>
        /// IKBpActivWCF.AS_GetParams
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpActivWCF/AS_GetParams", ReplyAction="http://kactus/IKBpActivWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        /// <summary>
        /// IKBpActivWCF.AS_RowRequest
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpActivWCF/AS_RowRequest", ReplyAction="http://kactus/IKBpActivWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        /// <summary>
        /// IKBpActivWCF.AS_Execute
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpActivWCF/AS_Execute", ReplyAction="http://kactus/IKBpActivWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        /// <summary>
        /// IKBpActivWCF.ProgramLogin
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpActivWCF/ProgramLogin", ReplyAction="http://kactus/IKBpActivWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        /// <summary>
        /// IKBpActivWCF.Generic
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpActivWCF/Generic", ReplyAction="http://kactus/IKBpActivWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        /// <summary>
        /// IKBpActivWCF.BuscarFechaServidor
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpActivWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKBpActivWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        /// <summary>
        /// IKBpActivWCF.ActualizarSalidas
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpActivWCF/ActualizarSalidas", ReplyAction="http://kactus/IKBpActivWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        /// <summary>
        /// IKBpActivWCF.BuscarPathProgramaArreglo
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpActivWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKBpActivWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        /// <summary>
        /// IKBpActivWCF.GenerarRMT
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpActivWCF/GenerarRMT", ReplyAction="http://kactus/IKBpActivWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        /// <summary>
        /// IKBpActivWCF.AsignaEmpresa
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpActivWCF/AsignaEmpresa", ReplyAction="http://kactus/IKBpActivWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        /// <summary>
        /// IKBpActivWCF.EjecutarSQL
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpActivWCF/EjecutarSQL", ReplyAction="http://kactus/IKBpActivWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
