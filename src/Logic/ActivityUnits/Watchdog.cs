using HVisuPro.Logic.Domain;
using HVisuPro.Windows;
using Serilog;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Controls;

namespace HVisuPro.Logic.ActivityUnits
{
    /// <summary>
    /// Opakovaná kontrola všech zařízení na pozadí
    /// </summary>
    public static class Watchdog
    {
        /// <summary>
        /// Cancellation is looked for this often while waiting for the next round.
        /// </summary>
        private const int CancellationCheckInterval = 200;

        /// <summary>
        /// Spustí watchdog: kontroluje zařízení hned a pak každých WatchdogRefreshTime minut, dokud není zrušen
        /// </summary>
        /// <param name="applicationStatus">Stavový řádek, do kterého watchdog píše, co udělal</param>
        public static BackgroundWorker Run(TextBlock applicationStatus)
        {
            BackgroundWorker backgroundWorker = new BackgroundWorker()
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };
            backgroundWorker.DoWork += (sender, e) => Watch(backgroundWorker);
            backgroundWorker.ProgressChanged += (sender, e) =>
            {
                Device device = (Device)e.UserState;
                // A device deleted during its check has no dashboard row any more.
                if (DeviceDatabase.Devices.Contains(device))
                {
                    DeviceDashboard.UpdateDeviceStatus(device);
                }
                applicationStatus.Text = $"{device.LastStatus.TimeStamp.ToLongTimeString()} - zkontrolováno zařízení {device.Name}: {device.LastStatus.CommunitactionStatus}";
            };
            backgroundWorker.RunWorkerAsync();
            return backgroundWorker;
        }

        private static void Watch(BackgroundWorker backgroundWorker)
        {
            while (!backgroundWorker.CancellationPending)
            {
                // A copy, because devices may be added or deleted in the meantime.
                foreach (Device device in DeviceDatabase.Devices.ToArray())
                {
                    if (backgroundWorker.CancellationPending)
                    {
                        return;
                    }
                    try
                    {
                        DeviceCheck.Run(device);
                        backgroundWorker.ReportProgress(0, device);

                        if (AppSettings.UserSettings.ActiveModules.Contains(HVisuProModul.Notification))
                        {
                            NotificationCheck.Run(device);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "Kontrola zařízení {Device} selhala", device.Name);
                    }
                }

                DateTime nextCheck = DateTime.Now.AddMinutes(AppSettings.UserSettings.WatchdogRefreshTime);
                while (!backgroundWorker.CancellationPending && DateTime.Now < nextCheck)
                {
                    Thread.Sleep(CancellationCheckInterval);
                }
            }
        }
    }
}
