namespace ADSyncService.Configuration.SyncDataServiceProvider {
    using System.ServiceModel;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetConfiguration", WrapperNamespace="http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008", IsWrapped=true)]
    public partial class GetConfigurationRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008", Order=0)]
        public System.Guid clientID;
        
        public GetConfigurationRequest() {
        }
        
        public GetConfigurationRequest(System.Guid clientID) {
            this.clientID = clientID;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetConfigurationResponse", WrapperNamespace="http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008", IsWrapped=true)]
    public partial class GetConfigurationResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008", Order=0)]
        public System.Collections.Generic.Dictionary<string, string> GetConfigurationResult;
        
        public GetConfigurationResponse() {
        }
        
        public GetConfigurationResponse(System.Collections.Generic.Dictionary<string, string> GetConfigurationResult) {
            this.GetConfigurationResult = GetConfigurationResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPendingOperations", WrapperNamespace="http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008", IsWrapped=true)]
    public partial class GetPendingOperationsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008", Order=0)]
        public System.Guid clientID;
        
        public GetPendingOperationsRequest() {
        }
        
        public GetPendingOperationsRequest(System.Guid clientID) {
            this.clientID = clientID;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPendingOperationsResponse", WrapperNamespace="http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008", IsWrapped=true)]
    public partial class GetPendingOperationsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008", Order=0)]
        public Operation[] GetPendingOperationsResult;
        
        public GetPendingOperationsResponse() {
        }
        
        public GetPendingOperationsResponse(Operation[] GetPendingOperationsResult) {
            this.GetPendingOperationsResult = GetPendingOperationsResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetClientInformation", WrapperNamespace="http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008", IsWrapped=true)]
    public partial class SetClientInformationRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008", Order=0)]
        public System.Guid clientID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008", Order=1)]
        public System.Collections.Generic.Dictionary<string, string> info;
        
        public SetClientInformationRequest() {
        }
        
        public SetClientInformationRequest(System.Guid clientID, System.Collections.Generic.Dictionary<string, string> info) {
            this.clientID = clientID;
            this.info = info;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetClientInformationResponse", WrapperNamespace="http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008", IsWrapped=true)]
    public partial class SetClientInformationResponse {
        
        public SetClientInformationResponse() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReportEvent", WrapperNamespace="http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008", IsWrapped=true)]
    public partial class ReportEventRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008", Order=0)]
        public SyncEvent syncEvent;
        
        public ReportEventRequest() {
        }
        
        public ReportEventRequest(SyncEvent syncEvent) {
            this.syncEvent = syncEvent;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReportEventResponse", WrapperNamespace="http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008", IsWrapped=true)]
    public partial class ReportEventResponse {
        
        public ReportEventResponse() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReportCompletedOperations", WrapperNamespace="http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008", IsWrapped=true)]
    public partial class ReportCompletedOperationsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008", Order=0)]
        public System.Guid clientID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008", Order=1)]
        public int[] operationIDs;
        
        public ReportCompletedOperationsRequest() {
        }
        
        public ReportCompletedOperationsRequest(System.Guid clientID, int[] operationIDs) {
            this.clientID = clientID;
            this.operationIDs = operationIDs;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReportCompletedOperationsResponse", WrapperNamespace="http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008", IsWrapped=true)]
    public partial class ReportCompletedOperationsResponse {
        
        public ReportCompletedOperationsResponse() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReportNotCompletedOperations", WrapperNamespace="http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008", IsWrapped=true)]
    public partial class ReportNotCompletedOperationsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008", Order=0)]
        public System.Guid clientID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008", Order=1)]
        public int[] operationIDs;
        
        public ReportNotCompletedOperationsRequest() {
        }
        
        public ReportNotCompletedOperationsRequest(System.Guid clientID, int[] operationIDs) {
            this.clientID = clientID;
            this.operationIDs = operationIDs;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReportNotCompletedOperationsResponse", WrapperNamespace="http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008", IsWrapped=true)]
    public partial class ReportNotCompletedOperationsResponse {
        
        public ReportNotCompletedOperationsResponse() {
        }
    }
}
