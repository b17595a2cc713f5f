// Stand-in for AutoUpdater.NET (namespace AutoUpdaterDotNET). Not served here.
// Start(url) reads the update file at url (XML: <item><version>1.2.3.4</version><url>...</url>
// <changelog>...</changelog></item>) away from the UI thread, and when it names a version newer than the running
// program's, tells the user in a MessageBox captioned AppTitle. A file that can't be read (no network) or makes no
// sense is passed over in silence. The environment variable NORDEZA_UPDATE_URL, when set, replaces the url given
// to Start (a file path, a file:// URL or any other URL).
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace AutoUpdaterDotNET
{
    public static class AutoUpdater
    {
        private const string UrlSetting = "NORDEZA_UPDATE_URL";
        private static int running;

        /// <summary>The caption of the message.</summary>
        public static string AppTitle { get; set; }

        public static void Start(string url)
        {
            // One check at a time: a Start made while one is still under way (or its message still open) is dropped.
            if (Interlocked.CompareExchange(ref running, 1, 0) != 0)
                return;
            string setting = Environment.GetEnvironmentVariable(UrlSetting);
            if (!string.IsNullOrEmpty(setting))
                url = setting;
            Assembly program = Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly();
            Version current = program.GetName().Version;
            string caption = AppTitle ?? "";
            SynchronizationContext ui = SynchronizationContext.Current;

            Thread worker = new Thread(delegate()
            {
                string message = null;
                try
                {
                    message = Check(url, current);
                }
                catch (Exception)
                {
                    // Errors are not reported, as with the real one when ReportErrors is off.
                }
                if (message == null)
                {
                    running = 0;
                }
                else if (ui != null)
                {
                    ui.Post(delegate { Tell(message, caption); }, null);
                }
                else
                {
                    Tell(message, caption);
                }
            });
            worker.IsBackground = true;
            worker.SetApartmentState(ApartmentState.STA);
            worker.Start();
        }

        private static void Tell(string message, string caption)
        {
            try
            {
                MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                running = 0;
            }
        }

        // The message for the user, or null when the file names no newer version.
        private static string Check(string url, Version current)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(Read(url));
            XmlNode version = document.SelectSingleNode("/item/version");
            Version offered;
            if (version == null || !Version.TryParse(version.InnerText.Trim(), out offered) || offered <= current)
                return null;
            string message = "Version " + offered + " is available. You are using version " + current + ".";
            XmlNode download = document.SelectSingleNode("/item/url");
            if (download != null && download.InnerText.Trim().Length > 0)
                message += Environment.NewLine + Environment.NewLine + "Download: " + download.InnerText.Trim();
            XmlNode changelog = document.SelectSingleNode("/item/changelog");
            if (changelog != null && changelog.InnerText.Trim().Length > 0)
                message += Environment.NewLine + "Changes: " + changelog.InnerText.Trim();
            return message;
        }

        private static string Read(string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
                return File.ReadAllText(Path.GetFullPath(url));
            if (uri.IsFile)
                return File.ReadAllText(uri.LocalPath);
            WebRequest request = WebRequest.Create(uri);
            request.Timeout = 15000;
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }
    }
}
