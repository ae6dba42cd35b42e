/*
 * Shows the device camera's live preview on a TextureView. The constructor makes this object the
 * view's surface-texture listener, so Android calls OnSurfaceTextureAvailable once the surface
 * exists; that opens the camera, sizes the view and starts the preview. OnSurfaceTextureDestroyed
 * then stops the preview and releases the camera. The camera held in _camera is the state these
 * two callbacks share.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Hardware;
using Android.OS;
using Android.Views;
using Android.Content;
using Android.Widget;
using Camera = Android.Hardware.Camera;

namespace VELLATIA.Adapters.Android
{
    /// <summary>
    /// Derives from Java.Lang.Object so that Android can accept this .NET object as an
    /// implementation of a Java listener interface.
    /// </summary>
    public class CameraService : Java.Lang.Object, ICameraService, TextureView.ISurfaceTextureListener
    {
        private readonly TextureView _textureView;
        private Camera _camera;

        public event EventHandler ShutterPressed;

        public CameraService(TextureView textureView)
        {
            _textureView = textureView;
            // Registering the listener here is what ties the camera's lifetime to the view's
            // surface.
            _textureView.SurfaceTextureListener = this;
        }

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

        public void OnSurfaceTextureAvailable(global::Android.Graphics.SurfaceTexture surface, int width, int height)
        {
            // Camera.Open returns null when there is no back-facing camera; then there is no
            // preview to show.
            _camera = Camera.Open();
            // Nothing below runs without a camera, so the destroy callback later finds _camera
            // null.
            if (_camera == null)
                return;
            // Sizes the view to the width and height the surface was created with.
            _textureView.LayoutParameters = new LinearLayout.LayoutParams(width, height);

            try
            {
                _camera.SetPreviewTexture(surface);
                _camera.StartPreview();
            }
            catch (Java.IO.IOException ex)
            {
                // A failure while attaching the texture is only written to the console, and the
                // orientation below is still set.
                Console.WriteLine(ex.Message);
            }
            // Rotates the preview 90 degrees clockwise.
            _camera.SetDisplayOrientation(90);
        }

        public bool OnSurfaceTextureDestroyed(global::Android.Graphics.SurfaceTexture surface)
        {
            // The null-conditional calls cover the case where Open gave no camera. Returning true
            // lets the TextureView release the surface itself.
            _camera?.StopPreview();
            _camera?.Release();
            return true;
        }

        public void OnSurfaceTextureSizeChanged(global::Android.Graphics.SurfaceTexture surface, int width, int height)
        {
            // Ignored, Camera does all the work for us
        }

        public void OnSurfaceTextureUpdated(global::Android.Graphics.SurfaceTexture surface)
        {
            // Invoked every time there's a new Camera preview frame
        }

        public Task<object> GetScreen()
        {
            throw new NotImplementedException();
        }
    }
}
