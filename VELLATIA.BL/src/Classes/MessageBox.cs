/*
 * Each request is written to the shared logger with a "[MESSAGEBOX]" prefix and then passed to the
 * adapter's ShowGlobal. ShowGlobal takes eight arguments: caption, message, two button labels, a
 * check box label, a timed flag, a timeout and a default pick. The overloads differ only in which
 * of these they fill from the caller. Unused label slots get empty strings, and the untimed
 * overloads pass false with a timeout of 0.
 */
using System.Threading.Tasks;
using VELLATIA.Adapters;
using VELLATIA.BL.Classes;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Models;

namespace VELLATIA.BL.Services
{
    public class MessageBox : IMessageBox
    {
        private readonly IMessageBoxAdapter _messageBoxAdapter;

        public MessageBox(IMessageBoxAdapter messageBoxAdapter)
        {
            _messageBoxAdapter = messageBoxAdapter;
        }

        /// <summary>
        /// Uses the localized default caption and a single "OK" button. The adapter result is
        /// awaited only so the call completes when the dialog does, and it is not returned.
        /// </summary>
        public async Task Show(string message)
        {
            StaticClasses.Logger.Append("[MESSAGEBOX]: " + message, LogLevel.Any);
            var result = await _messageBoxAdapter.ShowGlobal(AppResources.MessageBoxDefaultCaption, message, "OK", "", "", false, 0, 1);
        }

        public async Task Show(string message, string caption)
        {
            StaticClasses.Logger.Append("[MESSAGEBOX] "+caption+": " + message, LogLevel.Any);
            var result = await _messageBoxAdapter.ShowGlobal(caption, message, "OK", "", "", false,0, 1);
        }

        /// <summary>
        /// The second button uses the localized cancel text from AppResources.
        /// </summary>
        public async Task<bool> ShowOkCancel(string message, string caption)
        {
            StaticClasses.Logger.Append("[MESSAGEBOX] " + caption + ": " + message, LogLevel.Any);
            var result = await _messageBoxAdapter.ShowGlobal("", message, "OK",  AppResources.SettingsPageCarPopupCancel, "", false, 0, 1);

            // True only when the adapter reports Button 1; 0 or any other value gives false.
            return (result.Button == 1);

        }

        /// <summary>
        /// Two caller-chosen buttons, no check box, untimed, with default pick 0.
        /// </summary>
        public  async Task<GlobalMessageBoxResult> Show(string caption, string message, string pick1, string pick2)
        {
            StaticClasses.Logger.Append("[MESSAGEBOX] " + caption + ": " + message, LogLevel.Any);
            var result = await _messageBoxAdapter.ShowGlobal(caption, message, pick1, pick2, "", false, 0, 0);
            return result;
        }

        /// <summary>
        /// Passes the timed flag as true together with the caller's timeout and defaultPick; how
        /// these are applied is up to the adapter.
        /// </summary>
        public async Task<GlobalMessageBoxResult> Show(string caption, string message, string pick1, string pick2, int timeout, int defaultPick)
        {
            StaticClasses.Logger.Append("[MESSAGEBOX] " + caption + ": " + message, LogLevel.Any);
            var result = await _messageBoxAdapter.ShowGlobal(caption, message, pick1, pick2, "", true, timeout, defaultPick);
            return result;
        }

        /// <summary>
        /// Same as the two-button overload, but with the caller's check box label in the third
        /// slot.
        /// </summary>
        public async Task<GlobalMessageBoxResult> Show(string caption, string message, string pick1, string pick2, string checkBoxContent)
        {
            StaticClasses.Logger.Append("[MESSAGEBOX] " + caption + ": " + message, LogLevel.Any);
            var result = await _messageBoxAdapter.ShowGlobal(caption, message, pick1, pick2,  checkBoxContent, false, 0, 0);
            return result;
        }

        /// <summary>
        /// Combines the check box label with the timed flag, timeout and defaultPick.
        /// </summary>
        public async Task<GlobalMessageBoxResult> Show(string caption, string message, string pick1, string pick2,
            string checkBoxContent, int timeout, int defaultPick)
        {
            StaticClasses.Logger.Append("[MESSAGEBOX] " + caption + ": " + message, LogLevel.Any);
            var result = await _messageBoxAdapter.ShowGlobal(caption, message, pick1, pick2, checkBoxContent, true, timeout, defaultPick);
            return result;
        }
    }
}
