/*
 * No-op tile provider: both create methods do nothing, and both existence checks always return
 * false.
 */
using VELLATIA.BL.Interfaces;


namespace VELLATIA.Adapters.Android
{
    public class MockTilesProvider : ITilesProvider
    {
       

        public void CreateStatisticsTile()
        {

        }

        public bool CheckIfStatisticsTileExist()
        {
            return false;
        }

        public void CreateMainTile()
        {

        }

        public bool CheckIfMainTileExist()
        {
            return false;
        }
    }
}
