/*
 * Enum with two values, EngineBraking and EngineIdle, naming an engine-bar action.
 */
namespace VELLATIA.VM
{
	public enum EngineBarAction
	{
		EngineBraking,
		EngineIdle
	}
}
