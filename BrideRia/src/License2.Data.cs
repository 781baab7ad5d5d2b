using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace BrideRia.Data
{
  [Serializable]
  public class License2 : ISerializable
  {
    #region Constants and Members
    private DateTime mLastTime;
    #endregion Constants and Members

    #region Public Functions
    public void Initialize()
    {
      ID = -1;
      Username = string.Empty;
      ServerName = string.Empty;
      ServerName = string.Empty;
      LicensedUsers = 1;
      Signature = null;
      FreeLicense = false;
      LicenseStatus = License2Status.NotRegistered;
      PublicAddress = string.Empty;
      LocalAddress = string.Empty;
      GatewayAddress = string.Empty;
      GatewayServer = string.Empty;
      InstallerAccount = string.Empty;
      InstallerName = string.Empty;
      Rebranding = string.Empty;
      Distributor = string.Empty;
      ControllerType = string.Empty;
      ControllerSerial = string.Empty;
    }
    public License2()
    {
      Initialize();
    }
    public License2(SerializationInfo info, StreamingContext ctxt)
    {
      DeSerialize(info, ctxt);
    }
    public void DeSerialize(SerializationInfo info, StreamingContext ctxt)
    {
      Initialize();

      //Get the values from info and assign them to the appropriate properties
      try
      {
        ID = info.GetInt32("ID");
        UserAccount = (string)info.GetString("UserAccount");
        Username = (string)info.GetString("Username");
        ServerName = (string)info.GetString("ServerName");
        AccessID = (string)info.GetString("AccessID");
        MachineID = (string)info.GetString("MachineID");
        ServerVersion = (string)info.GetString("ServerVersion");
        NodeCount = info.GetInt32("NodeCount");
        UserCount = info.GetInt32("UserCount");
        LicensedUsers = info.GetInt32("LicensedUsers");
        LicensedMachineID = info.GetString("LicensedMachineID");
        FreeLicense = info.GetBoolean("FreeLicense");
        LicenseStatus = (License2Status)info.GetValue("LicenseStatus", typeof(License2Status));
        LocalAddress = (string)info.GetString("LocalAddress");
        PublicAddress = (string)info.GetString("PublicAddress");
        DynamicIP = info.GetBoolean("DynamicIP");
        GatewayAddress = (string)info.GetString("GatewayAddress");
        GatewayServer = (string)info.GetString("GatewayServer");
        RemotePort = info.GetInt32("RemotePort");
        TunnelService = info.GetBoolean("TunnelService");
        InstallerAccount = (string)info.GetString("InstallerAccount");
        SupportActive = info.GetBoolean("SupportActive");
        InstallerName = (string)info.GetString("InstallerName");
        Signature = (byte[])info.GetValue("Signature", typeof(byte[]));
        Rebranding = (string)info.GetString("Rebranding");
        Distributor = (string)info.GetString("Distributor");
        ControllerType = (string)info.GetString("ControllerType");
        ControllerSerial = (string)info.GetString("ControllerSerial");

        foreach (SerializationEntry entry in info)
        {
          if (entry.Name == "PublicKey" && entry.ObjectType == typeof(string)) PublicKey = (string)entry.Value;
        }
      }
      catch (Exception)
      {
      }
    }
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("ID", ID);
      info.AddValue("UserAccount", UserAccount);
      info.AddValue("Username", Username);
      info.AddValue("ServerName", ServerName);
      info.AddValue("MachineID", MachineID);
      info.AddValue("AccessID", AccessID);
      info.AddValue("ServerVersion", ServerVersion);
      info.AddValue("NodeCount", NodeCount);
      info.AddValue("UserCount", UserCount);
      info.AddValue("LicensedUsers", LicensedUsers);
      info.AddValue("LicensedMachineID", LicensedMachineID);
      info.AddValue("FreeLicense", FreeLicense);
      info.AddValue("LicenseStatus", LicenseStatus);
      info.AddValue("LocalAddress", LocalAddress);
      info.AddValue("PublicAddress", PublicAddress);
      info.AddValue("DynamicIP", DynamicIP);
      info.AddValue("GatewayAddress", GatewayAddress);
      info.AddValue("GatewayServer", GatewayServer);
      info.AddValue("RemotePort", RemotePort);
      info.AddValue("TunnelService", TunnelService);
      info.AddValue("InstallerAccount", InstallerAccount);
      info.AddValue("InstallerName", InstallerName);
      info.AddValue("SupportActive", SupportActive);
      info.AddValue("Signature", Signature);
      info.AddValue("Rebranding", Rebranding);
      info.AddValue("Distributor", Distributor);
      info.AddValue("ControllerType", ControllerType);
      info.AddValue("ControllerSerial", ControllerSerial);
      info.AddValue("PublicKey", PublicKey);
    }
    public override string ToString()
    {
      return Enum.GetName(LicenseStatus.GetType(), LicenseStatus);
    }
    #endregion Public Functions

    #region Public Properties
    [Category("\t\t\tInfo")]
    [DisplayName("License")]
    [Description("Current license status.")]
    [ReadOnly(true)]
    public string LicenseStatusText { get { string countInfo = " (" + UserCount.ToString() + "/" + LicensedUsers.ToString() + " Users)"; switch (LicenseStatus) { case License2Status.Valid: { if (FreeLicense) return "FREE" + countInfo; return "Valid" + countInfo; } case License2Status.NotRegistered: { return "Not Registered" + countInfo; } case License2Status.UsersExceeded: { return "Exceeded" + countInfo; } case License2Status.SignatureError: { return "Signature Error"; } case License2Status.WrongID: { return "Wrong ID"; } case License2Status.Revoked: { return "Revoked"; } } return "";
      } }
    [Category("\t\t\tInfo")]
    [Description("License ID.")]
    [ReadOnly(true)]
    public int ID { get; set; }
    [Browsable(false)]
    public string ControllerSerial { get; set; }
    [Category("\t\t\tInfo")]
    [DisplayName("Serial Number")]
    [Description("Hardware serial number.")]
    [ReadOnly(true)]
    public string ControllerSerialText { get { if (string.IsNullOrEmpty(ControllerSerial)) return "/"; return ControllerSerial; } }
    [Browsable(false)]
    public string UserAccount { get; set; }
    [Category("\t\t\tInfo")]
    [DisplayName("Username")]
    [Description("License owner.")]
    [ReadOnly(true)]
    public string Username { get; set; }
    [Category("\t\t\tInfo")]
    [DisplayName("Server Name")]
    [Description("Name of the norsaVan Server (name of the building).")]
    [ReadOnly(true)]
    public string ServerName { get; set; }
    [Category("\t\t\tInfo")]
    [DisplayName("Access ID")]
    [Description("Access ID string for connecting to the server.")]
    [ReadOnly(true)]
    public string AccessID { get; set; }
    [Category("\t\t\tInfo")]
    [DisplayName("Machine ID")]
    [Description("Current machine ID.")]
    [ReadOnly(true)]
    public string MachineID { get; set; }
    [Category("\t\t\tInfo")]
    [DisplayName("Server Version")]
    [Description("Current server version.")]
    [ReadOnly(true)]
    public string ServerVersion { get; set; }
    [Category("\t\t\tInfo")]
    [DisplayName("Node Count")]
    [Description("Total node count.")]
    [ReadOnly(true)]
    public int NodeCount { get; set; }
    [Category("\t\t\tInfo")]
    [DisplayName("User Count")]
    [Description("User count.")]
    [ReadOnly(true)]
    public int UserCount { get; set; }

    [Category("\t\t\tInfo")]
    [DisplayName("Tunnel Service")]
    [Description("Indicates if tunnel service for KNX is enabled.")]
    [ReadOnly(true)]
    public bool TunnelService { get; set; }
    [Browsable(false)]
    public int LicensedUsers { get; set; }
    [Browsable(false)]
    public string LicensedMachineID { get; set; }
    [Browsable(false)]
    public bool FreeLicense { get; set; }
    [Browsable(false)]
    public License2Status LicenseStatus { get; set; }



    [Category("\t\tAccess")]
    [DisplayName("Public Address")]
    [Description("Server address accessable from internet.")]
    [ReadOnly(true)]
    public string PublicAddress { get; set; }
    [Browsable(false)]
    public bool DynamicIP { get; set; }
    [Category("\t\tAccess")]
    [DisplayName("Local Address")]
    [Description("Server address on the local network (optional).")]
    [ReadOnly(true)]
    public string LocalAddress { get; set; }
    [Category("\t\tAccess")]
    [DisplayName("Gateway Address")]
    [Description("Access for servers behing NAT.")]
    [ReadOnly(true)]
    public string GatewayAddress { get; set; }
    [Browsable(false)]
    public string GatewayServer { get; set; }
    [Browsable(false)]
    public int RemotePort { get; set; }

    [Browsable(false)]
    public string InstallerAccount { get; set; }
    [Browsable(false)]
    [Category("\tSupport")]
    [DisplayName("Installer Name")]
    [Description("The name of the installer providing the remote support for this configuration.")]
    [ReadOnly(true)]
    public string InstallerName { get; set; }
    [Browsable(false)]
    [Category("\tSupport")]
    [DisplayName("Activated")]
    [Description("Remote support status.")]
    [ReadOnly(true)]
    public bool SupportActive { get; set; }
    
    
    
    [Browsable(false)]
    public byte[] Signature { get; set; }
    [Browsable(false)]
    public string PublicKey { get; set; }

    [Browsable(false)]
    public string Rebranding { get; set; }
    [Browsable(false)]
    public string Distributor { get; set; }
    [Browsable(false)]
    public string ControllerType { get; set; }
    #endregion Public Properties

    // UserCount and NodeCount are counted from the configuration first (License2Extensions in MelviLix).
    public void VerifyLicense()
    {
      // ID not set // (not registered yet)
      if (ID == -1)
      {
        LicenseStatus = License2Status.NotRegistered;
        return;
      }

      // Revoked //
      if (Signature == null)
      {
        LicenseStatus = License2Status.Revoked;
        return;
      }

      // Check signature //
      if (!CheckSignature())
      {
        LicenseStatus = License2Status.SignatureError;
        return;
      }

      // Check ID //
      if (!MachineID.Equals(LicensedMachineID))
      {
        LicenseStatus = License2Status.WrongID;
        return;
      }

      // Check Users //
      if (UserCount <= LicensedUsers)
      {
        LicenseStatus = License2Status.Valid;
      }
      else
      {
        LicenseStatus = License2Status.UsersExceeded;
      }

      // update time //
      mLastTime = DateTime.Now;
    }
    public bool CheckSignature()
    {
      // Create a new instance of the RSACryptoServiceProvider class and
      // automatically create a new key-pair.
      using (System.Security.Cryptography.RSACryptoServiceProvider RSAalg = new System.Security.Cryptography.RSACryptoServiceProvider())
      {
        #region key
        // placeholder: CSP public key blob of the license signer
        byte[] pKey = { 0 };
        #endregion

        try { RSAalg.ImportCspBlob(pKey); }
        catch (Exception) { return false; } // without the signer's key no signature verifies
        using (System.Security.Cryptography.SHA1 shaM = System.Security.Cryptography.SHA1.Create())
        {
          if (Signature != null)
            return RSAalg.VerifyData(ComputeHash(), shaM, Signature);
        }
      }
      return false;
    }
    public byte[] ComputeHash()
    {
      string text = "";
      text += Username;
      text += ServerName;
      text += AccessID;
      text += FreeLicense.ToString();
      text += LicensedUsers.ToString();
      text += LicensedMachineID;

      // encode text
      return (new UTF8Encoding()).GetBytes(text);
    }

    [Browsable(false)]
    public string LicenseRequestLink(string url) { return url + "Account/LicenseUpgrade?controllerID=" + ID.ToString() + "&hardwareID=" + MachineID; }
    [Browsable(false)]
    public string LicenseErrorReportLink(string url) { return url + "Account/LicenseErrorReport?controllerID=" + ID.ToString() + "&hardwareID=" + MachineID; }
    [Browsable(false)]
    public string RegisterControllerLink(string url) { return url + "Account/RegisterController?controllerID=" + ID.ToString() + "&hardwareID=" + MachineID; }
    [Browsable(false)]
    public string UpdateControllerLink(string url) { return url + "Account/UpdateController?controllerID=" + ID.ToString() + "&hardwareID=" + MachineID; }
    [Browsable(false)]
    [JsonIgnore]
    public string LicenseMessage
    {
      get
      {
        switch (LicenseStatus)
        {
          case License2Status.Valid:
            {
              if (FreeLicense)
                return "Thank you for using FREE norsaVan License. To remove this message please buy the license.";
              return "Valid";
            }
          case License2Status.NotRegistered:
            {
              return "Please register the controller and receive a FREE license.";
            }
          case License2Status.UsersExceeded:
            {
              return "The number of licensed users is exceeded. Please buy more users or remove additional users to remove this message.";
            }
          case License2Status.SignatureError:
            {
              return "The license contains a signature error. Please report the error to to remove this message.";
            }
          case License2Status.WrongID:
            {
              return "The hardware for the license has changed. Please report the error to to remove this message.";
            }
          case License2Status.Revoked:
            {
              return "The license for this controller was revoked.";
            }
        }
        return "";
      }
    }

    public bool WasUpdated(DateTime lastTime)
    {
      if (mLastTime > lastTime)
        return true;
      return false;
    }

    public void ClockSentBackInTime(DateTime currentTime)
    {
      if (mLastTime > currentTime)
      {
        mLastTime = currentTime;
      }
    }

    public bool Equals(License2 license)
    {
      if (ID != license.ID) return false;
      if (UserAccount != license.UserAccount) return false;
      if (Username != license.Username) return false;
      if (ServerName != license.ServerName) return false;
      if (AccessID != license.AccessID) return false;
      if (MachineID != license.MachineID) return false;
      if (ServerVersion != license.ServerVersion) return false;
      if (NodeCount != license.NodeCount) return false;
      if (UserCount != license.UserCount) return false;
      if (LicensedUsers != license.LicensedUsers) return false;
      if (LicensedMachineID != license.LicensedMachineID) return false;
      if (FreeLicense != license.FreeLicense) return false;
      if (LicenseStatus != license.LicenseStatus) return false;
      if (LocalAddress != license.LocalAddress) return false;
      if (PublicAddress != license.PublicAddress) return false;
      if (DynamicIP != license.DynamicIP) return false;
      if (GatewayAddress != license.GatewayAddress) return false;
      if (GatewayServer != license.GatewayServer) return false;
      if (RemotePort != license.RemotePort) return false;
      if (TunnelService != license.TunnelService) return false;
      if (InstallerAccount != license.InstallerAccount) return false;
      if (SupportActive != license.SupportActive) return false;
      if (InstallerName != license.InstallerName) return false;
      if (Rebranding != license.Rebranding) return false;
      if (Distributor != license.Distributor) return false;
      if (ControllerType != license.ControllerType) return false;
      if (ControllerSerial != license.ControllerSerial) return false;
      if (PublicKey != license.PublicKey) return false;
      if (Signature == null || license.Signature == null ? Signature != license.Signature : !Signature.SequenceEqual(license.Signature)) return false;
      return true;
    }

    public string GetWebAddress(string user, string password)
    {
      string webAddress = "";
      if (!string.IsNullOrEmpty(GatewayAddress))
      {
        webAddress = GatewayAddress;
      }
      if (!string.IsNullOrEmpty(PublicAddress))
      {
        webAddress = PublicAddress;
      }
      return "<a href=\"" + webAddress + "\">" + webAddress + "</a>";
    }
    public string GetAndroidApp()
    {
      return "<a href=\"https://play.google.com/store/apps/details?id=com.renrilia.bosclient\">Play Store</a>";
    }
    public string GetiOSApp()
    {
      return "<a href=\"https://apps.apple.com/app/norsavan-client/id921756580\">App Store</a>";
    }

  }
}
