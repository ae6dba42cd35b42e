/*
 * A text message with the time it was stamped.
 */
using System;

namespace VELLATIA.Models.SignalR
{
	public class Notification
	{
        public string Text { get; set; }

        public DateTime TimeStamp { get; set; }
	}
}
