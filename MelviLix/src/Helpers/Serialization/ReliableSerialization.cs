/*
 * Saves objects as encrypted JSON files and loads them back, logging failures through the server
 * instead of throwing. Save serializes with the default context, encrypts with the password and
 * writes to a sibling ".tmp" file. It then deletes the old destination and moves the temp file
 * into place. Both loaders fall back to the ".tmp" file when the main one is missing, which covers
 * a stop between the delete and the move. LoadBin reads with a caller-supplied BinaryFormatter
 * instead of decrypting JSON.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization.Formatters.Binary;
using MelviLix.Interfaces;
using MelviLix.Log.Common;

namespace MelviLix.Helpers.Serialization
{
    public static class ReliableSerialization
    {
        public static bool Save(IServer server, object serObject, string destination, string pass)
        {
            try
            {
                // This lock keeps two Save calls for the same instance from interleaving. Only
                // code that also locks serObject is held off while it is serialized.
                lock (serObject)
                {
                    var tempPath = destination + ".tmp";
                    var data = JsonEncryption.EncryptJsonString(NorsavanSerializer.Serialize(serObject), pass);
                    File.WriteAllText(tempPath, data);
                    Console.WriteLine("Configuration serialized.");
                    if (File.Exists(destination)) File.Delete(destination);

                    File.Move(tempPath, destination);

                    return true;
                }
            }
            catch (Exception e)
            {
                server.LogDeviceMessage(MessageType.Error, "MelviLix", "Server", "Error saving file " + destination + ".",
                    e);
            }

            // This is reached only after an exception was caught and logged.
            return false;
        }

        public static object? LoadBin(IServer server, string filename, BinaryFormatter bf)
        {
            var file = filename;
            if (!File.Exists(filename))
                file += ".tmp";

            if (File.Exists(file))
                try
                {
                    using (Stream instream = File.OpenRead(file))
                    {
                        return bf.Deserialize(instream);
                    }
                }
                catch (Exception e)
                {
                    server.LogDeviceMessage(MessageType.Error, "MelviLix", "Server",
                        "Error loading file " + file + ".", e);
                }

            return null;
        }

        public static async Task<T?> LoadJsonAsync<T>(
            IServer server,
            string filename, string pass)
        {
            var file = filename;
            if (!File.Exists(filename))
                file += ".tmp";

            if (File.Exists(file))
                try
                {
                    // Only the file read runs on the thread pool; decryption and deserialization
                    // run on the continuation. Any exception from reading, decrypting or
                    // deserializing is logged, and the method returns default.
                    return NorsavanSerializer.Deserialize<T>(
                        JsonEncryption.DecryptJsonString(await Task.Run(() => File.ReadAllText(file)), pass));
                }
                catch (Exception e)
                {
                    server.LogDeviceMessage(MessageType.Error, "MelviLix", "Server",
                        "Error loading file " + file + ".", e);
                }

            return default;
        }
    }
}
