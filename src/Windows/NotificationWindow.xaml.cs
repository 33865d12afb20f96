/*
 * Edits the notification rules (EventDefinition records in LiteDB) of one device as rows of a
 * grid. The constructor loads the latest status file, builds the variable list, loads the
 * operators and adds one row per stored definition. The order matters because InitializeVariables
 * reads _currentStatusFile and FillRow reads systemOperators. Every control in a row carries the
 * row index in Tag and is found again by name through WPFHelper, and the controls a row gets
 * depend on the TypeCode of its variable. Saving validates every row, then inserts or updates each
 * one, then deletes the queued IDs, and finally rebuilds the grid from the database.
 */
using HVisuPro.Logic;
using HVisuPro.Logic.Domain;
using LiteDB;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace HVisuPro.Windows
{
    public class NotificationField
    {
        public string Name { get; set; }
        public int Column { get; set; }
        public Dictionary<UIElement, List<TypeCode>> FieldType { get; set; }
    }

    /// <summary>
    /// Interaction logic for NotificationWindow.xaml
    /// </summary>
    public partial class NotificationWindow : Window
    {
        /// <summary>
        /// Its Id filters the stored definitions and becomes the DeviceId of new ones.
        /// </summary>
        private Device device;
        /// <summary>
        /// Stays null when no status file data was obtained. In that case rows show no current
        /// value and the variable list holds only NewAlarm.
        /// </summary>
        private StatusFile _currentStatusFile;

        /// <summary>
        /// Control names a row can hold. Remove_Click removes all of them, and ClearRow removes all
        /// except variables and remove.
        /// </summary>
        private string[] fields = new string[] {"notificationID", "variables", "equality", "value", "currentValue", "hysteresis", "time", "action", "operators", "description", "remove"};
        /// <summary>
        /// The placeholder "Vyberte..." with TypeCode.Empty is inserted first and the variables
        /// follow in sorted order. The combo boxes show these Keys and treat index 0 as "nothing
        /// chosen".
        /// </summary>
        private Dictionary<string, TypeCode> deviceVariables;
        /// <summary>
        /// The operators combo lists these after a placeholder, so combo index n maps to
        /// systemOperators[n - 1].
        /// </summary>
        private List<SystemOperator> systemOperators;
        /// <summary>
        /// IDs of stored definitions whose rows were removed. They are deleted only during a save
        /// that reaches the delete step, and cleared after it.
        /// </summary>
        private List<int> notificationsToRemove = new List<int>();

        public NotificationWindow(Device device)
        {
            this.device = device;
            InitializeComponent();
            Title = HVisuPro.Resources.Resources.NotificationWindow_Title;

            this.InitializeCurrentStatusFile();
            this.InitializeVariables(device);
            this.InitializeOperators();
            this.InitializeExistingNotifications();

            // The window still opens when the Notification module is off; the user only gets a
            // warning.
            if (!AppSettings.UserSettings.ActiveModules.Contains(HVisuProModul.Notification))
            {
                MessageBox.Show("Pro sprvnou funkci aktivujte tento modul v nastavení aplikace.", "UPOZORNĚNÍ", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void InitializeCurrentStatusFile()
        {
            StatusFileFormat? statusFileFormat;
            string rawData;
            // When no raw data is returned, _currentStatusFile stays null.
            if (StatusFile.GetStatusFileRawData(device, out statusFileFormat, out rawData))
            {
                _currentStatusFile = new StatusFile(statusFileFormat.Value, rawData);
            }
        }

        /// <summary>
        /// The SortedDictionary orders the names. A status variable named NewAlarm would overwrite
        /// the Empty type added first. Example: status variables Temp (Double) and Door (Boolean)
        /// give the list "Vyberte...", Door, NewAlarm, Temp.
        /// </summary>
        private void InitializeVariables(Device device)
        {
            SortedDictionary<string, TypeCode> allVariables = new SortedDictionary<string, TypeCode>();
            allVariables.Add("NewAlarm", TypeCode.Empty);

            // Doplni promenne z posledniho zaznamu
            if (_currentStatusFile != null)
            {
                foreach(var variable in _currentStatusFile.Variables)
                {
                    allVariables[variable.Key] = variable.Value;
                }
            }      

            deviceVariables = new Dictionary<string, TypeCode>();
            deviceVariables["Vyberte..."] = TypeCode.Empty;
            foreach (var variable in allVariables)
            {
                deviceVariables[variable.Key] = variable.Value;
            }
        }

        private void InitializeOperators()
        {
            // Each call opens and disposes its own database connection.
            using (var db = new LiteDatabase(AppSettings.DbConnectionString))
            {
                var collection = db.GetCollection<SystemOperator>("SystemOperator");
                systemOperators = collection.FindAll().ToList();
            }
        }

        private void InitializeExistingNotifications()
        {
            List<EventDefinition> eventDefinitions = new List<EventDefinition>();
            using (var db = new LiteDatabase(AppSettings.DbConnectionString))
            {
                // Include loads the referenced SystemOperator, so FillRow can read
                // SystemOperator.Id when preselecting the operator.
                eventDefinitions = db.GetCollection<EventDefinition>("EventDefinition").Include(x => x.SystemOperator).Find(ed => ed.DeviceId == device.Id).ToList();
            }

            foreach (EventDefinition eventDefinition in eventDefinitions) 
            {
                FillRow(AddRow(eventDefinition), eventDefinition);
            }
        }

        private void AddNotification_Click(object sender, RoutedEventArgs e)
        {
            // The new row holds only the variables combo, showing the placeholder, and the remove
            // button. The other fields appear once a variable is chosen.
            AddRow();
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            // The button Tag holds the row index assigned in AddRow.
            int row = (int)((Button)sender).Tag;

            // Pokud existuje ID pridej do seznamu pro smazani pro DB
            TextBox textBox = (TextBox)WPFHelper.GetElement(NotificationGrid, row, "notificationID");
            // Only rows loaded from the database have the hidden ID box, so a row added in this
            // session just disappears without a database delete.
            if (textBox != null)
            {
                notificationsToRemove.Add(Convert.ToInt32(textBox.Text));
            }

            WPFHelper.RemoveElements(NotificationGrid, fields, row);
        }

        private void SaveNotification_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Validace hodnot
                for (int row = 1; row < NotificationGrid.RowDefinitions.Count(); row++)
                {
                    this.ValidateRow(row);
                }

                // Prepsani hodnot
                for (int row = 1; row < NotificationGrid.RowDefinitions.Count(); row++)
                {
                    this.ProcessRow(row);
                }

                // Smazani pro DB
                using (var db = new LiteDatabase(AppSettings.DbConnectionString))
                {
                    var col = db.GetCollection<EventDefinition>("EventDefinition");

                    // Deletes run after the inserts and updates. The queue is cleared only when
                    // everything before it succeeded.
                    notificationsToRemove.ForEach(n => col.Delete(n));
                    notificationsToRemove.Clear();
                }
            }
            catch (Exception ex)
            { 
                // On any exception the message is shown, and the grid is not reloaded, so the
                // queued removals are kept for the next save.
                MessageBox.Show(ex.Message, "CHYBA", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Rebuilding from the database gives newly inserted rows their hidden ID and renumbers
            // the rows.
            Reload();

            DeviceDashboard.UpdateNotificationButton(device);
            MessageBox.Show("Zm\u011Bny byli \u00FAsp\u011B\u0161n\u011B ulo\u017Eeny", "\u00DASP\u011ACH", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void VariablesComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;
            int selectedIndex = comboBox.SelectedIndex;
            // The row is cleared for every new selection. The hidden notificationID is among the
            // removed names, so a loaded row whose variable changes is later saved through the
            // insert branch of ProcessRow.
            string variableName = comboBox.SelectedValue.ToString();
            int row = (int)comboBox.Tag;

            // Clear current row
            ClearRow(row);

            // Fill with empty values
            if (selectedIndex != 0)
            {
                FillRow(row, new EventDefinition(device.Id, variableName, deviceVariables[variableName]));
            }
        }

        private int AddRow(EventDefinition eventDefinition = null)
        {
            // Vytvoreni noveho radku
            NotificationGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The new row's index is the last RowDefinition. Every control gets it as Tag so the
            // handlers can find their row.
            int row = NotificationGrid.RowDefinitions.Count - 1;

            // Skryte ID
            if (eventDefinition != null)
            {
                var hiddenNotificationIdTextBox = new TextBox()
                {
                    Name = "notificationID",
                    Text = eventDefinition.Id.ToString(),
                    Visibility = Visibility.Hidden,
                    Tag = row
                };
                WPFHelper.RegisterElementToGrid(NotificationGrid, row, 0, hiddenNotificationIdTextBox);
            }

            // Vyber promennych a doplneni pripadnych
            var comboBox = new ComboBox()
            {
                Name = "variables",
                ItemsSource = deviceVariables.Keys,
                Tag = row,
                Margin = new Thickness(1)
            };
            // A stored variable missing from the current list leaves the placeholder selected, and
            // ValidateRow then rejects the row until a variable is chosen.
            if (eventDefinition != null && deviceVariables.ContainsKey(eventDefinition.VariableName))
            {
                comboBox.SelectedItem = eventDefinition.VariableName;
            } else
            {
                comboBox.SelectedIndex = 0;
            }
            // The handler is attached after the initial selection, so loading a row does not fire
            // ClearRow and FillRow.
            comboBox.SelectionChanged += VariablesComboBox_SelectionChanged;
            WPFHelper.RegisterElementToGrid(NotificationGrid, row, 0, comboBox);

            // Button Odstranit
            var removeButton = new Button()
            {
                Name = "remove",
                Content = "Odstranit",
                Margin = new Thickness(1),
                Tag = row
            };
            removeButton.Click += Remove_Click;
            WPFHelper.RegisterElementToGrid(NotificationGrid, row, 9, removeButton);

            return row;
        }

        private void ClearRow(int rowNumber)
        {
            // Keeps the variables combo and the remove button so the user can choose another
            // variable or delete the row.
            WPFHelper.RemoveElements(NotificationGrid, fields.Where(f => f != "variables" && f != "remove").ToArray(), rowNumber);
        }

        /// <summary>
        /// Builds the fields that fit the variable type. Double gives equality, value, the current
        /// value when known, hysteresis, time, action, operators and description. Boolean gets the
        /// same except hysteresis. Empty (NewAlarm) gets only time, action, operators and
        /// description.
        /// </summary>
        private void FillRow(int row, EventDefinition eventDefinition)
        {
            // Hodnota
            if (new TypeCode[] { TypeCode.String, TypeCode.Int32, TypeCode.Double, TypeCode.Boolean, TypeCode.DateTime }.Contains(eventDefinition.VariableDataType))
            {

                // Porovnani
                var equalityDropDown = new ComboBox()
                {
                    Name = "equality",
                    Tag = row,
                    ItemsSource = StatusFile.EqualityOperators.Where(eo => eo.ValidDataType.Contains(eventDefinition.VariableDataType)).Select(eo => eo.Name),
                    SelectedIndex = StatusFile.EqualityOperators.IndexOf(StatusFile.EqualityOperators.Where(eo => eo.ID == eventDefinition.Equality).FirstOrDefault()), // Ke spravnemu radku
                    Margin = new Thickness(1)
                };
                WPFHelper.RegisterElementToGrid(NotificationGrid, row, 1, equalityDropDown);

                var textBox = new TextBox()
                {
                    Name = "value",
                    Tag = row,
                    Margin = new Thickness(1),
                    Text = eventDefinition.Value.ToString()
                };
                WPFHelper.RegisterElementToGrid(NotificationGrid, row, 2, textBox);

                // Pripoji aktualni hodnotu jeslti je to ten aparat
                if (_currentStatusFile != null && _currentStatusFile.GetValue(eventDefinition.VariableName) != null)
                {
                    var currentValueTextBox = new TextBox()
                    {
                        Name = "currentValue",
                        Tag = row,
                        Margin = new Thickness(1),
                        Text = _currentStatusFile.GetValue(eventDefinition.VariableName).ToString(),
                        IsReadOnly = true,
                        Background = new SolidColorBrush(System.Windows.Media.Colors.Turquoise)
                    };

                    WPFHelper.RegisterElementToGrid(NotificationGrid, row, 3, currentValueTextBox);
                }
            }

            // Hysteresis exists only for numeric types, so ValidateRow and ProcessRow look for it
            // only on Int32 and Double rows.
            if (new TypeCode[] { TypeCode.Int32, TypeCode.Double }.Contains(eventDefinition.VariableDataType))
            {
                // Hystereze
                var hysteresisTextBox = new TextBox()
                {
                    Name = "hysteresis",
                    Text = eventDefinition.Hysteresis.ToString(),
                    Tag = row,
                    Margin = new Thickness(1)
                };
                WPFHelper.RegisterElementToGrid(NotificationGrid, row, 4, hysteresisTextBox);
            }

            // Doba trvani
            var timeTextBox = new TextBox()
            {
                Name = "time",
                Text = eventDefinition.Time.ToString(),
                Tag = row,
                Margin = new Thickness(1)
            };
            WPFHelper.RegisterElementToGrid(NotificationGrid, row, 5, timeTextBox);

            // Akce
            var comboBoxActions = new ComboBox()
            {
                Name = "action",
                Tag = row,
                ItemsSource = new List<string> { "Odeslat e-mail" },
                SelectedIndex = 0,
                Margin = new Thickness(1),
                IsEnabled = false
            };
            WPFHelper.RegisterElementToGrid(NotificationGrid, row, 6, comboBoxActions);

            // Operatori
            var operatorsList = new List<string>() { "Vyberte..." };
            operatorsList.AddRange(systemOperators.Select(so => so.Name));
            var comboBoxOperators = new ComboBox()
            {
                Name = "operators",
                Tag = row,
                ItemsSource = operatorsList,
                Margin = new Thickness(1)
            };
            // The stored operator is matched by Id against the loaded list. Without one, the
            // placeholder at index 0 is selected, which ValidateRow rejects.
            if (eventDefinition.SystemOperator != null)
            {
                comboBoxOperators.SelectedItem = systemOperators.Where(so => so.Id == eventDefinition.SystemOperator.Id).FirstOrDefault().Name;
            } else
            {
                comboBoxOperators.SelectedIndex = 0;
            }
            
            WPFHelper.RegisterElementToGrid(NotificationGrid, row, 7, comboBoxOperators);

            // Popis
            var descriptionTextBox = new TextBox()
            {
                Name = "description",
                Text = eventDefinition.Description,
                Tag = row,
                Margin = new Thickness(1)
            };
            WPFHelper.RegisterElementToGrid(NotificationGrid, row, 8, descriptionTextBox);
        }

        /// <summary>
        /// Reads the row's controls into a definition and then updates it by the hidden ID or
        /// inserts a new one. Types without a value or equality field keep these as null. Callers
        /// run ValidateRow on every row first, so the parses and index lookups here rely on it.
        /// </summary>
        private void ProcessRow(int row)
        {
            ComboBox variablesComboBox = (ComboBox)WPFHelper.GetElement(NotificationGrid, row, "variables");

            if (variablesComboBox != null)
            {
                TextBox idTextBox = (TextBox)WPFHelper.GetElement(NotificationGrid, row, "notificationID");

                string variableName = variablesComboBox.SelectedItem.ToString();
                TypeCode variableType = deviceVariables[variableName];

                object value = null;
                if (new TypeCode[] { TypeCode.String, TypeCode.Int32, TypeCode.Boolean, TypeCode.DateTime }.Contains(variableType))
                {
                    value = ((TextBox)WPFHelper.GetElement(NotificationGrid, row, "value")).Text;
                }
                if (new TypeCode[] { TypeCode.Double }.Contains(variableType))
                {
                    // Double values are stored as text with commas turned into dots, e.g. "21,5"
                    // becomes "21.5", matching the invariant-culture check in ValidateRow.
                    value = ((TextBox)WPFHelper.GetElement(NotificationGrid, row, "value")).Text.Replace(',', '.');
                }

                string equality = null;
                if (new TypeCode[] { TypeCode.String, TypeCode.Int32, TypeCode.Double, TypeCode.Boolean, TypeCode.DateTime }.Contains(variableType))
                {
                    equality = StatusFile.EqualityOperators[((ComboBox)WPFHelper.GetElement(NotificationGrid, row, "equality")).SelectedIndex].ID;
                }

                double? hysteresis = null;
                if (new TypeCode[] { TypeCode.Int32, TypeCode.Double }.Contains(variableType))
                {
                    hysteresis = Convert.ToDouble(((TextBox)WPFHelper.GetElement(NotificationGrid, row, "hysteresis")).Text);
                }

                double time = Convert.ToDouble(((TextBox)WPFHelper.GetElement(NotificationGrid, row, "time")).Text);

                // Subtracts one for the placeholder; ValidateRow has already rejected index 0.
                SystemOperator operatorObj = systemOperators[((ComboBox)WPFHelper.GetElement(NotificationGrid, row, "operators")).SelectedIndex - 1];

                string description = ((TextBox)WPFHelper.GetElement(NotificationGrid, row, "description")).Text;

                // Insert or update
                if (idTextBox != null)
                {
                    using (var db = new LiteDatabase(AppSettings.DbConnectionString))
                    {
                        var col = db.GetCollection<EventDefinition>("EventDefinition");

                        // Only the editable fields are overwritten. The stored variable name and
                        // type are kept.
                        EventDefinition existingEventDefinition = col.FindById(Convert.ToInt32(idTextBox.Text));

                        existingEventDefinition.Value = value;
                        existingEventDefinition.Equality = equality;
                        existingEventDefinition.Hysteresis = hysteresis;
                        existingEventDefinition.Time = time;
                        existingEventDefinition.SystemOperator = operatorObj;
                        existingEventDefinition.Description = description;

                        col.Update(existingEventDefinition);
                    }
                } else
                {
                    // A new definition takes the variable's type from deviceVariables, so it
                    // matches the fields FillRow built for this row.
                    var eventDefinition = new EventDefinition(device.Id, variableName, deviceVariables[variableName]);
                    eventDefinition.Value = value;
                    eventDefinition.Equality = equality;
                    eventDefinition.Hysteresis = hysteresis;
                    eventDefinition.Time = time;
                    eventDefinition.SystemOperator = operatorObj;
                    eventDefinition.Description = description;

                    using (var db = new LiteDatabase(AppSettings.DbConnectionString))
                    {
                        var col = db.GetCollection<EventDefinition>("EventDefinition");
                        col.Insert(eventDefinition);
                    }
                }
            }
        }

        /// <summary>
        /// Throws an Exception whose message names the field and row, and SaveNotification_Click
        /// shows it. Rows without a variables combo are skipped.
        /// </summary>
        private void ValidateRow(int row)
        {
            ComboBox variablesComboBox = (ComboBox)WPFHelper.GetElement(NotificationGrid, row, "variables");

            if (variablesComboBox != null)
            {
                if (variablesComboBox.SelectedIndex == 0)
                {
                    throw new Exception($"Neplatná hodnota v poli Prom\u011Bnná na \u0159\u00E1dku {row}");
                }

                string variableName = variablesComboBox.SelectedItem.ToString();
                TypeCode variableType = deviceVariables[variableName];

                // Only Int32, Double, Boolean and DateTime values are checked, so String and Empty
                // rows skip the value check.
                switch (variableType)
                {
                    case TypeCode.Int32:
                        if (!int.TryParse(((TextBox)WPFHelper.GetElement(NotificationGrid, row, "value")).Text, out int i))
                        {
                            throw new Exception($"Neplatná hodnota v poli Hodnota na \u0159\u00E1dku {row}");
                        }
                        break;
                    case TypeCode.Double:
                        // The comma is replaced before an invariant-culture parse, so both "3,14"
                        // and "3.14" pass.
                        if (!double.TryParse(((TextBox)WPFHelper.GetElement(NotificationGrid, row, "value")).Text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
                        {
                            throw new Exception($"Neplatná hodnota v poli Hodnota na \u0159\u00E1dku {row}");
                        }
                        break;
                    case TypeCode.Boolean:
                        // bool.TryParse ignores case, so "true" and "False" both pass.
                        if (!bool.TryParse(((TextBox)WPFHelper.GetElement(NotificationGrid, row, "value")).Text, out bool b))
                        {
                            throw new Exception($"Neplatná hodnota v poli Hodnota na \u0159\u00E1dku {row}");
                        }
                        break;
                    case TypeCode.DateTime:
                        if (!DateTime.TryParse(((TextBox)WPFHelper.GetElement(NotificationGrid, row, "value")).Text, out DateTime dateTime))
                        {
                            throw new Exception($"Neplatná hodnota v poli Hodnota na \u0159\u00E1dku {row}");
                        }
                        break;
                }

                UIElement hysteresisElement = WPFHelper.GetElement(NotificationGrid, row, "hysteresis");
                if (hysteresisElement != null && !double.TryParse(((TextBox)hysteresisElement).Text, out double d2))
                {
                    throw new Exception($"Neplatná hodnota v poli Hystereze na \u0159\u00E1dku {row}");
                }

                if (!double.TryParse(((TextBox)WPFHelper.GetElement(NotificationGrid, row, "time")).Text, out double d3))
                {
                    throw new Exception($"Neplatná hodnota v poli Doba trvání (min.) na \u0159\u00E1dku {row}");
                }

                // Index 0 is the "Vyberte..." placeholder, which ProcessRow cannot map to an
                // operator.
                if (((ComboBox)WPFHelper.GetElement(NotificationGrid, row, "operators")).SelectedIndex == 0)
                {
                    throw new Exception($"Neplatná hodnota v poli Operátor na \u0159\u00E1dku {row}");
                }
            }
        }

        private void Reload()
        {
            // The grid is emptied first so the stored definitions are not added on top of the
            // existing rows.
            WPFHelper.ClearGrid(NotificationGrid);
            this.InitializeExistingNotifications();
        }
    }
}
