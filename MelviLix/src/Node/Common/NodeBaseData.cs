/*
 * Static helpers that write, read and delete files under node data paths. Writing goes to a
 * temporary file that then replaces the target, with retries while the target is locked and extra
 * cleanup for SQLite database files. Most methods print errors to the console and swallow them.
 * ReadFileToMemoryStreamAsync is the exception and lets them reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace MelviLix.Node.Common
{
    public static class NodeBaseData
    {
        /// <summary>
        /// Copies from the stream's current position, so the caller must rewind it first to write
        /// the whole content. Every failure, including the rethrow after the last retry, is caught
        /// by the outer handler and printed, so callers never see an exception.
        /// </summary>
        public static void SetDataFile(string path, Stream ms)
        {
            try
            {
                var folder = Path.GetDirectoryName(path);

                if (folder != null && !Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                string finalOutputPath = path;
                string tempOutputPath = finalOutputPath + ".tmp";

                // Write data to the temporary file first.
                using (Stream fs = File.Create(tempOutputPath))
                {
                    ms.CopyTo(fs);
                }

                // The ".db" check ignores case, and a match turns on SQLite handling. A full GC
                // and finalizer wait lets pooled connections release their file handles before the
                // delete, and afterwards the -wal and -shm files are removed so they cannot be
                // paired with the new database.
                bool isSqliteDb = path.EndsWith(".db", StringComparison.OrdinalIgnoreCase);
                // Up to five attempts, with a 500 ms wait after each of the first four failures,
                // so about two seconds of waiting in total. After the fifth failure the temporary
                // file is deleted and the error is rethrown.
                int retriesLeft = 5;
                while (retriesLeft > 0)
                {
                    try
                    {
                        // Force SQLite connection pools to close so files are not locked
                        if (isSqliteDb)
                        {
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                        }

                        // The old file is deleted first because File.Move with two arguments
                        // throws when the target already exists.
                        if (File.Exists(finalOutputPath))
                            File.Delete(finalOutputPath);
                        File.Move(tempOutputPath, finalOutputPath);

                        // Remove leftover -wal and -shm files that will have the wrong non-matching data
                        if (isSqliteDb)
                        {
                            if (File.Exists(finalOutputPath + "-wal"))
                                File.Delete(finalOutputPath + "-wal");
                            if (File.Exists(finalOutputPath + "-shm"))
                                File.Delete(finalOutputPath + "-shm");
                        }

                        break;
                    }
                    catch (IOException)
                    {
                        retriesLeft--;
                        if (retriesLeft == 0)
                        {
                            Console.WriteLine("Error: Could not overwrite data file " + finalOutputPath + " because it is locked.");
                            if (File.Exists(tempOutputPath))
                                File.Delete(tempOutputPath);
                            throw;
                        }
                        System.Threading.Thread.Sleep(500);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error setting data file " + path + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Returns a new MemoryStream that the caller owns and must dispose. The file handle is
        /// closed before return. Returns null both when the file is missing and when reading fails.
        /// </summary>
        public static Stream? GetDataFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    using (Stream fstream = new FileStream(path, FileMode.Open, FileAccess.Read))
                    {
                        MemoryStream ms = new MemoryStream();
                        fstream.CopyTo(ms);
                        ms.Position = 0; //must be reset to start
                        return ms;
                    }
                
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error getting data file " + path + ": " + ex.Message);
            }
            return null;
        }


        /// <summary>
        /// Unlike GetDataFile, a missing file throws FileNotFoundException and read errors reach
        /// the caller. The file stream is always disposed, while the returned memory stream belongs
        /// to the caller.
        /// </summary>
        public static async Task<MemoryStream?> ReadFileToMemoryStreamAsync(string path)
        {
            try
            {
                if (File.Exists(path))
                {
           
                  
                    Stream fstream = new FileStream(path, FileMode.Open, FileAccess.Read);
                    MemoryStream ms = new MemoryStream();
                    try
                    {
                        await fstream.CopyToAsync(ms); //copy it
                        ms.Position = 0; //must be reset to start
                        return ms;
                    }
                    finally
                    {
                        if (fstream != null)
                        {
                            fstream.Dispose();
                        }
                    }
                }
                else
                {
                    throw new FileNotFoundException("File " + path + " not found.");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// A missing file is not an error, and delete failures are silently ignored.
        /// </summary>
        public static void DeleteDataFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Deletes the folder and everything inside it. Failures such as a locked file are ignored,
        /// so part of the content may remain.
        /// </summary>
        public static void DeleteDataFolder(string dataPath)
        {
            try
            {
                if (Directory.Exists(dataPath))
                {
                    Directory.Delete(dataPath, true); // True for recursive delete
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
