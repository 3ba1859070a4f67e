/*
 * Wraps one SQLite connection, obtained from the platform through DependencyService, with generic
 * create, read, update and delete helpers and with typed methods for settings, devices and points,
 * alerts, the PIN and the SSDP device. The constructor creates the tables, so the manager can be
 * used as soon as it is built. The generic helpers lock on one static object and catch exceptions,
 * returning an empty sequence, null, false or -1 instead, so callers see a failure as missing
 * data. The typed methods reach the database only through these helpers, so a multi-step operation
 * such as delete then insert takes the lock once for each step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;

using Xamarin.Forms;

using SyveNo.ClientApp.Models;
using SyveNo.ClientApp.Data;

using Torbelix.Automation.Pcl.Common.Models;
using System.Linq.Expressions;

namespace SyveNo.ClientApp.Data
{
    public class TorbelixSqliteManager
    {
        /// <summary>
        /// Static, so the database work of every manager instance is serialized on the same object,
        /// not just the calls within one instance.
        /// </summary>
        private static object locker = new object();
        private SQLiteConnection database;

        public TorbelixSqliteManager()
        {
            // The connection comes from the ISqlite implementation the platform registered with
            // DependencyService, and the tables are created right after, so every later call finds
            // them.
            database = DependencyService.Get<ISqlite>().GetConnection();
            CreateTables();
        }

        /// <summary>
        /// With createNew true every table is dropped first and all stored data is lost; the
        /// constructor calls this without dropping, so only missing tables are created.
        /// </summary>
        private void CreateTables(bool createNew = false)
        {
            if (createNew)
            {
                database.DropTable<HubModel>();
                database.DropTable<RoomModel>();
                database.DropTable<DeviceModel>();
                database.DropTable<DevicePointModel>();
                database.DropTable<AppSetting>();
                database.DropTable<SecurityPin>();
                database.DropTable<TorbelixSsdpDevice>();
                database.DropTable<AlertModel>();
            }

            database.CreateTable<HubModel>();
            database.CreateTable<AppSetting>();
            database.CreateTable<RoomModel>();
            database.CreateTable<DeviceModel>();
            database.CreateTable<DevicePointModel>();
            database.CreateTable<SecurityPin>();
            database.CreateTable<TorbelixSsdpDevice>();
            database.CreateTable<AlertModel>();

            //default pins
            this.InsertDefaultPIN();
        }



        /// <summary>
        /// Runs on every construction with no existence check, so each new manager inserts another
        /// row holding the default PIN; GetSecurityPIN reads the first row.
        /// </summary>
        private void InsertDefaultPIN()
        {
            var defaultPin = new SecurityPin { PIN = "1234" };
            this.InsertRecord(defaultPin);
        }

        #region Extended methods
        /// <summary>
        /// Reads the whole table into a list inside the lock, so the caller gets a finished list;
        /// any exception gives an empty sequence, which looks the same as an empty table.
        /// </summary>
        public IEnumerable<T> GetAllRecords<T>() where T: class, ISqliteModel, new()
        {
            try
            {
                lock (locker)
                {
                    return database.Table<T>().ToList() ?? Enumerable.Empty<T>(); //not null
                }
            }
            catch (Exception) { }

            return Enumerable.Empty<T>(); // in case of exception
        }

        /// <summary>
        /// Takes an expression tree, so SQLite-net can turn the predicate into a SQL WHERE clause;
        /// the list is built while the lock is held.
        /// </summary>
        public IEnumerable<T> GetRecords<T>(Expression<Func<T, bool>> predExpr) where T : class, ISqliteModel, new()
        {
            try
            {
                lock (locker)
                {
                    return database.Table<T>().Where(predExpr).ToList(); //not null
                }
            }
            catch (Exception) { }

            return Enumerable.Empty<T>(); // in case of exception
        }

        /// <summary>
        /// Takes a Func rather than an expression, so LINQ to Objects applies: rows are read and
        /// tested in memory until the first match. Returns null when nothing matches or on an
        /// error.
        /// </summary>
        public T GetRecord<T>(Func<T, bool> predExpr) where T : class, ISqliteModel, new()
        {
            try
            {
                lock (locker)
                {
                    return database.Table<T>().FirstOrDefault(predExpr);
                }
            }
            catch (Exception) { }

            return default(T); // in case of exception
        }

        /// <summary>
        /// The Id lambda is an expression, so the filter runs in SQL; after an exception result
        /// stays null, and the null-conditional then yields null.
        /// </summary>
        public T GetRecord<T>(int recordId) where T : class, ISqliteModel, new()
        {
            List<T> result = null;
            try
            {
                lock (locker)
                {
                    result = database.Table<T>().Where(r => r.Id == recordId).ToList();                    
                }
            }
            catch (Exception) { }

            return result?.FirstOrDefault() ?? default(T); // in case of exception
        }

        /// <summary>
        /// Update matches the row by primary key, and the result is true only when at least one row
        /// changed, so a record whose Id is not stored gives false, as does an error.
        /// </summary>
        public bool UpdateRecord<T>(T record) where T: class, ISqliteModel, new()
        {
            try
            {
                lock (locker)
                {
                    return database.Update(record) > 0;                    
                }
            }
            catch (Exception) { }

            return default(bool); // in case of exception
        }

        public bool InsertRecord<T>(T record) where T : class, ISqliteModel, new()
        {
            try
            {
                lock (locker)
                {
                    return database.Insert(record) > 0;
                }
            }
            catch (Exception) { }

            return default(bool); // in case of exception
        }

        /// <summary>
        /// Returns whatever Insert returns, or -1 after a swallowed exception, so callers can tell
        /// a thrown error apart from a non-negative result.
        /// </summary>
        public int InsertRecordAndGetId<T>(T record) where T : class, ISqliteModel, new()
        {
            try
            {
                lock (locker)
                {
                    return database.Insert(record);
                }
            }
            catch (Exception) { }

            return -1; // in case of exception
        }

        /// <summary>
        /// True only when InsertAll reports at least one row, so an empty sequence gives false even
        /// without an error.
        /// </summary>
        public bool InsertRecords<T>(IEnumerable<T> records) where T : class, ISqliteModel, new()
        {
            try
            {
                lock (locker)
                {
                    return database.InsertAll(records) > 0;
                }
            }
            catch (Exception) { }

            return default(bool); // in case of exception
        }

        /// <summary>
        /// Delete and insert happen under one lock, so no other locked call of this class sees the
        /// emptied table in between. If the insert throws, the delete has already run and the table
        /// stays empty.
        /// </summary>
        public bool CleanAndInsertRecords<T>(IEnumerable<T> records) where T : class, ISqliteModel, new()
        {
            try
            {
                lock (locker)
                {
                    database.DeleteAll<T>();
                    return database.InsertAll(records) > 0;
                }
            }
            catch (Exception) { }

            return default(bool); // in case of exception
        }

        public bool DeleteRecord<T>(T record) where T : class, ISqliteModel, new()
        {
            try
            {
                lock (locker)
                {
                    return database.Delete(record) > 0;
                }
            }
            catch (Exception) { }

            return default(bool); // in case of exception
        }

        /// <summary>
        /// Loads the row by Id first because DeleteRecord needs the object for its primary key; a
        /// missing Id gives false without touching the table.
        /// </summary>
        public bool DeleteRecord<T>(int recordId) where T : class, ISqliteModel, new()
        {
            var recordToDelete = GetRecord<T>(recordId);

            if (recordToDelete == null) return false;

            return DeleteRecord(recordToDelete);
        }
        
        /// <summary>
        /// True once DeleteAll returns, however many rows were removed, including none.
        /// </summary>
        public bool DeleteAll<T>() where T : class, ISqliteModel, new()
        {
            try
            {
                lock (locker)
                {
                    database.DeleteAll<T>();
                    return true;
                }
            }
            catch (Exception) { }

            return default(bool); // in case of exception
        }

        /// <summary>
        /// The Func filter tests rows in memory, and each match is deleted with its own call; the
        /// result is true even when nothing matched.
        /// </summary>
        public bool DeleteRecords<T>(Func<T, bool> matchCondition) where T : class, ISqliteModel, new()
        {
            try
            {
                lock (locker)
                {
                    var itemsToDelete = database.Table<T>().Where(matchCondition);

                    if (itemsToDelete != null)
                    {
                        foreach (var item in itemsToDelete)
                        {
                            database.Delete(item);
                        }
                    }
                    
                    return true;
                }
            }
            catch (Exception) { }

            return default(bool); // in case of exception
        }

        /// <summary>
        /// As with the Func GetRecord, rows are read and the condition is checked in memory,
        /// stopping at the first match.
        /// </summary>
        public bool IsExists<T>(Func<T, bool> condition) where T : class, ISqliteModel, new()
        {
            try
            {
                lock (locker)
                {
                    return database.Table<T>().Any(condition);
                }
            }
            catch (Exception) { }

            return default(bool); // in case of exception
        }

        /// <summary>
        /// The existence check and the write run under separate locks, so another thread can insert
        /// in between. The update matches on the primary key, so the model takes the matched row's key.
        /// </summary>
        public bool InsertOrUpdate<T>(T model, Func<T, bool> matchCondition) where T : class, ISqliteModel, new()
        {
            try
            {
                bool result;

                // GetRecord returns the first match it reads, so when several stored rows match,
                // only that one is updated.
                var existing = GetRecord(matchCondition);
                if (existing != null)
                {
                   model.Id = existing.Id;
                   result = UpdateRecord(model);
                }
                else
                {
                   result = InsertRecord(model);
                }

                return result;
            }
            catch (Exception) { }
            return default(bool); // in case of exception
        }

        /// <summary>
        /// matchCondition gets a stored row and the model, so each model is matched on its own.
        /// </summary>
        public bool InsertOrUpdateMany<T>(IEnumerable<T> models, Func<T, T, bool> matchCondition) where T : class, ISqliteModel, new()
        {
            try
            {
                bool result = true;

                foreach (var model in models)
                {
                    // The lambda captures this iteration's model, so stored rows are compared
                    // against the model being saved. With &= the loop keeps going after a failure
                    // and ends false if any save failed; an empty sequence gives true.
                    result &= InsertOrUpdate(model, row => matchCondition(row, model));
                }
                return result;
            }
            catch (Exception) { }
            return default(bool); // in case of exception
        }


        #region App settings

        
        
        /// <summary>
        /// Returns the first stored settings row, or null when the table is empty or the read
        /// failed.
        /// </summary>
        public AppSetting GetAppSetings()
        {
            var recordList = GetAllRecords<AppSetting>();
            if (recordList == null)
            {                
                return null;
            }

            return recordList.FirstOrDefault();
        }

        /// <summary>
        /// Only the hub name, address and key are copied onto the stored row, so its Id and any
        /// other columns keep their stored values; with no stored row the given object is inserted
        /// as it is.
        /// </summary>
        public bool SaveAppSetings(AppSetting appSetting)
        {
            if (appSetting == null) return false;

            var settingRows = GetAppSetings();

            if (settingRows == null)
            {
                return InsertRecord<AppSetting>(appSetting);
            }

            settingRows.HubName = appSetting.HubName;
            settingRows.HubIpAddress = appSetting.HubIpAddress;
            settingRows.HubKey = appSetting.HubKey;

            return UpdateRecord(settingRows);
        }
        #endregion




        #region Device mapping
        /// <summary>
        /// Null input gives null, which makes SaveDevices keep what is stored. An exception while
        /// mapping gives an empty sequence instead, and SaveDevices then clears both tables and
        /// inserts nothing.
        /// </summary>
        IEnumerable<DeviceModel> FromDeviceInfosToDevices(IEnumerable<DeviceInfo> deviceInfos)
        {
            try
            {
                if (deviceInfos == null) return null;

                var deviceList = new List<DeviceModel>();

                foreach (var deviceInfo in deviceInfos)
                {
                    var device = new DeviceModel
                    {
                        HostName = deviceInfo.HostName,
                        IpAddress = deviceInfo.LocalIp,
                        DeviceType = deviceInfo.DeviceType,
                        UniqueId = deviceInfo.UniqueId,
                        IsInApMode = deviceInfo.IsInApMode,
                        SerialNumber = deviceInfo.SerialNumber
                    };

                    var pointList = new List<DevicePointModel>();

                    // A device with no point list gets an empty one.
                    foreach (var pointInfo in deviceInfo.PointInfos ?? new List<DevicePointInfo>())
                    {
                        // Each point takes its DeviceName from its own point info, PointType is
                        // stored as an int, and ParentDeviceUniqueId links the point back to its
                        // device.
                        var point = new DevicePointModel
                        {
                            DeviceName = pointInfo.DeviceName,
                            IsActive = pointInfo.IsActive,
                            Pin = pointInfo.Pin,
                            PointType = (int)pointInfo.PointType,
                            ParentDeviceUniqueId = deviceInfo.UniqueId
                        };

                        pointList.Add(point);
                    }

                    // Always set, even to an empty list, so SaveDevices can AddRange it without a
                    // null check.
                    device.Points = pointList;
                    deviceList.Add(device);
                }

                return deviceList;
            }
            catch {  }

            return Enumerable.Empty<DeviceModel>();
        }

        /// <summary>
        /// Unlike the list mapper, points take the device's HostName as their DeviceName, and
        /// Points is left unset when the info has no point list. Null input or an exception gives
        /// null.
        /// </summary>
        DeviceModel FromDeviceInfoToDevice(DeviceInfo deviceInfo)
        {
            try
            {
                if (deviceInfo == null) return null;
                var device = new DeviceModel
                {
                    HostName = deviceInfo.HostName,
                    IpAddress = deviceInfo.LocalIp,
                    DeviceType = deviceInfo.DeviceType,
                    UniqueId = deviceInfo.UniqueId,
                    IsInApMode = deviceInfo.IsInApMode,
                    SerialNumber = deviceInfo.SerialNumber
                };

                var pointList = new List<DevicePointModel>();

                if (deviceInfo.PointInfos != null)
                {
                    foreach (var pointInfo in deviceInfo.PointInfos)
                    {
                        var point = new DevicePointModel
                        {
                            DeviceName = deviceInfo.HostName,
                            IsActive = pointInfo.IsActive,
                            Pin = pointInfo.Pin,
                            PointType = (int)pointInfo.PointType,
                            ParentDeviceUniqueId = deviceInfo.UniqueId
                        };

                        pointList.Add(point);
                    }

                    device.Points = pointList;
                }

                return device;

            }
            catch { }
            return null;
        }

        public void SaveDevices(IEnumerable<DeviceInfo> deviceInfos)
        {
            // Gives null for null input; the stored devices are then kept.
            var deviceModels = FromDeviceInfosToDevices(deviceInfos);
            if (deviceModels == null) return;

            // Both tables are cleared before the inserts, so the stored devices become exactly the
            // given list; an empty list leaves both tables empty.
            DeleteAll<DeviceModel>();
            DeleteAll<DevicePointModel>();

            var pointModels = new List<DevicePointModel>();

            foreach (var model in deviceModels)
            {
                // Every saved device gets HubModelId 0, and its points are gathered into one list
                // so each table gets a single InsertAll.
                model.HubModelId = 0;
                pointModels.AddRange(model.Points);
            }

            // Points go in before devices, and both results are ignored, so a failed insert is not
            // reported to the caller.
            InsertRecords(pointModels);
            InsertRecords(deviceModels);
        }

        /// <summary>
        /// Adds the device and its points only when no stored device has the same UniqueId; an
        /// existing device is left as it is and the call still returns true. False comes only from
        /// a null mapping or an exception here.
        /// </summary>
        public bool SaveDevice(DeviceInfo deviceInfo)
        {
            try
            {
                var device = FromDeviceInfoToDevice(deviceInfo);

                if(device == null) return false;

                device.HubModelId = 0;

                // Uses the Func overload, so stored devices are read and compared in memory.
                var dbDevice = GetRecord<DeviceModel>(d => d.UniqueId == device.UniqueId);

                if(dbDevice == null)
                {
                    if(device.Points != null)
                    {
                        InsertRecords(device.Points);
                    }

                    InsertRecord(device);
                }

                return true;
            }
            catch { }

            return false;
        }

        /// <summary>
        /// The update results are ignored. Points are written only when updatePoints is true, and
        /// each point must carry its stored Id to match a row.
        /// </summary>
        public void UpdateDevice(DeviceModel device, bool updatePoints = false)
        {
            if (device == null) return;

            UpdateRecord(device);

            if (updatePoints && device.Points != null)
            {
                foreach (var point in device.Points)
                {
                    UpdateRecord(point);
                }
            }
        }

        /// <summary>
        /// Removes the device row, then each point in its Points list; stored points that are not
        /// in that list stay in the table.
        /// </summary>
        public void DeleteDevice(DeviceModel device)
        {
            if (device == null) return;

            DeleteRecord(device);

            if (device.Points != null)
            {
                foreach (var point in device.Points)
                {
                    DeleteRecord(point);
                }
            }
        }

        /// <summary>
        /// By default only devices with RoomId 0 or below are returned, filtered in SQL. Points are
        /// then loaded with one query per device.
        /// </summary>
        public IEnumerable<DeviceModel> GetAllDevices(bool getAvailableOnly = true)
        {
            IEnumerable<DeviceModel> deviceRecords = Enumerable.Empty<DeviceModel>();

            if (getAvailableOnly)
            {
                //only the available devices which are not assigned to any room
                deviceRecords = GetRecords<DeviceModel>(d => d.RoomId <= 0).ToList();
            }
            else
            {
                //all devices
                deviceRecords = GetAllRecords<DeviceModel>();
            }
            

            if (deviceRecords == null) return Enumerable.Empty<DeviceModel>();

            foreach (var item in deviceRecords)
            {
                // Points are found by matching their DeviceName to the device's HostName, not by
                // ParentDeviceUniqueId.
                var pointRecords = GetRecords<DevicePointModel>(dp => dp.DeviceName == item.HostName);

                if (pointRecords != null)
                {
                    foreach(var p in pointRecords)
                    {
                        // ParentDeviceUniqueId is set only on the loaded objects; nothing is
                        // written back to the table.
                        p.ParentDeviceUniqueId = item.UniqueId;
                    }
                    item.Points = pointRecords.ToList();
                }
            }


            return deviceRecords.ToList();
        }

        public void CleanDevices()
        {
            DeleteAll<DevicePointModel>();
            DeleteAll<DeviceModel>();
        }


        #endregion


        #region Alert

        public bool AddAlert(AlertModel model)
        {
            // Trims first so that at most ten alerts remain after the insert. Example: with 12
            // stored, extraCount is 3, the three oldest by AlertTimeStamp are deleted to leave 9,
            // and the insert brings the count to 10.
            CheckForAlertsCount();
            return InsertRecord(model);
        }

        void CheckForAlertsCount()
        {
            var availableAlerts = GetAllRecords<AlertModel>().OrderBy(a => a.AlertTimeStamp).ToList();
            if (availableAlerts.Count > 9)
            {
                var extraCount = availableAlerts.Count - 9;

                // The list is sorted oldest first, so Take picks the earliest timestamps; ToList
                // copies them before any delete runs.
                foreach(var av in availableAlerts.Take(extraCount).ToList())
                {
                    ClearAlert(av);
                }
            }
        }

        /// <summary>
        /// Newest first, the reverse of the order used for trimming.
        /// </summary>
        public IEnumerable<AlertModel> GetAlerts()
        {
           return GetAllRecords<AlertModel>().OrderByDescending(a => a.AlertTimeStamp).ToList();
        }

        public bool ClearAllAlerts()
        {
           return DeleteAll<AlertModel>();
        }

        public bool ClearAlert(AlertModel model)
        {
            return DeleteRecord(model);
        }

        #endregion



        #region Security and Ssdp
        /// <summary>
        /// Returns the first stored PIN row; when none is stored or the read failed, a new unsaved
        /// object holding the default PIN is returned instead.
        /// </summary>
        public SecurityPin GetSecurityPIN()
        {
          var pins =  GetAllRecords<SecurityPin>()?.ToList();

            if(pins != null && pins.Count > 0)
            {
                return pins.First();
            }

            return new SecurityPin { PIN = "1234"};
        }

        /// <summary>
        /// Deletes every PIN row before inserting, so at most one remains; if the insert fails,
        /// none remain and GetSecurityPIN falls back to the default.
        /// </summary>
        public bool UpdatePIN(string newPin)
        {
            DeleteAll<SecurityPin>();

            var newPinModel = new SecurityPin { PIN = newPin };

            return InsertRecord(newPinModel);
        }

        /// <summary>
        /// Follows the same replace pattern as UpdatePIN, so the table keeps only the newest SSDP
        /// device.
        /// </summary>
        public bool AddSsdpDevice(TorbelixSsdpDevice device)
        {
            DeleteAll<TorbelixSsdpDevice>();
            return InsertRecord(device);
        }

        /// <summary>
        /// Null when no SSDP device is stored or the read failed.
        /// </summary>
        public TorbelixSsdpDevice GetSsdpDevice()
        {
            var devices = GetAllRecords<TorbelixSsdpDevice>();

            if(devices.Any())
            {
                return devices.FirstOrDefault();
            }

            return null;
        }


        #endregion

        #endregion



    }
}
