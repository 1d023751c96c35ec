// Stand-in for the control panel's sync and update servers: hosts the project's ISyncDataService
// and IUpdateService contracts over HTTPS on Mono's own System.ServiceModel and answers from a
// data folder that the operator writes; what it receives is written down there in plain text.
// Usage: mono ControlPanel.exe DATA_DIR PORT USER PASSWORD
using System;
using System.IdentityModel.Selectors;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading;
using ADSyncService.Configuration.SyncDataServiceProvider;

namespace ControlPanel
{
	internal static class Program
	{
		private static void Main(string[] args)
		{
			var data = new DataFolder(args[0]);
			var baseUrl = "https://localhost:" + args[1] + "/WebServices/";
			var validator = new UserValidator(args[2], args[3]);

			var syncHost = new ServiceHost(new SyncDataServer(data));
			var binding = new CustomBinding(
				new TextMessageEncodingBindingElement(MessageVersion.Soap12WSAddressing10, Encoding.UTF8),
				new HttpsTransportBindingElement { MaxReceivedMessageSize = int.MaxValue, MaxBufferSize = int.MaxValue });
			var endpoint = syncHost.AddServiceEndpoint(typeof(ISyncDataService), binding, baseUrl + "ADSyncDataService/SyncDataService.svc/noSC");
			endpoint.Behaviors.Add(new SecurityHeaderBehavior(validator));
			syncHost.Open();

			var updateHost = new ServiceHost(new UpdateServer(data));
			updateHost.AddServiceEndpoint(typeof(UpdateManager.UpdateServiceReference.IUpdateService), new CustomBinding(
				new MtomEncodingBindingElement(), new HttpsTransportBindingElement { MaxReceivedMessageSize = int.MaxValue, MaxBufferSize = int.MaxValue }),
				baseUrl + "UpdateServer/UpdateService.svc");
			updateHost.Open();

			Console.WriteLine("Control panel stand-in listening on " + baseUrl);
			Thread.Sleep(Timeout.Infinite);
		}
	}

	internal sealed class UserValidator : UserNamePasswordValidator
	{
		private readonly string user;
		private readonly string password;

		public UserValidator(string user, string password)
		{
			this.user = user;
			this.password = password;
		}

		public override void Validate(string userName, string password)
		{
			if (userName != this.user || password != this.password)
			{
				throw new FaultException("Unknown user name or bad password.");
			}
		}
	}
}
