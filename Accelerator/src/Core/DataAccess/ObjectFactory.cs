/*
 * Keeps a static map from a requested type to the concrete type that implements it and creates
 * instances of it by reflection. InitializeObjectFactory or AddService must run before
 * GetInstance, which throws for any type not registered.
 */
using System;
using System.Collections.Generic;
using Accelerator.Core.DW;

namespace Accelerator.Core.DataAccess
{
    public static class ObjectFactory
    {
        private static readonly Dictionary<Type, Type> mappings = new Dictionary<Type, Type>();

        public static void AddService<T1, T2>() where T2 : T1
        {
            // The first registration for a type wins; later calls with the same T1 are ignored,
            // not replacing it.
            if (!mappings.ContainsKey(typeof(T1)))
            {
                mappings.Add(typeof(T1), typeof(T2));
            }
        }

        public static T GetInstance<T>()
        {
            if (!mappings.ContainsKey(typeof(T)))
            {
                throw new Exception("The ObjectFactory could not create an instance of the type: " + typeof(T).ToString() + " a match was not found in the dictionary. Perhaps it has not been added?");
            }
            else
            {
                // CreateInstance needs a public parameterless constructor on the mapped type and
                // returns a new object on every call.
                return (T)Activator.CreateInstance(mappings[typeof(T)]);
            }
        }

        public static void InitializeObjectFactory()
        {
            AddService<IDatawarehouse, DataWarehouse>();
        }
    }
}
