using VELLATIA.Models;

namespace VELLATIA.Adapters.Android
{
    /// <summary>
    /// Has no members.
    /// </summary>
    public class MediaPlayerLauncherAdapter : IMediaPlayerLauncherAdapter
    {
    }
}
