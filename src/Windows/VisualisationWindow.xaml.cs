/*
 * Lets the user plot numeric variables from a device's time-stamped status files as line series
 * and export the chart to a PDF. The constructor collects every variable name typed Double or
 * Int32 in any non-null file and adds one checkbox per name. It then binds the window to itself,
 * so the chart reads SeriesCollection and Labels. Checking a box builds a series with one point
 * per file in timestamp order, and unchecking removes the series with that title. Export renders
 * the chart to a PNG in a relative tmp folder, builds an A5 landscape PDF around that image, and
 * opens it through the shell.
 */
using Gehtsoft.PDFFlow.Builder;
using Gehtsoft.PDFFlow.Models.Enumerations;
using Gehtsoft.PDFFlow.Models.Shared;
using LiveCharts;
using LiveCharts.Wpf;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using HVisuPro.Logic.Domain;

namespace HVisuPro.Windows
{
    /// <summary>
    /// Interaction logic for VisualisationWindow.xaml
    /// </summary>
    public partial class VisualisationWindow : Window
    {
        /// <summary>
        /// Bound through DataContext and holds one LineSeries per checked variable, each titled
        /// with the variable name.
        /// </summary>
        public SeriesCollection SeriesCollection { get; set; }
        /// <summary>
        /// These X-axis labels are the status file timestamps in ascending order, index-aligned
        /// with every series' values.
        /// </summary>
        public string[] Labels { get; set; }

        private int _deviceID;
        /// <summary>
        /// Keyed by timestamp; values may be null, and the readers below either skip those entries
        /// or plot them as NaN.
        /// </summary>
        private Dictionary<DateTime, StatusFile> _statusFiles;
        private string[] _availableVariables;

        private List<string> addedVariableCatalog = new List<string>();

        public VisualisationWindow(int deviceID, Dictionary<DateTime, StatusFile> statusFiles)
        {
            this._deviceID = deviceID;
            this._statusFiles = statusFiles;

            // Must run before WriteAvailableVariables, which reads _availableVariables;
            // InitializeComponent must also run first so AvailableVariablesGrid exists.
            InitializeVariables();
            InitializeComponent();

            WriteAvailableVariables();

            SeriesCollection = new SeriesCollection();
            Labels = _statusFiles.OrderBy(sf => sf.Key).Select(sf => sf.Key.ToString()).ToArray();
            this.DataContext = this;
        }

        private void BuildChartSeries(string variableName)
        {
            var values = new ChartValues<double>();

            // Sorting by key keeps each point at the same index as its label. For example, three
            // files where only the second holds the variable give NaN, v, NaN.
            foreach (var sf in _statusFiles.OrderBy(sf => sf.Key))
            {
                if (sf.Value != null && sf.Value.Variables.ContainsKey(variableName))
                {
                    // The value is converted to double, so Int32 variables plot alongside Double
                    // ones.
                    values.Add(Convert.ToDouble(sf.Value.GetValue(variableName)));
                }
                else
                {
                    // A NaN is added instead of skipping the file, so the value count stays equal
                    // to the Labels count.
                    values.Add(double.NaN);
                }
            }

            SeriesCollection.Add(
                new LineSeries()
                {
                    Title = variableName,
                    Values = values
                });
        }

        private void InitializeVariables()
        {
            List<string> availableVariables = new List<string>();

            // Null files are skipped, and names are kept in first-seen order across files, with
            // duplicates dropped by the Contains check.
            foreach (var sf in _statusFiles.Where(sf => sf.Value != null))
            {
                // Only Double and Int32 variables are offered, matching the double conversion in
                // BuildChartSeries.
                foreach (var kvp in sf.Value.Variables.Where(v => v.Value == TypeCode.Double || v.Value == TypeCode.Int32))
                {
                    if (!availableVariables.Contains(kvp.Key))
                    {
                        availableVariables.Add(kvp.Key);
                    }
                }
            }

            this._availableVariables = availableVariables.ToArray();
        }

