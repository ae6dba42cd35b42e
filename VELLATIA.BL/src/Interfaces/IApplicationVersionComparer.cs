using System.Threading.Tasks;

namespace VELLATIA.BL.Interfaces
{
    /// <summary>
    /// Validates the version of application.
    /// </summary>
    public interface IApplicationVersionComparer
    {
        /// <summary>
        /// Validates, whether the current version of application is compatible with currently running Api.
        /// </summary>
        /// <returns>Return value gets value -1 when Api version is greater than supported, 0 - when equals, +1 - when the application version is higher than api.</returns>
        Task<int> CheckApiVersionCompatibileTask();
    }
}
