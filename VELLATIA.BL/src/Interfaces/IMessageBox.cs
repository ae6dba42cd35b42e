using VELLATIA.Models;
using System.Threading.Tasks;

namespace VELLATIA.BL.Interfaces
{
    /// <summary>
    /// All dialogs run async; callers await them for the user's choice. With a timeout, the given
    /// default pick is chosen when the count reaches 0. Results other than the two-option bool come
    /// back as GlobalMessageBoxResult so checkbox and timeout outcomes can be told apart.
    /// </summary>
    public interface IMessageBox
    {
        /// <summary>
        /// Displays a message box in a platform specific way
        /// </summary>
        /// <param name="message">Message to show to the user</param>
        Task Show(string message);
        
        /// <summary>
        /// Displays a message box in a platform specific way
        /// </summary>
        /// <param name="message">Message to show to the user</param>
        /// <param name="caption">Dialog caption</param>
        Task Show(string message, string caption);

        /// <summary>
        /// Displays a message box in a platform specific way and asks for user interaction (two options)
        /// </summary>
        /// <param name="message">Message to show to the user</param>
        /// <param name="caption">Dialog caption</param>
        /// <returns>true if the user choose OK, false otherwise</returns>
        Task<bool> ShowOkCancel(string message, string caption);

        /// <summary>
        /// Shows a message box with two picking options
        /// </summary>
        /// <param name="caption">Dialog caption</param>
        /// <param name="message">Message to be shown to the user</param>
        /// <param name="pick1">positive option (OK, etc.)</param>
        /// <param name="pick2">negative option (Cancel, etc.)</param>
        Task<GlobalMessageBoxResult> Show(string caption, string message, string pick1, string pick2);

        /// <summary>
        /// Shows a message box with two picking options and a timeout
        /// </summary>
        /// <param name="caption">Dialog caption</param>
        /// <param name="message">Message to be shown to the user</param>
        /// <param name="pick1">positive option (OK, etc.)</param>
        /// <param name="pick2">negative option (Cancel, etc.)</param>
        /// <param name="timeout">Dialog timeout (in seconds)</param>
        /// <param name="defaultPick">Option to pick when tiemout equals 0</param>
        /// <returns>Option picked by user</returns>
        Task<GlobalMessageBoxResult> Show(string caption, string message, string pick1, string pick2, int timeout, int defaultPick);

        /// <summary>
        /// Shows a message box with two picking options and a check box
        /// </summary>
        /// <param name="caption">Dialog caption</param>
        /// <param name="message">Message to be shown to the user</param>
        /// <param name="pick1">positive option (OK, etc.)</param>
        /// <param name="pick2">negative option (Cancel, etc.)</param>
        /// <param name="checkBoxContent">checkbox label</param>
        /// <returns>Option picked by user</returns>
        Task<GlobalMessageBoxResult> Show(string caption, string message, string pick1, string pick2, string checkBoxContent);

        /// <summary>
        /// Shows a message box with two picking options and a check box
        /// </summary>
        /// <param name="caption">Dialog caption</param>
        /// <param name="message">Message to be shown to the user</param>
        /// <param name="pick1">positive option (OK, etc.)</param>
        /// <param name="pick2">negative option (Cancel, etc.)</param>
        /// <param name="checkBoxContent">checkbox label</param>
        /// <param name="timeout">Dialog timeout (in seconds)</param>
        /// <param name="defaultPick">Option to pick when tiemout equals 0</param>
        /// <returns>Option picked by user</returns>
        Task<GlobalMessageBoxResult> Show(string caption, string message, string pick1, string pick2, string checkBoxContent, int timeout, int defaultPick);
    }
}
