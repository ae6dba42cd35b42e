/*
 * Combines a question and its answer with their dates and times, each held as a separate string.
 */
namespace VELLATIA.Models.SignalR
{
	public class FullDriverQuestionModel
	{
        public string Date { get; set; }

        public string Time { get; set; }

        public string AnswerDate { get; set; }

        public string AnswerTime { get; set; }

        public DriverQuestionModel Question { get; set; }

        public DriverAnswerModel Answer { get; set; }
    }
}
