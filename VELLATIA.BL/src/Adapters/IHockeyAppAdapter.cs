using System.Threading.Tasks;

namespace VELLATIA.Adapters
{
    /// <summary>
    /// Crash reports and feedback (HockeyApp).
    /// </summary>
    public interface IHockeyAppAdapter
    {
        void Configure(string appId);
        Task SendCrashes();
        void SendFeedback();
        void UpdateUserContact(string id, string email);
    }
}
