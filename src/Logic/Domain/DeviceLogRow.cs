using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Text;

namespace HVisuPro.Logic.Domain
{
    /// <summary>
    /// Řádek logu zařízení: výsledek jedné kontroly, nebo začátek či konec logování
    /// </summary>
    public class DeviceLogRow
    {
        public int Id { get; set; }
        public int DeviceID { get; set; }
        public DateTime TimeStamp { get; set; }
        public DeviceLogRowType LogType { get; set; }
        /// <summary>
        /// Null for the start and end rows, which record no check.
        /// </summary>
        public CommunicationStatus? CommunitactionStatus { get; set; }
        public bool PingSuccess { get; set; }
        public bool PortHttpOpen { get; set; }
        public bool PortFtpOpen { get; set; }
        public bool PortTelnetOpen { get; set; }
        /// <summary>
        /// True when a status file was read; its format and content follow.
        /// </summary>
        public bool StatusFile { get; set; }
        public StatusFileFormat StatusFileFormat { get; set; }
        public string StatusFileContent { get; set; }

        /// <summary>
        /// Popis provedených testů komunikace a jejich výsledků
        /// </summary>
        public string CommunicationStatusDetail()
        {
            StringBuilder detail = new StringBuilder();
            detail.AppendLine($"Kontrola: {TimeStamp}");
            detail.AppendLine($"Stav komunikace: {CommunitactionStatus}");
            detail.AppendLine($"Ping: {TestResult(PingSuccess)}");
            detail.AppendLine($"Port HTTP: {TestResult(PortHttpOpen)}");
            detail.AppendLine($"Port FTP: {TestResult(PortFtpOpen)}");
            detail.AppendLine($"Port Telnet: {TestResult(PortTelnetOpen)}");
            detail.AppendLine(StatusFile ? $"Status file: načten ({StatusFileFormat})" : "Status file: nenačten");
            return detail.ToString();
        }

        private static string TestResult(bool success)
        {
            return success ? "OK" : "bez odezvy";
        }

        /// <summary>
        /// Export řádku do jednoho řádku souboru
        /// </summary>
        /// <param name="fileFormat">"csv": hodnoty oddělené středníkem, "json": jeden objekt JSON</param>
        public string Export(string fileFormat)
        {
            if (fileFormat == "json")
            {
                return JsonConvert.SerializeObject(this, new StringEnumConverter());
            }
            // The content is quoted, so the semicolons and quotes inside it stay in one field.
            return string.Join(";", Id, DeviceID, TimeStamp.ToString("yyyy-MM-dd HH:mm:ss.fff"), LogType, CommunitactionStatus,
                PingSuccess, PortHttpOpen, PortFtpOpen, PortTelnetOpen, StatusFile, StatusFileFormat,
                "\"" + StatusFileContent?.Replace("\"", "\"\"") + "\"");
        }
    }
}
