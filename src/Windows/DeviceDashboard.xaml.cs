/*
 * Builds and maintains a WPF grid with one row per device from DeviceDatabase, with twelve
 * controls per row, each tagged with the device id and found again later by its Name and Tag.
 * FillData(Grid, Window) must run first, because it stores the grid and the owner window in static
 * fields that every other method dereferences. Rows are added one by one at load and after
 * creation, and RefreshDashboard rebuilds all of them below the header. UpdateDeviceStatus
 * recolours a row from the device's last status. The click handlers open modal windows owned by
 * the main window, or write a config file and start a Java visualization client.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using HVisuPro.Logic;
using HVisuPro.Logic.Domain;
using HVisuPro.Resources;

namespace HVisuPro.Windows
{
    /// <summary>
    /// Panel s přehledem a správou zařízení.
    /// </summary>
    public static class DeviceDashboard
    {
        // rozumné reference na rodičovské okno a na informační panel
        private static Window mainWindow;       // trochu neelegantní - slouží k lepšímu zarovnání modálních panelů
        /// <summary>
        /// Null until FillData(Grid, Window) runs; every method, including the click handlers, uses
        /// it without a null check.
        /// </summary>
        private static Grid dashboard;          // hlavní panel

        // definice počtu definovaných sloupců
        private const int RowUIElementCount = 12;   // počet prvků v řadě/meřáku
        /// <summary>
        /// RefreshDashboard keeps the row definitions with index below this count. Header controls
        /// survive only because they carry no Tag.
        /// </summary>
        private const int HeaderRowCount = 1;       // počet řádků definujících hlavičku tabulky

        /// <summary>
        /// Načtení dat do mřížky dashboardu.
        /// </summary>
        /// <param name="DashBoard">Mřížka dashboardu, do které se načtou data.</param>
        /// <param name="MainWindow">Hlavní okno aplikace.</param>
        public static void FillData(Grid DashBoard, Window MainWindow)
        {
            // Both fields are assigned before the rows are built, because AddDeviceRow and
            // UpdateNotificationButton read dashboard.
            mainWindow = MainWindow;
            dashboard = DashBoard;

            // Rows are only appended, never cleared here, so a second call adds duplicate rows;
            // RefreshDashboard clears them first.
            FillData();
        }

        // načtení dat do mřížky dashboardu
        private static void FillData()
        {
            // Devices get rows in database enumeration order, each taking the next free grid row.
            foreach (var d in DeviceDatabase.Devices)
            {
                AddDeviceRow(d);
            }
        }

        /// <summary>
        /// Přidání nového zařízení do Dashboardu.
        /// </summary>
        /// <param name="DeviceID">Identifikátor zařízení v databázi.</param>
        public static void AddDevice(int DeviceID)
        {
            // The device must already be in DeviceDatabase, as after DeviceDatabase.Add when
            // saving a new device.
            AddDeviceRow(DeviceDatabase.GetDeviceByID(DeviceID));
        }

        /// <summary>
        /// Metoda pro vložení nového zařízení do Dashboardu.
        /// </summary>
        /// <param name="device">Instance zařízení.</param>
        private static void AddDeviceRow(Device device)
        {
            // přidání nového řádku a následné vložení UIElementů
            dashboard.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The new row is the last one. For example, with one header row and three device rows,
            // Count becomes 5 after the Add and the device lands in row 4.
            int row = dashboard.RowDefinitions.Count - 1;

            // název zařízení
            TextBlock tbkDeviceName = new TextBlock
            {
                Name = "deviceName",
                Text = device.Name,
                Padding = new Thickness(10, 5, 10, 5),
                Margin = new Thickness(1),
                Tag = device.Id
            };
            // Controls are appended to Children in column order 0 to 11, so one row's twelve
            // controls sit next to each other; DeleteOnClick depends on this when it removes a
            // range of RowUIElementCount children.
            dashboard.Children.Add(tbkDeviceName);
            Grid.SetRow(tbkDeviceName, row);
            Grid.SetColumn(tbkDeviceName, 0);

            // komunikační status
            Button btnCommunication = new Button
            {
                Name = "communicationStatus",
                Content = $"{Resources.Resources.Dashboard_Button_StatusDetection}...",
                Padding = new Thickness(10, 5, 10, 5),
                Margin = new Thickness(1),
                IsEnabled = false,
                Tag = device.Id
            };
            // The button starts disabled and stays so until UpdateDeviceStatus enables it, so its
            // detail cannot open before any status exists.
            btnCommunication.Click += CommunicationStatusOnClick;
            dashboard.Children.Add(btnCommunication);
            Grid.SetRow(btnCommunication, row);
            Grid.SetColumn(btnCommunication, 1);

            // informace o pracovním bodě zařízení
            TextBlock tbkWorkingPoint = new TextBlock
            {
                Name = "workingPoint",
                Padding = new Thickness(10, 5, 10, 5),
                Margin = new Thickness(1),
                Visibility = Visibility.Hidden,
                Tag = device.Id
            };
            // Hidden until a status with StatusFile set arrives in UpdateDeviceStatus.
            dashboard.Children.Add(tbkWorkingPoint);
            Grid.SetRow(tbkWorkingPoint, row);
            Grid.SetColumn(tbkWorkingPoint, 2);

            // tlačítko indikující warning (včetně event handleru)
            Button btnWarning = new Button
            {
                Name = "warning",
                Visibility = Visibility.Hidden,
                Padding = new Thickness(10, 5, 10, 5),
                Margin = new Thickness(1),
                Tag = device.Id
            };
            // The warning and error buttons get no click handler here; UpdateDeviceStatus attaches
            // AlarmViewOnClick only when matching alarms exist.
            dashboard.Children.Add(btnWarning);
            Grid.SetRow(btnWarning, row);
            Grid.SetColumn(btnWarning, 3);

            // tlačítko indikující alarm (včetně event handleru)
            Button btnError = new Button
            {
                Name = "error",
                Visibility = Visibility.Hidden,
                Padding = new Thickness(10, 5, 10, 5),
                Margin = new Thickness(1),
                Tag = device.Id
            };
            dashboard.Children.Add(btnError);
            Grid.SetRow(btnError, row);
            Grid.SetColumn(btnError, 4);

            // tlačítko zobrazuje log alarmů
            Button btnAlarmLogView = new Button
            {
                Content = "Alarm Log",
                Padding = new Thickness(10, 5, 10, 5),
                Margin = new Thickness(5, 1, 1, 1),
                Tag = device.Id
            };
            // Like every row control, the button carries the device id in Tag, which the handler
            // unboxes as an int to find the device.
            btnAlarmLogView.Click += AlarmLogViewOnClick;
            dashboard.Children.Add(btnAlarmLogView);
            Grid.SetRow(btnAlarmLogView, row);
            Grid.SetColumn(btnAlarmLogView, 5);

            // tlačítko otevře vizualizaci
            Button btnVisualization = new Button
            {
                Content = Resources.Resources.Dashboard_Button_Visualization,
                Padding = new Thickness(10, 5, 10, 5),
                Margin = new Thickness(5, 1, 1, 1),
                Tag = device.Id
            };
            // The visualization button launches the external Java client through Java_Load instead
            // of opening a window.
            btnVisualization.Click += Java_Load;
            dashboard.Children.Add(btnVisualization);
            Grid.SetRow(btnVisualization, row);
            Grid.SetColumn(btnVisualization, 6);

            // tlačítko zobrazuje notifikaci
            Button btnNotification = new Button
            {
                Name = "notification",
                Content = Resources.Resources.Dashboard_Button_Notification,
                Padding = new Thickness(10, 5, 10, 5),
                Margin = new Thickness(1),
                Tag = device.Id
            };
            // Opens the notification settings for this row's device.
            btnNotification.Click += NotificationOnClick;
            dashboard.Children.Add(btnNotification);
            Grid.SetRow(btnNotification, row);
            Grid.SetColumn(btnNotification, 7);

            // Must follow the Add above, because UpdateNotificationButton looks the button up in
            // dashboard.Children by device id and the name "notification".
            UpdateNotificationButton(device);

            // tlačítko zobrazuje detail zařízení
            Button btnDetail = new Button
            {
                Content = "Detail",
                Padding = new Thickness(10, 5, 10, 5),
                Margin = new Thickness(1),
                Tag = device.Id
            };
            // Shows the device's ToString text in a modal window.
            btnDetail.Click += DetailOnClick;
            dashboard.Children.Add(btnDetail);
            Grid.SetRow(btnDetail, row);
            Grid.SetColumn(btnDetail, 8);

            // tlačítko zobrazuje log komunikace
            Button btnLogView = new Button
            {
                Content = "Log",
                Padding = new Thickness(10, 5, 10, 5),
                Margin = new Thickness(1),
                Tag = device.Id
            };
            // The log window receives only the device id, not the Device instance.
            btnLogView.Click += LogViewOnClick;
            dashboard.Children.Add(btnLogView);
            Grid.SetRow(btnLogView, row);
            Grid.SetColumn(btnLogView, 9);

            // tlačítko edit zařízení
            Button btnEdit = new Button
            {
                Content = Resources.Resources.Dashboard_Button_Edit,
                Padding = new Thickness(10, 5, 10, 5),
                Margin = new Thickness(5, 1, 1, 1),
                Tag = device.Id
            };
            // The edit window saves through DeviceDatabase and calls UpdateDevice to refresh the
            // name in this row.
            btnEdit.Click += EditOnClick;
            dashboard.Children.Add(btnEdit);
            Grid.SetRow(btnEdit, row);
            Grid.SetColumn(btnEdit, 10);

            // tlačítko smazat zařízení
            Button btnDelete = new Button
            {
                Content = Resources.Resources.Dashboard_Button_Delete,
                Padding = new Thickness(10, 5, 10, 5),
                Margin = new Thickness(1),
                Tag = device.Id
            };
            // Deletion asks for confirmation before removing the controls and the database entry.
            btnDelete.Click += DeleteOnClick;
            dashboard.Children.Add(btnDelete);
            Grid.SetRow(btnDelete, row);
            // This is the twelfth control, column 11, matching RowUIElementCount.
            Grid.SetColumn(btnDelete, 11);
        }

        /// <summary>
        /// Metoda pro Update tlačítka notifikace.
        /// </summary>
        /// <param name="device">Reference na zařízení.</param>
        public static void UpdateNotificationButton(Device device)
        {
            // The cast assumes the looked-up element is the Button created in AddDeviceRow.
            Button button = (Button)WPFHelper.GetElement(dashboard, device.Id, "notification");

            // Any nonzero event-definition count marks the button turquoise; zero gives the
            // neutral gainsboro.
            if (device.EventDefinitionCount != 0)
            {
                button.Background = new SolidColorBrush(Colors.Turquoise);
            }
            else
            {
                button.Background = new SolidColorBrush(Colors.Gainsboro);
            }
        }

        /// <summary>
        /// Metoda pro aktualizaci popisku zařízení.
        /// </summary>
        /// <param name="DeviceID">Identifikátor zařízení, kterému se aktualizuje popisek.</param>
        public static void UpdateDevice(int DeviceID)
        {
            // Only the name label is refreshed; the status and alarm columns wait for the next
            // UpdateDeviceStatus.
            UpdateDeviceRow(DeviceDatabase.GetDeviceByID(DeviceID));
        }

        /// <summary>
        /// Metoda pro aktualizaci popisku zařízení.
        /// </summary>
        /// <param name="device">Aktualizované zařízení.</param>
        private static void UpdateDeviceRow(Device device)
        {
            // The Name test runs before the Tag unboxing, so TextBlocks with other names are
            // skipped before their Tag is touched. If no row matches, FirstOrDefault gives null
            // and the next line throws.
            TextBlock deviceName = (TextBlock)(dashboard.Children
                .Cast<UIElement>()
                .Where(e => e is TextBlock field && field.Name == "deviceName" && (int)field.Tag == device.Id)
                .FirstOrDefault()
            );

            deviceName.Text = device.Name;
        }

        /// <summary>
        /// Metoda pro aktualizaci stavu zařízení.
        /// </summary>
        /// <param name="device">Aktualizované zařízení.</param>
        public static void UpdateDeviceStatus(Device device)
        {
            // label s identifikací připojení
            Button buttonComm = (Button)GetDashboardElement(device.Id, "communicationStatus");
            // The first status update unlocks the communication detail button that AddDeviceRow
            // created disabled.
            buttonComm.IsEnabled = true;    // odblokování detailu statusu
            // A status value outside the three cases leaves the button text and colour as they
            // were.
            switch (device.LastStatus.CommunitactionStatus)
            {
                case CommunicationStatus.No:
                    buttonComm.Content = Resources.Resources.Dashboard_Button_StatusNo;
                    buttonComm.Background = new SolidColorBrush(Colors.OrangeRed);
                    break;
                case CommunicationStatus.Limited:
                    buttonComm.Content = Resources.Resources.Dashboard_Button_StatusLimited;
                    buttonComm.Background = new SolidColorBrush(Colors.Yellow);
                    break;
                case CommunicationStatus.Full:
                    buttonComm.Content = Resources.Resources.Dashboard_Button_StatusFull;
                    buttonComm.Background = new SolidColorBrush(Colors.GreenYellow);
                    break;
            }

            // Without a status file, the working point and alarm buttons keep their previous
            // state, which is hidden for a newly added row.
            if (device.LastStatus.StatusFile)
            {
                // pracovní bod
                var workPoint = device.WorkingPoint();
                TextBlock tbkWorkingPoint = (TextBlock)GetDashboardElement(device.Id, "workingPoint");
                tbkWorkingPoint.Visibility = Visibility.Visible;
                // A null working point shows "N/A", zero shows "Stop", and any other value shows
                // its number; for example, 3 gives "Run (3)".
                if (workPoint != null)
                {
                    if (workPoint != 0)
                    {
                        tbkWorkingPoint.Text = $"Run ({workPoint})";
                        tbkWorkingPoint.Background = new SolidColorBrush(Colors.DeepSkyBlue);
                    }
                    else
                    {
                        tbkWorkingPoint.Text = "Stop";
                        tbkWorkingPoint.Background = new SolidColorBrush(Colors.LightSteelBlue);
                    }
                }
                else
                {
                    tbkWorkingPoint.Text = "N/A";
                    tbkWorkingPoint.Background = new SolidColorBrush(Colors.Silver);
                }

                // zobrazení warningu
                Button btnWarning = (Button)(GetDashboardElement(device.Id, "warning"));

                // zobrazení erroru
                Button btnError = (Button)(GetDashboardElement(device.Id, "error"));

                // získání aktuálního stavu hlášení
                if (device.Alarms() != null)
                {
                    // warning
                    if (device.Alarms().Where(a => a.Type == 'W').Count() > 0)
                    {
                        btnWarning.Content = Resources.Resources.Dashboard_Button_Warning;
                        btnWarning.Background = new SolidColorBrush(Colors.Yellow);
                        // Removing before adding keeps exactly one subscription however many
                        // updates arrive; removing a handler that is not attached does nothing.
                        btnWarning.Click -= AlarmViewOnClick;
                        btnWarning.Click += AlarmViewOnClick;
                        btnWarning.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // Hidden when the device reports no alarm of type 'W'.
                        btnWarning.Visibility = Visibility.Hidden;
                    }

                    // error
                    if (device.Alarms().Where(a => a.Type == 'A').Count() > 0)
                    {
                        // The error button reacts to alarms of type 'A'.
                        btnError.Content = "Alarm";
                        btnError.Click -= AlarmViewOnClick;
                        btnError.Click += AlarmViewOnClick;
                        btnError.Background = new SolidColorBrush(Colors.OrangeRed);
                        btnError.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        btnError.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    // When Alarms() returns null, both buttons show grey "N/A" and lose their
                    // click handler, so clicking them opens nothing.
                    btnWarning.Content = "N/A";
                    btnWarning.Click -= AlarmViewOnClick;
                    btnWarning.Background = new SolidColorBrush(Colors.Silver);
                    btnWarning.Visibility = Visibility.Visible;

                    btnError.Content = "N/A";
                    btnError.Click -= AlarmViewOnClick;
                    btnError.Background = new SolidColorBrush(Colors.Silver);
                    btnError.Visibility = Visibility.Visible;
                }
            }
        }

        // získání prvku dashboardu podle dodaného jména a TAGu
        private static FrameworkElement GetDashboardElement(int tag, string name)
        {
            // The Tag null check skips untagged header elements before the unboxing. Returns null
            // if no element has both the id and the name; a Tag that is not a boxed int would
            // throw.
            return (FrameworkElement)(dashboard.Children
                .Cast<UIElement>()
                .Where(ui => ui is FrameworkElement f1 && f1.Tag != null && (int)f1.Tag == tag && f1.Name == name)
                .FirstOrDefault()
                );
        }

        /// <summary>
        /// Kompletní aktualizace zařízení v dashboardu.
        /// </summary>
        public static void RefreshDashboard()
        {
            // Removes every row definition after the header; for example, with four definitions,
            // RemoveRange(1, 3) leaves only row 0.
            dashboard.RowDefinitions.RemoveRange(HeaderRowCount, dashboard.RowDefinitions.Count - HeaderRowCount);

            // z kolekce dashboard.Children jsou smazány právě používané prvky
            for (int i = dashboard.Children.Count - 1; i >= 0; i--)
            {
                // Only tagged elements, meaning the device-row controls, are removed. The loop
                // runs backwards so RemoveAt does not shift elements not yet visited.
                if (dashboard.Children[i] is FrameworkElement fe && fe.Tag != null)
                {
                    dashboard.Children.RemoveAt(i);
                }
            }

            // Rebuilds the rows from the current database contents through the same path as the
            // initial load.
            FillData();
        }
        #region == Event handlery ==

        // edit device click
        private static void EditOnClick(object sender, RoutedEventArgs e)
        {
            // Modal and owned by the main window, so the dashboard waits until editing ends.
            new DeviceWindow(DeviceDatabase.GetDeviceByID((int)(((Button)sender).Tag))) { Owner = mainWindow }.ShowDialog();
        }

        // delete device click
        private static void DeleteOnClick(object sender, RoutedEventArgs e)
        {
            // Only Yes deletes; No, Cancel or closing the dialog leave everything unchanged.
            if (MessageBox.Show("Opravdu chcete odstranit zařízení?", "ODSTRANIT", MessageBoxButton.YesNoCancel, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Among the row's controls, the name TextBlock in column 0 is the first TextBlock
                // with this id in Children, ahead of the working-point TextBlock, so its index
                // starts the row's twelve contiguous controls. The RowDefinition itself stays
                // until RefreshDashboard.
                var removeDevice = DeviceDatabase.GetDeviceByID((int)(((Button)sender).Tag));

                // odstraňování UI elementů v řadě - konkrétně to je RowUIElementCount elementů
                // následující LINQ používá jako prvotní kritérium Type==TextBlock a následně Tag device Id
                dashboard.Children.RemoveRange(dashboard.Children.IndexOf(
                        dashboard.Children
                        .Cast<UIElement>()
                        .Where(ui => ui is TextBlock field && field.Tag != null && (int)field.Tag == removeDevice.Id)
                        .FirstOrDefault()
                    ), RowUIElementCount);

                // odstranění zařízení z databáze
                DeviceDatabase.Delete(removeDevice.Id);
            }
        }

        // otevře log alarmů zvoleného zařízení
        private static void AlarmLogViewOnClick(object sender, RoutedEventArgs e)
        {
            // Assumes a device with this id exists; a null result would throw on the next line.
            Device device = DeviceDatabase.Devices.Where(d => d.Id == (int)(((Button)sender).Tag)).FirstOrDefault();

            new WebViewer("Alarm Log", $"http://{device.Address}:{device.PortHttp}/alarmlog.htm") { Owner = mainWindow }.ShowDialog();
        }

        // otevře okno nastavení notifikace
        private static void NotificationOnClick(object sender, RoutedEventArgs e)
        {
            // The window gets the Device instance itself, found by the id in the button's Tag.
            new NotificationWindow(DeviceDatabase.Devices.Where(d => d.Id == (int)(((Button)sender).Tag)).FirstOrDefault()) { Owner = mainWindow }.ShowDialog();
        }

        // otevře okno s logem zařízení
        private static void LogViewOnClick(object sender, RoutedEventArgs e)
        {
            // Only the id is passed, so the log window resolves the device on its own.
            new LogViewWindow((int)(((Button)sender).Tag)) { Owner = mainWindow }.ShowDialog();
        }

        // okno detailu
        private static void DetailOnClick(object sender, RoutedEventArgs e)
        {
            // GetDeviceByID is used here, whereas the other handlers search Devices with
            // FirstOrDefault.
            new CustomTextWindow("Detail", DeviceDatabase.GetDeviceByID((int)(((Button)sender).Tag)).ToString()) { Owner = mainWindow }.ShowDialog();
        }

        // tlačítko zobrazující Alarm/Warning
        private static void AlarmViewOnClick(object sender, RoutedEventArgs e)
        {
            Device device = DeviceDatabase.Devices.Where(d => d.Id == (int)(((Button)sender).Tag)).FirstOrDefault();
            // Stays '\0' for any other sender name, and then no alarm matches and the window is
            // empty.
            char alarmType = '\0';
            if (((Button)sender).Name == "warning")
                alarmType = 'W';
            if (((Button)sender).Name == "error")
                alarmType = 'A';

            // aktualizace hlášení alarmu
            StringBuilder sbAlarm = new StringBuilder();
            // Alarms() is queried again at click time, so the list reflects the device's current
            // alarms, not those seen at the last status update.
            foreach (var alarm in device.Alarms().Where(a => a.Type == alarmType))
            {
                sbAlarm.AppendLine(alarm.ToString());
            }

            // Each alarm appears on its own line through AppendLine.
            new CustomTextWindow(Resources.Resources.Dashboard_Label_Alarms, sbAlarm.ToString()) { Owner = mainWindow }.ShowDialog();
        }

        // detail komunikačního statusu
        private static void CommunicationStatusOnClick(object sender, RoutedEventArgs e)
        {
            var device = DeviceDatabase.Devices.Where(d => d.Id == (int)(((Button)sender).Tag)).FirstOrDefault();

            // The text comes from the device's last stored status, not from a fresh query.
            new CustomTextWindow(Resources.Resources.Dashboard_Label_Communication, device.LastStatus.CommunicationStatusDetail()) { Owner = mainWindow }.ShowDialog();
        }

        // zapsání konfigurace a spuštění Java klienta vizualizace
        private static void Java_Load(object sender, RoutedEventArgs e)
        {
            // Any exception from the lookup, the file write or the process start is caught here
            // and shown as one generic error.
            try
            {
                // získání adresy zařízení
                var device = DeviceDatabase.Devices.Where(d => d.Id == (int)(((Button)sender).Tag)).FirstOrDefault();

                // The relative path resolves against the process's current directory, and the file
                // is overwritten on every click. It lies in lib\jar, the working directory given
                // to the Java process below.
                using (StreamWriter sw = File.CreateText("lib\\jar\\webclient_conf.ini"))
                {
                    sw.WriteLine($"URL={device.Protocol}://{device.Address}:{device.PortHttp}");
                    sw.WriteLine("SIZE=30,30,768,440");
                    sw.WriteLine("STARTVISU=PLC_VISU");
                    sw.WriteLine("USEURLCONNECTION=TRUE");
                }

                // A failed Java check only warns; the launch still goes ahead.
                if (!Common.VerifyJavaInstallation(out string libraryToCheck))
                {
                    MessageBox.Show("Vizualizace vyžaduje doplněk Java Runtime Environment (JRE). Tento doplněk se nepodařilo detekovat - vizualizace zřejmě nebude korektně fungovat. Chybějící doplněk lze stáhnout na webové stránce www.java.com. ", "UPOZORNĚNÍ", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                // The classpath entries are separated by ';' and resolved relative to
                // WorkingDirectory. If the java executable cannot be started, Process.Start throws
                // and the catch below reports it.
                Process.Start(new ProcessStartInfo("java", "-classpath .;rt.jar;minml.jar;webvisu.jar webvisu.WebVisuFrame")
                {
                    WorkingDirectory = "lib\\jar",
                    WindowStyle = ProcessWindowStyle.Minimized
                });
            }
            catch (Exception)
            {
                // The exception is not shown or logged, only this fixed message.
                MessageBox.Show("Při inicializaci vizualizace došlo chybě.", "CHYBA", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion



    }
}
