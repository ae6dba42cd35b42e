using System.IO;
using System.Threading.Tasks;

namespace VELLATIA.Adapters
{
    /// <summary>
    /// Uploads files to blob storage; true when the upload succeeded.
    /// </summary>
    public interface IBlobAdapter
    {
        Task<bool> SendFile(Stream fileStream, string filename, string containerName, string connectionString);
        Task<bool> SendFile(string foldername, string filename, string containerName, string connectionString);
    }
}
