/*
 * Implements ICameraManager with no behaviour. Its state properties keep their type defaults,
 * TimerUpdate is never raised, PerformAction does nothing, and CameraModeOn is always false.
 */
using VELLATIA.BL.Classes;
using VELLATIA.BL.Interfaces;
using System.ComponentModel;
using System.Threading.Tasks;

namespace VELLATIA.BL.StubsTemporary
{
    public class CameraManagerStub : ICameraManager
    {
        public CameraManagerStub()
        {

        }

        public event PropertyChangedEventHandler TimerUpdate;

        public int TimerCounter
        {
            get;
            private set;
        }

        public CameraManagerState CurrentState
        {
            get;
            private set;
        }

        /// <summary>
        /// A new queue is returned on every read, so commands added through one read are not
        /// visible through the next.
        /// </summary>
        public ICommandQueue<CameraManagerAction> CommandQueueInstance
        {
            get { return new CommandQueue<CameraManagerAction>(); }
        }

        public bool IsInitalized
        {
            get;
            private set;
        }

        /// <summary>
        /// With no await in the body, the returned task is already complete when the method
        /// returns.
        /// </summary>
        public async Task PerformAction(CameraManagerAction action)
        {

        }

        public bool CameraModeOn
        {
            get { return false; }
        }
    }
}
