/*
 * Handler signature that takes a device name, a property name and a value.
 */
namespace MelviLix.References.Common
{
    public delegate void ObjectPropertyChangedDelagate(string deviceName, string propertyName, object value);
}
