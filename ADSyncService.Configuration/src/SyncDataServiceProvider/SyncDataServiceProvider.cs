namespace ADSyncService.Configuration.SyncDataServiceProvider {
    using System.Diagnostics;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.CodeDom.Compiler;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [DataContractAttribute(Name="SyncData", Namespace="http://schemas.msoutlookonline.net/services/ISyncDataService/2008")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    public partial class SyncData : object, IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {
        
        [NonSerializedAttribute()]
        private ExtensionDataObject extensionDataField;
        
        [OptionalFieldAttribute()]
        private SyncDataObject[] DataObjectsField;

        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            [DebuggerStepThroughAttribute()]
            get
            {
                return this.extensionDataField;
            }
            [DebuggerStepThroughAttribute()]
            set
            {
                this.extensionDataField = value;
            }
        }


        [DataMemberAttribute()]
        public SyncDataObject[] DataObjects
        {
            [DebuggerStepThroughAttribute()]
            get
            {
                return this.DataObjectsField;
            }
            [DebuggerStepThroughAttribute()]
            set
            {
                if ((object.ReferenceEquals(this.DataObjectsField, value) != true))
                {
                    this.DataObjectsField = value;
                    this.RaisePropertyChanged("DataObjects");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [DataContractAttribute(Name="ClientInfo", Namespace="http://schemas.msoutlookonline.net/services/ISyncManagerService/2008")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    public partial class ClientInfo : object, IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {
        
        [NonSerializedAttribute()]
        private ExtensionDataObject extensionDataField;
        
        [OptionalFieldAttribute()]
        private System.Nullable<bool> ADSyncEnabledField;
        
        [OptionalFieldAttribute()]
        private System.Nullable<System.Guid> AccountIDField;
        
        [OptionalFieldAttribute()]
        private System.Nullable<System.Guid> ClientIDField;
        
        [OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> DateInfoUpdatedField;
        
        [OptionalFieldAttribute()]
        private System.Nullable<bool> EnabledField;
        
        [OptionalFieldAttribute()]
        private System.Collections.Generic.Dictionary<string, string[]> InformationField;
        
        [OptionalFieldAttribute()]
        private string NameField;
        
        [OptionalFieldAttribute()]
        private System.Nullable<bool> PasswordSyncEnabledField;

        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            [DebuggerStepThroughAttribute()]
            get
            {
                return this.extensionDataField;
            }
            [DebuggerStepThroughAttribute()]
            set
            {
                this.extensionDataField = value;
            }
        }
        
        [DataMemberAttribute()]
        public System.Nullable<bool> ADSyncEnabled
        {
            [DebuggerStepThroughAttribute()]
            get
            {
                return this.ADSyncEnabledField;
            }
            [DebuggerStepThroughAttribute()]
            set
            {
                if ((this.ADSyncEnabledField.Equals(value) != true))
                {
                    this.ADSyncEnabledField = value;
                    this.RaisePropertyChanged("ADSyncEnabled");
                }
            }
        }
        
        [DataMemberAttribute()]
        public System.Nullable<System.Guid> AccountID
        {
            [DebuggerStepThroughAttribute()]
            get
            {
                return this.AccountIDField;
            }
            [DebuggerStepThroughAttribute()]
            set
            {
                if ((this.AccountIDField.Equals(value) != true))
                {
                    this.AccountIDField = value;
                    this.RaisePropertyChanged("AccountID");
                }
            }
        }
        
        [DataMemberAttribute()]
        public System.Nullable<System.Guid> ClientID
        {
            [DebuggerStepThroughAttribute()]
            get
            {
                return this.ClientIDField;
            }
            [DebuggerStepThroughAttribute()]
            set
            {
                if ((this.ClientIDField.Equals(value) != true))
                {
                    this.ClientIDField = value;
                    this.RaisePropertyChanged("ClientID");
                }
            }
        }
        
        [DataMemberAttribute()]
        public System.Nullable<System.DateTime> DateInfoUpdated
        {
            [DebuggerStepThroughAttribute()]
            get
            {
                return this.DateInfoUpdatedField;
            }
            [DebuggerStepThroughAttribute()]
            set
            {
                if ((this.DateInfoUpdatedField.Equals(value) != true))
                {
                    this.DateInfoUpdatedField = value;
                    this.RaisePropertyChanged("DateInfoUpdated");
                }
            }
        }
        
        [DataMemberAttribute()]
        public System.Nullable<bool> Enabled
        {
            [DebuggerStepThroughAttribute()]
            get
            {
                return this.EnabledField;
            }
            [DebuggerStepThroughAttribute()]
            set
            {
                if ((this.EnabledField.Equals(value) != true))
                {
                    this.EnabledField = value;
                    this.RaisePropertyChanged("Enabled");
                }
            }
        }
        
        [DataMemberAttribute()]
        public System.Collections.Generic.Dictionary<string, string[]> Information
        {
            [DebuggerStepThroughAttribute()]
            get
            {
                return this.InformationField;
            }
            [DebuggerStepThroughAttribute()]
            set
            {
                if ((object.ReferenceEquals(this.InformationField, value) != true))
                {
                    this.InformationField = value;
                    this.RaisePropertyChanged("Information");
                }
            }
        }
        
        [DataMemberAttribute()]
        public string Name
        {
            [DebuggerStepThroughAttribute()]
            get
            {
                return this.NameField;
            }
            [DebuggerStepThroughAttribute()]
            set
            {
                if ((object.ReferenceEquals(this.NameField, value) != true))
                {
                    this.NameField = value;
                    this.RaisePropertyChanged("Name");
                }
            }
        }
        
        [DataMemberAttribute()]
        public System.Nullable<bool> PasswordSyncEnabled
        {
            [DebuggerStepThroughAttribute()]
            get
            {
                return this.PasswordSyncEnabledField;
            }
            [DebuggerStepThroughAttribute()]
            set
            {
                if ((this.PasswordSyncEnabledField.Equals(value) != true))
                {
                    this.PasswordSyncEnabledField = value;
                    this.RaisePropertyChanged("PasswordSyncEnabled");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [DataContractAttribute(Name="Operation", Namespace="http://schemas.msoutlookonline.net/services/ISyncManagerService/2008")]
    [SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [KnownTypeAttribute(typeof(UpdateServiceOperation))]
    [KnownTypeAttribute(typeof(UpdateConfigurationOperation))]
    [KnownTypeAttribute(typeof(FullSyncOperation))]
    public partial class Operation : object, IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {

        [NonSerializedAttribute()]
        private ExtensionDataObject extensionDataField;

        [OptionalFieldAttribute()]
        private System.Nullable<int> OperationIDField;

        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            [DebuggerStepThroughAttribute()]
            get
            {
                return this.extensionDataField;
            }
            [DebuggerStepThroughAttribute()]
            set
            {
                this.extensionDataField = value;
            }
        }

        [DataMemberAttribute()]
        public System.Nullable<int> OperationID
        {
            [DebuggerStepThroughAttribute()]
            get
            {
                return this.OperationIDField;
            }
            [DebuggerStepThroughAttribute()]
            set
            {
                if ((this.OperationIDField.Equals(value) != true))
                {
                    this.OperationIDField = value;
                    this.RaisePropertyChanged("OperationID");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [DataContractAttribute(Name="FullSyncOperation", Namespace="http://schemas.msoutlookonline.net/services/ISyncManagerService/2008")]
    [SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class FullSyncOperation : Operation {
        
        [OptionalFieldAttribute()]
        private string[] ObjectIDsField;
        
        [OptionalFieldAttribute()]
        private string[] PropertiesToSyncField;
        
        [OptionalFieldAttribute()]
        private FullSyncType SyncTypeField;

        [DataMemberAttribute()]
        public string[] ObjectIDs
        {
            [System.Diagnostics.DebuggerStepThroughAttribute()]
            get
            {
                return this.ObjectIDsField;
            }
            [System.Diagnostics.DebuggerStepThroughAttribute()]
            set
            {
                if ((object.ReferenceEquals(this.ObjectIDsField, value) != true))
                {
                    this.ObjectIDsField = value;
                    this.RaisePropertyChanged("ObjectIDs");
                }
            }
        }
        
        [DataMemberAttribute()]
        public string[] PropertiesToSync
        {
            [System.Diagnostics.DebuggerStepThroughAttribute()]
            get
            {
                return this.PropertiesToSyncField;
            }
            [System.Diagnostics.DebuggerStepThroughAttribute()]
            set
            {
                if ((object.ReferenceEquals(this.PropertiesToSyncField, value) != true))
                {
                    this.PropertiesToSyncField = value;
                    this.RaisePropertyChanged("PropertiesToSync");
                }
            }
        }
        
        [DataMemberAttribute()]
        public FullSyncType SyncType
        {
            [System.Diagnostics.DebuggerStepThroughAttribute()]
            get
            {
                return this.SyncTypeField;
            }
            [System.Diagnostics.DebuggerStepThroughAttribute()]
            set
            {
                if ((this.SyncTypeField.Equals(value) != true))
                {
                    this.SyncTypeField = value;
                    this.RaisePropertyChanged("SyncType");
                }
            }
        }
    }
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [DataContractAttribute(Name="UpdateServiceOperation", Namespace="http://schemas.msoutlookonline.net/services/ISyncManagerService/2008")]
    [SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class UpdateServiceOperation : Operation {
    }
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [DataContractAttribute(Name="UpdateConfigurationOperation", Namespace="http://schemas.msoutlookonline.net/services/ISyncManagerService/2008")]
    [SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class UpdateConfigurationOperation : Operation {
    }
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [DataContractAttribute(Name="SyncEvent", Namespace="http://schemas.msoutlookonline.net/services/ISyncManagerService/2008")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    public partial class SyncEvent : object, IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {
        
        [NonSerializedAttribute()]
        private ExtensionDataObject extensionDataField;
        
        [OptionalFieldAttribute()]
        private System.Guid ClientIDField;
        
        [OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> DateStampField;
        
        [OptionalFieldAttribute()]
        private System.Nullable<int> EventIDField;
        
        [OptionalFieldAttribute()]
        private string EventMessageField;
        
        [OptionalFieldAttribute()]
        private string EventTypeField;

        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            [DebuggerStepThroughAttribute()]
            get
            {
                return this.extensionDataField;
            }
            [DebuggerStepThroughAttribute()]
            set
            {
                this.extensionDataField = value;
            }
        }
        
        [DataMemberAttribute()]
        public System.Guid ClientID
        {
            [DebuggerStepThroughAttribute()]
            get
            {
                return this.ClientIDField;
            }
            [DebuggerStepThroughAttribute()]
            set
            {
                if ((this.ClientIDField.Equals(value) != true))
                {
                    this.ClientIDField = value;
                    this.RaisePropertyChanged("ClientID");
                }
            }
        }
        
        [DataMemberAttribute()]
        public System.Nullable<System.DateTime> DateStamp
        {
            [DebuggerStepThroughAttribute()]
            get
            {
                return this.DateStampField;
            }
            [DebuggerStepThroughAttribute()]
            set
            {
                if ((this.DateStampField.Equals(value) != true))
                {
                    this.DateStampField = value;
                    this.RaisePropertyChanged("DateStamp");
                }
            }
        }

        [DataMemberAttribute()]
        public System.Nullable<int> EventID
        {
            [DebuggerStepThroughAttribute()]
            get
            {
                return this.EventIDField;
            }
            [DebuggerStepThroughAttribute()]
            set
            {
                if ((this.EventIDField.Equals(value) != true))
                {
                    this.EventIDField = value;
                    this.RaisePropertyChanged("EventID");
                }
            }
        }
        
        [DataMemberAttribute()]
        public string EventMessage
        {
            [DebuggerStepThroughAttribute()]
            get
            {
                return this.EventMessageField;
            }
            [DebuggerStepThroughAttribute()]
            set
            {
                if ((object.ReferenceEquals(this.EventMessageField, value) != true))
                {
                    this.EventMessageField = value;
                    this.RaisePropertyChanged("EventMessage");
                }
            }
        }
        
        [DataMemberAttribute()]
        public string EventType
        {
            [DebuggerStepThroughAttribute()]
            get
            {
                return this.EventTypeField;
            }
            [DebuggerStepThroughAttribute()]
            set
            {
                if ((object.ReferenceEquals(this.EventTypeField, value) != true))
                {
                    this.EventTypeField = value;
                    this.RaisePropertyChanged("EventType");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
