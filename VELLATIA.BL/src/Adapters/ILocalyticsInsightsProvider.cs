using System.Collections.Generic;

namespace VELLATIA.Adapters
{
    /// <summary>
    /// Usage analytics: screens, events, identity and location.
    /// </summary>
    public interface ILocalyticsInsightsProvider
    {
        void SetLocation(double latitude, double longitude);
        void Navigation(string pageName);
        void SetIdentity(string id, string mail);
        void Event(string name);
        void Event(string name, Dictionary<string, string> info);
    }
}
