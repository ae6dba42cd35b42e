/*
 * Implements IHockeyAppAdapter with empty bodies: configuration, crash sending, feedback and
 * contact updates do nothing, and SendCrashes returns an already completed task.
 */
using System.Threading.Tasks;

namespace VELLATIA.Adapters.Android
{
    /// <summary>
    /// Legacy HockeyApp adapter
    /// </summary>
    public class HockeyAppAdapter : IHockeyAppAdapter
    {
        public void Configure(string appId)
        {
            
        }

        public async Task SendCrashes()
        {
            
        }

        public void SendFeedback()
        {
            
        }

        public void UpdateUserContact(string id, string email)
        {
            
        }
    }
}
