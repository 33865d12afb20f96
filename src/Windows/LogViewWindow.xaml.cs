/*
 * Shows the stored log rows of one device in a grid and lets the user export, visualise, select by
 * time range or delete them. The constructor keeps the device id, then InitializeFields loads the
 * DeviceLogRow collection from LiteDB, keeps that device's rows newest first, binds them to the
 * grid and sets the bounds of the two date pickers. Export, visualisation and delete all act on
 * the grid's current selection and check it with VerifyDataSelection first. Delete writes to the
 * database and then calls InitializeFields again to reload the grid.
 */
using HVisuPro.Logic;
using HVisuPro.Logic.Domain;
using LiteDB;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using static HVisuPro.Logic.AppSettings;

namespace HVisuPro.Windows
{
    /// <summary>
    /// Interaction logic for LogViewWindow.xaml
    /// </summary>
    public partial class LogViewWindow : Window
    {
        #region Constructor

        /// <summary>
        /// Id of the device whose rows are shown; set once in the constructor, used to filter the
        /// loaded rows and passed on to the visualisation window.
        /// </summary>
        private int _deviceID;
        public LogViewWindow(int deviceID)
        {
            _deviceID = deviceID;
            InitializeComponent();

            // Application title
            Title = HVisuPro.Resources.Resources.LogViewWindow_Title;

            // Must follow InitializeComponent, because InitializeFields fills the grid and the
            // date pickers that it creates.
            InitializeFields();

            // The window still opens and shows data when the Log module is not active; the user
            // only gets a warning.
            if (!AppSettings.UserSettings.ActiveModules.Contains(HVisuProModul.Log))
            {
                MessageBox.Show("Pro správnou funkci aktivujte tento modul v nastavení aplikace.", "UPOZORNĚNÍ", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Rebuilds the grid from the database; runs at construction and after a delete, so it also
        /// resets the selection and the date range.
        /// </summary>
        private void InitializeFields()
        {
            // Clearing the source and refreshing drops the old rows, and with them any selection,
            // before the new list is bound.
            LogViewDataGrid.ItemsSource = null;
            LogViewDataGrid.Items.Refresh();

            var data = new List<DeviceLogRow>();
            using (var db = new LiteDB.LiteDatabase(AppSettings.DbConnectionString))
            {
                // The whole collection is read, then filtered in memory by device id and sorted
                // descending by TimeStamp, so the newest row comes first in the grid.
                data = db.GetCollection<DeviceLogRow>("DeviceLogRow")
                         .FindAll()
                         .ToList()
                         .Where(dl => dl.DeviceID == _deviceID)
                         .OrderByDescending(dl => dl.TimeStamp)
                         .ToList();
            }
            LogViewDataGrid.ItemsSource = data;

            // With no rows the pickers keep their earlier bounds and values; otherwise both span
            // the oldest to newest timestamp, e.g. rows from 08:00 to 17:30 give start 08:00 and
            // end 17:30, so an interval selection picks every row.
            if (data != null && data.Count > 0)
            {
                DateTime min = data.Min(dl => dl.TimeStamp);
                DateTime max = data.Max(dl => dl.TimeStamp);
                startDateTime.Minimum = endDateTime.Minimum = min;
                startDateTime.Maximum = endDateTime.Maximum = max;
                startDateTime.Value = min;
                endDateTime.Value = max;
            }
        }

        /// <summary>
        /// Guard shared by export, visualisation and delete: returns true when at least one grid
        /// row is selected, otherwise warns the user and returns false.
        /// </summary>
        private bool VerifyDataSelection()
        {
            if (LogViewDataGrid.SelectedItems.Count > 0)
            {
                return true;
            }
            else
            {
                MessageBox.Show("Výběr dat ke zpracování je prázdný. Nejdříve vyberte data, které si přejete zpracovat.", "CHYBA", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
        }

        #endregion


        #region Export data

        private void ExportCSV_Click(object sender, RoutedEventArgs e)
        {
            if (VerifyDataSelection())
            {
                ExportToFile("csv");
            }
        }

        private void ExportJSON_Click(object sender, RoutedEventArgs e)
        {
            if (VerifyDataSelection())
            {
                ExportToFile("json");
            }
        }

        /// <summary>
        /// Builds the file text from the selected rows and writes it to the path chosen in a save
        /// dialog; the same fileFormat string ("csv" or "json") sets the dialog filter and is
        /// passed to each row's Export.
        /// </summary>
        private void ExportToFile(string fileFormat)
        {
            var sfd = new SaveFileDialog();
            sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            sfd.FileName = "HVisuPro_LogExport";
            // Only the two handled formats set a filter; any other value leaves the dialog without
            // one.
            switch (fileFormat)
            {
                case "csv":
                    sfd.Filter = "Comma-separated values (*.csv)|*.csv";
                    break;

                case "json":
                    sfd.Filter = "JavaScript Object Notation (*.json)|*.json";
                    break;
            }
            
            // ShowDialog returns a nullable bool, so cancelling or closing the dialog skips the
            // export entirely.
            if (sfd.ShowDialog() == true)
            {
                try
                {
                    StringBuilder sb = new StringBuilder();
                    if (fileFormat == "json")
                    {
                        sb.AppendLine("[");
                    }

                    // Only rows of type DeviceLogging are written; other selected rows are
                    // dropped, so the file can hold fewer entries than the selection.
                    var logRows = LogViewDataGrid.SelectedItems.Cast<DeviceLogRow>().Where(dl => dl.LogType == DeviceLogRowType.DeviceLogging).ToList();
                    for (int i = 0; i < logRows.Count; i++)
                    {
                        bool isLast = i == logRows.Count - 1;
                        // For JSON every element but the last gets a trailing comma so the
                        // bracketed list stays valid; three rows give "[", row1 with ",", row2
                        // with ",", row3, "]", and an empty filtered list gives just the two
                        // brackets.
                        sb.AppendLine(logRows[i].Export(fileFormat) + (fileFormat == "json" && !isLast ? "," : string.Empty));
                    }
                    
                    if (fileFormat == "json")
                    {
                        sb.AppendLine("]");
                    }

                    File.WriteAllText(sfd.FileName, sb.ToString());

                    MessageBox.Show("Export proběhl úspěšně.", "ÚSPĚCH", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    // A failure while building or writing the file goes to ExceptionHelper, and
                    // the success message is not shown.
                    ExceptionHelper.ProcessException(ex, false);
                }
            }
        }
        #endregion


        #region Visualise data
        /// <summary>
        /// Checks the Visualization licence before the selection, then builds a
        /// timestamp-to-status-file map from the selected rows and opens VisualisationWindow
        /// modally with it.
        /// </summary>
        private void Visualisation_Click(object sender, RoutedEventArgs e)
        {
            if (AppSettings.License.AvailableModules.Contains(HVisuProModul.Visualization))
            {
                if (VerifyDataSelection())
                {
                    // Keyed by timestamp: of two selected rows with the same TimeStamp, the one with
                    // a status file is kept.
                    var log = new Dictionary<DateTime, StatusFile>();
                    foreach (DeviceLogRow logRow in LogViewDataGrid.SelectedItems)
                    {
                        StatusFile statusFile = null;
                        if (logRow.StatusFileContent != null)
                        {
                            statusFile = new StatusFile(logRow.StatusFileFormat, logRow.StatusFileContent);
                        }
                        // A row without content stores null only when nothing is stored for that
                        // timestamp yet; GetValueOrDefault carries an earlier non-null entry
                        // forward instead of overwriting it.
                        log[logRow.TimeStamp] = statusFile ?? log.GetValueOrDefault(logRow.TimeStamp);
                    }

                    var visWindow = new VisualisationWindow(_deviceID, log) { Owner = this };
                    visWindow.ShowDialog();
                }
            }
            else
            {
                MessageBox.Show("Nebyla nalezena platná licence pro modul Vizualizace. Pro získání této licence kontaktujte výrobce.", "CHYBA", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion


        #region Context menu


        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            LogViewDataGrid.SelectAll();
        }

        private void Deselect_Click(object sender, RoutedEventArgs e)
        {
            LogViewDataGrid.UnselectAll();
        }

        /// <summary>
        /// Replaces the current selection with every grid row whose TimeStamp lies between the two
        /// picker values, both ends included, so a row exactly at the start or end time is
        /// selected.
        /// </summary>
        private void SelectDateTimeInterval_Click(object sender, RoutedEventArgs e)
        {
            if (startDateTime != null && endDateTime != null)
            {
                LogViewDataGrid.UnselectAll();
                foreach (DeviceLogRow row in LogViewDataGrid.Items)
                {
                    if (startDateTime.Value <= row.TimeStamp && row.TimeStamp <= endDateTime.Value)
                    {
                        LogViewDataGrid.SelectedItems.Add(row);
                    }
                }
                // Brings the first selected row into view; when nothing matched, SelectedItem is
                // null and there is nothing to show.
                if (LogViewDataGrid.SelectedItem != null)
                {
                    LogViewDataGrid.ScrollIntoView(LogViewDataGrid.SelectedItem);
                }
            }
            else
            {
                MessageBox.Show("Neplatný časový úsek.", "CHYBA", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Deletes the selected rows from the database only after Yes; No and Cancel both leave the
        /// data and the grid as they are.
        /// </summary>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (VerifyDataSelection())
            {
                MessageBoxResult answer = MessageBox.Show("Opravdu chcete odstranit zvolený výběr dat?",
                    "ODSTRANIT", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (answer == MessageBoxResult.Yes)
                {
                    // Stored rows are matched by Id against the copied selection, so only the
                    // records behind the selected grid rows are removed.
                    var selectedRows = LogViewDataGrid.SelectedItems.Cast<DeviceLogRow>().ToList();
                    using (var db = new LiteDB.LiteDatabase(AppSettings.DbConnectionString))
                    {
                        db.GetCollection<DeviceLogRow>("DeviceLogRow")
                          .DeleteMany(dl => selectedRows.Select(d => d.Id).Contains(dl.Id));
                    }
                    // Reloads so the deleted rows leave the grid and the picker range fits the
                    // remaining rows.
                    InitializeFields();
                }
            }
        }

        #endregion
    }
}
