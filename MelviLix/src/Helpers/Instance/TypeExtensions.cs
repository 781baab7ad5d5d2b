using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Linq.Expressions;

namespace MelviLix.Helpers.Instance
{
    public static class TypeExtensions
    {
        private static readonly ConcurrentDictionary<Type, Func<object>> Constructors = new ConcurrentDictionary<Type, Func<object>>();

        /// <summary>
        /// Creates an instance through the parameterless constructor (compiled once per type). An open
        /// generic type is closed over object first.
        /// </summary>
        public static object GetInstance(this Type type)
        {
            if (type.IsGenericTypeDefinition)
            {
                type = type.MakeGenericType(type.GetGenericArguments().Select(_ => typeof(object)).ToArray());
            }
            return Constructors.GetOrAdd(type, t => Expression.Lambda<Func<object>>(Expression.Convert(Expression.New(t), typeof(object))).Compile())();
        }
    }
}
