namespace UpdateManager.UpdateServiceReference {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ApplicationVersion", Namespace="http://schemas.msoutlookonline.net/services/UpdateService/2010")]
    [System.SerializableAttribute()]
    public class ApplicationVersion : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AppIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string VersionField;
        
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
        public string AppID {
            get {
                return this.AppIDField;
            }
            set {
                if ((object.ReferenceEquals(this.AppIDField, value) != true)) {
                    this.AppIDField = value;
                    this.RaisePropertyChanged("AppID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Version {
            get {
                return this.VersionField;
            }
            set {
                if ((object.ReferenceEquals(this.VersionField, value) != true)) {
                    this.VersionField = value;
                    this.RaisePropertyChanged("Version");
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
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UpdateInformation", Namespace="http://schemas.msoutlookonline.net/services/UpdateService/2010")]
    [System.SerializableAttribute()]
    public class UpdateInformation : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DescriptionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private UpdateManager.UpdateServiceReference.UpdateType ImportanceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool RestartRequiredField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private UpdateManager.UpdateServiceReference.AppUpdateID UpdateIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string UpdateNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private uint UpdateSizeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private UpdateManager.UpdateServiceReference.ApplicationVersion UpdatedAppVersionField;
        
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
        public string Description {
            get {
                return this.DescriptionField;
            }
            set {
                if ((object.ReferenceEquals(this.DescriptionField, value) != true)) {
                    this.DescriptionField = value;
                    this.RaisePropertyChanged("Description");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public UpdateManager.UpdateServiceReference.UpdateType Importance {
            get {
                return this.ImportanceField;
            }
            set {
                if ((this.ImportanceField.Equals(value) != true)) {
                    this.ImportanceField = value;
                    this.RaisePropertyChanged("Importance");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool RestartRequired {
            get {
                return this.RestartRequiredField;
            }
            set {
                if ((this.RestartRequiredField.Equals(value) != true)) {
                    this.RestartRequiredField = value;
                    this.RaisePropertyChanged("RestartRequired");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public UpdateManager.UpdateServiceReference.AppUpdateID UpdateID {
            get {
                return this.UpdateIDField;
            }
            set {
                if ((object.ReferenceEquals(this.UpdateIDField, value) != true)) {
                    this.UpdateIDField = value;
                    this.RaisePropertyChanged("UpdateID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string UpdateName {
            get {
                return this.UpdateNameField;
            }
            set {
                if ((object.ReferenceEquals(this.UpdateNameField, value) != true)) {
                    this.UpdateNameField = value;
                    this.RaisePropertyChanged("UpdateName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public uint UpdateSize {
            get {
                return this.UpdateSizeField;
            }
            set {
                if ((this.UpdateSizeField.Equals(value) != true)) {
                    this.UpdateSizeField = value;
                    this.RaisePropertyChanged("UpdateSize");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public UpdateManager.UpdateServiceReference.ApplicationVersion UpdatedAppVersion {
            get {
                return this.UpdatedAppVersionField;
            }
            set {
                if ((object.ReferenceEquals(this.UpdatedAppVersionField, value) != true)) {
                    this.UpdatedAppVersionField = value;
                    this.RaisePropertyChanged("UpdatedAppVersion");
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
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AppUpdateID", Namespace="http://schemas.msoutlookonline.net/services/UpdateService/2010")]
    [System.SerializableAttribute()]
    public class AppUpdateID : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string UpdateIDField;
        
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
        public string UpdateID {
            get {
                return this.UpdateIDField;
            }
            set {
                if ((object.ReferenceEquals(this.UpdateIDField, value) != true)) {
                    this.UpdateIDField = value;
                    this.RaisePropertyChanged("UpdateID");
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
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="DownloadUpdateRequest", WrapperNamespace="http://schemas.msoutlookonline.net/services/UpdateService/2010", IsWrapped=true)]
    public class DownloadUpdateRequest
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.msoutlookonline.net/services/UpdateService/2010", Order=0)]
        public UpdateManager.UpdateServiceReference.AppUpdateID UpdateID;
        
        public DownloadUpdateRequest() {
        }
        
        public DownloadUpdateRequest(UpdateManager.UpdateServiceReference.AppUpdateID UpdateID) {
            this.UpdateID = UpdateID;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="DownloadUpdateResponse", WrapperNamespace="http://schemas.msoutlookonline.net/services/UpdateService/2010", IsWrapped=true)]
    public class DownloadUpdateResponse
    {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.msoutlookonline.net/services/UpdateService/2010")]
        public UpdateManager.UpdateServiceReference.AppUpdateID UpdateID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.msoutlookonline.net/services/UpdateService/2010", Order=0)]
        public System.IO.Stream Data;
        
        public DownloadUpdateResponse() {
        }
        
        public DownloadUpdateResponse(UpdateManager.UpdateServiceReference.AppUpdateID UpdateID, System.IO.Stream Data) {
            this.UpdateID = UpdateID;
            this.Data = Data;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UpdateType", Namespace="http://schemas.msoutlookonline.net/services/UpdateService/2010")]
    public enum UpdateType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Manual = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Automatic = 1,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://schemas.msoutlookonline.net/services/UpdateService/2010", ConfigurationName="UpdateServiceReference.IUpdateService")]
    public interface IUpdateService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.msoutlookonline.net/services/UpdateService/2010/IUpdateService/GetUpdateInformation", ReplyAction="http://schemas.msoutlookonline.net/services/UpdateService/2010/IUpdateService/GetUpdateInformationResponse")]
        UpdateManager.UpdateServiceReference.UpdateInformation GetUpdateInformation(UpdateManager.UpdateServiceReference.ApplicationVersion appVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.msoutlookonline.net/services/UpdateService/2010/IUpdateService/GetNewVersionInformation", ReplyAction="http://schemas.msoutlookonline.net/services/UpdateService/2010/IUpdateService/GetNewVersionInformationResponse")]
        UpdateManager.UpdateServiceReference.UpdateInformation GetNewVersionInformation(UpdateManager.UpdateServiceReference.ApplicationVersion appVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.msoutlookonline.net/services/UpdateService/2010/IUpdateService/DownloadUpdate", ReplyAction="http://schemas.msoutlookonline.net/services/UpdateService/2010/IUpdateService/DownloadUpdateResponse")]
        UpdateManager.UpdateServiceReference.DownloadUpdateResponse DownloadUpdate(UpdateManager.UpdateServiceReference.DownloadUpdateRequest request);
    }
}
