/*
 * Forwards screen, identity and event tracking to the static Localytics API. SetLocation does
 * nothing, so location is never sent.
 */
using System.Collections.Generic;
using VELLATIA.BL.Classes;
using static VELLATIA.BL.Static.Resources;
using static VELLATIA.BL.Static.StaticClasses;
using LocalyticsXamarin.Android;

namespace VELLATIA.Adapters.Android
{
    public class LocalyticsInsightsProvider : ILocalyticsInsightsProvider
    {
        public void SetLocation(double latitude, double longitude)
        {
        }

        public void Navigation(string pageName)
        {
            // Null or empty page names are logged as wrong behavior and not sent to Localytics.
            if (string.IsNullOrEmpty(pageName))
            {
                Logger.Append("[LocalyticsInsightsProvider:Navigation] tried to add empty string", LogLevel.WrongBehavior);
                return;
            }

            Localytics.TagScreen(pageName);
        }

        public void SetIdentity(string id, string mail)
        {
            Localytics.CustomerId = id;
            Localytics.SetCustomerEmail(mail);
        }

        public void Event(string name)
        {
            Localytics.TagEvent(name);
        }

        public void Event(string name, Dictionary<string, string> info)
        {
            Localytics.TagEvent(name, info);
        }
    }
}
