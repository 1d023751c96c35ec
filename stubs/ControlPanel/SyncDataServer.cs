// Part of the control panel stand-in: the ISyncDataService operations. The operator writes
// configuration.txt (key=value lines) and operations.txt (one per line: "ID FullSync AllObjects
// PROPS", "ID FullSync SpecifiedObjects GUID,GUID PROPS", "ID UpdateConfiguration",
// "ID UpdateService" or "ID KIND" for a kind the client does not know; PROPS are comma-separated).
// The server writes clients.txt, information.txt, events.txt, reported.txt and data.txt.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.ServiceModel;
using ADSyncService.Configuration.SyncDataServiceProvider;

namespace ControlPanel
{
	internal sealed class DataFolder
	{
		private readonly string folder;

		public DataFolder(string folder)
		{
			this.folder = folder;
			Directory.CreateDirectory(folder);
		}

		public string PathOf(string name)
		{
			return Path.Combine(this.folder, name);
		}

		public string[] Read(string name)
		{
			lock (this)
			{
				return File.Exists(this.PathOf(name)) ? File.ReadAllLines(this.PathOf(name)).Where(l => l.Trim().Length > 0).ToArray() : new string[0];
			}
		}

		public void Write(string name, params string[] lines)
		{
			lock (this)
			{
				File.AppendAllLines(this.PathOf(name), lines);
			}
		}
	}

	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, AddressFilterMode = AddressFilterMode.Any)]
	internal sealed class SyncDataServer : ISyncDataService
	{
		private readonly DataFolder data;

		public SyncDataServer(DataFolder data)
		{
			this.data = data;
		}

		public ValidateCredentialsResponse ValidateCredentials(ValidateCredentialsRequest request)
		{
			return new ValidateCredentialsResponse();
		}

		public RegisterClientResponse RegisterClient(RegisterClientRequest request)
		{
			var clientID = Guid.NewGuid();
			this.data.Write("clients.txt", clientID + " " + request.clientInfo.Name);
			return new RegisterClientResponse(clientID);
		}

		public GetConfigurationResponse GetConfiguration(GetConfigurationRequest request)
		{
			return new GetConfigurationResponse(this.data.Read("configuration.txt")
				.Select(line => line.Split(new[] { '=' }, 2))
				.ToDictionary(pair => pair[0].Trim(), pair => pair.Length > 1 ? pair[1].Trim() : null));
		}

		public GetPendingOperationsResponse GetPendingOperations(GetPendingOperationsRequest request)
		{
			var reported = new HashSet<string>(this.data.Read("reported.txt").Select(line => line.Split(' ')[1]));
			var operations = new List<Operation>();
			foreach (var words in this.data.Read("operations.txt").Select(line => line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)))
			{
				if (reported.Contains(words[0]))
				{
					continue;
				}

				Operation operation;
				switch (words[1])
				{
					case "FullSync":
						var all = words[2] == "AllObjects";
						operation = new FullSyncOperation
						{
							SyncType = all ? FullSyncType.AllObjects : FullSyncType.SpecifiedObjects,
							ObjectIDs = all ? null : words[3].Split(','),
							PropertiesToSync = words.Length > (all ? 3 : 4) ? words[all ? 3 : 4].Split(',') : null
						};
						break;
					case "UpdateConfiguration":
						operation = new UpdateConfigurationOperation();
						break;
					case "UpdateService":
						operation = new UpdateServiceOperation();
						break;
					default:
						operation = new Operation();
						break;
				}

				operation.OperationID = int.Parse(words[0]);
				operations.Add(operation);
			}

			return new GetPendingOperationsResponse(operations.ToArray());
		}

		public SetClientInformationResponse SetClientInformation(SetClientInformationRequest request)
		{
			this.data.Write("information.txt", request.info.Select(pair => request.clientID + " " + pair.Key + "=" + pair.Value).ToArray());
			return new SetClientInformationResponse();
		}

		public ReportEventResponse ReportEvent(ReportEventRequest request)
		{
			var e = request.syncEvent;
			this.data.Write("events.txt", string.Format("{0:u} {1} {2} {3}", e.DateStamp, e.ClientID, e.EventType, e.EventMessage.Replace("\n", " ")));
			return new ReportEventResponse();
		}

		public ReportCompletedOperationsResponse ReportCompletedOperations(ReportCompletedOperationsRequest request)
		{
			this.data.Write("reported.txt", request.operationIDs.Select(id => "completed " + id + " " + request.clientID).ToArray());
			return new ReportCompletedOperationsResponse();
		}

		public ReportNotCompletedOperationsResponse ReportNotCompletedOperations(ReportNotCompletedOperationsRequest request)
		{
			this.data.Write("reported.txt", request.operationIDs.Select(id => "not-completed " + id + " " + request.clientID).ToArray());
			return new ReportNotCompletedOperationsResponse();
		}

		public void SynchronizeData(SyncData syncData)
		{
			foreach (var item in syncData.DataObjects)
			{
				this.data.Write("data.txt", new[] { string.Format("object {0} {1} {2:u}", item.ObjectID, item.ObjectType, item.DateStamp) }
					.Concat(item.Data.Rows.Cast<DataRow>().Select(row => "  " + row["name"] + "=" + row["value"])).ToArray());
			}
		}
	}
}
