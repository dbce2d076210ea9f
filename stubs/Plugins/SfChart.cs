// Stand-in for the Syncfusion.SfChart.XForms package (a paid chart control): a plain view that
// shows the chart as text. It lists the title and, for each point of each series, the X value
// with its Y value and its share of the series total, read from ItemsSource through
// XBindingPath and YBindingPath.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public enum LabelContent { Percentage }
    public enum CircularSeriesDataMarkerPosition { Inside }
    public enum ChartColorPalette { Custom }
    public enum LegendPlacement { Bottom }
    public enum ChartOrientation { Horizontal }

    public class ChartTitle : Label { }

    public class ChartLegendLabelStyle
    {
        public Color TextColor { get; set; }
    }

    public class ChartLegend
    {
        public ChartLegendLabelStyle LabelStyle { get; } = new ChartLegendLabelStyle();
        public LegendPlacement DockPosition { get; set; }
        public ChartOrientation Orientation { get; set; }
    }

    public class ChartDataMarker
    {
        public LabelContent LabelContent { get; set; }
    }

    public class ChartColorModel
    {
        public ChartColorPalette Palette { get; set; }
        public List<Color> CustomBrushes { get; set; }
    }

    public class DoughnutSeries
    {
        public IEnumerable ItemsSource { get; set; }
        public string XBindingPath { get; set; }
        public string YBindingPath { get; set; }
        /// <summary>
        /// ExplodeAll and the animation, label, tooltip, stroke and colour settings below are only
        /// stored. The text lines ignore them, while SfChart draws the doughnut with them.
        /// </summary>
        public bool ExplodeAll { get; set; }
        public bool EnableAnimation { get; set; }
        public double AnimationDuration { get; set; }
        public bool EnableSmartLabels { get; set; }
        public ChartDataMarker DataMarker { get; set; }
        public CircularSeriesDataMarkerPosition DataMarkerPosition { get; set; }
        public bool EnableTooltip { get; set; }
        public Color StrokeColor { get; set; }
        public double StrokeWidth { get; set; }
        public ChartColorModel ColorModel { get; } = new ChartColorModel();

        internal IEnumerable<string> PointTexts()
        {
            var items = (ItemsSource ?? new object[0]).Cast<object>().ToList();
            var values = items.Select(i => System.Convert.ToDouble(Read(i, YBindingPath))).ToList();
            double total = values.Sum();
            for (int i = 0; i < items.Count; i++)
                yield return Read(items[i], XBindingPath) + ": " + values[i] + " (" + (total > 0 ? values[i] * 100 / total : 0).ToString("0.#") + "%)";
        }

        static object Read(object item, string path) => item.GetType().GetProperty(path).GetValue(item);
    }

    public class SfChart : ContentView
    {
        readonly StackLayout lines = new StackLayout();

        public SfChart()
        {
            lines.Children.Add(Title);
            Content = lines;
            Series.CollectionChanged += (sender, e) =>
            {
                // Clear takes every point off, leaving the title.
                if (e.NewItems == null)
                {
                    while (lines.Children.Count > 1)
                        lines.Children.RemoveAt(1);
                    return;
                }
                // Points are read once, when a series is added. A later change to its ItemsSource
                // or its items leaves the lines as they were, while SfChart follows such changes.
                foreach (DoughnutSeries series in e.NewItems)
                    foreach (var text in series.PointTexts())
                        lines.Children.Add(new Label { Text = text });
            };
        }

        public ChartTitle Title { get; } = new ChartTitle();
        public ObservableCollection<DoughnutSeries> Series { get; } = new ObservableCollection<DoughnutSeries>();
        public ChartLegend Legend { get; set; }
    }
}
