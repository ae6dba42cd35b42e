namespace VELLATIA.Adapters
{
    /// <summary>
    /// The content of a start-screen tile (Windows Phone).
    /// </summary>
    public interface IFlipTileDataAdapter
    {
        string Title { get; }
    }
}
