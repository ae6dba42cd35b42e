/*
 * Carries one snapshot of eco-driving readings: current, average and optimum RPM, plus flags with
 * timers for engine braking and idling, and flags for sudden acceleration or braking.
 */
namespace VELLATIA.Models
{
    /// <summary>
    /// As a struct it is copied on assignment, so changing a copy leaves the original untouched.
    /// </summary>
    public struct EcoDrivingControlData
    {
        public int RPM { get; set; }
        public int AverageRPM { get; set; }
        public string StringedRPM { get; set; }
        public int OptimumRPM { get; set; }

        public bool IsEngineBraking { get; set; }
        public double EngineBrakingTimer { get; set; }

        public bool IsEngineIdle { get; set; }
        public double EngineIdleTimer { get; set; }

        public bool IsSuddenAccelerating { get; set; }

        public bool IsSuddenBraking { get; set; }
    }
}
