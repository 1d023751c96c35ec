namespace UpdateManager
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using ICSharpCode.SharpZipLib.Zip;
    using TraceUtils;
    using UpdateManager.UpdateServiceReference;

    public class UpdateHelperConfig
    {
        public TraceSwitch LogLevel;
        public string EventlogSource;
        public int EventLogLevel;
        public string UpdateServiceURL;
    }

    public static class UpdateHelper
    {
        #region private members
        static private ChannelFactory<IUpdateService> updateServiceFactory;
        static readonly private Dictionary<string, string> UpdatePaths = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
        static private Object StaticLocker = new Object();
        const string DefaultUpdateAppName = "UpdateApp.exe";
        const string UpdateStateFileName = "UpdateState.bin";

        static private void CloseChannel(object channel)
        {
            IChannel impl = (IChannel)channel;
            try
            {
                if (impl.State != CommunicationState.Closed)
                {
                    try
                    {
                        impl.Close();
                    }
                    catch
                    {
                        impl.Abort();
                        throw;
                    }
                }
            }
            catch (System.Exception ex)
            {
                TraceUtil.TraceMessage(TraceUtil.LogLevel.TraceError, "CloseChannel", 
                    string.Format("Exception on channel {0}: {1}.", 
                        (channel ?? "null").ToString(), ex.ToString()));
            }

        }

        static private T ExecuteServiceMethod<T>(Func<IUpdateService, T> func, string methodName, T defaultValue, out System.Exception exception)
        {
            try
            {
                IUpdateService updateService = updateServiceFactory.CreateChannel();
                try
                {
                    exception = null;
                    return func(updateService);
                }
                finally
                {
                    UpdateHelper.CloseChannel(updateService);
                }
            }
            catch (System.Exception ex)
            {
                exception = ex;
                TraceUtil.ReportMessage(TraceUtil.LogLevel, EventLogEntryType.Error, methodName, 
                    string.Format("Exception: {0}", ex.ToString())); 
            }
            return defaultValue;            
        }

        static private void CopyStream(Stream input, Stream output)
        {
            byte[] buffer = new byte[65536];
            while (true)
            {
                int read = input.Read(buffer, 0, buffer.Length);
                if (read <= 0)
                    return;
                output.Write(buffer, 0, read);
            }
        }
        #endregion

       static public void LoadState()
        {
            try
            {
                if (File.Exists(UpdateHelper.UpdateStateFileName))
                {
                    DataContractSerializer serializer = new DataContractSerializer(typeof(KeyValuePair<string, string>[]));
                    using (Stream stream = new FileStream(UpdateHelper.UpdateStateFileName, FileMode.Open))
                    {
                        KeyValuePair<string, string>[] updates = (KeyValuePair<string, string>[])serializer.ReadObject(stream);
                        lock (StaticLocker)
                        {
                            Array.ForEach(updates, update => UpdatePaths.Add(update.Key, update.Value));
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                TraceUtil.ReportMessage(TraceUtil.LogLevel, EventLogEntryType.Error, "LoadState",
                    string.Format("Exception: {0}", ex.ToString()));
            }
        }

        static public void SaveState()
        {
            try
            {
                KeyValuePair<string, string>[] updates = new KeyValuePair<string, string>[0];
                lock (StaticLocker)
                {
                    updates = UpdatePaths.ToArray();
                }
                if (updates.Length > 0)
                {
                    DataContractSerializer serializer = new DataContractSerializer(typeof(KeyValuePair<string, string>[]));
                    using (Stream stream = new FileStream(UpdateHelper.UpdateStateFileName, FileMode.Create))
                    {
                        serializer.WriteObject(stream, updates);
                    }
                }
                else
                {
                    if (File.Exists(UpdateHelper.UpdateStateFileName))
                        File.Delete(UpdateHelper.UpdateStateFileName);
                }
            }
            catch (System.Exception ex)
            {
                TraceUtil.ReportMessage(TraceUtil.LogLevel, EventLogEntryType.Error, "SaveState",
                    string.Format("Exception: {0}", ex.ToString()));
            }
        }

         /// <summary>
        /// Initiliaze helper
        /// </summary>
        /// <param name="updateHelperConfig">helper initialization parameters</param>
        static public void InitConfiguration(UpdateHelperConfig updateHelperConfig)
        {
            TraceUtil.LogLevel = updateHelperConfig.LogLevel;
            TraceUtil.EventlogSource = updateHelperConfig.EventlogSource;
            TraceUtil.EventLogLevel = updateHelperConfig.EventLogLevel;
             BasicHttpBinding binding = new BasicHttpBinding();
            binding.MaxReceivedMessageSize = Int64.MaxValue;
            binding.TransferMode = System.ServiceModel.TransferMode.StreamedResponse;
            binding.MessageEncoding = System.ServiceModel.WSMessageEncoding.Mtom;
            binding.Security.Mode = BasicHttpSecurityMode.Transport;

            UpdateHelper.updateServiceFactory = new ChannelFactory<IUpdateService>(binding, updateHelperConfig.UpdateServiceURL);
        }

        /// <summary>
        /// Get info for an available update (if any )
        /// </summary>
        /// <param name="appVersion">current version of the application</param>
        /// <param name="autoUpdateOnly">indicates whether to return only auto-update info</param>
        /// <param name="message">result message</param>
        /// <returns>update info or null</returns>
        static public UpdateInformation GetUpdateInformation (ApplicationVersion appVersion, bool autoUpdateOnly, out string message)
        {
            System.Exception exception;
            UpdateInformation updateInformation = UpdateHelper.ExecuteServiceMethod<UpdateInformation> (
                updateService => autoUpdateOnly ? updateService.GetUpdateInformation(appVersion) : updateService.GetNewVersionInformation(appVersion),
                "GetUpdateInformation", null, out exception);
            message = exception == null ? null : exception.ToString();
            return updateInformation;
        }
               
        /// <summary>
        /// Download and unpack an update with a specified ID
        /// </summary>
        /// <param name="updateID">update ID</param>
        /// <param name="targetDirectoryPath">target directory where downloaded update will be unpacked</param>
        /// <param name="message">result message</param>
        /// <returns>true - if successful, false - otherwise</returns>
        static public bool DownloadUpdate(AppUpdateID updateID, string targetDirectoryPath, out string message)
        {
            System.Exception exception;
            bool result = UpdateHelper.ExecuteServiceMethod<bool>(
                (IUpdateService updateService) =>
            {
                DownloadUpdateResponse downloadUpdateResponse = updateService.DownloadUpdate(
                    new DownloadUpdateRequest()
                        {
                            UpdateID = updateID
                        });
                if (downloadUpdateResponse != null)
                {
                    if (string.IsNullOrEmpty(targetDirectoryPath))
                    {
                        targetDirectoryPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()); 
                    }
                    // create a new empty path or cleanup existing one
                    if (Directory.Exists(targetDirectoryPath))
                    {
                        Directory.Delete(targetDirectoryPath, true);
                    }
                    Directory.CreateDirectory(targetDirectoryPath);

                    //save the association between update ID and its target folder
                    lock (StaticLocker)
                    {
                        UpdatePaths[updateID.UpdateID] = targetDirectoryPath;
                    }

                    //Unzip loaded file into folder specified                        
                    string tempFile = Path.Combine(targetDirectoryPath, Path.ChangeExtension(Path.GetRandomFileName(), ".zip"));
                    using (Stream output = new FileStream(tempFile, FileMode.Create, FileAccess.Write))
                    {
                        UpdateHelper.CopyStream(downloadUpdateResponse.Data, output);
                    }

                    FastZip fastZip = new FastZip();
                    fastZip.ExtractZip(tempFile, targetDirectoryPath, FastZip.Overwrite.Always, null, null, null, true);

                    return true;
                }
                return false;
            }, "DownloadUpdate",
                                             false, out exception);
            message = exception == null ? null : exception.ToString();
            return result;
        }
        
        /// <summary>
        /// Download and unpack an update with a specified ID to a temp folder
        /// </summary>
        /// <param name="updateID">update ID</param>
        /// <param name="message">result message</param>
        /// <returns>true - if successful, false - otherwise</returns>
        static public bool DownloadUpdate(AppUpdateID updateID, out string message)
        {
            return UpdateHelper.DownloadUpdate(updateID, null, out message);
        }

        /// <summary>
        /// Start an update process
        /// </summary>
        /// <param name="updateID">ID of the update</param>
        /// <param name="updateAppName">name of the update application in the updatepatch</param>
        /// <param name="message">result message</param>
        /// <returns>true - if successful, false - otherwise</returns>
        static public bool RunUpdate(AppUpdateID updateID, string updateAppName, out string message)
        {
            try
            {
                if (string.IsNullOrEmpty(updateAppName))
                {
                    updateAppName = DefaultUpdateAppName;
                }
                string updatePath = null;
                lock (StaticLocker)
                {
                    UpdatePaths.TryGetValue(updateID.UpdateID, out updatePath);
                }
                if (!string.IsNullOrEmpty(updatePath))
                {
                    ProcessStartInfo psi = new ProcessStartInfo()
                    {
                        FileName = Path.Combine(updatePath, updateAppName),
                        WorkingDirectory = updatePath,
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        LoadUserProfile = false,
                        UseShellExecute = false
                    };

                    Process.Start(psi);
                    message = null;
                    return true;
                }
                else
                {
                    message = string.Format("Cannot find updatePath for '{0}' update", updateID.UpdateID);
                    TraceUtil.ReportMessage(TraceUtil.LogLevel, EventLogEntryType.Error, "RunUpdate", message);
                }
            }
            catch (System.Exception ex)
            {
                message = string.Format("Exception: {0}", ex.ToString());

                TraceUtil.ReportMessage(TraceUtil.LogLevel, EventLogEntryType.Error, "RunUpdate", message);
            }
            return false;
        }

        /// <summary>
        /// Start an update process
        /// </summary>
        /// <param name="updateID">ID of the update</param>
        /// <param name="message">result message</param>
        /// <returns>true - if successful, false - otherwise</returns>
        static public bool RunUpdate(AppUpdateID updateID, out string message)
        {
            return UpdateHelper.RunUpdate(updateID, null, out message);
        }

        static public bool CleanUpUpdate(AppUpdateID updateID)
        {
            try
            {
                string updatePath = null;
                bool found = false;
                lock (StaticLocker)
                {
                    found = UpdatePaths.TryGetValue(updateID.UpdateID, out updatePath);
                }
                if (found)
                {
                    if (string.IsNullOrEmpty(updatePath))
                    {
                        TraceUtil.ReportMessage(TraceUtil.LogLevel, EventLogEntryType.Warning, "CleanUpUpdate",
                            string.Format("Update path is empty for '{0}' update", updateID.UpdateID));

                    }
                    else
                    {
                        try
                        {
                            if (Directory.Exists(updatePath))
                            {
                                Directory.Delete(updatePath, true);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            TraceUtil.ReportMessage(TraceUtil.LogLevel, EventLogEntryType.Warning, "CleanUpUpdate",
                                string.Format("Cannot delete temp folder '{0}' for '{1}' update: {2}", updatePath, updateID.UpdateID, ex));
                        }
                    }
                    lock (StaticLocker)
                    {
                        UpdatePaths.Remove(updateID.UpdateID);
                    }
                    return true;

                }
                else
                {
                    TraceUtil.ReportMessage(TraceUtil.LogLevel, EventLogEntryType.Error, "CleanUpUpdate",
                      string.Format("Cannot find '{0}' update", updateID.UpdateID));
                }
            }
            catch (System.Exception ex)
            {
                TraceUtil.ReportMessage(TraceUtil.LogLevel, EventLogEntryType.Error, "CleanUpUpdate",
                       string.Format("Exception: {0}", ex.ToString()));
            }
            return false;
        }
        
        static public void CleanUpUpdates()
        {
            try
            {
                AppUpdateID[] updateIDs = new AppUpdateID[0];
                lock (StaticLocker)
                {
                    updateIDs = UpdatePaths.Select(updates => new AppUpdateID() {UpdateID = updates.Key}).ToArray();
                }
                Array.ForEach(updateIDs, update => CleanUpUpdate(update));
            }
            catch (System.Exception ex)
            {
                TraceUtil.ReportMessage(TraceUtil.LogLevel, EventLogEntryType.Error, "CleanUpUpdates",
                       string.Format("Exception: {0}", ex.ToString()));
            }
        }
    }
}
