/*
 * Starts the client executable from its Program Files folder, passing the given profile as a
 * -profile: argument that holds the profile's serialized form in Base64; a null profile starts it
 * with no arguments. Any exception while building the path, serializing or launching shows a
 * message box instead.
 */
using MelviLix.Client.Data;
using MelviLix.Helpers.Hardware;
using MelviLix.Helpers.Serialization;
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace UICommon.Common
{
    public static class OpenClient
    {
        public static void StartProfile(ConnectionProfile CurrentProfile)
        {
            try
            {
                string programFilesDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "RenriLia", "norsaVan Client");

                // Base64 of the UTF-8 bytes keeps the serialized profile free of spaces and quotes
                // on the command line, and Install's bundle path builds the same argument.
                string profile = CurrentProfile != null ? "-profile:" + Convert.ToBase64String(Encoding.UTF8.GetBytes(NorsavanSerializer.Serialize(CurrentProfile))) : "";
                OS.StartProcessAsyncWindow("NORSAVANClient.exe", profile, programFilesDir);
            }
            catch (Exception)
            {
                MessageBox.Show("Profile not found, can't open Client application.");
            }
        }
    }
}
