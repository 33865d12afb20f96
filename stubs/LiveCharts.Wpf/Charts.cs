// Stand-in for the LiveCharts.Wpf chart library, which no registry serves here. It holds what
// VisualisationWindow gives a chart (its series, the axis labels, the legend position) and draws
// nothing: the chart is a renderer and is not rebuilt.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using LiveCharts.Wpf;

namespace LiveCharts
{
    /// <summary>
    /// Series of a chart.
    /// </summary>
    public class SeriesCollection : ObservableCollection<LineSeries>
    {
    }

    /// <summary>
    /// Values of one series, one for each axis label.
    /// </summary>
    public class ChartValues<T> : List<T>
    {
    }
}

namespace LiveCharts.Wpf
{
    public enum LegendLocation
    {
        Right
    }

    public class LineSeries
    {
        public string Title { get; set; }
        public IList Values { get; set; }
    }

    public class Axis : FrameworkElement
    {
        public static readonly DependencyProperty LabelsProperty =
            DependencyProperty.Register(nameof(Labels), typeof(IList<string>), typeof(Axis));

        public IList<string> Labels
        {
            get { return (IList<string>)GetValue(LabelsProperty); }
            set { SetValue(LabelsProperty, value); }
        }
    }

    public class CartesianChart : Control
    {
        public static readonly DependencyProperty SeriesProperty =
            DependencyProperty.Register(nameof(Series), typeof(SeriesCollection), typeof(CartesianChart));

        public SeriesCollection Series
        {
            get { return (SeriesCollection)GetValue(SeriesProperty); }
            set { SetValue(SeriesProperty, value); }
        }

        public LegendLocation LegendLocation { get; set; }

        public ObservableCollection<Axis> AxisX { get; } = new ObservableCollection<Axis>();

        public CartesianChart()
        {
            // The axes join the chart's logical tree, so their bindings see the chart's DataContext.
            AxisX.CollectionChanged += (sender, e) =>
            {
                foreach (Axis axis in e.NewItems)
                {
                    AddLogicalChild(axis);
                }
            };
        }
    }
}
