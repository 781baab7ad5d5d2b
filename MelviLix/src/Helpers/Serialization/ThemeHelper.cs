/*
 * Creates an object of the given type through Reflector.CreateInstance and casts it to
 * IThemeControl, so a type that does not implement that interface makes the cast throw.
 */
using MelviLix.Object.Namespace;
using System;
using MelviLix.Interfaces;

namespace MelviLix.Helpers.Serialization
{
    public static class ThemeHelper
    {
        public static IThemeControl CreateObject(Type type)
        {
            return (IThemeControl)Reflector.CreateInstance(type);
        }
        
    }
}
