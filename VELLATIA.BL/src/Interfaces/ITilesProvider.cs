namespace VELLATIA.BL.Interfaces
{
    /// <summary>
    /// TilesProvider interface
    /// </summary>
    public interface ITilesProvider
    {
        /// <summary>
        /// Creates main tile in every sized variations
        /// </summary>
        void CreateMainTile();

        /// <summary>
        /// Check if main tiles exist
        /// </summary>
        /// <returns>true if main tiles exist, false otherweise</returns>
        bool CheckIfMainTileExist();
    }
}
