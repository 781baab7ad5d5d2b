namespace MelviLix.NORSAVANService {
    using System;
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.ServiceModel;
    using System.ComponentModel;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class InstallerData : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string nameField;
        
        private string versionField;
        
        private string descriptionField;
        
        private string statusField;
        
        private bool updateField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
                this.RaisePropertyChanged("Name");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
                this.RaisePropertyChanged("Version");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
                this.RaisePropertyChanged("Description");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
                this.RaisePropertyChanged("Status");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public bool Update {
            get {
                return this.updateField;
            }
            set {
                this.updateField = value;
                this.RaisePropertyChanged("Update");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class ServerAddresses : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string serverAddressField;
        
        private string localAddressField;
        
        private bool localValidField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string ServerAddress {
            get {
                return this.serverAddressField;
            }
            set {
                this.serverAddressField = value;
                this.RaisePropertyChanged("ServerAddress");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string LocalAddress {
            get {
                return this.localAddressField;
            }
            set {
                this.localAddressField = value;
                this.RaisePropertyChanged("LocalAddress");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public bool LocalValid {
            get {
                return this.localValidField;
            }
            set {
                this.localValidField = value;
                this.RaisePropertyChanged("LocalValid");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class Controllers2 : object, System.ComponentModel.INotifyPropertyChanged {
        
        private int idField;
        
        private string userAccountField;
        
        private string usernameField;
        
        private string serverNameField;
        
        private string accessIDField;
        
        private string machineIDField;
        
        private string publicKeyField;
        
        private string serverVersionField;
        
        private int nodeCountField;
        
        private int userCountField;
        
        private int licensedUsersField;
        
        private string licensedMachineIDField;
        
        private bool freeLicenseField;
        
        private License2Status licenseStatusField;
        
        private int hardwareChangesField;
        
        private string localAddressField;
        
        private string publicAddressField;
        
        private bool dynamicIPField;
        
        private string gatewayAddressField;
        
        private string gatewayServerField;
        
        private int remotePortField;
        
        private string installerAccountField;
        
        private string installerNameField;
        
        private bool supportActiveField;
        
        private byte[] signatureField;
        
        private string rebrandingField;
        
        private string distributorField;
        
        private string controllerTypeField;
        
        private string controllerSerialField;
        
        private string oSSerialField;
        
        private System.DateTime lastTimeField;
        
        private int addUsersField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
                this.RaisePropertyChanged("ID");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string UserAccount {
            get {
                return this.userAccountField;
            }
            set {
                this.userAccountField = value;
                this.RaisePropertyChanged("UserAccount");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Username {
            get {
                return this.usernameField;
            }
            set {
                this.usernameField = value;
                this.RaisePropertyChanged("Username");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string ServerName {
            get {
                return this.serverNameField;
            }
            set {
                this.serverNameField = value;
                this.RaisePropertyChanged("ServerName");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string AccessID {
            get {
                return this.accessIDField;
            }
            set {
                this.accessIDField = value;
                this.RaisePropertyChanged("AccessID");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string MachineID {
            get {
                return this.machineIDField;
            }
            set {
                this.machineIDField = value;
                this.RaisePropertyChanged("MachineID");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string PublicKey {
            get {
                return this.publicKeyField;
            }
            set {
                this.publicKeyField = value;
                this.RaisePropertyChanged("PublicKey");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string ServerVersion {
            get {
                return this.serverVersionField;
            }
            set {
                this.serverVersionField = value;
                this.RaisePropertyChanged("ServerVersion");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public int NodeCount {
            get {
                return this.nodeCountField;
            }
            set {
                this.nodeCountField = value;
                this.RaisePropertyChanged("NodeCount");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public int UserCount {
            get {
                return this.userCountField;
            }
            set {
                this.userCountField = value;
                this.RaisePropertyChanged("UserCount");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public int LicensedUsers {
            get {
                return this.licensedUsersField;
            }
            set {
                this.licensedUsersField = value;
                this.RaisePropertyChanged("LicensedUsers");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public string LicensedMachineID {
            get {
                return this.licensedMachineIDField;
            }
            set {
                this.licensedMachineIDField = value;
                this.RaisePropertyChanged("LicensedMachineID");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public bool FreeLicense {
            get {
                return this.freeLicenseField;
            }
            set {
                this.freeLicenseField = value;
                this.RaisePropertyChanged("FreeLicense");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public License2Status LicenseStatus {
            get {
                return this.licenseStatusField;
            }
            set {
                this.licenseStatusField = value;
                this.RaisePropertyChanged("LicenseStatus");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public int HardwareChanges {
            get {
                return this.hardwareChangesField;
            }
            set {
                this.hardwareChangesField = value;
                this.RaisePropertyChanged("HardwareChanges");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public string LocalAddress {
            get {
                return this.localAddressField;
            }
            set {
                this.localAddressField = value;
                this.RaisePropertyChanged("LocalAddress");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public string PublicAddress {
            get {
                return this.publicAddressField;
            }
            set {
                this.publicAddressField = value;
                this.RaisePropertyChanged("PublicAddress");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public bool DynamicIP {
            get {
                return this.dynamicIPField;
            }
            set {
                this.dynamicIPField = value;
                this.RaisePropertyChanged("DynamicIP");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=18)]
        public string GatewayAddress {
            get {
                return this.gatewayAddressField;
            }
            set {
                this.gatewayAddressField = value;
                this.RaisePropertyChanged("GatewayAddress");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=19)]
        public string GatewayServer {
            get {
                return this.gatewayServerField;
            }
            set {
                this.gatewayServerField = value;
                this.RaisePropertyChanged("GatewayServer");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=20)]
        public int RemotePort {
            get {
                return this.remotePortField;
            }
            set {
                this.remotePortField = value;
                this.RaisePropertyChanged("RemotePort");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=21)]
        public string InstallerAccount {
            get {
                return this.installerAccountField;
            }
            set {
                this.installerAccountField = value;
                this.RaisePropertyChanged("InstallerAccount");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=22)]
        public string InstallerName {
            get {
                return this.installerNameField;
            }
            set {
                this.installerNameField = value;
                this.RaisePropertyChanged("InstallerName");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=23)]
        public bool SupportActive {
            get {
                return this.supportActiveField;
            }
            set {
                this.supportActiveField = value;
                this.RaisePropertyChanged("SupportActive");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=24)]
        public byte[] Signature {
            get {
                return this.signatureField;
            }
            set {
                this.signatureField = value;
                this.RaisePropertyChanged("Signature");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=25)]
        public string Rebranding {
            get {
                return this.rebrandingField;
            }
            set {
                this.rebrandingField = value;
                this.RaisePropertyChanged("Rebranding");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=26)]
        public string Distributor {
            get {
                return this.distributorField;
            }
            set {
                this.distributorField = value;
                this.RaisePropertyChanged("Distributor");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=27)]
        public string ControllerType {
            get {
                return this.controllerTypeField;
            }
            set {
                this.controllerTypeField = value;
                this.RaisePropertyChanged("ControllerType");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=28)]
        public string ControllerSerial {
            get {
                return this.controllerSerialField;
            }
            set {
                this.controllerSerialField = value;
                this.RaisePropertyChanged("ControllerSerial");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=29)]
        public string OSSerial {
            get {
                return this.oSSerialField;
            }
            set {
                this.oSSerialField = value;
                this.RaisePropertyChanged("OSSerial");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=30)]
        public System.DateTime LastTime {
            get {
                return this.lastTimeField;
            }
            set {
                this.lastTimeField = value;
                this.RaisePropertyChanged("LastTime");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=31)]
        public int AddUsers {
            get {
                return this.addUsersField;
            }
            set {
                this.addUsersField = value;
                this.RaisePropertyChanged("AddUsers");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class License2 : object, System.ComponentModel.INotifyPropertyChanged {
        
        private int idField;
        
        private string userAccountField;
        
        private string usernameField;
        
        private string serverNameField;
        
        private string accessIDField;
        
        private string machineIDField;
        
        private string serverVersionField;
        
        private int nodeCountField;
        
        private int userCountField;
        
        private int licensedUsersField;
        
        private string licensedMachineIDField;
        
        private bool freeLicenseField;
        
        private License2Status licenseStatusField;
        
        private string publicAddressField;
        
        private bool dynamicIPField;
        
        private string localAddressField;
        
        private string gatewayAddressField;
        
        private string gatewayServerField;
        
        private int remotePortField;
        
        private string installerAccountField;
        
        private string installerNameField;
        
        private bool supportActiveField;
        
        private byte[] signatureField;
        
        private string rebrandingField;
        
        private string distributorField;
        
        private string controllerTypeField;
        
        private string controllerSerialField;
        
        private string publicKeyField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
                this.RaisePropertyChanged("ID");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string UserAccount {
            get {
                return this.userAccountField;
            }
            set {
                this.userAccountField = value;
                this.RaisePropertyChanged("UserAccount");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Username {
            get {
                return this.usernameField;
            }
            set {
                this.usernameField = value;
                this.RaisePropertyChanged("Username");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string ServerName {
            get {
                return this.serverNameField;
            }
            set {
                this.serverNameField = value;
                this.RaisePropertyChanged("ServerName");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string AccessID {
            get {
                return this.accessIDField;
            }
            set {
                this.accessIDField = value;
                this.RaisePropertyChanged("AccessID");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string MachineID {
            get {
                return this.machineIDField;
            }
            set {
                this.machineIDField = value;
                this.RaisePropertyChanged("MachineID");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string ServerVersion {
            get {
                return this.serverVersionField;
            }
            set {
                this.serverVersionField = value;
                this.RaisePropertyChanged("ServerVersion");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public int NodeCount {
            get {
                return this.nodeCountField;
            }
            set {
                this.nodeCountField = value;
                this.RaisePropertyChanged("NodeCount");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public int UserCount {
            get {
                return this.userCountField;
            }
            set {
                this.userCountField = value;
                this.RaisePropertyChanged("UserCount");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public int LicensedUsers {
            get {
                return this.licensedUsersField;
            }
            set {
                this.licensedUsersField = value;
                this.RaisePropertyChanged("LicensedUsers");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public string LicensedMachineID {
            get {
                return this.licensedMachineIDField;
            }
            set {
                this.licensedMachineIDField = value;
                this.RaisePropertyChanged("LicensedMachineID");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public bool FreeLicense {
            get {
                return this.freeLicenseField;
            }
            set {
                this.freeLicenseField = value;
                this.RaisePropertyChanged("FreeLicense");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public License2Status LicenseStatus {
            get {
                return this.licenseStatusField;
            }
            set {
                this.licenseStatusField = value;
                this.RaisePropertyChanged("LicenseStatus");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public string PublicAddress {
            get {
                return this.publicAddressField;
            }
            set {
                this.publicAddressField = value;
                this.RaisePropertyChanged("PublicAddress");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public bool DynamicIP {
            get {
                return this.dynamicIPField;
            }
            set {
                this.dynamicIPField = value;
                this.RaisePropertyChanged("DynamicIP");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public string LocalAddress {
            get {
                return this.localAddressField;
            }
            set {
                this.localAddressField = value;
                this.RaisePropertyChanged("LocalAddress");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public string GatewayAddress {
            get {
                return this.gatewayAddressField;
            }
            set {
                this.gatewayAddressField = value;
                this.RaisePropertyChanged("GatewayAddress");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public string GatewayServer {
            get {
                return this.gatewayServerField;
            }
            set {
                this.gatewayServerField = value;
                this.RaisePropertyChanged("GatewayServer");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=18)]
        public int RemotePort {
            get {
                return this.remotePortField;
            }
            set {
                this.remotePortField = value;
                this.RaisePropertyChanged("RemotePort");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=19)]
        public string InstallerAccount {
            get {
                return this.installerAccountField;
            }
            set {
                this.installerAccountField = value;
                this.RaisePropertyChanged("InstallerAccount");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=20)]
        public string InstallerName {
            get {
                return this.installerNameField;
            }
            set {
                this.installerNameField = value;
                this.RaisePropertyChanged("InstallerName");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=21)]
        public bool SupportActive {
            get {
                return this.supportActiveField;
            }
            set {
                this.supportActiveField = value;
                this.RaisePropertyChanged("SupportActive");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=22)]
        public byte[] Signature {
            get {
                return this.signatureField;
            }
            set {
                this.signatureField = value;
                this.RaisePropertyChanged("Signature");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=23)]
        public string Rebranding {
            get {
                return this.rebrandingField;
            }
            set {
                this.rebrandingField = value;
                this.RaisePropertyChanged("Rebranding");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=24)]
        public string Distributor {
            get {
                return this.distributorField;
            }
            set {
                this.distributorField = value;
                this.RaisePropertyChanged("Distributor");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=25)]
        public string ControllerType {
            get {
                return this.controllerTypeField;
            }
            set {
                this.controllerTypeField = value;
                this.RaisePropertyChanged("ControllerType");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=26)]
        public string ControllerSerial {
            get {
                return this.controllerSerialField;
            }
            set {
                this.controllerSerialField = value;
                this.RaisePropertyChanged("ControllerSerial");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=27)]
        public string PublicKey {
            get {
                return this.publicKeyField;
            }
            set {
                this.publicKeyField = value;
                this.RaisePropertyChanged("PublicKey");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class License : object, System.ComponentModel.INotifyPropertyChanged {
        
        private int idField;
        
        private LicenseType licenseTypeField;
        
        private string usernameField;
        
        private string locationField;
        
        private string machineIDField;
        
        private LicenseProfile licenseProfileField;
        
        private bool licenseExpiresField;
        
        private System.DateTime expirationDateField;
        
        private int additionalUsersField;
        
        private byte[] signatureField;
        
        private string currentMachineIDField;
        
        private int deviceCountField;
        
        private int taskCountField;
        
        private int themeCountField;
        
        private int userCountField;
        
        private LicenseStatus licenseStatusField;
        
        private string endpointsField;
        
        private string ownerField;
        
        private int nodeCountField;
        
        private string serverVersionField;
        
        private string publicAddressField;
        
        private string localAddressField;
        
        private bool dynamicIPField;
        
        private string accessIDField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
                this.RaisePropertyChanged("ID");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public LicenseType LicenseType {
            get {
                return this.licenseTypeField;
            }
            set {
                this.licenseTypeField = value;
                this.RaisePropertyChanged("LicenseType");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Username {
            get {
                return this.usernameField;
            }
            set {
                this.usernameField = value;
                this.RaisePropertyChanged("Username");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string Location {
            get {
                return this.locationField;
            }
            set {
                this.locationField = value;
                this.RaisePropertyChanged("Location");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string MachineID {
            get {
                return this.machineIDField;
            }
            set {
                this.machineIDField = value;
                this.RaisePropertyChanged("MachineID");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public LicenseProfile LicenseProfile {
            get {
                return this.licenseProfileField;
            }
            set {
                this.licenseProfileField = value;
                this.RaisePropertyChanged("LicenseProfile");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public bool LicenseExpires {
            get {
                return this.licenseExpiresField;
            }
            set {
                this.licenseExpiresField = value;
                this.RaisePropertyChanged("LicenseExpires");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public System.DateTime ExpirationDate {
            get {
                return this.expirationDateField;
            }
            set {
                this.expirationDateField = value;
                this.RaisePropertyChanged("ExpirationDate");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public int AdditionalUsers {
            get {
                return this.additionalUsersField;
            }
            set {
                this.additionalUsersField = value;
                this.RaisePropertyChanged("AdditionalUsers");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=9)]
        public byte[] Signature {
            get {
                return this.signatureField;
            }
            set {
                this.signatureField = value;
                this.RaisePropertyChanged("Signature");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public string CurrentMachineID {
            get {
                return this.currentMachineIDField;
            }
            set {
                this.currentMachineIDField = value;
                this.RaisePropertyChanged("CurrentMachineID");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public int DeviceCount {
            get {
                return this.deviceCountField;
            }
            set {
                this.deviceCountField = value;
                this.RaisePropertyChanged("DeviceCount");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public int TaskCount {
            get {
                return this.taskCountField;
            }
            set {
                this.taskCountField = value;
                this.RaisePropertyChanged("TaskCount");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public int ThemeCount {
            get {
                return this.themeCountField;
            }
            set {
                this.themeCountField = value;
                this.RaisePropertyChanged("ThemeCount");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public int UserCount {
            get {
                return this.userCountField;
            }
            set {
                this.userCountField = value;
                this.RaisePropertyChanged("UserCount");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public LicenseStatus LicenseStatus {
            get {
                return this.licenseStatusField;
            }
            set {
                this.licenseStatusField = value;
                this.RaisePropertyChanged("LicenseStatus");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public string Endpoints {
            get {
                return this.endpointsField;
            }
            set {
                this.endpointsField = value;
                this.RaisePropertyChanged("Endpoints");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public string Owner {
            get {
                return this.ownerField;
            }
            set {
                this.ownerField = value;
                this.RaisePropertyChanged("Owner");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=18)]
        public int NodeCount {
            get {
                return this.nodeCountField;
            }
            set {
                this.nodeCountField = value;
                this.RaisePropertyChanged("NodeCount");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=19)]
        public string ServerVersion {
            get {
                return this.serverVersionField;
            }
            set {
                this.serverVersionField = value;
                this.RaisePropertyChanged("ServerVersion");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=20)]
        public string PublicAddress {
            get {
                return this.publicAddressField;
            }
            set {
                this.publicAddressField = value;
                this.RaisePropertyChanged("PublicAddress");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=21)]
        public string LocalAddress {
            get {
                return this.localAddressField;
            }
            set {
                this.localAddressField = value;
                this.RaisePropertyChanged("LocalAddress");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=22)]
        public bool DynamicIP {
            get {
                return this.dynamicIPField;
            }
            set {
                this.dynamicIPField = value;
                this.RaisePropertyChanged("DynamicIP");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=23)]
        public string AccessID {
            get {
                return this.accessIDField;
            }
            set {
                this.accessIDField = value;
                this.RaisePropertyChanged("AccessID");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class NORSAVANServiceSoapClient : System.ServiceModel.ClientBase<MelviLix.NORSAVANService.NORSAVANServiceSoap>, MelviLix.NORSAVANService.NORSAVANServiceSoap {
        
        public NORSAVANServiceSoapClient() {
        }
        
        public NORSAVANServiceSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public NORSAVANServiceSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public NORSAVANServiceSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public NORSAVANServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public MelviLix.NORSAVANService.InstallerData GetNORSAVANUpdates(bool mono) {
            return base.Channel.GetNORSAVANUpdates(mono);
        }
        
        public MelviLix.NORSAVANService.License RegisterController(MelviLix.NORSAVANService.License license) {
            return base.Channel.RegisterController(license);
        }
        
        public MelviLix.NORSAVANService.License2 RegisterController2(MelviLix.NORSAVANService.License2 license) {
            return base.Channel.RegisterController2(license);
        }
        
        public MelviLix.NORSAVANService.Controllers2[] GetControllers(string userName, string password) {
            return base.Channel.GetControllers(userName, password);
        }
        
        public void GetControllersJson(string userName, string password) {
            base.Channel.GetControllersJson(userName, password);
        }
        
        public MelviLix.NORSAVANService.Controllers2 GetController(string accessID) {
            return base.Channel.GetController(accessID);
        }
        
        public void GetControllerJson(string accessID) {
            base.Channel.GetControllerJson(accessID);
        }
        
        public string GetPublicAddress(string accessID) {
            return base.Channel.GetPublicAddress(accessID);
        }
        
        public void GetPublicAddressJson(string accessID) {
            base.Channel.GetPublicAddressJson(accessID);
        }
        
        public MelviLix.NORSAVANService.ServerAddresses GetServerAddresses(string accessID) {
            return base.Channel.GetServerAddresses(accessID);
        }
        
        public void GetServerAddressesJson(string accessID) {
            base.Channel.GetServerAddressesJson(accessID);
        }
        
        public void SendEmail(int controllerID, string hardwareID, string to, string subject, string messsage) {
            base.Channel.SendEmail(controllerID, hardwareID, to, subject, messsage);
        }
        
        public void SendNotificationAndroid(int controllerID, string hardwareID, string gcmToken, string messsage) {
            base.Channel.SendNotificationAndroid(controllerID, hardwareID, gcmToken, messsage);
        }
        
        public void SendNotificationiOS(int controllerID, string hardwareID, string gcmToken, string messsage) {
            base.Channel.SendNotificationiOS(controllerID, hardwareID, gcmToken, messsage);
        }
    }
}
