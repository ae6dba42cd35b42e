/*
 * Declares a single parameterless RunService entry point with no result.
 */
using VELLATIA.Models.ApiModels;

namespace VELLATIA.BL.Interfaces
{
    public interface ILiveViewManager
    {
        void RunService();
    }
}
