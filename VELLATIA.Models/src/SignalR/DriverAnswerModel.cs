/*
 * One answer with its date, plus an Id and a PersonId kept as strings.
 */
using System;

namespace VELLATIA.Models.SignalR
{
	public class DriverAnswerModel
	{
		public DriverAnswerModel()
		{
        }

        public DateTime Date { get; set; }

        public string Id { get; set; }

        public string Answer { get; set; }

        public string PersonId { get; set; }

    }
}
