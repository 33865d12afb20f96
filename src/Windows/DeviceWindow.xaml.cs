using System;
using System.Windows;
using System.Windows.Controls;

using HVisuPro.Logic;
using HVisuPro.Logic.Domain;

namespace HVisuPro.Windows
{
    /// <summary>
    /// Form umožňující vyplňovat a modifikovat data pro jednotlivé zařízení.
    /// </summary>
    public partial class DeviceWindow : Window
    {
        // reference na aktuálně modifikované zařízení
        private Device currentUpdatedDevice;

        /// <summary>
        /// Konstruktor pro formulář zařízení - nemodifikuje existující data.
        /// </summary>
        public DeviceWindow()
        {
            // The parameterless constructor creates a new device: DeviceId keeps its XAML default
            // of 0, which Save_Click treats as new.
            InitializeComponent();

            // název formuláře
            this.Title = HVisuPro.Resources.Resources.DeviceWindow_Title;
        }

        /// <summary>
        /// Konstruktor vyplní hodnoty a umožní provádět editaci hodnot zařízení.
        /// </summary>
        /// <param name="device"></param>
        public DeviceWindow(Device device) : this()
        {
            // A non-zero Id here switches Save_Click into edit mode, which relies on
            // currentUpdatedDevice being set below.
            DeviceId.Text = device.Id.ToString();
            DeviceName.Text = device.Name;
            DeviceDescription.Text = device.Description;
            DeviceProtocol.Text = device.Protocol;
            DeviceAddress.Text = device.Address;
            DevicePortHttp.Text = device.PortHttp.ToString();
            DevicePortFtp.Text = device.PortFtp.ToString();
            DevicePortTelnet.Text = device.PortTelnet.ToString();

            // reference na aktuálně editované zařízení
            this.currentUpdatedDevice = device;
        }

        // uložení hodnot
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // ---> pro update zařízení

            // povinně vyplněná pole
            foreach (TextBox tbkValue in new TextBox[] { DeviceName, DeviceProtocol, DeviceAddress })
            {
                // Text fields are checked in array order, and only the first invalid field is
                // reported, using its Tag as the label.
                if (string.IsNullOrWhiteSpace(tbkValue.Text))
                {
                    MessageBox.Show($"Neplatná hodnota {tbkValue.Tag}", "CHYBA", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }

            // validace na čísla
            foreach (TextBox tbkValue in new TextBox[] { DevicePortHttp, DevicePortFtp, DevicePortTelnet })
            {
                // Only a parse to int is checked, so negative or out-of-range port numbers pass.
                if (!int.TryParse(tbkValue.Text, out int value))
                {
                    MessageBox.Show($"Neplatná hodnota {tbkValue.Tag}", "CHYBA", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }

            // ---> pro nově založené zařízení
            if (Convert.ToInt32(DeviceId.Text) == 0)
            {
                // hlídání licence
                if (DeviceDatabase.ExistingDeviceCount() == AppSettings.License.DeviceCount)
                {
                    // The limit is checked by equality, so a count that already exceeds the
                    // licence does not block adding another device.
                    MessageBox.Show("Byl přesažen limit počtu povolených zařízení ve vaši licenci.", "UPOZORNĚNÍ", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                Device newDevice = new Device(DeviceName.Text, DeviceDescription.Text, DeviceProtocol.Text, DeviceAddress.Text, Convert.ToInt32(DevicePortHttp.Text), Convert.ToInt32(DevicePortFtp.Text), Convert.ToInt32(DevicePortTelnet.Text));

                // přidání a uložení do databáze
                DeviceDatabase.Add(newDevice);

                // kvůli bindingu je nutné doplnit dashboard
                DeviceDashboard.AddDevice(newDevice.Id);
            }
            // ---> modifikace zařízení
            else
            {
                // modifikace zařízení
                currentUpdatedDevice.Update(DeviceName.Text, DeviceDescription.Text, DeviceProtocol.Text, DeviceAddress.Text, Convert.ToInt32(DevicePortHttp.Text), Convert.ToInt32(DevicePortFtp.Text),Convert.ToInt32(DevicePortTelnet.Text));
                // The database is updated before the dashboard, because UpdateDevice reloads the
                // device by Id.
                DeviceDatabase.Update(currentUpdatedDevice);

                // aktualizace dashboardu
                DeviceDashboard.UpdateDevice(currentUpdatedDevice.Id);
            }

            // The window closes before the confirmation appears, so the message box is not owned
            // by this dialog.
            this.Close();
            MessageBox.Show("Uložení dat proběhlo v pořádku.", "Informace", MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
