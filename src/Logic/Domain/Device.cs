using LiteDB;
using System;
using System.Collections.Generic;
using System.Text;

namespace HVisuPro.Logic.Domain
{
    /// <summary>
    /// Sledované zařízení (PLC) a jeho síťové připojení
    /// </summary>
    public class Device
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Protocol { get; set; }
        public string Address { get; set; }
        public int PortHttp { get; set; }
        public int PortFtp { get; set; }
        public int PortTelnet { get; set; }

        /// <summary>
        /// Výsledek poslední kontroly watchdogu, null před první kontrolou; neukládá se do databáze
        /// </summary>
        [BsonIgnore]
        public DeviceLogRow LastStatus { get; set; }

        /// <summary>
        /// Počet definic notifikací zařízení, vždy načtený z databáze
        /// </summary>
        [BsonIgnore]
        public int EventDefinitionCount
        {
            get
            {
                using (LiteDatabase db = new LiteDatabase(AppSettings.DbConnectionString))
                {
                    return db.GetCollection<EventDefinition>("EventDefinition").Count(ed => ed.DeviceId == this.Id);
                }
            }
        }

        public Device()
        {
        }

        public Device(string Name, string Description, string Protocol, string Address, int PortHttp, int PortFtp, int PortTelnet)
        {
            Update(Name, Description, Protocol, Address, PortHttp, PortFtp, PortTelnet);
        }

        public void Update(string Name, string Description, string Protocol, string Address, int PortHttp, int PortFtp, int PortTelnet)
        {
            this.Name = Name;
            this.Description = Description;
            this.Protocol = Protocol;
            this.Address = Address;
            this.PortHttp = PortHttp;
            this.PortFtp = PortFtp;
            this.PortTelnet = PortTelnet;
        }

        /// <summary>
        /// Pracovní bod z posledního status filu
        /// </summary>
        /// <returns>UnitActivePoint, null když status file chybí nebo bod neobsahuje</returns>
        public int? WorkingPoint()
        {
            StatusFile statusFile = LastStatusFile();
            if (statusFile == null || !statusFile.Variables.ContainsKey("UnitActivePoint"))
            {
                return null;
            }
            return Convert.ToInt32(statusFile.GetValue("UnitActivePoint"));
        }

        /// <summary>
        /// Varování a alarmy z posledního status filu
        /// </summary>
        /// <returns>Seznam hlášení, null když status file chybí nebo seznam hlášení neobsahuje</returns>
        public List<DeviceAlarm> Alarms()
        {
            StatusFile statusFile = LastStatusFile();
            // A status file without variables holds no data at all (an HTML page without variable rows).
            if (statusFile == null || statusFile.Variables.Count == 0 || statusFile.GetValue("Alarms") == null)
            {
                return null;
            }
            return statusFile.ValidAlarms();
        }

        private StatusFile LastStatusFile()
        {
            if (LastStatus == null || !LastStatus.StatusFile)
            {
                return null;
            }
            return new StatusFile(LastStatus.StatusFileFormat, LastStatus.StatusFileContent);
        }

        public override string ToString()
        {
            StringBuilder detail = new StringBuilder();
            detail.AppendLine($"ID: {Id}");
            detail.AppendLine($"Název: {Name}");
            detail.AppendLine($"Popis: {Description}");
            detail.AppendLine($"Protokol: {Protocol}");
            detail.AppendLine($"Adresa: {Address}");
            detail.AppendLine($"Port HTTP: {PortHttp}");
            detail.AppendLine($"Port FTP: {PortFtp}");
            detail.AppendLine($"Port Telnet: {PortTelnet}");
            return detail.ToString();
        }
    }
}
