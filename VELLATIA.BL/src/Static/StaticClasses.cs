/*
 * Acts as a static service locator over the SimpleIoc default container for logging, message
 * boxes, settings, navigation and insights, caching each service after its first resolution. In
 * UnitTestsMode each access queries the container again, so tests can register replacements
 * between calls. The nested UiHelpers class never caches and resolves on every access.
 */
using VELLATIA.BL.Classes;
using VELLATIA.BL.Interfaces;
using GalaSoft.MvvmLight.Ioc;
using System;

namespace VELLATIA.BL.Static
{
    public static class StaticClasses
    {
        /// <summary>
        /// Lazy&lt;T&gt; resolves once, on first use outside test mode, and keeps that instance for
        /// the process lifetime, so later re-registration in the container is not seen. Its default
        /// thread-safe mode also caches an exception thrown by the factory and rethrows it on later
        /// reads.
        /// </summary>
        private static Lazy<ILogger> _logger = new Lazy<ILogger>(() => SimpleIoc.Default.GetInstance<ILogger>());
        public static ILogger Logger
        {
            get
            {
                // UnitTestsMode is checked on every access, so switching it at runtime changes the
                // path immediately. The same pattern repeats for each service below.
                return GlobalVariables.UnitTestsMode ? SimpleIoc.Default.GetInstance<ILogger>() : _logger.Value;
            }
        }

        private static Lazy<IMessageBox> _messageBox = new Lazy<IMessageBox>(() => SimpleIoc.Default.GetInstance<IMessageBox>());
        public static IMessageBox MessageBox
        {
            get
            {
                return GlobalVariables.UnitTestsMode ? SimpleIoc.Default.GetInstance<IMessageBox>() : _messageBox.Value;
            }
        }
        
        private static Lazy<ISettings> _settings = new Lazy<ISettings>(() => SimpleIoc.Default.GetInstance<ISettings>());
        public static ISettings Settings
        {
            get 
            {
                return GlobalVariables.UnitTestsMode ? SimpleIoc.Default.GetInstance<ISettings>() : _settings.Value;
            }
        }
        
        private static Lazy<INavigation> _navigation = new Lazy<INavigation>(() => SimpleIoc.Default.GetInstance<INavigation>());
        public static INavigation Navigation
        {
            get
            {
                return GlobalVariables.UnitTestsMode ? SimpleIoc.Default.GetInstance<INavigation>() : _navigation.Value;
            }
        }


        private static Lazy<IInsightsManager> _insights = new Lazy<IInsightsManager>(() => SimpleIoc.Default.GetInstance<IInsightsManager>());
        public static IInsightsManager Insights
        {
            get
            {
                return GlobalVariables.UnitTestsMode ? SimpleIoc.Default.GetInstance<IInsightsManager>() : _insights.Value;
            }
        }

        /// <summary>
        /// These properties have no Lazy cache, so each read is a fresh container lookup.
        /// </summary>
        public static class UiHelpers
        {
            public static IViewDataConverter ViewDataConverter { get { return SimpleIoc.Default.GetInstance<IViewDataConverter>(); } }
            public static IViewDataCustomFields ViewDataCustomFields { get { return SimpleIoc.Default.GetInstance<IViewDataCustomFields>(); } }
            public static IViewDataDriverAverages ViewDataDriverAverages { get { return SimpleIoc.Default.GetInstance<IViewDataDriverAverages>(); } }
            public static IViewDataProvider ViewDataProvider { get { return SimpleIoc.Default.GetInstance<IViewDataProvider>(); } }
        }
    }
}
