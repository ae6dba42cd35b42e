namespace VELLATIA.BL.Static.ResourceClasses
{
    /// <summary>
    /// Development switches; SimulationMode lets the simulated GPS report the location service as
    /// on.
    /// </summary>
    public class Flags
    {
        public bool SimulationMode = false;
    }
}
