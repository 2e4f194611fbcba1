// Stand-in for the maker's IoC container (Torlavex.AppBase.AppIoc): a small real container with
// constructor injection (the public constructor with the most parameters is used).
using System;
using System.Collections.Generic;
using System.Linq;
using Torlavex.AppBase.Account;
using Torlavex.AppBase.Data;
using Torlavex.AppBase.Pay;

namespace Torlavex.AppBase
{
    public class AppIoc
    {
        private class Registration
        {
            public Type Implementation;
            public bool Single;
            public object Instance;
        }

        private readonly Dictionary<Type, Registration> _registrations = new Dictionary<Type, Registration>();
        private readonly object _lock = new object();

        public AppIoc RegisterSingle<TService, TImplementation>() where TImplementation : TService
        {
            return Register(typeof(TService), typeof(TImplementation), true);
        }

        public AppIoc RegisterViewModel<T>() where T : class
        {
            return Register(typeof(T), typeof(T), false);
        }

        public AppIoc RegisterSingleViewModel<T>() where T : class
        {
            return Register(typeof(T), typeof(T), true);
        }

        internal AppIoc Register(Type service, Type implementation, bool single)
        {
            lock (_lock)
            {
                _registrations[service] = new Registration { Implementation = implementation, Single = single };
            }
            return this;
        }

        public bool IsRegistered(Type service)
        {
            lock (_lock)
            {
                return _registrations.ContainsKey(service);
            }
        }

        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T));
        }

        /// <summary>Registered types as registered; any other concrete class is built each time.</summary>
        public object Resolve(Type service)
        {
            Registration registration;
            lock (_lock)
            {
                _registrations.TryGetValue(service, out registration);
            }
            if (registration == null)
            {
                if (service.IsAbstract || service.IsInterface)
                {
                    throw new InvalidOperationException($"No registration for {service.FullName}");
                }
                return Create(service);
            }
            if (!registration.Single)
            {
                return Create(registration.Implementation);
            }
            lock (registration)
            {
                return registration.Instance ?? (registration.Instance = Create(registration.Implementation));
            }
        }

        private object Create(Type type)
        {
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (constructor == null)
            {
                return Activator.CreateInstance(type, true);
            }
            var args = constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
            return constructor.Invoke(args);
        }
    }

    public static class AppIocEx
    {
        public static AppIoc RegisterAccountManager<T>(this AppIoc ioc) where T : AccountManager
        {
            return ioc.Register(typeof(AccountManager), typeof(T), true);
        }

        public static AppIoc RegisterDataManager<T>(this AppIoc ioc) where T : DataManager
        {
            return ioc.Register(typeof(DataManager), typeof(T), true);
        }

        public static AppIoc RegisterPaymentManager<T>(this AppIoc ioc) where T : PaymentManager
        {
            return ioc.Register(typeof(PaymentManager), typeof(T), true);
        }
    }
}
