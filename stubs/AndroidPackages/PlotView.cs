// Stand-in for OxyPlot's Android view (OxyPlot.Xamarin.Android.PlotView): holds its OxyPlot.Core model; nothing is drawn here.
using Android.Content;
using Android.Util;
using OxyPlot;

namespace OxyPlot.Xamarin.Android
{
    public class PlotView : global::Android.Views.View
    {
        public PlotView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public PlotModel Model { get; set; }
    }
}
