/*
 * UserData groups a user's available and current language and region, name and contact details,
 * path, type, image and notification switches. UserPathInfo is a smaller serializable entry that
 * pairs a display name and user path with an image held as a plain string instead of an
 * ImageReference.
 */
#region
using MelviLix.Helpers;
using MelviLix.References;
#endregion

namespace MelviLix.Data
{
    public class UserData
    {
        public List<string> AvailableLanguages;
        public List<string> AvailableRegions;
        public string? CurrentLanguage;
        public string? CurrentRegion;
        public string? Username;
        public string? LastName;
        public string? FirstName;
        public string? EmailAddress;
        public string? GSMNumber;
        public string? UserPath;
        public int UserType;
        public ImageReference? Image;
        public bool ForwardAlert { get; set; }
        public bool ForwardEvent { get; set; }
        public bool EnablePush { get; set; }

    }
    [Serializable]
    public class UserPathInfo
    {
        public string? DisplayName { get; set; }
        public string? UserPath { get; set; }
        public string? Image { get; set; }
        
    }
}
