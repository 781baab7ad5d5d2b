using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MelviLix.Helpers.Instance;
using Newtonsoft.Json;

namespace MelviLix.Config.Helpers
{
    /// <summary>
    /// Keeps window bounds of the program's forms between runs, in FormBounds.json in the program's data folder.
    /// </summary>
    public static class AppDataStorage
    {
        private class FormBounds
        {
            public Rectangle Bounds { get; set; }
            public FormWindowState WindowState { get; set; }
        }

        private static readonly object FileLock = new object();

        private static string FilePath => Path.Combine(GlobalVariables.ApplicationDataPath, "FormBounds.json");

        private static Dictionary<string, FormBounds> Load()
        {
            try
            {
                if (File.Exists(FilePath))
                    return JsonConvert.DeserializeObject<Dictionary<string, FormBounds>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, FormBounds>();
            }
            catch (Exception ex) when (ex is IOException || ex is JsonException || ex is UnauthorizedAccessException)
            {
                Console.WriteLine("FormBounds: " + ex.Message);
            }
            return new Dictionary<string, FormBounds>();
        }

        /// <summary>
        /// Restores the form's last bounds and window state, when they still lie on a screen.
        /// </summary>
        public static void ApplyFormBounds(Form form)
        {
            FormBounds stored;
            lock (FileLock)
            {
                if (!Load().TryGetValue(form.GetType().FullName, out stored))
                    return;
            }
            if (stored.Bounds.Width <= 0 || stored.Bounds.Height <= 0 || !Screen.AllScreens.Any(s => s.WorkingArea.IntersectsWith(stored.Bounds)))
                return;
            form.StartPosition = FormStartPosition.Manual;
            form.Bounds = stored.Bounds;
            if (stored.WindowState == FormWindowState.Maximized)
                form.WindowState = FormWindowState.Maximized;
        }

        /// <summary>
        /// Stores the form's bounds (its normal bounds when maximized or minimized) and window state.
        /// </summary>
        public static void SaveFormBounds(Form form)
        {
            var bounds = new FormBounds
            {
                Bounds = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds,
                WindowState = form.WindowState == FormWindowState.Minimized ? FormWindowState.Normal : form.WindowState
            };
            lock (FileLock)
            {
                var all = Load();
                all[form.GetType().FullName] = bounds;
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                    File.WriteAllText(FilePath, JsonConvert.SerializeObject(all, Formatting.Indented));
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    Console.WriteLine("FormBounds: " + ex.Message);
                }
            }
        }
    }
}
