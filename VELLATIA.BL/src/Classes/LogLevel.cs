namespace VELLATIA.BL.Classes
{
	/// <summary>
	/// The priority of the log entry to be displayed.
	/// </summary>
	public enum LogLevel
	{
		/// <summary>
		/// Any kind of log entry, no priority.
		/// </summary>
		Any,

		/// <summary>
		/// The log for OBD communication.
		/// </summary>
		OBD,

		/// <summary>
		/// The log for data processing module.
		/// </summary>
		Data,

		/// <summary>
		/// The log for navigation of the application.
		/// </summary>
		Navigation,

		/// <summary>
		/// The log for unhandled exceptions and failures.
		/// </summary>
		Exception,

		/// <summary>
		/// The log for informations about the operating environment, better saying neither "exception" nor "information".
		/// </summary>
		EnviornmentInfo,

		/// <summary>
		/// The log for information, that something is wrong, but it's not an exception.
		/// </summary>
		WrongBehavior,
	}
}
