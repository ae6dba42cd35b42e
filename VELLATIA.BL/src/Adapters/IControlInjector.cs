namespace VELLATIA.Adapters
{
    /// <summary>
    /// Keeps one platform view per interface type, so view models can move it between pages.
    /// </summary>
    public interface IControlInjector
    {
        bool Register<T>(T controlInstance);
        object GetInstance<T>();
        bool IsRegistered<T>();
        void UnRegister<T>();
        object TakeOffInstance<T>();
    }
}
