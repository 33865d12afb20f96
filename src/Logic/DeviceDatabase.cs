using HVisuPro.Logic.Domain;
using LiteDB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace HVisuPro.Logic
{
    /// <summary>
    /// Zařízení v databázi a jejich log
    /// </summary>
    public static class DeviceDatabase
    {
        /// <summary>
        /// The one in-memory list of devices: the watchdog sets the state of these objects and the
        /// dashboard reads it back from them.
        /// </summary>
        public static List<Device> Devices { get; private set; } = new List<Device>();

        #region Devices

        public static void Initialize()
        {
            using (LiteDatabase db = new LiteDatabase(AppSettings.DbConnectionString))
            {
                Devices = db.GetCollection<Device>("Device").FindAll().ToList();
            }
        }

        public static Device GetDeviceByID(int DeviceID)
        {
            return Devices.Where(d => d.Id == DeviceID).FirstOrDefault();
        }

        public static int ExistingDeviceCount()
        {
            return Devices.Count;
        }

        /// <summary>
        /// Uloží nové zařízení; Insert mu přidělí Id
        /// </summary>
        public static void Add(Device device)
        {
            using (LiteDatabase db = new LiteDatabase(AppSettings.DbConnectionString))
            {
                db.GetCollection<Device>("Device").Insert(device);
            }
            Devices.Add(device);
        }

        public static void Update(Device device)
        {
            using (LiteDatabase db = new LiteDatabase(AppSettings.DbConnectionString))
            {
                db.GetCollection<Device>("Device").Update(device);
            }
        }

        public static void Delete(int DeviceID)
        {
            using (LiteDatabase db = new LiteDatabase(AppSettings.DbConnectionString))
            {
                db.GetCollection<Device>("Device").Delete(DeviceID);
            }
            Devices.RemoveAll(d => d.Id == DeviceID);
        }

        #endregion

        #region Log

        /// <summary>
        /// Zapíše řádek daného typu pro každé zařízení (začátek nebo konec logování)
        /// </summary>
        public static void CreateLog(DeviceLogRowType logType)
        {
            DateTime timeStamp = DateTime.Now;
            using (LiteDatabase db = new LiteDatabase(AppSettings.DbConnectionString))
            {
                db.GetCollection<DeviceLogRow>("DeviceLogRow").InsertBulk(Devices.Select(d => new DeviceLogRow()
                {
                    DeviceID = d.Id,
                    TimeStamp = timeStamp,
                    LogType = logType
                }));
            }
        }

        /// <summary>
        /// Uloží řádek logu a smaže nejstarší řádky zařízení nad limit ModuleLogMaxRows
        /// </summary>
        public static void SaveLog(DeviceLogRow logRow)
        {
            using (LiteDatabase db = new LiteDatabase(AppSettings.DbConnectionString))
            {
                ILiteCollection<DeviceLogRow> collection = db.GetCollection<DeviceLogRow>("DeviceLogRow");
                collection.Insert(logRow);

                List<int> surplus = collection.Query()
                    .Where(dl => dl.DeviceID == logRow.DeviceID)
                    .OrderByDescending(dl => dl.TimeStamp)
                    .Select(dl => dl.Id)
                    .Offset(AppSettings.UserSettings.ModuleLogMaxRows)
                    .ToList();
                if (surplus.Count > 0)
                {
                    collection.DeleteMany(dl => surplus.Contains(dl.Id));
                }
            }
        }

        #endregion
    }
}
