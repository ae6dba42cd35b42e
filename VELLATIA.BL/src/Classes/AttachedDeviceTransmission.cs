/*
 * Wraps a transmittable device so that callers can start and stop it without knowing whether one
 * is set. The device's TransmissionLost event is passed on with this wrapper as the sender.
 */
using System;
using System.Threading.Tasks;
using VELLATIA.BL.Interfaces;

namespace VELLATIA.BL.Classes
{
	public class AttachedDeviceTransmission : IAttachedDeviceTransmission
	{
		ITransmittableDevice _instance;

		public event EventHandler TransmissionLost;

		public void Initalize(ITransmittableDevice instance)
		{
			_instance = instance;
			_instance.TransmissionLost += _instance_TransmissionLost;
		}

		public async Task<bool> Start()
		{
			if (_instance != null)
				return (await _instance.StartTransmission());
			// With no device set, start counts as successful.
			return true;
		}

		public void Stop()
		{
			if (_instance != null)
				_instance.StopTransmission();
		}

		void _instance_TransmissionLost(object sender, EventArgs e)
		{
			if (TransmissionLost != null)
				TransmissionLost(this, EventArgs.Empty);
		}
	}
}
