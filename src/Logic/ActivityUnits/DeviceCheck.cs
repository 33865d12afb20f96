/*
 * Runs one check of a device: a ping and three TCP port probes, then a status file read, graded
 * into a communication status that is stored on the device and, with the Log module active, also
 * written to the log.
 */
using HVisuPro.Logic.Domain;
using System;

namespace HVisuPro.Logic.ActivityUnits
{
    /// <summary>
    /// Kontrola jednoho zařízení: ping, TCP porty a status file
    /// </summary>
    public static class DeviceCheck
    {
        /// <summary>
        /// Provede kontrolu, výsledek uloží do device.LastStatus a s aktivním modulem Log i do logu
        /// </summary>
        public static DeviceLogRow Run(Device device)
        {
            // The four network tests run one after another, and each waits at most its own timeout
            // from the user settings.
            DeviceLogRow status = new DeviceLogRow()
            {
                DeviceID = device.Id,
                TimeStamp = DateTime.Now,
                LogType = DeviceLogRowType.DeviceLogging,
                PingSuccess = NetOperation.VerifyPing(device.Address),
                PortHttpOpen = NetOperation.VerifyPort(device.Address, device.PortHttp),
                PortFtpOpen = NetOperation.VerifyPort(device.Address, device.PortFtp),
                PortTelnetOpen = NetOperation.VerifyPort(device.Address, device.PortTelnet)
            };

            status.StatusFile = StatusFile.GetStatusFileRawData(device, out StatusFileFormat? statusFileFormat, out string statusFileContent);
            // A status file that was read gives Full even if the ping and every port failed.
            // Without one, any single passing test gives Limited; for example, a ping alone is
            // enough.
            if (status.StatusFile)
            {
                status.StatusFileFormat = statusFileFormat.Value;
                status.StatusFileContent = statusFileContent;
                status.CommunitactionStatus = CommunicationStatus.Full;
            }
            else if (status.PingSuccess || status.PortHttpOpen || status.PortFtpOpen || status.PortTelnetOpen)
            {
                status.CommunitactionStatus = CommunicationStatus.Limited;
            }
            else
            {
                status.CommunitactionStatus = CommunicationStatus.No;
            }

            // This is set before the log write, so if SaveLog throws, the device object the
            // dashboard reads still holds this check.
            device.LastStatus = status;

            if (AppSettings.UserSettings.ActiveModules.Contains(HVisuProModul.Log))
            {
                // SaveLog also deletes this device's oldest rows beyond ModuleLogMaxRows.
                DeviceDatabase.SaveLog(status);
            }
            return status;
        }
    }
}
