namespace VELLATIA.BL.Classes
{
	/// <summary>
	/// Available actions performed by the camera manager.
	/// </summary>
	public enum CameraManagerAction
	{
		/// <summary>
		/// Initializes the camera manager.
		/// </summary>
		Initalization,

		/// <summary>
		/// Starts the recording.
		/// </summary>
		Start,

		/// <summary>
		/// Stops the recording.
		/// </summary>
		Stop,

		/// <summary>
		/// Disposes the camera manager.
		/// </summary>
		Disposal,

		/// <summary>
		/// Swaps the camera recording.
		/// </summary>
		Swap,

		/// <summary>
		/// Saves the current video.
		/// </summary>
		Save,

		/// <summary>
		/// Finishes the saving of current video in the camera manager.
		/// </summary>
		FinishSaving,

        /// <summary>
        /// Tries to reload the camera
        /// </summary>
        CameraReload,
	}
}
