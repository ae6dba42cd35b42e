/*
 * Declares analytics hooks for sessions, page views, single and timed events, and the user id.
 */
namespace VELLATIA.BL.Interfaces
{
    public interface IAnalytics
    {
        void StartSession();
        void PageView(string pageName);
        void Event(string name);
        void StartEvent(string name);
        void EndEvent(string name);   
        void SetUserId(string id);
    }
}
