/*
 * Queues attribute changes of directory objects and sends them in batches to the sync data
 * service. AddDataToSend turns each ObjectData into name/value DataTables, one per separately
 * configured attribute plus one for the rest, and appends them to a shared list guarded by a lock
 * on that list. SendData snapshots the list in DateStamp order, removes each item from the list as
 * it takes it, and packs non-separate items into requests capped by MaxSendObjectProperties, while
 * each separate item is sent alone. Items from a failed request are split per attribute and put
 * back with an error time, and are dropped once that time is older than
 * RemoveErrorDataIntervalHours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using ADSyncService.ChangeDataProviders;
using ADSyncService.Configuration;
using ADSyncService.Configuration.SyncDataServiceProvider;
using ADSyncService.Configuration.Service;

namespace ADSyncService.AdSync
{
    class SendDataHelper
    {
        private const string DataToSendTableName = "ObjectData";
        private readonly ITracer Tracer;
        private readonly ISyncDataServiceFactory SyncServiceFactory;
        /// <summary>
        /// Shared queue of pending items and the lock object for every access in this class;
        /// SendData takes items out of it one by one and puts failed ones back.
        /// </summary>
        private readonly List<DataToSend> DataToSend;

        public SendDataHelper(ITracer tracer, ISyncDataServiceFactory syncServiceFactory)
        {
            Tracer = tracer;
            SyncServiceFactory = syncServiceFactory;
            DataToSend = new List<DataToSend>();
        }

        #region Data to Send

        /// <summary>
        /// Builds a two-column table (name, value) with one row per attribute value, so an
        /// attribute with three values yields three rows under the same name. A distinguishedName
        /// row from objectID comes first, unless the data already has such an attribute (compared
        /// case-insensitively).
        /// </summary>
        private DataToSend GetDataToSend(ObjectIdentity objectID, DateTime dateStamp, bool separate, params AttributeData[] data)
        {
            DataToSend objectData = new DataToSend()
            {
                Data = new DataTable(DataToSendTableName),
                DateStamp = dateStamp,
                ObjectID = objectID,
                SeparateData = separate,
            };
            objectData.Data.Columns.Add("name", typeof(string));
            objectData.Data.Columns.Add("value", typeof(object));
            if (!String.IsNullOrEmpty(objectID.DistinguishedName))
            {
                if (!data.Any(d => d.Name.Equals("distinguishedName", StringComparison.InvariantCultureIgnoreCase)))
                {
                    objectData.Data.Rows.Add("distinguishedName", objectID.DistinguishedName);
                }
            }
            foreach (AttributeData attrData in data)
            {
                foreach (string val in attrData.Value)
                {
                    objectData.Data.Rows.Add(attrData.Name, val ?? Convert.DBNull);
                }
            }

            return objectData;
        }

        /// <summary>
        /// Splits a mixed item into one separate item per attribute name, so that after a failed
        /// send each attribute is retried on its own. For rows givenName, sn, sn and
        /// distinguishedName it returns two items: givenName with the DN row, and both sn rows with
        /// the DN row.
        /// </summary>
        private ICollection<DataToSend> GetSeparatedData(DataToSend dataObject)
        {
            if (dataObject.SeparateData)
            {
                return new DataToSend[] { dataObject };
            }
            Dictionary<string, List<DataRow>> rowsToOtherObjects = new Dictionary<string,List<DataRow>>(StringComparer.InvariantCultureIgnoreCase);
            Dictionary<string, List<DataRow>> rowsToCurrentObject = new Dictionary<string, List<DataRow>>(StringComparer.InvariantCultureIgnoreCase);
            foreach (DataRow row in dataObject.Data.Rows)
            {
                string name = row["name"].ToString();
                // The distinguishedName rows are put in the shared group. Those rows are copied
                // into every split item so each one still carries the object's DN.
                Dictionary<string, List<DataRow>> rowObjects = "distinguishedName".Equals(name, StringComparison.InvariantCultureIgnoreCase) ? rowsToOtherObjects : rowsToCurrentObject;
                List<DataRow> rowList;
                if (!rowObjects.TryGetValue(name, out rowList))
                {                    
                    rowList = new List<DataRow>();
                    rowObjects.Add(name, rowList);
                }
                rowList.Add(row);
            }
            // An item with only distinguishedName rows cannot be split further, so it is marked
            // separate and returned whole.
            if (rowsToCurrentObject.Count == 0)
            {
                dataObject.SeparateData = true;
                return new DataToSend[] { dataObject };
            }
            List<DataToSend> result = new List<DataToSend>(rowsToCurrentObject.Count);
            foreach (var item in rowsToCurrentObject)
            {
                // Each split item gets a fresh table with the same columns, and rows are copied
                // through ItemArray because a DataRow belongs to its original table and cannot be
                // added to another.
                DataTable dt = new DataTable(DataToSendTableName);
                foreach (DataColumn column in dataObject.Data.Columns)
                {
                    dt.Columns.Add(column.ColumnName, column.DataType);
                }
                foreach (DataRow row in item.Value.Concat(rowsToOtherObjects.Values.SelectMany(v => v)))
                {
                    dt.Rows.Add(row.ItemArray);
                }
                result.Add(new DataToSend()
                        {
                            Data = dt,
                            DateStamp = dataObject.DateStamp,
                            ObjectID = dataObject.ObjectID,
                            SeparateData = true
                        });
            }
            return result;

        }

        /// <summary>
        /// Reports one exception per object, grouped by DN or ID case-insensitively, listing the
        /// distinct attribute names that object had across all items of the failed request.
        /// </summary>
        private void TraceSendDataErrors(ICollection<DataToSend> data, Exception ex)
        {
            var objectGr = data.GroupBy(d => d.ObjectID.GetDNOrID(), d => d.Data.Rows.Cast<DataRow>().Select(r => r["name"].ToString()), (k, el) => new KeyValuePair<string, IEnumerable<string>>(k, el.SelectMany(e => e).Distinct(StringComparer.InvariantCultureIgnoreCase)), StringComparer.InvariantCultureIgnoreCase);
            foreach (var item in objectGr)
            {
                string desc = String.Format("Object {0}: {1}", item.Key, String.Join(", ", item.Value.ToArray()));
                Tracer.ReportException("SendData", ex, EventLogMessages.CannotSendObjectData, desc);
            }
        }

        public void AddDataToSend(ICollection<ObjectData> syncData)
        {
            lock (DataToSend)
            {
                foreach (ObjectData objData in syncData)
                {
                    // An attribute counts as separate when its name is found in SeparateProperties
                    // by a case-insensitive IndexOf search. Each such attribute becomes its own
                    // separate item, and the remaining attributes, if any, share one non-separate
                    // item.
                    AttributeData[] dataToSendSeparately = objData.Data.Where(d => ADSyncConfiguration.SeparateProperties.IndexOf(d.Name, StringComparison.InvariantCultureIgnoreCase) >= 0).ToArray();
                    foreach (AttributeData data in dataToSendSeparately)
                    {
                        DataToSend.Add(GetDataToSend(objData.ObjectID, objData.DateStamp, true, data));
                    }
                    AttributeData[] dataToSend = objData.Data.Except(dataToSendSeparately).ToArray();
                    if (dataToSend.Any())
                    {
                        DataToSend.Add(GetDataToSend(objData.ObjectID, objData.DateStamp, false, dataToSend));
                    }
                }
            }
        }

        public bool HasDataToSend()
        {
            bool result;
            lock (DataToSend)
            {
                result = DataToSend.Count > 0;
            }
            return result;
        }

        public void ClearSendData()
        {
            lock (DataToSend)
            {
                DataToSend.Clear();
            }
        }

        /// <summary>
        /// Sends what was queued when the call started; items added while it runs are not in the
        /// snapshot and wait for the next call.
        /// </summary>
        public void SendData()
        {
            List<DataToSend> dataToSend = null;
            lock (DataToSend)
            {
                dataToSend = DataToSend.OrderBy(d => d.DateStamp).ToList();
            }
            // Returning here avoids opening a service channel when nothing is queued.
            if (!dataToSend.Any())
            {
                return;
            }
            ISyncDataService sds = SyncServiceFactory.GetService();

            List<DataToSend> dataToSendAfterError = new List<DataToSend>();
            try
            {
                int numOfPropertiesInRequest = 0;
                List<DataToSend> dataToSendCurrent = new List<DataToSend>();

                // The loop keeps going while a batch is pending, so the last batch is flushed
                // after the snapshot is used up.
                while (dataToSend.Any() || dataToSendCurrent.Any())
                {
                    DataToSend currentObjectData = null;
                    try
                    {
                        // A batch that already holds a separate item is never extended, so that
                        // item goes out alone.
                        bool send = dataToSend.Any() && !dataToSendCurrent.Any(d => d.SeparateData);

                        if (dataToSend.Any())
                        {
                            lock (DataToSend)
                            {
                                currentObjectData = dataToSend[0];
                                dataToSend.RemoveAt(0);
                                // The item leaves the shared list as soon as it is taken; if it
                                // fails, it comes back only through dataToSendAfterError in the
                                // finally block.
                                DataToSend.Remove(currentObjectData);
                            }
                            if (currentObjectData.SendErrorDate.HasValue)
                            {
                                // SendErrorDate is set at the first failure, so an item that keeps
                                // failing is dropped once that first failure is more than
                                // RemoveErrorDataIntervalHours old.
                                int removeErrIntervalHours = ADSyncConfiguration.RemoveErrorDataIntervalHours;
                                if ((DateTime.UtcNow - currentObjectData.SendErrorDate.Value).TotalHours > removeErrIntervalHours)
                                {
                                    Tracer.ReportMessage("SendData", EventOptions.None, EventLogMessages.ErrorDataIsRemoved, currentObjectData.ObjectID.GetDNOrID());
                                    currentObjectData = null;
                                }
                            }
                            if (currentObjectData != null)
                            {
                                // The limit is strict. With MaxSendObjectProperties 100 and 60
                                // rows batched, an item of 39 rows joins (100 > 99), but one of 40
                                // does not (100 > 100 is false) and causes a flush first. An item
                                // larger than the limit is still sent, alone.
                                send &= !currentObjectData.SeparateData && ADSyncConfiguration.MaxSendObjectProperties > currentObjectData.Data.Rows.Count + numOfPropertiesInRequest;
                            }
                        }
                        // Flushes the batch when the next item cannot join it or the snapshot is
                        // empty. An expired item that was dropped leaves send as it was and does
                        // not by itself cause a flush.
                        if (!send && dataToSendCurrent.Any())
                        {
                            try
                            {
                                SyncDataObject[] objects = dataToSendCurrent.Select(s => new SyncDataObject()
                                {
                                    Data = s.Data,
                                    ObjectID = s.ObjectID.ObjectID.ToString(),
                                    ObjectType = s.ObjectID.ObjectType,
                                    DateStamp = s.DateStamp
                                }).ToArray();

                                foreach (var item in objects)
                                {
                                    if (Tracer.IsTraceVerbose)
                                    {
                                        string properties = String.Join(",", item.Data.Rows.Cast<DataRow>().Select(r => r["name"].ToString()).ToArray());
                                        Tracer.TraceVerbose("SendData", "Object: {0}, props: {1}", item.ObjectID, properties);
                                    }
                                }
                                sds.SynchronizeData(new SyncData() { DataObjects = objects });
                                if (ADSyncConfiguration.LogPasswordEvents)
                                {
                                    foreach (var item in dataToSendCurrent)
                                    {
                                        // Each sent item that has a row named password is reported
                                        // with PasswordSent under its DN or ID.
                                        bool containsPassword = item.Data.Rows.Cast<DataRow>().Any(r => r["name"].ToString().Equals("password", StringComparison.InvariantCultureIgnoreCase));
                                        if (containsPassword)
                                        {
                                            Tracer.ReportMessage("SendData", ADSyncConfiguration.LogPasswordEvents ? EventOptions.ForceLogAndSend : EventOptions.None, EventLogMessages.PasswordSent, item.ObjectID.GetDNOrID());
                                        }
                                    }
                                }
                                Tracer.TraceInfo("SendData", "{0} Sync Requests were sent.", dataToSendCurrent.Count);
                            }
                            catch (Exception faultEx)
                            {
                                // Failed items are split per attribute so that on retry one
                                // failing attribute does not hold back the others. The channel is
                                // closed and a new one is taken for the rest of the run.
                                dataToSendAfterError.AddRange(dataToSendCurrent.SelectMany(d => GetSeparatedData(d)));
                                TraceSendDataErrors(dataToSendCurrent, faultEx);
                                SyncServiceFactory.CloseChannel(sds);
                                sds = SyncServiceFactory.GetService();
                            }
                            // The batch is cleared and the row count reset whether the send
                            // succeeded or failed.
                            dataToSendCurrent.Clear();
                            numOfPropertiesInRequest = 0;
                        }
                        if (currentObjectData != null)
                        {
                            dataToSendCurrent.Add(currentObjectData);
                            numOfPropertiesInRequest += currentObjectData.Data.Rows.Count;
                        }
                    }
                    catch
                    {
                        // Any other error in an iteration requeues only the item taken in that
                        // iteration.
                        if (currentObjectData != null)
                        {
                            dataToSendAfterError.Add(currentObjectData);
                        }
                    }
                }
            }
            finally
            {
                lock (DataToSend)
                {
                    foreach (DataToSend errData in dataToSendAfterError)
                    {
                        // The error time is kept from the first failure so that retries do not
                        // restart the expiry window.
                        if (!errData.SendErrorDate.HasValue)
                        {
                            errData.SendErrorDate = DateTime.UtcNow;
                        }
                        DataToSend.Add(errData);
                    }
                }
                // This also closes the last channel in use, including one obtained after a failed
                // send.
                SyncServiceFactory.CloseChannel(sds);
            }
        }

        #endregion
    }
}
