/*
 * Sends app analytics to a Localytics provider and a Xamarin provider. Until Initalize runs, every
 * reporting method returns at once, and StartEvent returns Guid.Empty. Initalize starts the
 * Xamarin provider and subscribes to GPS updates and page navigation, so locations and page names
 * are then reported automatically. Exceptions, identity, plain and timed events, route start and
 * end, and custom field choices become named events with string attribute dictionaries.
 * EventWithId stores a start time so StopEvent can report a duration.
 */
using VELLATIA.Adapters;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using GalaSoft.MvvmLight.Ioc;
using System;
using System.Collections.Generic;
using System.Linq;
using VELLATIA.Models;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.Models.ApiModels;

namespace VELLATIA.BL.Classes
{
    public class InsightsManager : IInsightsManager
    {
        private ILocalyticsInsightsProvider _localytics;

        private IXamarinInsightsProvider _xamarin;

        private IGpsInterpreter _gpsInterpreter;

        /// <summary>
        /// Set only by Initalize and never cleared.
        /// </summary>
        private bool _initalized;

        /// <summary>
        /// Chosen per current configuration instance when the type is first initialized, through a
        /// dictionary lookup that throws if the instance has no key.
        /// </summary>
        public static string LocalyticsApiKey = Resources.Configuration.LocalyticsApiKeys[ApplicationConfiguration.CurrentInstance];

        public static string XamarinApiKey = Resources.Configuration.XamarinApiKeys[ApplicationConfiguration.CurrentInstance];

        /// <summary>
        /// StopEvent finds entries here but does not remove them. Stopping the same id twice
        /// therefore reports a longer duration measured from the same start.
        /// </summary>
        private List<EventWithId> _timedEvents = new List<EventWithId>();

        public InsightsManager(IGpsInterpreter gpsInterpreter, ILocalyticsInsightsProvider localytics, IXamarinInsightsProvider xamarin)
        {
            _localytics = localytics;
            _gpsInterpreter = gpsInterpreter;
            _xamarin = xamarin;
        }
        /// <summary>
        /// Each call adds the GPS and navigation handlers again, so calling it twice doubles every
        /// automatic report.
        /// </summary>
        public void Initalize()
        {
            _xamarin.Initalize();
            _gpsInterpreter.NewData += _gpsInterpreter_NewData;
            StaticClasses.Navigation.NavigatingToPage += Navigation_NavigatingToPage;
            _initalized = true;
        }

        public void Exception(Exception e)
        {
            if (!_initalized)
            {
                return;
            }
            ExceptionWithInner(e, 0);
        }

        /// <summary>
        /// Sends one Localytics event per exception in the inner chain, tagged with its depth. Only
        /// the outermost exception also goes to the Xamarin provider. Recursion continues while the
        /// depth is below 10, so at most 11 events are sent (depths 0 to 10).
        /// </summary>
        private void ExceptionWithInner(Exception e, int inner)
        {
            Dictionary<String, String> attributes = new Dictionary<string, string>();

            attributes.Add("Type", e.GetType().ToString());
            attributes.Add("Message", e.Message);
            attributes.Add("Stack trace", e.StackTrace);
            attributes.Add("Inner", inner.ToString());

            _localytics.Event("EXCEPTION", attributes);

            if (inner == 0)
            {
                _xamarin.Exception(e, true);
            }

            if (e.InnerException != null && inner < 10)
            {
                this.ExceptionWithInner(e.InnerException, inner + 1);
            }
        }

        public void SetIdentity()
        {
            if (!_initalized)
            {
                return;
            }
            // Localytics always receives both settings values. The Xamarin provider gets a guest
            // identity whenever the personal code is null or empty.
            string pCode = StaticClasses.Settings.Read<string>(Resources.SettingsKeys.PersonalCode);
            string mail = StaticClasses.Settings.Read<string>(Resources.SettingsKeys.UserEmail);
            _localytics.SetIdentity(pCode, mail);

            if (String.IsNullOrEmpty(pCode))
            {
                _xamarin.SetGuestIdentity();
            }
            else
            {
                _xamarin.SetIdentity(pCode, mail);
            }
        }

        public void Event(string name)
        {
            if (!_initalized)
            {
                return;
            }
            _localytics.Event(name);
        }


        /// <summary>
        /// The returned id is the handle StopEvent needs; before initialization it is Guid.Empty,
        /// which StopEvent cannot match.
        /// </summary>
        public Guid StartEvent(string name)
        {
            if (!_initalized)
            {
                return Guid.Empty;
            }
            EventWithId e = new EventWithId(name);
            _timedEvents.Add(e);
            return e.Id;
        }

        /// <summary>
        /// An unknown id is ignored silently.
        /// </summary>
        public void StopEvent(Guid id)
        {
            if (!_initalized)
            {
                return;
            }
            EventWithId e = _timedEvents.Find(p => p.Id == id);
            if (e != null)
            {
                TimeSpan timeLength = e.Close();
                Dictionary<String, String> attributes = new Dictionary<string, string>();
                // Both values use current culture formatting; for example, 90 seconds gives "90"
                // and "1.5".
                attributes.Add("Duration (s)", timeLength.TotalSeconds.ToString());
                attributes.Add("Duration (m)", timeLength.TotalMinutes.ToString());
                _localytics.Event(e.Name, attributes);
            }
        }


