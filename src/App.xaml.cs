/*
 * Starts the WPF application. It refuses to run a second copy, sets up Serilog file logging, hooks
 * a process-wide handler for unhandled exceptions, loads settings and the device database, writes
 * a start entry to the device log when the Log module is active, and opens the main window.
 * Settings must load before anything reads UserSettings, so a failure there is reported and the
 * process exits.
 */
using HVisuPro.Logic;
using HVisuPro.Logic.Domain;
using HVisuPro.Windows;
using Serilog;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;

namespace HVisuPro
{
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The check runs before the logger is configured, so a rejected second instance writes
            // nothing to the log file.
            SingleInstanceVerify();

            // Only Error and above are written, so the Information call below is filtered out.
            // Files roll daily or at 1073741824 bytes (1 GiB), keeping at most 31 files.
            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Error()
                .WriteTo.File("Logs\\log.txt",
                    outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] [{ThreadId}] {Message:lj} {NewLine}{Exception}",
                    fileSizeLimitBytes: 1073741824,
                    rollingInterval: RollingInterval.Day,
                    rollOnFileSizeLimit: true,
                    retainedFileCountLimit: 31)
                .Enrich.WithThreadId()
                .CreateLogger();

            Log.Information("Application Startup");

            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionCustomHandler;

            try
            {
                AppSettings.Initialize();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ProcessException(ex, false);
                // The process stops here rather than continuing with settings that were never
                // loaded.
                Environment.Exit(0);
            }

            DeviceDatabase.Initialize();

            // UserSettings is read only after AppSettings.Initialize succeeded above.
            if (AppSettings.UserSettings.ActiveModules.Contains(HVisuProModul.Log))
            {
                DeviceDatabase.CreateLog(DeviceLogRowType.StartLogging);
            }

            MainWindow mainWindow = new MainWindow();
            mainWindow.Show();
        }

        private static void UnhandledExceptionCustomHandler(object sender, UnhandledExceptionEventArgs args)
        {
            // This runs for an exception on any thread, and an end entry is written to the device
            // log only when the Log module is active.
            ExceptionHelper.ProcessException((Exception)args.ExceptionObject, false);

            if (AppSettings.UserSettings.ActiveModules.Contains(HVisuProModul.Log))
            {
                DeviceDatabase.CreateLog(DeviceLogRowType.EndLogging);
            }
        }

        private static void SingleInstanceVerify()
        {
            Process proc = Process.GetCurrentProcess();
            // The current process has the same name and is counted too, so more than one match
            // means another copy is running.
            if (Process.GetProcesses().Where(p => p.ProcessName == proc.ProcessName).Count() > 1)
            {
                MessageBox.Show("Already an instance is running...", "INFORMACE", MessageBoxButton.OK, MessageBoxImage.Information);
                Environment.Exit(0);
            }
        }
    }
}
