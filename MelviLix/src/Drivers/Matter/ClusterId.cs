/*
 * Matter cluster identifiers stored as 32-bit unsigned values. Every member has an explicit value,
 * so grouping and declaration order carry no meaning and members can be moved freely, but changing
 * a value changes every number derived from it. Every value shown has zero in its upper 16 bits
 * and appears only once, so converting a number back to a name is unambiguous. Several names also
 * occur in DeviceType with different numbers, so a value must never be cast between the two enums.
 */
using System;

namespace MelviLix.Drivers.Matter
{
    [Serializable]
    public enum ClusterId : uint
    {
        /// <summary>
        /// Null is zero, so default(ClusterId) and any unset field of this type read as Null rather
        /// than as a real cluster.
        /// </summary>
        Null = 0x0000_0000,
        /// <summary>
        /// UnknownCluster is larger than every other member here, so it cannot collide with any
        /// identifier listed below.
        /// </summary>
        UnknownCluster = 0x0000_2710,

        // Application Cluster IDs
        Identify = 0x0000_0003,
        Groups = 0x0000_0004,
        Scenes = 0x0000_0005,
        ScenesManagement = 0x0000_0062,
        OnOff = 0x0000_0006,
        LevelControl = 0x0000_0008,
        PulseWidthModulation = 0x0000_001C,
        Descriptor = 0x0000_001D,
        Binding = 0x0000_001E,
        FixedLabel = 0x0000_0040,
        UserLabel = 0x0000_0041,
        AccessControl = 0x0000_001F,

        BridgedDeviceBasicInformation = 0x0000_0039,
        Actions = 0x0000_0025,
        ICDManagement = 0x0000_0046,

        // General cluster IDs
        BasicInformation = 0x0000_0028,
        GroupKeyManagement = 0x0000_003F,
        OTASoftwareUpdateRequestor = 0x0000_002A,
        OTASoftwareUpdateProvider = 0x0000_0029,
        LocalizationConfiguration = 0x0000_002B,
        TimeFormatLocalization = 0x0000_002C,
        UnitLocalization = 0x0000_002D,
        PowerSourceConfiguration = 0x0000_002E,
        PowerSource = 0x0000_002F,
        PowerTopology = 0x0000_009C,
        NetworkCommissioning = 0x0000_0031,
        GeneralCommissioning = 0x0000_0030,
        DiagnosticLogs = 0x0000_0032,
        GeneralDiagnostics = 0x0000_0033,
        SoftwareDiagnostics = 0x0000_0034,
        ThreadNetworkDiagnostics = 0x0000_0035,
        WiFiNetworkDiagnostics = 0x0000_0036,
        EthernetNetworkDiagnostics = 0x0000_0037,
        TimeSync = 0x0000_0038,
        OperationalCredentials = 0x0000_003E,
        AdministratorCommissioning = 0x0000_003C,

        // Switch cluster IDs
        BooleanState = 0x0000_0045,
        BooleanStateConfiguration = 0x0000_0080,
        /// <summary>
        /// ModeSelect is 0x50 here but 0x27 in DeviceType; casting DeviceType.ModeSelect to
        /// ClusterId gives 39, which matches no member, so Enum.IsDefined returns false and
        /// ToString prints 39.
        /// </summary>
        ModeSelect = 0x0000_0050,
        LowPower = 0x0000_0508,
        WakeOnLAN = 0x0000_0503,
        Switch = 0x0000_003B,

        OperationalState = 0x0000_0060,
        Messages = 0x0000_0097,
        ServiceArea = 0x0000_0150,
        EcosystemInformation = 0x0000_0750,
        CommissionControl = 0x0000_0751,
        JointFabricDatastore = 0x0000_0752,
        JointFabricPKI = 0x0000_0753,

        // Measurement and Sensing cluster IDs
        IlluminanceMeasurement = 0x0000_0400,
        TemperatureMeasurement = 0x0000_0402,
        PressureMeasurement = 0x0000_0403,
        FlowMeasurement = 0x0000_0404,
        RelativeHumidityMeasurement = 0x0000_0405,
        LeafWetnessMeasurement = 0x0000_0407,
        SoilMoistureMeasurement = 0x0000_0408,
        SoilMeasurement = 0x0000_0430,
        OccupancySensing = 0x0000_0406,

