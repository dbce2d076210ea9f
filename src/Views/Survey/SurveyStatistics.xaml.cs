/*
 * Shows survey results as a doughnut chart built in OnAppearing from the
 * IList<SurveyStatisticsModel> that the caller sets as the page's BindingContext. Each item
 * becomes a slice labelled by Answer and sized by NumberOfAnswers, with percentage labels, an
 * eight-color custom palette, a title showing the total answers and a legend at the bottom. The
 * chart instance is a field that is reused, and its series list is cleared before each rebuild.
 */
using IxvoVel.Models;
using System.Collections.Generic;
using Syncfusion.SfChart.XForms;
using System.Linq;
using System.Collections;
using IxvoVel.Resx;

namespace IxvoVel.Views.Survey
{
    public partial class SurveyStatistics : Xamarin.Forms.ContentPage
    {
		/// <summary>
		/// Created once per page; OnAppearing reconfigures this same chart every time the page
		/// appears.
		/// </summary>
		SfChart chart = new SfChart();

        public SurveyStatistics()
        {   
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            Title = AppResources.lblSurveyStatistics;

            // The BindingContext must be set to an IList<SurveyStatisticsModel> before the page
            // appears, or this cast throws.
            var data = (IList<SurveyStatisticsModel>)BindingContext;

			// These colors are applied to the slices in order through the Custom palette set on
			// the series below.
			List<Xamarin.Forms.Color> ColorPalette = new List<Xamarin.Forms.Color>()
			{
				Xamarin.Forms.Color.FromRgb(51, 122, 183),
				Xamarin.Forms.Color.FromRgb(91, 192, 222),
				Xamarin.Forms.Color.FromRgb(92, 184, 92),
				Xamarin.Forms.Color.FromRgb(216, 228, 4),
				Xamarin.Forms.Color.FromHex("#EA6A2A"),
				Xamarin.Forms.Color.FromHex("#F17CB0"),
				Xamarin.Forms.Color.FromHex("#B2912F"),
				Xamarin.Forms.Color.FromHex("#B276B2")
			};

			var doughnutSeries = new DoughnutSeries();
			doughnutSeries.ItemsSource = data;
			doughnutSeries.XBindingPath = "Answer"; 
			doughnutSeries.YBindingPath = "NumberOfAnswers";
			doughnutSeries.ExplodeAll = false;
			doughnutSeries.EnableAnimation = true;

			doughnutSeries.AnimationDuration = 0.8; 
			doughnutSeries.EnableSmartLabels = true; 

			doughnutSeries.DataMarker = new ChartDataMarker(); 
			// Each slice shows its share of the summed NumberOfAnswers, e.g. 3 answers out of 12
			// in total shows 25%.
			doughnutSeries.DataMarker.LabelContent = LabelContent.Percentage; 

			doughnutSeries.DataMarkerPosition = CircularSeriesDataMarkerPosition.Inside; 
			doughnutSeries.EnableTooltip = true; 
			doughnutSeries.StrokeColor = Xamarin.Forms.Color.FromHex("#5C6370"); 
			doughnutSeries.StrokeWidth = 1; 
			doughnutSeries.ColorModel.Palette = ChartColorPalette.Custom; 
			doughnutSeries.ColorModel.CustomBrushes = ColorPalette; 

			// Clearing first keeps repeated appearances from adding a second doughnut series to
			// the reused chart.
			chart.Series.Clear();
			chart.Series.Add(doughnutSeries);
			chart.BackgroundColor = Xamarin.Forms.Color.FromHex("#BECFDB");

			// The total is read from the first item only, so every item is expected to carry the
			// same TotalAnswers; an empty list shows 0.
			chart.Title.Text = AppResources.lblTotalAnswers + ": " + (data.FirstOrDefault()?.TotalAnswers ?? 0).ToString();
			chart.HorizontalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand;
			chart.VerticalOptions = Xamarin.Forms.LayoutOptions.StartAndExpand;

			//Initialize the legend 
			chart.Legend = new ChartLegend();
			chart.Legend.LabelStyle.TextColor = Xamarin.Forms.Color.Black;
			// The legend sits below the chart and lists the Answer labels horizontally.
			chart.Legend.DockPosition = LegendPlacement.Bottom;
			chart.Legend.Orientation = ChartOrientation.Horizontal;

			Content = chart;
        }
    }
}
