/*
 * Tracks the progress of an automatic connection pass: a status, free text, and a device counter
 * whose setters keep DevicesText in the form "current/count".
 */
namespace VELLATIA.Models
{
    public class AutomaticConnectionState
    {
        public AutomaticConnectionStatus State;

        private int _currentDevice;
        public int CurrentDevice
        {
            get { return _currentDevice; }
            set
            {
                _currentDevice = value;
                // Both setters rebuild the text, so from zero, setting CurrentDevice to 2 gives
                // "2/0", then setting DevicesCount to 5 gives "2/5".
                DevicesText = CurrentDevice + "/" + DevicesCount;
            }
        }

        private int _devicesCount;
        public int DevicesCount
        {
            get { return _devicesCount; }
            set
            {
                _devicesCount = value;
                DevicesText = CurrentDevice + "/" + DevicesCount;
            }
        }

        /// <summary>
        /// Starts empty until a counter is set; a direct assignment is overwritten by the next
        /// counter change.
        /// </summary>
        public string DevicesText = "";
        public string Text;
    }
}
