using System.Threading.Tasks;

namespace VELLATIA.Adapters
{
    /// <summary>
    /// A platform stream the camera records into.
    /// </summary>
    public interface IRandomAccessStreamWrapper
    {
        Task Flush();
        void Dispose();
    }
}
