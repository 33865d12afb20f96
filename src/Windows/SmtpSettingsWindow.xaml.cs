using HVisuPro.Logic;
using HVisuPro.Resources;
using System;
using System.Windows;

namespace HVisuPro.Windows
{
    /// <summary>
    /// Okno pro nastavení SMTP
    /// </summary>
    public partial class SmtpSettingsWindow : Window
    {
        /// <summary>
        /// Konstruktor okna <see cref="SmtpSettingsWindow"/>
        /// </summary>
        public SmtpSettingsWindow()
        {
            InitializeComponent();
            Title = HVisuPro.Resources.Resources.SmtpSettingsWindow_Title;

            SmtpAddress.Text = AppSettings.UserSettings.SmtpServerAddress;
            SmtpPort.Text = AppSettings.UserSettings.SmtpServerPort.ToString();
            if (AppSettings.UserSettings.SmtpServerSsl == true)
            {
                SmtpSsl.IsChecked = true;
            }
            SmtpSender.Text = AppSettings.UserSettings.SmtpServerSender;
            if (AppSettings.UserSettings.SmtpServerAuthentication == true)
            {
                SmtpAuthentication.IsChecked = true;
                // The username and the password are loaded only when authentication is on.
                SmtpUsername.Text = AppSettings.UserSettings.SmtpServerUsername;
                SmtpPassword.Password = AppSettings.UserSettings.SmtpServerPassword;
            }
        }

        /// <summary>
        /// Událost aktivace Authentication- aktivace pole Username a Password
        /// </summary>
        /// <param name="sender">Objekt vyvolávající událost</param>
        /// <param name="e">Data události</param>
        private void SmtpAuthentication_Checked(object sender, RoutedEventArgs e)
        {
            SmtpUsername.IsEnabled = true;
            SmtpPassword.IsEnabled = true;
        }

        /// <summary>
        /// Událost deaktivace Authentication- deaktivace pole Username a Password
        /// </summary>
        /// <param name="sender">Objekt vyvolávající událost</param>
        /// <param name="e">Data události</param>
        private void SmtpAuthentication_Unchecked(object sender, RoutedEventArgs e)
        {
            // Turning authentication off clears both fields, so the empty values replace the
            // stored credentials on the next save.
            SmtpUsername.Clear();
            SmtpPassword.Clear();
            SmtpUsername.IsEnabled = false;
            SmtpPassword.IsEnabled = false;
        }

        /// <summary>
        /// Uložení nastavení
        /// </summary>
        /// <param name="sender">Objekt vyvolávající událost</param>
        /// <param name="e">Data události</param>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Only the port is validated: it must be a non-negative whole number that fits an int,
            // and zero is accepted, unlike the timeouts in the application settings.
            if (!uint.TryParse(SmtpPort.Text, out uint result) || result > int.MaxValue)
            {
                MessageBox.Show("Neplatná hodnota v poli Port", "CHYBA", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            AppSettings.UserSettings.SmtpServerAddress = SmtpAddress.Text;
            AppSettings.UserSettings.SmtpServerPort = Convert.ToInt32(SmtpPort.Text);
            // IsChecked.Value assumes the check boxes are two-state; an indeterminate state would
            // throw here.
            AppSettings.UserSettings.SmtpServerSsl = SmtpSsl.IsChecked.Value;
            AppSettings.UserSettings.SmtpServerSender = SmtpSender.Text;
            AppSettings.UserSettings.SmtpServerAuthentication = SmtpAuthentication.IsChecked.Value;
            AppSettings.UserSettings.SmtpServerUsername = SmtpUsername.Text;
            // The password box holds the stored password unless the user changed or cleared it.
            AppSettings.UserSettings.SmtpServerPassword = SmtpPassword.Password;
            AppSettings.UserSettings.SaveToDatabase();
            MessageBox.Show("Úspěšně uloženo.", "ÚSPĚCH", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
    }
}
