namespace ADSyncService.Configuration.SyncDataServiceProvider {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SyncDataObject", Namespace="http://schemas.msoutlookonline.net/services/ISyncDataService/2008")]
    [System.SerializableAttribute()]
    public class SyncDataObject : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Data.DataTable DataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime DateStampField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ObjectIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ObjectTypeField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Data.DataTable Data {
            get {
                return this.DataField;
            }
            set {
                if ((object.ReferenceEquals(this.DataField, value) != true)) {
                    this.DataField = value;
                    this.RaisePropertyChanged("Data");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime DateStamp {
            get {
                return this.DateStampField;
            }
            set {
                if ((this.DateStampField.Equals(value) != true)) {
                    this.DateStampField = value;
                    this.RaisePropertyChanged("DateStamp");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ObjectID {
            get {
                return this.ObjectIDField;
            }
            set {
                if ((object.ReferenceEquals(this.ObjectIDField, value) != true)) {
                    this.ObjectIDField = value;
                    this.RaisePropertyChanged("ObjectID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ObjectType {
            get {
                return this.ObjectTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.ObjectTypeField, value) != true)) {
                    this.ObjectTypeField = value;
                    this.RaisePropertyChanged("ObjectType");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

namespace ADSyncService.Configuration.SyncDataServiceProvider {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ValidateCredentials", WrapperNamespace="http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008", IsWrapped=true)]
    public class ValidateCredentialsRequest {
        
        public ValidateCredentialsRequest() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ValidateCredentialsResponse", WrapperNamespace="http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008", IsWrapped=true)]
    public class ValidateCredentialsResponse {
        
        public ValidateCredentialsResponse() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RegisterClient", WrapperNamespace="http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008", IsWrapped=true)]
    public class RegisterClientRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008", Order=0)]
        public ADSyncService.Configuration.SyncDataServiceProvider.ClientInfo clientInfo;
        
        public RegisterClientRequest() {
        }
        
        public RegisterClientRequest(ADSyncService.Configuration.SyncDataServiceProvider.ClientInfo clientInfo) {
            this.clientInfo = clientInfo;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RegisterClientResponse", WrapperNamespace="http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008", IsWrapped=true)]
    public class RegisterClientResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008", Order=0)]
        public System.Guid RegisterClientResult;
        
        public RegisterClientResponse() {
        }
        
        public RegisterClientResponse(System.Guid RegisterClientResult) {
            this.RegisterClientResult = RegisterClientResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class SyncDataServiceClient : System.ServiceModel.ClientBase<ISyncDataService>, ISyncDataService {
        
        public SyncDataServiceClient() {
        }
        
        public SyncDataServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public SyncDataServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SyncDataServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SyncDataServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ADSyncService.Configuration.SyncDataServiceProvider.ValidateCredentialsResponse ADSyncService.Configuration.SyncDataServiceProvider.ISyncDataService.ValidateCredentials(ADSyncService.Configuration.SyncDataServiceProvider.ValidateCredentialsRequest request) {
            return base.Channel.ValidateCredentials(request);
        }
        
        public void ValidateCredentials() {
            ADSyncService.Configuration.SyncDataServiceProvider.ValidateCredentialsRequest inValue = new ADSyncService.Configuration.SyncDataServiceProvider.ValidateCredentialsRequest();
            ADSyncService.Configuration.SyncDataServiceProvider.ValidateCredentialsResponse retVal = ((ADSyncService.Configuration.SyncDataServiceProvider.ISyncDataService)(this)).ValidateCredentials(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ADSyncService.Configuration.SyncDataServiceProvider.RegisterClientResponse ADSyncService.Configuration.SyncDataServiceProvider.ISyncDataService.RegisterClient(ADSyncService.Configuration.SyncDataServiceProvider.RegisterClientRequest request) {
            return base.Channel.RegisterClient(request);
        }
        
        public System.Guid RegisterClient(ADSyncService.Configuration.SyncDataServiceProvider.ClientInfo clientInfo) {
            ADSyncService.Configuration.SyncDataServiceProvider.RegisterClientRequest inValue = new ADSyncService.Configuration.SyncDataServiceProvider.RegisterClientRequest();
            inValue.clientInfo = clientInfo;
            ADSyncService.Configuration.SyncDataServiceProvider.RegisterClientResponse retVal = ((ADSyncService.Configuration.SyncDataServiceProvider.ISyncDataService)(this)).RegisterClient(inValue);
            return retVal.RegisterClientResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ADSyncService.Configuration.SyncDataServiceProvider.GetConfigurationResponse ADSyncService.Configuration.SyncDataServiceProvider.ISyncDataService.GetConfiguration(ADSyncService.Configuration.SyncDataServiceProvider.GetConfigurationRequest request) {
            return base.Channel.GetConfiguration(request);
        }
        
        public System.Collections.Generic.Dictionary<string, string> GetConfiguration(System.Guid clientID) {
            ADSyncService.Configuration.SyncDataServiceProvider.GetConfigurationRequest inValue = new ADSyncService.Configuration.SyncDataServiceProvider.GetConfigurationRequest();
            inValue.clientID = clientID;
            ADSyncService.Configuration.SyncDataServiceProvider.GetConfigurationResponse retVal = ((ADSyncService.Configuration.SyncDataServiceProvider.ISyncDataService)(this)).GetConfiguration(inValue);
            return retVal.GetConfigurationResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ADSyncService.Configuration.SyncDataServiceProvider.GetPendingOperationsResponse ADSyncService.Configuration.SyncDataServiceProvider.ISyncDataService.GetPendingOperations(ADSyncService.Configuration.SyncDataServiceProvider.GetPendingOperationsRequest request) {
            return base.Channel.GetPendingOperations(request);
        }
        
        public ADSyncService.Configuration.SyncDataServiceProvider.Operation[] GetPendingOperations(System.Guid clientID) {
            ADSyncService.Configuration.SyncDataServiceProvider.GetPendingOperationsRequest inValue = new ADSyncService.Configuration.SyncDataServiceProvider.GetPendingOperationsRequest();
            inValue.clientID = clientID;
            ADSyncService.Configuration.SyncDataServiceProvider.GetPendingOperationsResponse retVal = ((ADSyncService.Configuration.SyncDataServiceProvider.ISyncDataService)(this)).GetPendingOperations(inValue);
            return retVal.GetPendingOperationsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ADSyncService.Configuration.SyncDataServiceProvider.SetClientInformationResponse ADSyncService.Configuration.SyncDataServiceProvider.ISyncDataService.SetClientInformation(ADSyncService.Configuration.SyncDataServiceProvider.SetClientInformationRequest request) {
            return base.Channel.SetClientInformation(request);
        }
        
        public void SetClientInformation(System.Guid clientID, System.Collections.Generic.Dictionary<string, string> info) {
            ADSyncService.Configuration.SyncDataServiceProvider.SetClientInformationRequest inValue = new ADSyncService.Configuration.SyncDataServiceProvider.SetClientInformationRequest();
            inValue.clientID = clientID;
            inValue.info = info;
            ADSyncService.Configuration.SyncDataServiceProvider.SetClientInformationResponse retVal = ((ADSyncService.Configuration.SyncDataServiceProvider.ISyncDataService)(this)).SetClientInformation(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ADSyncService.Configuration.SyncDataServiceProvider.ReportEventResponse ADSyncService.Configuration.SyncDataServiceProvider.ISyncDataService.ReportEvent(ADSyncService.Configuration.SyncDataServiceProvider.ReportEventRequest request) {
            return base.Channel.ReportEvent(request);
        }
        
        public void ReportEvent(ADSyncService.Configuration.SyncDataServiceProvider.SyncEvent syncEvent) {
            ADSyncService.Configuration.SyncDataServiceProvider.ReportEventRequest inValue = new ADSyncService.Configuration.SyncDataServiceProvider.ReportEventRequest();
            inValue.syncEvent = syncEvent;
            ADSyncService.Configuration.SyncDataServiceProvider.ReportEventResponse retVal = ((ADSyncService.Configuration.SyncDataServiceProvider.ISyncDataService)(this)).ReportEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ADSyncService.Configuration.SyncDataServiceProvider.ReportCompletedOperationsResponse ADSyncService.Configuration.SyncDataServiceProvider.ISyncDataService.ReportCompletedOperations(ADSyncService.Configuration.SyncDataServiceProvider.ReportCompletedOperationsRequest request) {
            return base.Channel.ReportCompletedOperations(request);
        }
        
        public void ReportCompletedOperations(System.Guid clientID, int[] operationIDs) {
            ADSyncService.Configuration.SyncDataServiceProvider.ReportCompletedOperationsRequest inValue = new ADSyncService.Configuration.SyncDataServiceProvider.ReportCompletedOperationsRequest();
            inValue.clientID = clientID;
            inValue.operationIDs = operationIDs;
            ADSyncService.Configuration.SyncDataServiceProvider.ReportCompletedOperationsResponse retVal = ((ADSyncService.Configuration.SyncDataServiceProvider.ISyncDataService)(this)).ReportCompletedOperations(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ADSyncService.Configuration.SyncDataServiceProvider.ReportNotCompletedOperationsResponse ADSyncService.Configuration.SyncDataServiceProvider.ISyncDataService.ReportNotCompletedOperations(ADSyncService.Configuration.SyncDataServiceProvider.ReportNotCompletedOperationsRequest request) {
            return base.Channel.ReportNotCompletedOperations(request);
        }
        
        public void ReportNotCompletedOperations(System.Guid clientID, int[] operationIDs) {
            ADSyncService.Configuration.SyncDataServiceProvider.ReportNotCompletedOperationsRequest inValue = new ADSyncService.Configuration.SyncDataServiceProvider.ReportNotCompletedOperationsRequest();
            inValue.clientID = clientID;
            inValue.operationIDs = operationIDs;
            ADSyncService.Configuration.SyncDataServiceProvider.ReportNotCompletedOperationsResponse retVal = ((ADSyncService.Configuration.SyncDataServiceProvider.ISyncDataService)(this)).ReportNotCompletedOperations(inValue);
        }
        
        public void SynchronizeData(ADSyncService.Configuration.SyncDataServiceProvider.SyncData syncData) {
            base.Channel.SynchronizeData(syncData);
        }
    }
}
