/*
 * Matter device type identifiers stored as 32-bit unsigned values, each set explicitly, so
 * grouping and order carry no meaning and members may be moved but not renumbered without changing
 * every converted number. All values fit in 16 bits and each appears once, so a number maps back
 * to exactly one name. Short forms such as 0x42 and zero-padded ones such as 0x0042 mean the same
 * value.
 */
using System;

namespace MelviLix.Drivers.Matter
{
    public enum DeviceType : UInt32
    {
        /// <summary>
        /// No member is zero, so default(DeviceType) is an undefined value that ToString prints as
        /// 0.
        /// </summary>
        RootNode = 0x0016,
        PowerSource = 0x0011,
        OTARequestor = 0x0012,
        OTAProvider = 0x0014,
        BridgedNode = 0x0013,

        ElectricalSensor = 0x0510,
        DeviceEnergyManagement = 0x050D,
        SecondaryNetworkInterface = 0x19,

        JointFabricAdministrator = 0x0130,

        // Lighting
        OnOffLight = 0x0100,
        DimmableLight = 0x0101,
        ColorTemperatureLight = 0x010C,
        ExtendedColorLight = 0x010D,
        OnOffPlugInUnit = 0x010A,
        DimmablePlugInUnit = 0x010B,
        MountedOnOffControl = 0x010F,
        MountedDimmableLoadControl = 0x0110,
        Pump = 0x0303,
        /// <summary>
        /// WaterValve is 0x42, the same number as ClusterId.ProxyConfiguration, which shows the two
        /// enums share no numbering.
        /// </summary>
        WaterValve = 0x42,

        // Lighting legacy switches
        OnOffLightSwitch = 0x0103,
        DimmerSwitch = 0x0104,
        ColorDimmerSwitch = 0x0105,

        // Controllers
        ControlBridge = 0x0840,
        PumpController = 0x0304,

        // Sensors
        GenericSwitch = 0x000F,
        ContactSensor = 0x0015,
        LightSensor = 0x0106,
        OccupancySensor = 0x0107,
        TemperatureSensor = 0x0302,
        PressureSensor = 0x0305,
        FlowSensor = 0x0306,
        HumiditySensor = 0x0307,
        OnOffSensor = 0x0850,
        SmokeCOAlarm = 0x0076,

        // Closures
        DoorLock = 0x000A,
        DoorLockController = 0x000B,
        WindowCovering = 0x0202,
        WindowCoveringController = 0x0203,

        // HVAC
        HeatingCoolingUnit = 0x0300,
        Thermostat = 0x0301,
        ThermostatController = 0x030A,
        Fan = 0x2B,
        AirPurifier = 0x002D,
        AirQualitySensor = 0x002C,
        WaterFreezeDetector = 0x0041,
        WaterLeakDetector = 0x0043,
        RainSensor = 0x0044,

        // Media
        BasicVideoPlayer = 0x0028,
        CastingVideoPlayer = 0x0023,
        Speaker = 0x0022,
        ContentApp = 0x0024,
        CastingVideoClient = 0x0029,
        VideoRemoteControl = 0x002A,
        ModeSelect = 0x0027,

        Aggregator = 0x000E,

        // Robots
        RoboticVacuumCleaner = 0x0074,

        // Appliances
        Refrigerator = 0x0070,
        TemperatureControlledCabinet = 0x0071,
        RoomAirConditioner = 0x0072,
        LaundryWasher = 0x0073,
        Dishwasher = 0x0075,
        CookSurface = 0x0077,
        Cooktop = 0x0078,
        MicrowaveOven = 0x0079,
        ExtractorHood = 0x007A,
        Oven = 0x007B,
        LaundryDryer = 0x007C,

        // Energy
        EVSE = 0x050C,
        WaterHeater = 0x050F,
        SolarPower = 0x0017,
        BatteryStorage = 0x0018,
        HeatPump = 0x0309,

        NetworkInfrastructureManager = 0x0090,
        ThreadBorderRouter = 0x0091,
    }
}
