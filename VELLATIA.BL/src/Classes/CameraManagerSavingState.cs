#region


#endregion

namespace VELLATIA.BL.Classes
{
	/// <summary>
	/// Available states the ICameraManager could be in regards of video saving.
	/// </summary>
	public enum CameraManagerSavingState
	{
		/// <summary>
		/// The camera is not saving the output yet.
		/// </summary>
		None,

		/// <summary>
		/// The camera is saving the output at the moment.
		/// </summary>
		Saving,

		/// <summary>
		/// The current recording has to be saved immediately after finishing of currently unfinished recording.
		/// </summary>
		DemandSaving
	}
}
