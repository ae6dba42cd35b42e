/*
 * Declares crash reporting: initialization, exceptions reported as critical unless critical is
 * false, optionally with extra key-value details, and a user or guest identity.
 */
using System.Collections.Generic;

namespace VELLATIA.Adapters
{
    /// <summary>
    /// Crash and exception reports.
    /// </summary>
    public interface IXamarinInsightsProvider
    {
        void Initalize();
        void Exception(System.Exception e, bool critical = true);
        void Exception(System.Exception e, Dictionary<string, string> info, bool critical = true);
        void SetIdentity(string id, string mail);
        void SetGuestIdentity();
    }
}