        // Air Quality cluster IDs
        AirQuality = 0x0000_005B,
        SmokeCOAlarm = 0x0000_005C,
        ElectricalEnergyMeasurement = 0x0000_0091,
        ElectricalPowerMeasurement = 0x0000_0090,
        HEPAFilterMonitoring = 0x0000_0071,
        ActivatedCarbonFilterMonitoring = 0x0000_0072,
        CarbonMonoxideConcentrationMeasurement = 0x0000_040C,
        CarbonDioxideConcentrationMeasurement = 0x0000_040D,
        NitrogenDioxideConcentrationMeasurement = 0x0000_0413,
        OzoneConcentrationMeasurement = 0x0000_0415,
        PM25ConcentrationMeasurement = 0x0000_042A,
        FormaldehydeConcentrationMeasurement = 0x0000_042B,
        PM1ConcentrationMeasurement = 0x0000_042C,
        PM10ConcentrationMeasurement = 0x0000_042D,
        TotalVolatileOrganicCompoundsConcentrationMeasurement = 0x0000_042E,
        RadonConcentrationMeasurement = 0x0000_042F,

        // Lighting cluster IDs
        ColorControl = 0x0000_0300,
        BallastConfiguration = 0x0000_0301,

        // HVAC cluster IDs
        PumpConfigurationAndControl = 0x0000_0200,
        /// <summary>
        /// Thermostat is 0x0201 here and 0x0301 in DeviceType; casting DeviceType.Thermostat to
        /// ClusterId silently yields BallastConfiguration (0x0301) instead.
        /// </summary>
        Thermostat = 0x0000_0201,
        FanControl = 0x0000_0202,
        ThermostatUserInterfaceConfiguration = 0x0000_0204,
        ValveConfigurationAndControl = 0x0000_0081,

        // Closures cluster IDs
        DoorLock = 0x0000_0101,
        WindowCovering = 0x0000_0102,

        // Application cluster IDs
        AccountLogin = 0x0000_050E,
        ApplicationBasic = 0x0000_050D,
        ApplicationLauncher = 0x0000_050C,
        AudioOutput = 0x0000_050B,
        Channel = 0x0000_0504,
        ContentAppObserver = 0x0000_0510,
        ContentLauncher = 0x0000_050A,
        KeypadInput = 0x0000_0509,
        MediaInput = 0x0000_0507,
        MediaPlayback = 0x0000_0506,
        TargetNavigator = 0x0000_0505,
        ContentControl = 0x0000_050F,

        RVCRunMode = 0x0000_0054,
        RVCCleanMode = 0x0000_0055,
        RVCOperationalState = 0x0000_0061,
        TemperatureControl = 0x0000_0056,

        DishwasherMode = 0x0000_0059,
        DishwasherAlarm = 0x0000_005D,

        LaundryWasherMode = 0x0000_0051,
        LaundryDryerControls = 0x0000_004A,
        LaundryWasherControls = 0x0000_0053,

        MicrowaveOvenMode = 0x0000_005E,
        MicrowaveOvenControl = 0x0000_005F,

        OvenCavityOperationalState = 0x0000_0048,
        OvenMode = 0x0000_0049,
        RefrigeratorAndTemperatureControlledCabinetMode = 0x0000_0052,
        RefrigeratorAlarm = 0x0000_0057,

        DeviceEnergyManagement = 0x0000_0098,
        EnergyEVSE = 0x0000_0099,
        EnergyEVSEMode = 0x0000_009D,
        EnergyPreference = 0x0000_009B,
        DeviceEnergyManagementMode = 0x0000_009F,

        WaterHeaterManagement = 0x0000_0094,
        WaterHeaterMode = 0x0000_009E,

        WiFiNetworkManagement = 0x0000_0451,
        ThreadBorderRouterManagement = 0x0000_0452,
        ThreadNetworkDirectory = 0x0000_0453,

        ProxyDiscovery = 0x0000_0043,
        /// <summary>
        /// ProxyConfiguration and ProxyDiscovery close the list yet are among the smallest values;
        /// a new member can go anywhere as long as its number is not already used.
        /// </summary>
        ProxyConfiguration = 0x0000_0042
    }
}
