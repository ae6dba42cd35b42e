/*
 * Holds a camera manager's saving state, recording flag and seconds count; the constructor sets
 * all three and each stays publicly settable.
 */
namespace VELLATIA.BL.Classes
{
	public class CameraManagerState
	{
		public CameraManagerSavingState SavingState { get; set; }
		public bool Recording                       { get; set; }
		public int Seconds                          { get; set; }


		public CameraManagerState(CameraManagerSavingState savingState, bool recording, int seconds)
		{
			SavingState = savingState;
			Recording   = recording;
			Seconds     = seconds;
		}
	}
}
