/*
 * Callback signature reporting a property change on a device by name, with an untyped value.
 */
namespace MelviLix.References.Common
{
    public delegate void ObjectPropertyChangedDelegate(string deviceName, string propertyName, object value);
}
