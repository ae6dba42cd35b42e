using System.Threading.Tasks;
using VELLATIA.Models;

namespace VELLATIA.Adapters
{
    /// <summary>
    /// Platform dialogs; Button in the result is 1 for the first choice and 2 for the second.
    /// </summary>
    public interface IMessageBoxAdapter
    {
        void NotifyApplicationStateChanged(ApplicationState state);
        Task<GlobalMessageBoxResult> ShowGlobal(string caption, string message, string pick1, string pick2, string checkBoxContent,
            bool timed, int timeout, int defaultPick);
    }
}
