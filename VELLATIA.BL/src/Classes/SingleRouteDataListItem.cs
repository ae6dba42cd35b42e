/*
 * Wraps a route for list display: the title is the route's own list string, and the subtitle is
 * its formatted distance and duration.
 */
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using VELLATIA.Models;
using VELLATIA.Models.ApiModels;
using GalaSoft.MvvmLight.Ioc;
using System;

namespace VELLATIA.BL.Classes
{
    public class SingleRouteDataListItem
    {
        private RouteDataModel _source;

        private IValueFormatter _valueFormatter;

        public SingleRouteDataListItem(RouteDataModel source)
        {
            _source = source;
            // Resolved from the SimpleIoc container for each item, so IValueFormatter must be
            // registered before any item is created.
            _valueFormatter = SimpleIoc.Default.GetInstance<IValueFormatter>();
        }

        public String Title
        {
            get
            {
                return _source.ToListString();
            }
        }

        public String SubTitle
        {
            get
            {
                return _valueFormatter.Distance(_source.Distance) + " (" + _valueFormatter.TimeDHM(_source.Duration) + ")";
            }
        }
    }
}
