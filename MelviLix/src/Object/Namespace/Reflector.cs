/*
 * Central reflection cache that computes each type's properties, methods and SettingInfoAttribute
 * settings once and keeps them in thread-safe dictionaries, along with type-name strings in both
 * directions. Properties and methods are ordered base class first, so inherited settings come
 * before those the subclass declares. CreateInstance supplies default values for settings and
 * editors and returns null instead of throwing. The accessor builders compile expression trees
 * into delegates that take and return plain objects.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using MelviLix.Helpers.Instance;
using MelviLix.Object.Attributes;

namespace MelviLix.Object.Namespace
{
    public static class Reflector
    {
        #region Cached reflection
        private static readonly ConcurrentDictionary<Type, List<PropertyInfo>> _orderedPropertiesCache = new ConcurrentDictionary<Type, List<PropertyInfo>>();
        private static readonly ConcurrentDictionary<Type, List<MethodInfo>> _orderedMethodsCache = new ConcurrentDictionary<Type, List<MethodInfo>>();
        private static readonly ConcurrentDictionary<Type, List<SettingInfoInfo>> _orderedSettingsCache = new ConcurrentDictionary<Type, List<SettingInfoInfo>>();
        private static readonly ConcurrentDictionary<Type, string> _typeStringCache = new ConcurrentDictionary<Type, string>();
        /// <summary>
        /// Only successful lookups are cached, so an unresolvable name is retried with Type.GetType
        /// on every call.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Type> _stringTypeCache = new ConcurrentDictionary<string, Type>();

        public static string GetTypeString(Type type)
        {
            if (type == null)
            {
                return "";
            }
            // Builds an assembly-qualified name without version, e.g. "Ns.MyType, MyAssembly",
            // which is the form ResolveTypeString hands to Type.GetType.
            return _typeStringCache.GetOrAdd(type, (t) => t.FullName + ", " + t.Assembly.GetName().Name);
        }

        public static Type ResolveTypeString(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }
            if (!_stringTypeCache.TryGetValue(typeName, out Type t))
            {
                t = Type.GetType(typeName);
                if (t != null)
                {
                    _stringTypeCache.TryAdd(typeName, t);
                }
            }
            return t;
        }

        public static object CreateInstance(Type type)
        {
            try
            {
                if (type != null)
                {
                    if (type == typeof(object)) //default constructor fetches Instance because its abstract, but we need to return null for that specific object
                        return null;
                    // String, TimeSpan, byte[] and CultureInfo get fixed defaults before the
                    // constructor test; string has no parameterless constructor and would
                    // otherwise yield null.
                    if (type == typeof(String))
                        return "";
                    if (type == typeof(TimeSpan))
                        return new TimeSpan();
                    if (type == typeof(byte[]))
                        return new byte[0];
                    if (type == typeof(CultureInfo))
                        return new CultureInfo("en");
                    if (type.IsPrimitive)
                    {
                        // Primitives can only be of an instance type.
                        return Activator.CreateInstance(type);
                    }
                    if (!type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
                    {
                        // Only constructors with no parameters are considered reliable.
                        // Everything else will only potentially break instead of serving a purpose.
                        // GetInstance will determine whether it is a generic or specific type to create.
                        return type.GetInstance();
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is reported through the server when one is running and printed to
                // the console otherwise; either way the caller gets null.
                var text = $"Reflector: failed to create an instance of {type}.";
                if (NORSAVANServerInstance.Server != null)
                {
                    NORSAVANServerInstance.Server.Exception(ex, text);
                }
                else
                {
                    Console.WriteLine($"{text} {ex}");
                }
                return null;
            }

            // Reached for null, abstract or argument-only types, so callers must handle null.
            return null;
        }

        public static Func<object, object> BuildGetAccessor(MethodInfo method)
        {
            var obj = Expression.Parameter(typeof(object), "o");

            // Casts the object to the declaring type, calls the method without arguments and boxes
            // the result, e.g. the getter of an int property returns a boxed int.
            return Expression.Lambda<Func<object, object>>(
                Expression.Convert(Expression.Call(Expression.Convert(obj, method.DeclaringType), method), typeof(object)),
                obj)
                .Compile();
        }

        public static Action<object, object> BuildSetAccessor(MethodInfo method)
        {
            if (method == null)
            {
                return null;
            }
            var obj = Expression.Parameter(typeof(object), "o");
            var value = Expression.Parameter(typeof(object));

            // Casts the target and converts the value to the first parameter's type, so a value of
            // the wrong runtime type throws at call time, and so does null for a value-type
            // parameter.
            return Expression.Lambda<Action<object, object>>(
                Expression.Call(Expression.Convert(obj, method.DeclaringType), method,
                    Expression.Convert(value, method.GetParameters()[0].ParameterType)),
                obj, value)
                .Compile();
        }

        public static IEnumerable<PropertyInfo> GetOrderedProperties(Type type)
        {
            return _orderedPropertiesCache.GetOrAdd(type, (t) =>
            {
                // Ranks the type 0 and each base one higher, e.g. Derived 0, GenericObject 1,
                // Object 2. Sorting descending lists base members first, and the stable sort keeps
                // members of one declaring type in the order GetProperties returned.
                Dictionary<Type, int> lookup = new Dictionary<Type, int>();
                int i = 0;
                lookup[t] = i++;
                for (Type baseType = t.BaseType; baseType != null; baseType = baseType.BaseType)
                {
                    lookup[baseType] = i++;
                }
                return t.GetProperties().OrderByDescending(prop => lookup[prop.DeclaringType]).ToList();
            });
        }

        public static List<MethodInfo> GetOrderedMethods(Type type)
        {
            return _orderedMethodsCache.GetOrAdd(type, (t) =>
            {
                Dictionary<Type, int> lookup = new Dictionary<Type, int>();
                int i = 0;
                lookup[t] = i++;
                for (Type baseType = t.BaseType; baseType != null; baseType = baseType.BaseType)
                {
                    lookup[baseType] = i++;
                }
                return t.GetMethods().OrderByDescending(prop => lookup[prop.DeclaringType]).ToList();
            });
        }

        public static List<SettingInfoInfo> GetSettings(Type type)
        {
            // The cached list is shared by all callers, so a change to it affects every later call
            // for that type.
            if (_orderedSettingsCache.TryGetValue(type, out var result))
            {
                return result;
            }
            var list = new List<SettingInfoInfo>();
            foreach (var propertyInfo in GetOrderedProperties(type).ToList())
            {
                // Passing true also finds the attribute when it sits on an overridden base
                // property.
                foreach (var attribute in Attribute.GetCustomAttributes(propertyInfo, typeof(SettingInfoAttribute), true))
                {
                    if (attribute is SettingInfoAttribute car)
                    {
                        var k = new SettingInfoInfo(propertyInfo.Name, car, propertyInfo);
                        list.Add(k);
                    }
                }
            }
            // Two threads may build lists at once; TryAdd keeps the first, and the other thread
            // returns its own equal but separate list.
            _orderedSettingsCache.TryAdd(type, list);
            return list;
        }
        #endregion
    }
}
