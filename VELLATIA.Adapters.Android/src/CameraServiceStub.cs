/*
 * Meets the ICameraService contract without using a camera. Each async member completes at once
 * without doing anything, this class never raises ShutterPressed, and GetScreen throws
 * NotImplementedException.
 */
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Hardware;
using Android.OS;
using Java.Lang;

namespace VELLATIA.Adapters.Android
{
    public class CameraServiceStub : ICameraService
    {
        public event System.EventHandler ShutterPressed;

        public async Task Initalize()
        {
        }

        public async Task StartRecording(IRandomAccessStreamWrapper stream)
        {
        }

        public async Task StopRecording()
        {
        }

        public async Task Dispose()
        {
        }

        public async Task GetThumbnail(int x, int y, Stream stream)
        {
        }


        public Task<object> GetScreen()
        {
            throw new System.NotImplementedException();
        }
    }
}
