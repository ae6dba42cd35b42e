/*
 * CommonServiceLocator's base class supplies the public GetInstance and GetAllInstances methods
 * and routes them to the two overrides, which pass the type and key straight to SimpleIoc.Default,
 * so only registrations made on that default container can be found.
 */
using System;
using System.Collections.Generic;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

namespace VELLATIA.VM
{
    /// <summary>
    /// Lets ServiceLocator.Current resolve from SimpleIoc.Default, which is no IServiceLocator itself.
    /// </summary>
    public class SimpleIocServiceLocator : ServiceLocatorImplBase
    {
        protected override object DoGetInstance(Type serviceType, string key)
        {
            return SimpleIoc.Default.GetInstance(serviceType, key);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return SimpleIoc.Default.GetAllInstances(serviceType);
        }
    }
}
