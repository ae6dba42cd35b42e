namespace VELLATIA.Adapters
{
    /// <summary>
    /// The map view of the dashboard and map page, an HTML page driven by scripts.
    /// </summary>
    public interface IMapControlSkobblerAdapter
    {
        bool IsLarge { get; set; }
        bool NoSignalOverlayVisible { get; set; }
        bool CenterButtonVisible { get; set; }
        bool HasHtmlLoaded { get; }
        void InvokeScript(string name, string[] parameters);
        void NavigateToHtml(string htmlCode);
        void NotifyOrientationChanged();
    }
}
