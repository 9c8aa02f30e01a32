/*
 * Keeps registered service instances grouped by the type argument used to register them, and hands
 * back all instances of a type as an array.
 */
using System;
using System.Collections.Generic;

namespace FrescoService.Services
{
    public class ServiceLocator : IServiceLocator
    {
        private IDictionary<object, List<object>> _services;

        public ServiceLocator()
        {
            _services = new Dictionary<object, List<object>>();
        }

        /// <summary>
        /// The key is the compile-time type argument, so Register&lt;IFoo&gt;(x) is found only by
        /// GetService&lt;IFoo&gt;(), not by the object's concrete type; an instance equal to one
        /// already registered for that type is skipped.
        /// </summary>
        public void Register<T>(T service)
        {
            object type = typeof(T);

            if (_services.ContainsKey(type))
            {
                if (!_services[type].Contains(service))
                {
                    _services[type].Add(service);
                }
            }
            else
            {
                _services.Add(type, new List<object>());
                _services[type].Add(service);
            }
        }

        /// <summary>
        /// Scans the entries for the matching type and casts each instance, which cannot fail
        /// because all were stored under T; returns null, not an empty array, when nothing is
        /// registered for T.
        /// </summary>
        public T[] GetService<T>()
        {
            List<T> list = null;
            object type = typeof(T);

            try
            {
                foreach (KeyValuePair<object, List<object>> kvp in _services)
                {
                    if (kvp.Key == type)
                    {
                        List<object> objlist = kvp.Value;

                        list = new List<T>();
                        foreach (object o in objlist)
                        {
                            list.Add((T)o);
                        }
                        return list.ToArray();
                    }
                }
                return null;
            }
            catch (KeyNotFoundException)
            {
                throw new ApplicationException("The requested service is not registered");
            }
        }
    }
}
