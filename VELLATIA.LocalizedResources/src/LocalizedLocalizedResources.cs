/*
 * Hands out one static AppResources object through an instance property, so all instances share
 * it.
 */
using VELLATIA.LocalizedResources.Resources;

namespace VELLATIA.LocalizedResources
{
    public class LocalizedLocalizedResources
    {
        public AppResources LocalizedResources
        {
            get
            {
                return _localizedResources;
            }
        }

        /// <summary>
        /// Created once for the class and shared by every instance.
        /// </summary>
        static AppResources _localizedResources = new AppResources();
    }
}
