using VELLATIA.Models;

namespace VELLATIA.Adapters
{
    /// <summary>
    /// The camera preview view of the dashboard.
    /// </summary>
    public interface ICameraControlAdapter
    {
        bool IsLarge { get; set; }
        void UpdateBrush();
        void ClearBrush();
        void PlayCameraStoryboard(CameraStoryboardAction action);
        void UpdateOrientation();
        void SetSize(double width, double height);
    }
}
