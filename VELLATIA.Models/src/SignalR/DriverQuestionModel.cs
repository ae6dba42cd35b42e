/*
 * A model without members; only the parameterless constructor exists.
 */
namespace VELLATIA.Models.SignalR
{
	public class DriverQuestionModel
	{
		public DriverQuestionModel()
		{
        }
    }
}
