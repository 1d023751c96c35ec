using System;
using System.ServiceModel;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.ServiceModel.Web;
using Microsoft.Win32;
using System.Security.AccessControl;

namespace ADSyncService.Configuration
{
	namespace Service
	{
		public interface IReportEventService
		{
			SyncDataServiceProvider.ReportEventResponse ReportEvent(SyncDataServiceProvider.ReportEventRequest request);
		}

		public interface IServiceFactory<T>
		{
			T GetService();
			T GetService(string userName, string password);
			void CloseChannel(object channel);
		}

		public interface ISyncDataServiceFactory : IServiceFactory<SyncDataServiceProvider.ISyncDataService>
		{
		}

		public interface IReportEventServiceFactory : IServiceFactory<IReportEventService>
		{
		}
	}

	namespace SyncDataServiceProvider
	{
		[GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0"), DataContractAttribute(Name = "FullSyncType", Namespace = "http://schemas.msoutlookonline.net/services/ISyncManagerService/2008")]
		public enum FullSyncType : int
		{
			[EnumMember]
			AllObjects = 0,
			[EnumMember]
			SpecifiedObjects = 1
		}

		[GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0"), ServiceContractAttribute(Namespace = "http://schemas.msoutlookonline.net/services/ISyncDataService/2008", ConfigurationName = "SyncDataServiceProvider.ISyncDataService")]
		public interface ISyncDataService
		{
			[OperationContractAttribute(Action = "http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008/ISyncClientManagerService/ValidateCredentials", ReplyAction = "http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008/ISyncClientManagerService/ValidateCredentialsResponse")]
			ValidateCredentialsResponse ValidateCredentials(ValidateCredentialsRequest request);

			[OperationContractAttribute(Action = "http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008/ISyncClientManagerService/RegisterClient", ReplyAction = "http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008/ISyncClientManagerService/RegisterClientResponse")]
			RegisterClientResponse RegisterClient(RegisterClientRequest request);

			[OperationContractAttribute(Action = "http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008/ISyncClientManagerService/GetConfiguration", ReplyAction = "http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008/ISyncClientManagerService/GetConfigurationResponse")]
			GetConfigurationResponse GetConfiguration(GetConfigurationRequest request);

			[OperationContractAttribute(Action = "http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008/ISyncClientManagerService/GetPendingOperations", ReplyAction = "http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008/ISyncClientManagerService/GetPendingOperationsResponse")]
			GetPendingOperationsResponse GetPendingOperations(GetPendingOperationsRequest request);

			[OperationContractAttribute(Action = "http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008/ISyncClientManagerService/SetClientInformation", ReplyAction = "http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008/ISyncClientManagerService/SetClientInformationResponse")]
			SetClientInformationResponse SetClientInformation(SetClientInformationRequest request);

			[OperationContractAttribute(Action = "http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008/ISyncClientManagerService/ReportEvent", ReplyAction = "http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008/ISyncClientManagerService/ReportEventResponse")]
			ReportEventResponse ReportEvent(ReportEventRequest request);

			[OperationContractAttribute(Action = "http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008/ISyncClientManagerService/ReportCompletedOperations", ReplyAction = "http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008/ISyncClientManagerService/ReportCompletedOperationsResponse")]
			ReportCompletedOperationsResponse ReportCompletedOperations(ReportCompletedOperationsRequest request);

			[OperationContractAttribute(Action = "http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008/ISyncClientManagerService/ReportNotCompletedOperations", ReplyAction = "http://schemas.msoutlookonline.net/services/ISyncClientManagerService/2008/ISyncClientManagerService/ReportNotCompletedOperationsResponse")]
			ReportNotCompletedOperationsResponse ReportNotCompletedOperations(ReportNotCompletedOperationsRequest request);

			[OperationContractAttribute(Action = "http://schemas.msoutlookonline.net/services/ISyncDataService/2008/ISyncDataService/SynchronizeData", ReplyAction = "http://schemas.msoutlookonline.net/services/ISyncDataService/2008/ISyncDataService/SynchronizeDataResponse")]
			void SynchronizeData(SyncData syncData);
		}
	}
}
