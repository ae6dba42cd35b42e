/*
 * Declares three layers. ISignalR covers connection, notifications and answering driver questions;
 * ISignalRAdapter covers raw method subscription and invocation; ISignalRConnectionEstablisher
 * starts and stops the connection. State uses ConnectionState from the SignalR client library.
 */
using VELLATIA.BL.Classes;
using VELLATIA.Models.SignalR;
using Microsoft.AspNet.SignalR.Client;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELLATIA.BL.Interfaces
{
    public interface ISignalR
    {
        ConnectionState ConnectionState { get; }

        Task Connect();

        Task ConnectNow();

        Task Disconnect();

        /// <summary>
        /// Notifications are typed as object, so consumers check the runtime type.
        /// </summary>
        List<object> NotificationList { get; }

        object LastNotification { get; }

        Task<int> CheckForNewNotifications();

        Task<bool> AnswerQuestion(DriverQuestionModel model, string answer);

        event EventHandler PropertyChanged;
    }

    public interface ISignalRAdapter
    {
        /// <summary>
        /// Uses the delegate type declared inside SignalRAdapter in VELLATIA.BL.Classes.
        /// </summary>
        event SignalRAdapter.SignalREventHandler CallRecieved;

        Task Connect();

        Task Disconnect();

        ConnectionState ConnectionState { get; }

        event EventHandler ConnectionStateChanged;

        void SubscribeToMethod(string methodName);

        /// <summary>
        /// args is a params object array, so callers list the hub method arguments directly; the
        /// result is a bool.
        /// </summary>
        Task<bool> InvokeMethod(string methodName, params Object[] args);
    }

    public interface ISignalRConnectionEstablisher
    {
        void NotifyWifiLimitSettingChanged();

        Task StartConnection();

        Task StopConnection();
    }
}
