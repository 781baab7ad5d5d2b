namespace MelviLix.Client.Helpers
{
    public static class WaitFile
    {
        public static async Task<bool> WaitForFile(string fullPath)
        {
            var numTries = 0;
            while (true)
            {
                ++numTries;

                try
                {
                    // Attempt to open the file exclusively.
                    using (var fs = new FileStream(fullPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None, 100))
                    {
                        fs.ReadByte();

                        // If we got this far the file is ready
                        break;
                    }
                }
                catch (Exception ex)
                {
                    _ = ex;
                    if (numTries > 10)
                    {
                        return false;
                    }

                    // Wait for the lock to be released
                    await Task.Delay(500);
                }
            }

            return true;
        }
    }
}
