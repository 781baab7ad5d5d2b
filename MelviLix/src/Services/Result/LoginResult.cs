/*
 * Data contract returned after login. Most members are plain values that the caller fills in. The
 * license links and LicenseMessage are not stored: each read goes through the private License
 * property to Instance.NORSAVANServerInstance.Server.License, so they reflect the license at the
 * moment of serialization.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using BrideRia.Data;
using MelviLix.Data;
using System.Text.Json.Serialization;
using MelviLix.Helpers;
using Instance = MelviLix.Helpers.Instance;

namespace MelviLix.Services.Result;

[DataContract(Namespace = "WebService")]
public class LoginResult
{
    /// <summary>
    /// SessionID is typed object, so any value type or reference can be placed here.
    /// </summary>
    [DataMember] public object SessionID;
    [DataMember] public int ServerUTCOffset;

    [DataMember] public string Status { get; set; }

    [DataMember] public string UserPath { get; set; }

    [DataMember] public string LicenseJSON { get; set; }

    [DataMember] public string ServerVersion { get; set; }
    [DataMember] public long TranslationsTime { get; set; }

    [DataMember] public long StartTime { get; set; }

    [DataMember] public System.Globalization.CultureInfo Culture { get; set; }

    [DataMember] public UserType Privileges { get; set; }

    [DataMember] public double ServerTime { get; set; }

    [DataMember] public string DeviceName { get; set; }

    [DataMember] public string DevicePath { get; set; }

    /// <summary>
    /// This property is private and JsonIgnore, so it is a lookup source only and never part of the
    /// payload.
    /// </summary>
    [JsonIgnore]
    private License2 License => Instance.NORSAVANServerInstance.Server.License;

    /// <summary>
    /// Because of the null-conditional call, this and the three following links are null when
    /// License is null; for example, a null license makes all four links null.
    /// </summary>
    [DataMember] public string LicenseRequestLink => License?.LicenseRequestLink(NORSAVANUrls.WebsiteUrl);
    
    [DataMember] public string LicenseErrorReportLink => License?.LicenseErrorReportLink(NORSAVANUrls.WebsiteUrl);
    
    [DataMember] public string RegisterControllerLink => License?.RegisterControllerLink(NORSAVANUrls.WebsiteUrl);
    
    [DataMember] public string UpdateControllerLink => License?.UpdateControllerLink(NORSAVANUrls.WebsiteUrl);
    
    /// <summary>
    /// LicenseMessage is likewise null when there is no license.
    /// </summary>
    [DataMember] public string LicenseMessage => License?.LicenseMessage;
    
    [DataMember] public bool ShowPasswordWarning { get; set; }
    
    [DataMember] public bool ShowEmailPrompt { get; set; }

    [DataMember] public List<Event> UnacknowledgedAlerts { get; set; }
}
