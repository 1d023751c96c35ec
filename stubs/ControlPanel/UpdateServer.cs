// Part of the control panel stand-in: the update service (IUpdateService). The operator fills
// updates/APPID/VERSION/ with update.zip and, as empty marker files, "automatic" (offered to
// automatic updates) and "restart-required". What is asked is written to updates.txt.
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using UpdateManager.UpdateServiceReference;

namespace ControlPanel
{
	/// <summary>
	/// GetUpdateInformation offers only versions marked "automatic", while GetNewVersionInformation
	/// offers any newer one.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, AddressFilterMode = AddressFilterMode.Any)]
	internal sealed class UpdateServer : IUpdateService
	{
		private readonly DataFolder data;

		public UpdateServer(DataFolder data)
		{
			this.data = data;
		}

		public UpdateInformation GetUpdateInformation(ApplicationVersion appVersion)
		{
			return this.Newest(appVersion, true);
		}

		public UpdateInformation GetNewVersionInformation(ApplicationVersion appVersion)
		{
			return this.Newest(appVersion, false);
		}

		public DownloadUpdateResponse DownloadUpdate(DownloadUpdateRequest request)
		{
			this.data.Write("updates.txt", "download " + request.UpdateID.UpdateID);
			var zip = Path.Combine(this.data.PathOf("updates"), request.UpdateID.UpdateID, "update.zip");
			return new DownloadUpdateResponse(request.UpdateID, File.OpenRead(zip));
		}

		/// <summary>
		/// The newest version above the one asked for, or null.
		/// </summary>
		private UpdateInformation Newest(ApplicationVersion appVersion, bool automaticOnly)
		{
			this.data.Write("updates.txt", string.Format("asked {0} {1}{2}", appVersion.AppID, appVersion.Version, automaticOnly ? " automatic" : string.Empty));
			var folder = Path.Combine(this.data.PathOf("updates"), appVersion.AppID);
			var newest = (Directory.Exists(folder) ? Directory.GetDirectories(folder) : new string[0])
				.Where(version => !automaticOnly || File.Exists(Path.Combine(version, "automatic")))
				.Select(version => new { Path = version, Version = new Version(Path.GetFileName(version)) })
				.Where(version => version.Version > new Version(appVersion.Version))
				.OrderByDescending(version => version.Version)
				.FirstOrDefault();
			if (newest == null)
			{
				return null;
			}

			var zip = new FileInfo(Path.Combine(newest.Path, "update.zip"));
			return new UpdateInformation
			{
				UpdateID = new AppUpdateID { UpdateID = appVersion.AppID + "/" + newest.Version },
				UpdateName = appVersion.AppID + " " + newest.Version,
				UpdateSize = zip.Exists ? (uint)zip.Length : 0,
				Importance = File.Exists(Path.Combine(newest.Path, "automatic")) ? UpdateType.Automatic : UpdateType.Manual,
				RestartRequired = File.Exists(Path.Combine(newest.Path, "restart-required")),
				UpdatedAppVersion = new ApplicationVersion { AppID = appVersion.AppID, Version = newest.Version.ToString() }
			};
		}
	}
}
