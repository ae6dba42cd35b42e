using System;

namespace VELLATIA.Adapters
{
    /// <summary>
    /// Start-screen tiles (Windows Phone).
    /// </summary>
    public interface IShellTileAdapter
    {
        bool CheckIfExists(string title);
        void Create(Uri navigationUri, IFlipTileDataAdapter tileData, bool supportsWideTile);
    }
}
