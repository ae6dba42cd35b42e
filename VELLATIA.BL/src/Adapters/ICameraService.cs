/*
 * Declares the platform camera that shared code uses for route videos: it sets up the camera,
 * records into a wrapped stream, writes thumbnails, captures the screen and raises a shutter
 * event.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace VELLATIA.Adapters
{
    /// <summary>
    /// The platform camera used for route videos.
    /// </summary>
    public interface ICameraService
    {
        event EventHandler ShutterPressed;
        Task Initalize();
        Task StartRecording(IRandomAccessStreamWrapper stream);
        Task StopRecording();
        Task Dispose();
        Task GetThumbnail(int x, int y, Stream stream);
        Task<object> GetScreen();
    }
}
