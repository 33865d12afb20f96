using HVisuPro.Logic;
using HVisuPro.Logic.Domain;
using HVisuPro.Resources;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace HVisuPro.Windows
{
    /// <summary>
    /// Apliakce okno pro nastavení
    /// </summary>
    public partial class ApplicationSettingsWindow : Window
    {
        /// <summary>
        /// Dostupné lokalizace user interface
        /// </summary>
        private List<CultureInfo> availableCultures;

        /// <summary>
        /// Konstruktor okna <see cref="ApplicationSettingsWindow"/>
        /// </summary>
        public ApplicationSettingsWindow()
        {
            InitializeComponent();
            Title = HVisuPro.Resources.Resources.ApplicationSettingsWindow_Title;
            // Cultures are loaded before the fields so the language combo box is filled before
            // SelectionChanged is attached, and setting the initial index raises no restart
            // warning.
            InitializeCultures();
            InitializeFields();
        }

        /// <summary>
        /// Inicializace dostupných lokalizací user interface
        /// </summary>
        void InitializeCultures()
        {
            // Only these two cultures can be chosen; a saved culture outside this list leaves the
            // combo box with no selection.
            availableCultures = new List<CultureInfo>()
            {
                new CultureInfo("cs-CZ"),
                new CultureInfo("en-US")
            };
            Culture.ItemsSource = availableCultures.Select(ac => ac.DisplayName);
            // If the stored culture is not in the list, FirstOrDefault gives null, IndexOf returns
            // -1 and nothing is selected.
            Culture.SelectedIndex = availableCultures.IndexOf(availableCultures.Where(ac => ac.Name == AppSettings.UserSettings.Culture).FirstOrDefault());
            // The handler is attached after the initial selection is set, so the warning appears
            // only when the user first changes the language.
            Culture.SelectionChanged += Culture_SelectionChanged;
        }

        /// <summary>
        /// Metoda inicializuje vstupní pole na okně
        /// </summary>
        void InitializeFields()
        {
            Ping.Text = AppSettings.UserSettings.CommunicationTimeoutPing.ToString();
            Port.Text = AppSettings.UserSettings.CommunicationTimeoutPort.ToString();
            Status.Text = AppSettings.UserSettings.CommunicationTimeoutStatusFile.ToString();
            Watchdog.Text = AppSettings.UserSettings.WatchdogRefreshTime.ToString();
            ModuleLogMaxRows.Text = AppSettings.UserSettings.ModuleLogMaxRows.ToString();

            if (AppSettings.UserSettings.ActiveModules.Contains(HVisuProModul.Log))
                Module_Log.IsChecked = true;

            if (AppSettings.UserSettings.ActiveModules.Contains(HVisuProModul.Notification))
                Module_Notification.IsChecked = true;
        }

        /// <summary>
        /// Událost po změně jazyka - zobrazí informační zprávu
        /// </summary>
        /// <param name="sender">Objekt vyvolávající událost</param>
        /// <param name="e">Data události</param>
        private void Culture_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TextBlock warning = new TextBlock()
            {
                Text = "Změny tohoto nastavení se projeví až po restartu aplikace.",
                Background = new SolidColorBrush(Colors.Turquoise),
                Padding = new Thickness(1),
                Margin = new Thickness(2)
            };
            // The warning goes into row 2 of CultureGrid, below the combo box, once: the handler is
            // detached after it.
            WPFHelper.RegisterElementToGrid(CultureGrid, 2, 0, warning);
            Culture.SelectionChanged -= Culture_SelectionChanged;
        }

        /// <summary>
        /// Uložení nastavení
        /// </summary>
        /// <param name="sender">Objekt vyvolávající událost</param>
        /// <param name="e">Data události</param>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Every timeout and the watchdog interval must be a positive whole number, for
                // example "5000"; "0", "-1" and "abc" are refused.
                List<TextBox> numbers = new List<TextBox>(){ Ping, Port, Status, Watchdog };
                if (Module_Log.IsChecked == true)
                {
                    // The row limit is checked only while the Log module is ticked, because its
                    // field is disabled otherwise.
                    numbers.Add(ModuleLogMaxRows);
                }
                foreach (TextBox number in numbers)
                {
                    // TryParse already rejects text that is not a uint, so Convert.ToUInt32 runs
                    // only on text that parses, and it is there to reject zero; the value must fit an
                    // int.
                    if (!uint.TryParse(number.Text, out uint result) || Convert.ToUInt32(number.Text) == 0 || result > int.MaxValue)
                    {
                        // The Tag set in the XAML gives the field label used in the error message.
                        throw new Exception("Neplatná hodnota v poli " + number.Tag?.ToString());
                    }
                }

                //Uložení nastavení
                AppSettings.UserSettings.Culture = availableCultures[Culture.SelectedIndex].Name;
                AppSettings.UserSettings.CommunicationTimeoutPing = Convert.ToInt32(Ping.Text);
                AppSettings.UserSettings.CommunicationTimeoutPort = Convert.ToInt32(Port.Text);
                AppSettings.UserSettings.CommunicationTimeoutStatusFile = Convert.ToInt32(Status.Text);
                AppSettings.UserSettings.WatchdogRefreshTime = Convert.ToInt32(Watchdog.Text);

                if (Module_Log.IsChecked == true)
                {
                    if (AppSettings.License.AvailableModules.Contains(HVisuProModul.Log))
                    {
                        // StartLogging is written only when Log goes from inactive to active, so
                        // saving repeatedly does not add extra start rows.
                        if (!AppSettings.UserSettings.ActiveModules.Contains(HVisuProModul.Log))
                        {
                            AppSettings.UserSettings.ActiveModules.Add(HVisuProModul.Log);
                            DeviceDatabase.CreateLog(DeviceLogRowType.StartLogging);
                        }
                        AppSettings.UserSettings.ModuleLogMaxRows = Convert.ToInt32(ModuleLogMaxRows.Text);
                    }
                    else
                    {
                        // An exception here skips SaveToDatabase, but any changes already made to
                        // UserSettings in memory stay in place.
                        throw new Exception("Nebyla nalezena platná licence pro aktviaci modulu Log. Pro získání této licence kontaktujte výrobce.");
                    }
                }
                else
                {
                    // EndLogging is written only when Log goes from active to inactive.
                    if (AppSettings.UserSettings.ActiveModules.Remove(HVisuProModul.Log))
                    {
                        DeviceDatabase.CreateLog(DeviceLogRowType.EndLogging);
                    }
                }

                if (Module_Notification.IsChecked == true)
                {
                    if (AppSettings.License.AvailableModules.Contains(HVisuProModul.Notification))
                    {
                        if (!AppSettings.UserSettings.ActiveModules.Contains(HVisuProModul.Notification))
                        {
                            AppSettings.UserSettings.ActiveModules.Add(HVisuProModul.Notification);
                        }
                    }
                    else
                    {
                        // Thrown after the Log changes above have already been applied in memory;
                        // nothing is saved to the database.
                        throw new Exception("Nebyla nalezena platná licence pro aktviaci modulu Notifikace. Pro získání této licence kontaktujte výrobce.");
                    }
                }
                else
                {
                    AppSettings.UserSettings.ActiveModules.Remove(HVisuProModul.Notification);
                }
                // Settings are stored only after every check and module change has succeeded.
                AppSettings.UserSettings.SaveToDatabase();
                MessageBox.Show("Úspěšně uloženo.", "ÚSPĚCH", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "CHYBA", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Událost aktivace modulu Log - odblokuje pole MaxRows
        /// </summary>
        /// <param name="sender">Objekt vyvolávající událost</param>
        /// <param name="e">Data události</param>
        private void Module_Log_Checked(object sender, RoutedEventArgs e)
        {
            // MaxRows is editable only while Log is ticked, which matches the validation in
            // Save_Click.
            ModuleLogMaxRows.IsEnabled = true;
        }

        /// <summary>
        /// Událost deaktivace modulu Log - zablokuje pole MaxRows
        /// </summary>
        /// <param name="sender">Objekt vyvolávající událost</param>
        /// <param name="e">>Data události</param>
        private void Module_Log_Unchecked(object sender, RoutedEventArgs e)
        {
            // Notification needs Log, so unticking Log also unticks Notification.
            ModuleLogMaxRows.IsEnabled = false;
            //modul Notification je nadřazeny modulu Log
            Module_Notification.IsChecked = false;
        }

        /// <summary>
        /// Událost aktivace modulu Notification - aktivuje modul Log
        /// </summary>
        /// <param name="sender">Objekt vyvolávající událost</param>
        /// <param name="e">Data události</param>
        private void Module_Notification_Checked(object sender, RoutedEventArgs e)
        {
            //modul Notification je nadřazeny modulu Log
            if (Module_Log.IsChecked == false)
            {
                // Ticking Notification ticks Log too, which raises Module_Log_Checked and enables
                // the row limit field.
                Module_Log.IsChecked = true;
            }
        }
    }
}
