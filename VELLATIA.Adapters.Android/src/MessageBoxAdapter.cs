/*
 * Shows a two-button alert dialog and returns which button closed it. The app's lifecycle state,
 * passed in through NotifyApplicationStateChanged, decides whether a dialog may appear. The dialog
 * is built on the UI thread through the dispatcher, and the calling method polls until that
 * delegate reports a result.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.Models;
using GalaSoft.MvvmLight.Views;

namespace VELLATIA.Adapters.Android
{
    public class MessageBoxAdapter : IMessageBoxAdapter
    {
        private readonly IDispatcherAdapter _dispatcherAdapter;

        private ApplicationState _applicationState;

        /// <summary>
        /// Volatile because the waiting loop in ShowGlobal reads it while another thread may change
        /// it.
        /// </summary>
        private volatile bool _shouldWaitForMessageBox = false;

        public MessageBoxAdapter(IDispatcherAdapter dispatcherAdapter)
        {
            _dispatcherAdapter = dispatcherAdapter;
        }

        public void NotifyApplicationStateChanged(ApplicationState state)
        {
            _applicationState = state;
            // Only the Closing state holds dialogs back; any other state releases callers waiting
            // in ShowGlobal.
            _shouldWaitForMessageBox = _applicationState == ApplicationState.Closing;
        }

        public async Task<GlobalMessageBoxResult> ShowGlobal(string caption, string message, string pick1, string pick2, string checkBoxContent,
            bool timed, int timeout, int defaultPick)
        {
            while (_shouldWaitForMessageBox)
            {
                await Task.Delay(100);
            }

            // After the wait, Starting still blocks the dialog: the call returns NotSet and shows
            // nothing.
            if (_applicationState == ApplicationState.Closing || _applicationState == ApplicationState.Starting)
            {
                return new GlobalMessageBoxResult(MessageBoxResultEnum.NotSet, false);
            }
            var tcs = new TaskCompletionSource<bool>();
            // The buttons use SetResult, while cancelling uses TrySetResult, so a cancel that
            // follows a click does not throw on the completed task.
            void onPositive(object s, DialogClickEventArgs e) => tcs.SetResult(true);
            void onNegative(object s, DialogClickEventArgs e) => tcs.SetResult(false);
            var builder = new AlertDialog.Builder(ActivityBase.CurrentActivity);
            builder.SetMessage(message);
            builder.SetTitle(caption);
            builder.SetPositiveButton(pick1,onPositive);
            builder.SetNegativeButton(pick2, onNegative);
            var result = false;
            var dialogClosed = false;

            // The dialog has to be built and shown on the UI thread. The outer method polls dialogClosed
            // instead of awaiting this delegate, since Invoke returns no task.
            _dispatcherAdapter.Invoke(async () =>
            {
                AlertDialog dial = builder.Show();
                dial.CancelEvent += (s, e) => tcs.TrySetResult(false);
                int titleDividerId = Application.Context.Resources.GetIdentifier("titleDivider", "id", "android");

                global::Android.Views.View titleDivider = dial.FindViewById(titleDividerId);
                if (titleDivider != null)
                {
                    titleDivider.SetBackgroundColor(global::Android.Graphics.Color.Transparent);
                }
                result = await tcs.Task;
                dialogClosed = true;
            });

            // Polls every 20 ms, with no upper limit, until a button is clicked or the dialog is cancelled.
            while (!dialogClosed)
            {
                await Task.Delay(20);
            }

            // Positive maps to Ok; negative or a cancel (back button or a touch outside) maps to
            // Cancel. The second value is always false here.
            return new GlobalMessageBoxResult(result ? MessageBoxResultEnum.Ok : MessageBoxResultEnum.Cancel, false);
        }
    }
}