        private void WriteAvailableVariables()
        {
            foreach (var varLabel in _availableVariables)
            {
                // Each checkbox gets its own Auto-height row; after the add, the new row's index
                // is Count - 1.
                AvailableVariablesGrid.RowDefinitions.Add(new RowDefinition()
                {
                    Height = GridLength.Auto
                });

                // The variable name is stored in Tag, which both check handlers read back to build
                // or find the series.
                CheckBox cb = new CheckBox()
                {
                    Content = varLabel,
                    Margin = new Thickness(10),
                    Tag = varLabel
                };

                cb.Checked += VariableChecked;
                cb.Unchecked += VariableUnChecked;

                Grid.SetRow(cb, AvailableVariablesGrid.RowDefinitions.Count - 1);
                Grid.SetColumn(cb, 0);

                AvailableVariablesGrid.Children.Add(cb);
            }
        }

        private void VariableChecked(object sender, RoutedEventArgs e)
        {
            var cb = sender as CheckBox;
            var variableName = cb.Tag.ToString();

            addedVariableCatalog.Add(variableName);

            BuildChartSeries(variableName);
        }

        private void VariableUnChecked(object sender, RoutedEventArgs e)
        {
            var cb = sender as CheckBox;
            var variableName = cb.Tag.ToString();

            // The series is found by title, which BuildChartSeries set to the variable name.
            SeriesCollection.Remove(SeriesCollection.Where(s => s.Title == variableName).FirstOrDefault());
        }

        private void ExportPDF_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var sfd = new SaveFileDialog();
                sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                sfd.FileName = "HVisuPro_ChartExport";
                sfd.Filter = "Portable Document Format (*.pdf)|*.pdf";

                //get file name from dialog
                if (sfd.ShowDialog() == true)
                {
                    // The PNG must be written first, because CreatePDFFile embeds it from the tmp
                    // path.
                    CreateChartImage();
                    CreatePDFFile(sfd.FileName);

                    // UseShellExecute opens the saved PDF with the system's default handler for
                    // that file type.
                    Process.Start(new ProcessStartInfo(sfd.FileName) { UseShellExecute = true });
                }
            }
            catch (Exception ex)
            {
                // Any failure in the dialog, rendering, PDF build or launch goes to
                // ExceptionHelper instead of escaping the click handler.
                Logic.ExceptionHelper.ProcessException(ex, false);
            }
        }

        private void CreateChartImage()
        {
            // Captures the chart at its current laid-out size; at 96 DPI one pixel equals one
            // device-independent unit.
            var renderTargetBitmap = new RenderTargetBitmap((int)myChart.ActualWidth, (int)myChart.ActualHeight, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);

            renderTargetBitmap.Render(myChart);

            var pngBitmapEncoder = new PngBitmapEncoder();
            pngBitmapEncoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));

            // The tmp folder is resolved against the process's current directory and is created on
            // demand.
            if (!Directory.Exists("tmp"))
            {
                Directory.CreateDirectory("tmp");
            }

            // File.Create overwrites any earlier chart.png, so every export reuses the same path.
            using (Stream fileStream = System.IO.File.Create("tmp\\chart.png"))
            {
                pngBitmapEncoder.Save(fileStream);
            }
        }

        private void CreatePDFFile(string fileName)
        {
            // Half a point, used as the stroke width of the rule under the header title.
            var size = new XUnit(0.5f, MeasurementUnit.Point);

            var builder = DocumentBuilder.New();
            var section = builder
                .AddSection()
                .SetMargins(15.0f)
                .SetSize(PaperSize.A5)
                .SetOrientation(PageOrientation.Landscape)
                .SetNumerationStyle(NumerationStyle.Digits);

            var header = section.AddHeaderToBothPages(80);

            // The title is the device name plus the earliest and latest status timestamps, so
            // First and Last need at least one status file.
            header
                .AddParagraph(
                    Logic.DeviceDatabase.GetDeviceByID(_deviceID).Name + ", " +
                    _statusFiles.OrderBy(sf => sf.Key).First().Key.ToString() + " - " + _statusFiles.OrderBy(sf => sf.Key).Last().Key.ToString(),
                    false)
                .SetFontSize(16)
                .ToArea()
                .AddLine().SetWidth(size).SetStroke(Stroke.Solid)
                .ToArea()
                .AddParagraph("Export z aplikace H-Visu Pro | Ukázková firma s.r.o | www.firma.example", false)
                .ToArea();

            // The chart image is scaled to the section's available width.
            section
                .AddImage("tmp\\chart.png", ScalingMode.FitAvailableWidth)
                .ToDocument();

            builder.Build(fileName);
        }
    }
}
