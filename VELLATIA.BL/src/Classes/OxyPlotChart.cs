namespace VELLATIA.BL.Classes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using VELLATIA.Adapters;
    using VELLATIA.BL.Interfaces;
    using static VELLATIA.BL.Static.StaticClasses;
    using VELLATIA.Models;

    using OxyPlot;
    using OxyPlot.Axes;
    using OxyPlot.Series;

    /// <summary>
    /// Responsible for creation and data manipulation for OxyPlot chart
    /// <see cref="https://github.com/oxyplot/oxyplot"/>
    /// </summary>
    public class OxyPlotChart : IOxyPlotChart
    {
        #region Constructors and Destructors

        /// <summary>
        ///   Initializes a new instance of the <see cref="OxyPlotChart" /> class.
        /// </summary>
        public OxyPlotChart(IInstanceFactory instanceFactory)
        {
            this._threadAdapter = instanceFactory.GetThread();

            // Create the plot model
            this.PlotModel = new PlotModel
                                 {
                                     IsLegendVisible = false,
                                     Background = OxyColors.Transparent,
                                     PlotAreaBorderColor = OxyColors.Transparent
                                 };

            // Create and configure x axis
            this._xAxis = new LinearAxis
                              {
                                  Position = AxisPosition.Bottom, 
                                  IsZoomEnabled = false, 
                                  IsPanEnabled = false, 
                                  TickStyle = TickStyle.None, 
                                  TextColor = OxyColors.Transparent, 
                                  AxislineStyle = LineStyle.Solid, 
                                  AxislineColor = OxyColors.Transparent
                              };

            // Create and configure y axis
            this._yAxis = new LinearAxis
                              {
                                  Position = AxisPosition.Right, 
                                  IsZoomEnabled = false, 
                                  IsPanEnabled = false, 
                                  TickStyle = TickStyle.None, 
                                  MajorGridlineStyle = LineStyle.Solid, 
                                  MinorGridlineStyle = LineStyle.Solid, 
                                  AxislineStyle = LineStyle.Solid, 
                                  AxislineColor = OxyColors.Transparent, 
                                  AxislineThickness = 2, 
                                  MajorGridlineColor = OxyColor.FromAColor(60, OxyColors.White), 
                                  MinorGridlineColor = OxyColor.FromAColor(60, OxyColors.White), 
                                  TextColor = OxyColor.FromAColor(185, OxyColors.White), 
                                  TicklineColor = OxyColors.Transparent, 
                                  MajorTickSize = 4, 
                                  LabelFormatter = d => "  " + d, 
                                  FontSize = this.PlotModel.DefaultFontSize + 2
                              };

            // The y axis is added before the x axis. Both are fields, so AddChartData can change
            // their ranges later.
            this.PlotModel.Axes.Clear();
            this.PlotModel.Axes.Add(this._yAxis);
            this.PlotModel.Axes.Add(this._xAxis);

            // Create and configure plot line
            this._chartLine = new AreaSeries
                                  {
                                      InterpolationAlgorithm = InterpolationAlgorithms.CanonicalSpline, 
                                      Color = OxyColor.FromAColor(185, OxyColors.White), 
                                      StrokeThickness = 2, 
                                      Fill = OxyColor.FromAColor(70, OxyColors.White)
                                  };

            this.PlotModel.Series.Add(this._chartLine);
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///   Gets the oxyPlot model for chart visualisation.
        /// </summary>
        public PlotModel PlotModel { get; private set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///   Adds list of new data for chart, and remove old data. Also updates chart visualisation.
        /// </summary>
        public void AddChartData(ChartData chartData)
        {
            try
            {
                // Currently, we are adding first and last point with zero value for nicer view and then new value and zero value again
                // so updating chart we will remove first point (with zero value)
                // then we will move all points -1 to X axis
                // then we will add 0 value point (for last zero value point)
                // and then we will add new value point
                // and 0 value points again to have ... --|-- 0---4---6---5---3---0 ...
                if (chartData.Model.Type != this._currentType)
                {
                    // A different reading type has other units and limits, so the old history is
                    // dropped rather than shifted.
                    this._chartLine.Points.Clear();
                    // On the first call, a type equal to the field's default value skips the
                    // clear, but the series is empty at that point anyway.
                    this._currentType = chartData.Model.Type;
                }

                List<DataPoint> points;

                // With two or fewer points there is no data between the zero end points, so the
                // chart starts fresh. This is always the case on the first call and after a type
                // change or Clear.
                if (this._chartLine.Points.Count > 2)
                {
                    // Drops the leading zero and the trailing zero, keeping the data points and
                    // the newest value. For example, [(18,0),(19,a),(20,b),(21,0)] keeps
                    // [(19,a),(20,b)].
                    points = new List<DataPoint>(this._chartLine.Points.GetRange(1, this._chartLine.Points.Count - 2));
                }
                else
                {
                    points = new List<DataPoint>();
                }

                // Moves every kept point one step left so the new value can take the right edge.
                // Points that reach X below 0 fall outside the x-axis range and are dropped.
                for (var i = 0; i < points.Count; i++)
                {
                    points[i] = new DataPoint(points[i].X - 1, points[i].Y);
                }

                points.RemoveAll(p => p.X < 0);

                // The series is emptied and rebuilt, so the count is 0 from here to the next
                // check.
                this._chartLine.Points.RemoveAll(p => true);

                if (this._chartLine.Points.Count < PointsOnXAxis && points.Count > 0)
                {
                    // The leading zero sits one step left of the oldest data point, so the filled
                    // area slopes down to the baseline.
                    this._chartLine.Points.Add(new DataPoint(points.First(p => true).X - 1, 0));
                }
                else
                {
                    // With no earlier data the leading zero goes at -1. The first call therefore
                    // draws (-1,0), (20,v), (21,0).
                    this._chartLine.Points.Add(new DataPoint(-1, 0));
                }


                foreach (var p in points)
                {
                    this._chartLine.Points.Add(p);
                }

                // The newest reading always sits at X = PointsOnXAxis, the right edge of the
                // visible range.
                this._chartLine.Points.Add(new DataPoint(PointsOnXAxis, chartData.Value));
                // The trailing zero lies just past the visible range, so the fill closes to the
                // baseline off screen.
                this._chartLine.Points.Add(new DataPoint(PointsOnXAxis + 1, 0));

                // Configure axis values
                this._xAxis.Minimum = 0;
                // Fixes the visible window to 0..PointsOnXAxis, so only the last 21 positions are
                // shown.
                this._xAxis.Maximum = PointsOnXAxis;
                // The vertical range follows the limits of the current reading type and is reset
                // on every call.
                this._yAxis.Minimum = chartData.Model.ChartMinValue;
                this._yAxis.Maximum = chartData.Model.ChartMaxValue;

                // Invalidate
                this._threadAdapter.RunInUIThread(
                    () =>
                        {
                            // Passing true makes OxyPlot refresh its data as well as redraw. This
                            // runs through the UI thread adapter because the plot is bound to the
                            // UI.
                            this.PlotModel.InvalidatePlot(true);
                        });
            }
            catch (Exception e)
            {
                // Failures are logged and not rethrown, so one bad reading leaves the chart as it
                // was before the rebuild stage that failed.
                Logger.Append("[OxyPlotChart:AddChartData] failed with exception: ", e);
            }
        }

        /// <summary>
        ///   Clear the oxyplot data
        /// </summary>
        public void Clear()
        {
            try
            {

                // Any ArgumentOutOfRangeException from clearing is ignored, so the data stays as
                // it was.
                this._chartLine.Points.Clear();
            }
            catch (ArgumentOutOfRangeException)
            {
            }
        }

        #endregion

        #region Constants

        /// <summary>
        /// Counts the steps across the visible x range. New values are placed at this X.
        /// </summary>
        private const int PointsOnXAxis = 20;

        #endregion

        #region Fields

        private readonly IThreadAdapter _threadAdapter;

        /// <summary>
        ///   Line representing chart line.
        /// </summary>
        private readonly AreaSeries _chartLine;

        /// <summary>
        /// Oxyplot chart x Axis
        /// </summary>
        private readonly Axis _xAxis;

        /// <summary>
        /// Oxyplot chart y axis
        /// </summary>
        private readonly Axis _yAxis;

        private CustomFieldType _currentType;
        #endregion
    }
}
