/*
 * Declares storage keyed by the Setting enum: Read and the one-argument Increment are generic,
 * while Write and the two-argument Increment take object values.
 */
using VELLATIA.Models;

namespace VELLATIA.BL.Interfaces
{
    public interface ISettings
    {
        T Read<T>(Setting key);

        void Write(Setting key, object value);

        T Increment<T>(Setting key);

        void Increment<T>(Setting key, object by);

        void Reset(Setting key);

        void Save();
    }
}
