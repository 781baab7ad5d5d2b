/*
 * Subset of Matter device types offered for bridging; each value equals the same-named DeviceType
 * member, so casting through the integer keeps the meaning, although this enum is int-based and
 * DeviceType is UInt32.
 */
using MelviLix.Node.Common;

namespace MelviLix.Drivers.Matter
{
    public enum BridgeDeviceType
    {
        OnOffLight = 0x100, // 256
        DimmableLight = 0x101, // 257
        ColorTemperatureLight = 0x10C, // 268
        ExtendedColorLight = 0x10D, // 269
        OnOffPlugInUnit = 0x10A, // 266

        // Switch / Sensors
        GenericSwitch = 0x0F, // 15
        ContactSensor = 0x15, // 21
        LightSensor = 0x106, // 262
        OccupancySensor = 0x107, // 263
        TemperatureSensor = 0x302, // 770
        HumiditySensor = 0x307, // 775

        // Lock / Shades
        DoorLock = 0x0A, // 10
        WindowCovering = 0x202, // 514

        // HVAC
        Thermostat = 0x301, // 769
    }
}
