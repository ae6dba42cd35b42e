/*
 * Declares a chart wrapper exposing an OxyPlot PlotModel, with AddChartData and Clear.
 */
using VELLATIA.Models;
using OxyPlot;

namespace VELLATIA.BL.Interfaces
{
    public interface IOxyPlotChart
    {
        PlotModel PlotModel { get; }

        void AddChartData(ChartData chartData);

        void Clear();
    }
}
