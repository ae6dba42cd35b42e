/*
 * Keeps at most one Android View for each registration type, keyed by the generic argument T
 * rather than the object's runtime type. Register stores a view, GetInstance and IsRegistered look
 * it up, and UnRegister forgets it. TakeOffInstance detaches the stored view from its parent so
 * that it can be placed elsewhere, and the view stays registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using VELLATIA.Adapters.Android;

namespace VELLATIA.Adapters.Android
{
    public class ControlInjector : IControlInjector
    {
        private Dictionary<Type, View> _instanceRepository = new Dictionary<Type, View>();

        /// <summary>
        /// Gives false and keeps the existing entry when T is already registered, so a second
        /// Register for the same T never replaces the first view.
        /// </summary>
        public bool Register<T>(T controlInstance)
        {
            if (_instanceRepository.ContainsKey(typeof(T)))
            {
                return false;
            }

            View control;
            try
            {
                control = controlInstance as View;
            }
            catch
            {
                throw new System.Exception("Passed object instance does not inherit from Control class");
            }

            try
            {
                // When controlInstance is not a View, the as cast gives null, and reading Parent
                // then throws, so such values end up in this catch.
                var dummy = control.Parent;
            }
            catch
            {
                throw new System.Exception("Passed object instance's parent must inherit from type Panel, grid for example");
            }

            _instanceRepository[typeof(T)] = control;
            return true;
        }

        public object GetInstance<T>()
        {
            if (!_instanceRepository.ContainsKey(typeof(T)))
            {
                throw new System.Exception("No instances of given type are registered");
            }

            return _instanceRepository[typeof(T)];
        }

        // Check wherever it is registered already
        public bool IsRegistered<T>()
        {
            return _instanceRepository.ContainsKey(typeof(T));
        }

        // Drop all instances of give type
        public void UnRegister<T>()
        {
            _instanceRepository.Remove(typeof(T));
        }

        /// <summary>
        /// The entry stays in the dictionary, so a later GetInstance returns the same view, now
        /// without a parent.
        /// </summary>
        public object TakeOffInstance<T>()
        {
            if (!_instanceRepository.ContainsKey(typeof(T)))
            {
                throw new System.Exception("No instances of given type are registered");
            }
            var instance = _instanceRepository[typeof(T)];
            if (instance.Parent != null)
            {
                (instance.Parent as ViewGroup).RemoveView(instance);
            }
            return instance;
        }
    }
}
