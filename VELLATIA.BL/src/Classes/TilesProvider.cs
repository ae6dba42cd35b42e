/*
 * Pins the app's main tile through the shell tile adapter and uses the flip tile data's Title as
 * the key to tell whether that tile already exists.
 */
using VELLATIA.Adapters;
using VELLATIA.BL.Interfaces;
using System;

namespace VELLATIA.BL.Classes
{
    public class TilesProvider : ITilesProvider
    {
        private readonly IShellTileAdapter _shellTileAdapter;
        private readonly IFlipTileDataAdapter _mainTileDataAdapter;

        public TilesProvider(IShellTileAdapter shellTileAdapter, IFlipTileDataAdapter mainTileDataAdapter)
        {
            _shellTileAdapter = shellTileAdapter;
            _mainTileDataAdapter = mainTileDataAdapter;
        }

        public void CreateMainTile()
        {

            // Checking first means repeated calls create the tile only once. The tile opens
            // WelcomePage.xaml, given as a URI relative to the app.
            if (!_shellTileAdapter.CheckIfExists(_mainTileDataAdapter.Title))
            {
                _shellTileAdapter.Create(
                    new Uri(string.Format("/Views/WelcomePage.xaml"), UriKind.Relative),
                    _mainTileDataAdapter,
                    true);
            }
        }

        public bool CheckIfMainTileExist()
        {
            return _shellTileAdapter.CheckIfExists(_mainTileDataAdapter.Title);
        }

    }
}
