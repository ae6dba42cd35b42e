/*
 * Declares one parameterless async Run that produces a string.
 */
using System.Threading.Tasks;

namespace VELLATIA.BL.Interfaces
{
    public interface ISkobblerHtmlGenerator
    {
        Task<string> Run();
    }
}
