/*
 * Main window that shows the device dashboard and owns the background watchdog. The constructor
 * fills the dashboard grid and starts the watchdog, keeping the returned BackgroundWorker so that
 * the refresh command and window closing can cancel it. Most menu handlers open a modal child
 * window owned by this one; one builds an environment diagnostics text. On closing, the watchdog
 * is cancelled and, when the Log module is active, an end-of-logging row is written.
 */
using HVisuPro.Logic;
using HVisuPro.Logic.ActivityUnits;
using HVisuPro.Logic.Domain;
using Serilog;
using System;
using System.ComponentModel;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using static HVisuPro.Logic.AppSettings;

namespace HVisuPro.Windows
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Worker returned by Watchdog.Run; replaced on each refresh and cancelled on refresh and
        /// on closing.
        /// </summary>
        private BackgroundWorker backgroundWorker;

        #region Constructor
        public MainWindow()
        {
            InitializeComponent();

            Title = "H-Visu Pro - " + AppSettings.License.Customer;

            // The dashboard is filled before the watchdog is started with ApplicationStatus.
            DeviceDashboard.FillData(DashboardGrid, this);

            backgroundWorker = Watchdog.Run(ApplicationStatus);

            // Warns at each start when 30 or fewer days of licence validity remain; e.g. 12 days
            // left shows the warning, 31 does not.
            if (AppSettings.License.DaysToEndValidity <= 30)
            {
                MessageBox.Show($"Do konce platnosti licence H-Visu Pro zbývá {AppSettings.License.DaysToEndValidity} dní. Pro obnovení licence kontaktujte výrobce.", "UPOZORNĚNÍ", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        #endregion


        #region Menu Button Click

        private void addNewDevice_Click(object sender, RoutedEventArgs e)
        {
            var deviceWindow = new DeviceWindow() { Owner = this};
            deviceWindow.ShowDialog();
        }

        /// <summary>
        /// Order matters: the old worker is asked to cancel, the UI thread blocks for 500 ms, the
        /// dashboard is rebuilt, and only then is a new worker started and stored in
        /// backgroundWorker.
        /// </summary>
        private void refreshWatchDog_Click(object sender, RoutedEventArgs e)
        {
            backgroundWorker.CancelAsync();
            Thread.Sleep(500);  // Neni mozne rovnou refreshnout Dashboard a spustit novy watcher dog, je nutne pockat nez vsechny activity ukonci svoji cinnost

            DeviceDashboard.RefreshDashboard();
            backgroundWorker = Watchdog.Run(ApplicationStatus);
        }


        private void SystemOperator_Click(object sender, RoutedEventArgs e)
        {
            var systemOperatorWindow = new SystemOperatorWindow() { Owner = this };
            systemOperatorWindow.ShowDialog();
        }

        private void License_Click(object sender, RoutedEventArgs e)
        {
            var licenseWindow = new CustomTextWindow(HVisuPro.Resources.Resources.CustomTextWindow_Title_License, AppSettings.License.ToString()) { Owner = this };
            licenseWindow.ShowDialog();
        }

        private void ApplicationSettings_Click(object sender, RoutedEventArgs e)
        {
            var appSettingsWindow = new ApplicationSettingsWindow() { Owner = this };
            appSettingsWindow.ShowDialog();
        }

        private void SmtpSettings_Click(object sender, RoutedEventArgs e)
        {
            var smtpSettingsWindow = new SmtpSettingsWindow() { Owner = this };
            smtpSettingsWindow.ShowDialog();
        }


        /// <summary>
        /// Joins the machine name, OS version, Java runtime details and IP configuration into one
        /// text and shows it in a CustomTextWindow; javaInfo comes from the out parameter of the
        /// Java check.
        /// </summary>
        private void EnvironmentDiagnostics_Click(object sender, RoutedEventArgs e)
        {
            var result = new StringBuilder();
            result.AppendLine("Local Environment");
            result.AppendLine(Environment.MachineName);
            result.AppendLine(Common.GetOsVersion());
            result.AppendLine();

            Common.VerifyJavaInstallation(out string javaInfo);
            result.AppendLine("Java Runtime Environment (JRE)");
            result.AppendLine(javaInfo);
            result.AppendLine(Common.GetIPConfig());

            var customTextWindow = new CustomTextWindow(HVisuPro.Resources.Resources.CustomTextWindow_Title_Diagnostics,result.ToString()) { Owner = this };
            customTextWindow.ShowDialog();
        }

        private void OpenNetworkConnections_Click(object sender, RoutedEventArgs e)
        {
            Common.OpenNetworkConnections();
        }

        private void AboutApplication_Click(object sender, RoutedEventArgs e)
        {
            var aboutAppWindow = new AboutApplicationWindow() { Owner = this };
            aboutAppWindow.ShowDialog();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion


        #region Destructor
        /// <summary>
        /// CancelAsync only requests a stop and does not wait; the end-of-logging row depends on
        /// the Log module being active, while the Serilog entry is written on every close.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            backgroundWorker.CancelAsync();

            if( AppSettings.UserSettings.ActiveModules.Contains(HVisuProModul.Log))
            {
                // Zalogovat ukonceni aplikace
                DeviceDatabase.CreateLog(DeviceLogRowType.EndLogging);
            }
            Log.Information("Application Ends");
        }
        #endregion
    }
}
