using MelviLix.NameSpace;

namespace MelviLix.Helpers
{
    public static class SystemImagePath
    {
        /// <summary>
        /// The system image of that name (from the NORSAVANImages assembly) as a data URI a web page can
        /// show; empty when the image is not there.
        /// </summary>
        public static string GetImagePath(string name)
        {
            return IconResource.GetDataUri("NORSAVANImages", name);
        }
    }
}
