namespace MelviLix.NORSAVANService
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="NORSAVANService.NORSAVANServiceSoap")]
    public interface NORSAVANServiceSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetNORSAVANUpdates", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        InstallerData GetNORSAVANUpdates(bool mono);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/RegisterController", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        License RegisterController(License license);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/RegisterController2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        License2 RegisterController2(License2 license);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetControllers", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Controllers2[] GetControllers(string userName, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetControllersJson", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void GetControllersJson(string userName, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetController", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Controllers2 GetController(string accessID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetControllerJson", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void GetControllerJson(string accessID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetPublicAddress", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string GetPublicAddress(string accessID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetPublicAddressJson", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void GetPublicAddressJson(string accessID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetServerAddresses", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ServerAddresses GetServerAddresses(string accessID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetServerAddressesJson", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void GetServerAddressesJson(string accessID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/SendEmail", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void SendEmail(int controllerID, string hardwareID, string to, string subject, string messsage);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/SendNotificationAndroid", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void SendNotificationAndroid(int controllerID, string hardwareID, string gcmToken, string messsage);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/SendNotificationiOS", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void SendNotificationiOS(int controllerID, string hardwareID, string gcmToken, string messsage);
    }
}
