using VELLATIA.Models;

namespace VELLATIA.Adapters
{
    /// <summary>
    /// Plays a saved route video in the platform's player.
    /// </summary>
    public interface IMediaPlayerLauncherAdapter
    {
        void Launch(SavedVideoModel video);
    }
}
