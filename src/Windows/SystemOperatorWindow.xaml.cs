/*
 * Lets the user edit the system operators stored in the LiteDB collection "SystemOperator" through
 * a grid whose rows each hold a hidden id box, a name box, an email box and a delete button. The
 * constructor loads the operators and adds one row for each, and Add appends a row with id 0.
 * Delete only empties a row and queues its id, and nothing reaches the database until Save. Save
 * validates every filled row, inserts or updates each one, deletes the queued ids and rebuilds the
 * grid from the database. Rows are found by grid row index plus element name through WPFHelper.
 */
using HVisuPro.Logic;
using HVisuPro.Logic.Domain;
using HVisuPro.Resources;
using LiteDB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace HVisuPro.Windows
{
    /// <summary>
    /// Okno pro editaci systémových operátorů
    /// </summary>
    public partial class SystemOperatorWindow : Window
    {
        /// <summary>
        /// ID systémových operátorů, které je nutné smazat
        /// </summary>
        private List<int> toDelete = new List<int>();

        /// <summary>
        /// Operators as last read from the database. The list is replaced on each reload and is
        /// only used to build the grid rows.
        /// </summary>
        private List<SystemOperator> systemOperators;

        /// <summary>
        /// Konstruktor okna <see cref="SystemOperatorWindow"/>
        /// </summary>
        public SystemOperatorWindow()
        {
            InitializeComponent();
            Title = HVisuPro.Resources.Resources.SystemOperatorWindow_Title;

            InitializeSystemOperators();
            InitializeGrid();
        }

        /// <summary>
        /// Inicializace systémových operátorů
        /// </summary>
        private void InitializeSystemOperators()
        {
            // Each database access opens its own LiteDatabase on AppSettings.DbConnectionString
            // and disposes it when the using block ends.
            using (LiteDatabase db = new LiteDatabase(AppSettings.DbConnectionString))
            {
                systemOperators = db.GetCollection<SystemOperator>("SystemOperator").FindAll().ToList();
            }
        }

        /// <summary>
        /// Inicializace systémových operátorů v grid
        /// </summary>
        private void InitializeGrid()
        {
            systemOperators.ForEach(x => AddGridRow(x));
        }

        /// <summary>
        /// Vloží systémového operátora do grid
        /// </summary>
        /// <param name="systemOperator">Systémový operátor</param>
        private void AddGridRow(SystemOperator systemOperator)
        {
            systemOperatorsGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            // Index of the row just added: with 3 row definitions already present, the new row is
            // 3. Every element of the row stores it in Tag, so Delete_Click can find the row's
            // other elements.
            int lastIndex = systemOperatorsGrid.RowDefinitions.Count - 1; //nový řádek

            // The hidden id box carries the database id, and 0 marks an operator not yet saved. It
            // shares column 0 with the name box, which covers it.
            TextBox id = new TextBox() 
            { 
                Name = "id", 
                Text = systemOperator.Id.ToString(),
                Visibility = Visibility.Hidden,
                Tag = lastIndex
            };
            WPFHelper.RegisterElementToGrid(systemOperatorsGrid, lastIndex, 0, id);

            TextBox name = new TextBox()
            {
                Name = "name",
                Text = systemOperator.Name,
                Margin = new Thickness(1),
                Tag = lastIndex
            };
            WPFHelper.RegisterElementToGrid(systemOperatorsGrid, lastIndex, 0, name);

            TextBox email = new TextBox()
            {
                Name = "email",
                Text = systemOperator.Email,
                Margin = new Thickness(1),
                Tag = lastIndex
            };
            WPFHelper.RegisterElementToGrid(systemOperatorsGrid, lastIndex, 1, email);

            Button delete = new Button()
            {
                Name = "delete",
                Content = "Odstranit",
                Margin = new Thickness(1),
                Tag = lastIndex //obsahuje jaký řádek daný button reprezentuje
            };
            delete.Click += Delete_Click;
            WPFHelper.RegisterElementToGrid(systemOperatorsGrid, lastIndex, 2, delete);
        }

        /// <summary>
        /// Událost Delete Click
        /// </summary>
        /// <param name="sender">Objekt vyvolávající událost</param>
        /// <param name="e">Data události</param>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            int gridRow = (int)((Button)sender).Tag;
            // A null result means the row has already been emptied by an earlier delete, so only
            // the element removal runs.
            TextBox id = (TextBox)WPFHelper.GetElement(systemOperatorsGrid, gridRow, "id");
            if(id != null)
            {
                List<EventDefinition> eventDefs = null;
                using (LiteDatabase db = new LiteDatabase(AppSettings.DbConnectionString))
                {
                    eventDefs = db.GetCollection<EventDefinition>("EventDefinition").Find(ed => ed.SystemOperator.Id == Convert.ToInt32(id.Text)).ToList();
                }
                // An operator referenced by any event definition is not deleted, and its row stays
                // in the grid.
                if(eventDefs.Count != 0)
                {
                    MessageBox.Show("Nelze provést odstranění. Zvolený operátor je již navázán na existující notifikace. ", 
                        "UPOZORNĚNÍ", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                toDelete.Add(Convert.ToInt32(id.Text));
            }
            // Only the row's elements are removed. The row definition stays, so other rows keep
            // their indexes and Tags, and Save skips this row because it no longer has an id box.
            WPFHelper.RemoveElements(systemOperatorsGrid, new string[] { "id", "name", "email", "delete" }, gridRow);
        }

        /// <summary>
        /// Událost tlačítka Add
        /// </summary>
        /// <param name="sender">Objekt vyvolávající událost</param>
        /// <param name="e">Data události</param>
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // The row is built from an operator that has never been stored, and SaveGridRow
            // inserts it on the next Save.
            AddGridRow(new SystemOperator());
        }

        /// <summary>
        /// Uložení provedených změn
        /// </summary>
        /// <param name="sender">Objekt vyvolávající událost</param>
        /// <param name="e">Data události</param>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Every filled row is validated before any row is written, so one invalid row
                // stops the save with nothing written. The loops start at row 1, so row 0 is never
                // read.
                for(int i = 1; i < systemOperatorsGrid.RowDefinitions.Count; i++)
                {
                    if (WPFHelper.GetElement(systemOperatorsGrid, i, "id") != null)
                    {
                        ValidateGridRow(i);
                    }
                }

                // Each row is written through its own database connection. If one row fails, the
                // rows saved before it stay written, and the queued deletions neither run nor get
                // cleared.
                for (int i = 1; i < systemOperatorsGrid.RowDefinitions.Count; i++)
                {
                    if (WPFHelper.GetElement(systemOperatorsGrid, i, "id") != null)
                    {
                        SaveGridRow(i);
                    }
                }

                using (LiteDatabase db = new LiteDatabase(AppSettings.DbConnectionString))
                {
                    // Queued deletions run after inserts and updates, once.
                    toDelete.ForEach(so => db.GetCollection<SystemOperator>("SystemOperator").Delete(so));
                    toDelete.Clear();
                }              
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "CHYBA", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            // Reloading puts the database ids of inserted rows into their id boxes, so a second
            // Save updates them instead of inserting them again.
            ReloadGrid();
            MessageBox.Show("Úspěšně uloženo.", "ÚSPĚCH", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Otestuje zda data v řádku jsou platné
        /// </summary>
        /// <param name="rowNumber">Číslo řádku</param>
        private void ValidateGridRow(int rowNumber)
        {
            TextBox name = (TextBox)WPFHelper.GetElement(systemOperatorsGrid, rowNumber, "name");
            TextBox email = (TextBox)WPFHelper.GetElement(systemOperatorsGrid, rowNumber, "email");
            if(name == null || string.IsNullOrWhiteSpace(name.Text))
            {
                // The number shown is the grid row index, not the position among visible rows:
                // after row 2 is deleted, the next operator is still reported as row 3.
                throw new Exception("Neplatná hodnota v poli Jméno na řádku " + rowNumber.ToString());
            }
            var emailAttr = new System.ComponentModel.DataAnnotations.EmailAddressAttribute();
            // EmailAddressAttribute checks only the text's form, and the blank check runs before
            // it.
            if(email == null || string.IsNullOrWhiteSpace(email.Text) || emailAttr.IsValid(email.Text) == false)
            {
                throw new Exception("Neplatná hodnota v poli E-mail na řádku " + rowNumber.ToString());
            }
        }

        /// <summary>
        /// Uloží data obsažená v řádku
        /// </summary>
        /// <param name="rowNumber">Číslo řádku</param>
        private void SaveGridRow(int rowNumber)
        {
            int id = Convert.ToInt32(((TextBox)WPFHelper.GetElement(systemOperatorsGrid, rowNumber, "id")).Text);

            using (LiteDatabase db = new LiteDatabase(AppSettings.DbConnectionString))
            {
                ILiteCollection<SystemOperator> soCollection = db.GetCollection<SystemOperator>("SystemOperator");
                // Id 0 comes only from rows added by Add_Click and not yet saved.
                if (id == 0) //nový záznam
                {
                    soCollection.Insert(new SystemOperator()
                    {
                        Name = ((TextBox)WPFHelper.GetElement(systemOperatorsGrid, rowNumber, "name")).Text,
                        Email = ((TextBox)WPFHelper.GetElement(systemOperatorsGrid, rowNumber, "email")).Text,
                    });
                }
                else //update
                {
                    // The stored record is read first, so fields not shown in the grid keep their
                    // stored values when the record is updated by id.
                    SystemOperator systemOperator = soCollection.FindById(id);
                    systemOperator.Name = ((TextBox)WPFHelper.GetElement(systemOperatorsGrid, rowNumber, "name")).Text;
                    systemOperator.Email = ((TextBox)WPFHelper.GetElement(systemOperatorsGrid, rowNumber, "email")).Text;
                    soCollection.Update(systemOperator);
                }
            }
        }

        /// <summary>
        /// Metoda znovu načte operátory a přegeneruje grid
        /// </summary>
        private void ReloadGrid()
        {
            WPFHelper.ClearGrid(systemOperatorsGrid);
            InitializeSystemOperators();
            InitializeGrid();
        }
    }
}
