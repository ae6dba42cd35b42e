using Android.Content;
using Android.Views;
using Android.Widget;
using VELLATIA.Adapters;
using VELLATIA.Models;

namespace VELLATIA.Android.UILogic.CustomComponents
{
    /// <summary>
    /// The camera preview frame of the dashboard's camera tab, registered with CameraViewModel the
    /// way the map control is registered with MainViewModel. The preview itself is drawn on the
    /// tab's TextureView by CameraService; this frame is shown while the camera feeds it.
    /// </summary>
    public class CameraControl : LinearLayout, ICameraControlAdapter
    {
        public CameraControl(Context context) : base(context)
        {
        }

        public bool IsLarge { get; set; }

        public void UpdateBrush()
        {
            Visibility = ViewStates.Visible;
        }

        public void ClearBrush()
        {
            Visibility = ViewStates.Invisible;
        }

        /// <summary>
        /// The Android dashboard has no recording or transfer storyboards (recording is hidden).
        /// </summary>
        public void PlayCameraStoryboard(CameraStoryboardAction action)
        {
        }

        public void UpdateOrientation()
        {
            RequestLayout();
        }

        public void SetSize(double width, double height)
        {
            LayoutParameters = new LinearLayout.LayoutParams((int)width, (int)height);
        }
    }
}
