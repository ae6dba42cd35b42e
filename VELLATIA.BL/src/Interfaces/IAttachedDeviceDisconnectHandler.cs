namespace VELLATIA.BL.Interfaces
{
	/// <summary>
	/// Handling the condition, if Bluetooth OBD device get disconnected, when app is in background.
	/// </summary>
	public interface IAttachedDeviceDisconnectHandler
	{
		/// <summary>
		/// Is true, if device was disconnected while application was in background.
		/// </summary>
		bool DisconnectedWhileBackground { get; }

		/// <summary>
		/// Method, which has to be called to handle disconnection of attached device.
		/// </summary>
		void DisconnectedWithAttachedDevice();
	}
}