        public void RouteStart(bool isContinued)
        {
            if (!_initalized)
            {
                return;
            }
            Dictionary<String, String> parameters = new Dictionary<string, string>();
            // Without a selected vehicle the event is sent with no attributes at all, so "Is
            // continued" and "Mode" are also dropped.
            if (GlobalVariables.Vehicle != null)
            {
                parameters["Vehicle make"] = GlobalVariables.Vehicle.Manufacturer;
                parameters["Vehicle model"] = GlobalVariables.Vehicle.Model;
                parameters["Vehicle fuel"] = GlobalVariables.Vehicle.FuelType;
                parameters["Is continued"] = isContinued.ToString();
                parameters["Mode"] = GlobalVariables.ApplicationMode.ToString();
            }

            _localytics.Event("Route start", parameters);

        }

        public void RouteStop(RouteDataModel route)
        {
            if (!_initalized)
            {
                return;
            }

            Dictionary<String, String> parameters = new Dictionary<string, string>();
            // A null route sends "Route end" with no attributes. route.ApiModel must be non-null
            // whenever route is.
            if (route != null)
            {
                parameters["Distance (km)"] = route.Distance.ToString("0.00");
                // The distance is rounded up, not to nearest; for example, 12.345 km is sent as
                // "12.35" and rounded as "13".
                parameters["Distance rounded (km)"] = Math.Ceiling(route.Distance).ToString("0");
                parameters["Duration (m)"] = route.Duration.TotalMinutes.ToString("0");
                parameters["Incognito"] = route.IncognitoRoute.ToString();
                parameters["Has GPS"] = route.HasGpsData.ToString();
                parameters["Has OBD"] = route.ApiModel.HasObdData.ToString();
            }
            _localytics.Event("Route end", parameters);
        }

        public void FieldSelection(CustomFieldType field, CustomFieldKind type)
        {
            if (!_initalized)
            {
                return;
            }
            string fieldValue = "Unset";
            // The field slot comes from GlobalVariables.CustomFieldToUpdate, not from the
            // parameters. Values 0 to 3 are mapped to names, and any other value stays "Unset".
            if (GlobalVariables.CustomFieldToUpdate == 0)
            {
                fieldValue = "Large";
            }
            else if (GlobalVariables.CustomFieldToUpdate == 1)
            {
                fieldValue = "Small left";
            }
            else if (GlobalVariables.CustomFieldToUpdate == 2)
            {
                fieldValue = "Small right";
            }
            else if (GlobalVariables.CustomFieldToUpdate == 3)
            {
                fieldValue = "Chart";
            }

            string typeValue = "Unset";
            if (type == CustomFieldKind.Current)
            {
                typeValue = "Current";
            }
            else if (type == CustomFieldKind.Average)
            {
                typeValue = "Average";
            }
            else if (type == CustomFieldKind.ConsumedPerTrip)
            {
                // ConsumedPerTrip is reported under the label "Burnt", and Graph under "Current",
                // the same as Current.
                typeValue = "Burnt";
            }
            else if (type == CustomFieldKind.Graph)
            {
                typeValue = "Current";
            }

            _localytics.Event("Custom field selection", new Dictionary<string, string>() {
                { "Field", fieldValue },
                { "Value", field.ToString()},
                { "Kind", typeValue}
            });
        }

        public void ChartSelection(CustomFieldType field)
        {
            if (!_initalized)
            {
                return;
            }
            // Chart choices are reported as a Current kind, with the slot still taken from
            // CustomFieldToUpdate.
            this.FieldSelection(field, CustomFieldKind.Current);
        }


        public void Navigation(String pageName)
        {
            if (!_initalized)
            {
                return;
            }
            _localytics.Navigation(pageName);
        }

        /// <summary>
        /// Subscribed in Initalize, so every page navigation is forwarded as a Localytics
        /// navigation event.
        /// </summary>
        private void Navigation_NavigatingToPage(string pageName)
        {
            if (!_initalized)
            {
                return;
            }
            this.Navigation(pageName);
        }

        void _gpsInterpreter_NewData(object sender, EventArgs e)
        {
            if (!_initalized)
            {
                return;
            }
            // Reads the interpreter's CurrentData rather than the event arguments, so the location
            // is whatever is current when the handler runs.
            _localytics.SetLocation(_gpsInterpreter.CurrentData.Latitude, _gpsInterpreter.CurrentData.Longitude);
        }
    }

    /// <summary>
    /// Timed analytics event: a new Guid and the local start time are fixed at construction.
    /// </summary>
    public class EventWithId
    {
        public Guid Id
        {
            get;
            private set;
        }

        public String Name
        {
            get;
            private set;
        }

        DateTime _startingTime
        {
            get;
            set;
        }

        public EventWithId(String name)
        {
            Id = Guid.NewGuid();
            Name = name;
            _startingTime = DateTime.Now;
        }

        /// <summary>
        /// Does not change state, so each call returns the time elapsed since construction on the
        /// local clock.
        /// </summary>
        public TimeSpan Close()
        {
            return DateTime.Now.Subtract(_startingTime);
        }
    }
}
