#pragma warning disable 1591

namespace KNmGcxpsBD.ServiceReference {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmGcxpsWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKNmGcxpsWCF {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmGcxpsWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmGcxpsWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmGcxpsWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmGcxpsWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmGcxpsWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmGcxpsWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmGcxpsWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmGcxpsWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmGcxpsWCF/AS_GetParams", ReplyAction="http://kactus/IKNmGcxpsWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmGcxpsWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmGcxpsWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmGcxpsWCF/AS_Execute", ReplyAction="http://kactus/IKNmGcxpsWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmGcxpsWCF/ProgramLogin", ReplyAction="http://kactus/IKNmGcxpsWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmGcxpsWCF/Generic", ReplyAction="http://kactus/IKNmGcxpsWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmGcxpsWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmGcxpsWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
      
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmGcxpsWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmGcxpsWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKNmGcxpsWCF/BuscarPathProgramaArreglo", ReplyAction = "http://kactus/IKNmGcxpsWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKNmGcxpsWCF/GenerarRMT", ReplyAction = "http://kactus/IKNmGcxpsWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmGcxpsWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmGcxpsWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmGcxpsWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmGcxpsWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmGcxpsWCF/GenericMethod", ReplyAction="http://kactus/IKNmGcxpsWCF/GenericMethodResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenericMethod(object[] pDataIn, out object[] pDataOut, out string pStError);
    }
}
#pragma warning restore 1591
