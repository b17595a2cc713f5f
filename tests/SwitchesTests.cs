using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using Xunit;

namespace Nordeza.Tests
{
    public class SwitchesTests
    {
        // What the stand-in keyboard understood of each packet sent, without its details.
        static List<string> Sent(App app)
        {
            return app.Log.Split('\n').Where(l => l.Contains(" OUT ")).Select(l => l.Substring(l.IndexOf("| ") + 2).Split(new[] { " (", ";" }, StringSplitOptions.None)[0]).ToList();
        }

        static void PumpFor(int milliseconds)
        {
            for (var watch = Stopwatch.StartNew(); watch.ElapsedMilliseconds < milliseconds;)
                App.Pump();
        }

        [Fact]
        public void GameModeOnAndOffSendTheFlagInsideTheOpenAndClosePackets()
        {
            using (var app = new App())
            {
                app.ClearLog();
                app.Get<CheckBoxAdv>("gameModeCheckBox").Checked = true;
                app.Get<CheckBoxAdv>("gameModeCheckBox").Checked = false;
                var packets = new List<string>();
                foreach (var flag in new[] { 1, 0 })
                    for (int i = 0; i < 3; i++)
                        packets.AddRange(new[] { "cmd 8 open write for mode/slot 51", "cmd 9 set game-mode flag " + flag, "cmd 8 close write, apply mode/slot 51" });
                Assert.Equal(packets, Sent(app));
            }
        }

        [Fact]
        public void EachSwitchSendsItsCommandsAndShowsItselfOnOrOff()
        {
            using (var app = new App())
            {
                foreach (var c in new[] {
                    new { Button = "switchGameModeOnButton", Sent = new[] { "cmd 9 set game-mode flag 1" }, On = true },
                    new { Button = "switchOnButton", Sent = new[] { "cmd 1 set mode 1" }, On = true },
                    new { Button = "switchAllOffButton", Sent = new[] { "cmd 9 set game-mode flag 0", "cmd 1 set mode 0" }, On = false },
                    new { Button = "switchOffButton", Sent = new[] { "cmd 1 set mode 0" }, On = false } })
                {
                    var button = (ButtonAdv)app.Form.Controls.Find(c.Button, true).Single();
                    app.ClearLog();
                    button.PerformClick();
                    Assert.Equal(c.Sent, Sent(app).Where(s => !s.StartsWith("cmd 8")).Distinct());
                    Assert.Equal((c.On ? Color.FromArgb(179, 126, 0) : Color.FromArgb(64, 64, 64)).ToArgb(), button.BackColor.ToArgb());
                    Assert.Equal((c.On ? Color.White : Color.FromArgb(139, 46, 59)).ToArgb(), button.ForeColor.ToArgb());
                }
            }
        }

        [Fact]
        public void TheAutoSwitchItemIsOnAtFirstAndKeepsItsStateAcrossARestart()
        {
            string dir;
            using (var app = new App())
            {
                dir = app.Dir;
                Assert.True(app.Get<ToolStripMenuItem>("autoSwitchMenuItem").Checked);
                app.Get<ToolStripMenuItem>("autoSwitchMenuItem").PerformClick();
                Assert.False(app.Get<bool>("autoSwitchEnabled"));
            }
            using (var app = new App(dir: dir))
            {
                Assert.False(app.Get<ToolStripMenuItem>("autoSwitchMenuItem").Checked);
                Assert.False(app.Get<bool>("autoSwitchEnabled"));
            }
        }

        [Fact]
        public void TheTrayMenuOpensRestoresTheWindowAndExitsClosingTheDatabase()
        {
            var app = new App();
            try
            {
                var menu = app.Get<ContextMenuStrip>("trayMenu");
                app.Call("notifyIcon_MouseClick", app.Get<NotifyIcon>("trayIcon"), new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));
                Assert.True(menu.Visible);
                menu.Close();
                app.Form.WindowState = FormWindowState.Minimized;
                menu.Items["trayShowItem"].PerformClick();
                Assert.Equal(FormWindowState.Normal, app.Form.WindowState);
                app.Call("MouseEnterMenu", app.Form, EventArgs.Empty);
                Assert.True(app.Get<Panel>("previewPanel").Visible);
                app.Call("MouseLeaveMenu", app.Form, EventArgs.Empty);
                Assert.False(app.Get<Panel>("previewPanel").Visible);
                menu.Items["trayQuitItem"].PerformClick();
                Assert.Equal("true", File.ReadAllText(Path.Combine(app.Dir, "nordeza.settings.json")));
                Assert.Equal(ConnectionState.Closed, app.Get<SQLiteConnection>("database").State);
                Assert.True(app.Form.IsDisposed);
            }
            finally
            {
                app.Get<System.Timers.Timer>("refreshTimer").Stop();
                app.Get<System.Timers.Timer>("pollTimer").Stop();
            }
        }

        [Fact]
        public void TheUpdateCheckSpeaksOnlyOfANewerVersionAndNotOverTheKeyboardDialog()
        {
            string file = Path.Combine(Path.GetTempPath(), "nordeza-tests", Guid.NewGuid().ToString("N") + ".xml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            Environment.SetEnvironmentVariable("NORDEZA_UPDATE_URL", file);
            try
            {
                // The program's version is the entry assembly's, as AutoUpdater.NET reads it (here the test runner's).
                string current = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
                foreach (var c in new[] {
                    new { Version = "99.0.0.0", Unplugged = false, Says = "Version 99.0.0.0 is available." },
                    new { Version = current, Unplugged = false, Says = (string)null },
                    new { Version = "99.0.0.0", Unplugged = true, Says = "No Nordeza keyboard was found." } })
                {
                    File.WriteAllText(file, "<item><version>" + c.Version + "</version><url>https://www.nordeza.com/</url></item>");
                    Environment.SetEnvironmentVariable("NORDEZA_KEYBOARD", c.Unplugged ? "unplugged" : null);
                    App app = null;
                    var said = Dialogs.Answer(DialogResult.OK, () => { app = new App(); PumpFor(1500); });
                    using (app)
                    {
                        if (c.Says == null)
                            Assert.Empty(said);
                        else
                            Assert.Contains(c.Says, Assert.Single(said));
                        if (c.Version == current)
                        {
                            File.WriteAllText(file, "<item><version>99.0.0.0</version></item>");
                            var timer = app.Get<System.Timers.Timer>("refreshTimer");
                            timer.Elapsed += delegate { timer.Stop(); };
                            said = Dialogs.Answer(DialogResult.OK, () => { timer.Interval = 100; PumpFor(1500); });
                            Assert.Contains("Version 99.0.0.0 is available", Assert.Single(said));
                        }
                    }
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("NORDEZA_UPDATE_URL", null);
                Environment.SetEnvironmentVariable("NORDEZA_KEYBOARD", null);
            }
        }

        [Fact]
        public void ASecondStartIsRefusedWhileTheFirstKeepsRunning()
        {
            // The program as built beside the tests' copy (which this test run has loaded, and so would count as running).
            string exe = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(frmMain).Assembly.Location), "..", "..", "..", "..", "bin", "Debug", "net48", "Nordeza.exe"));
            var dirs = new[] { "first", "second" }.Select(d => Path.Combine(Path.GetTempPath(), "nordeza-tests", Guid.NewGuid().ToString("N") + d)).ToArray();
            var started = new List<Process>();
            try
            {
                foreach (string dir in dirs)
                {
                    Directory.CreateDirectory(dir);
                    started.Add(Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { WorkingDirectory = dir, UseShellExecute = false }));
                    for (var watch = Stopwatch.StartNew(); watch.ElapsedMilliseconds < 20000 && !File.Exists(Path.Combine(dirs[0], "keyboard.log"));)
                        System.Threading.Thread.Sleep(100);
                }
                // The second stays at its "already running" message (another process's dialog this test can't answer), having loaded nothing.
                System.Threading.Thread.Sleep(5000);
                Assert.True(File.Exists(Path.Combine(dirs[0], "nordeza.sqlite")));
                Assert.False(File.Exists(Path.Combine(dirs[1], "nordeza.sqlite")));
                Assert.False(started[0].HasExited);
                Assert.False(started[1].HasExited);
            }
            finally
            {
                foreach (Process process in started)
                    if (!process.HasExited)
                        process.Kill();
            }
        }

        [Fact]
        public void TheWindowShowsTheProgramsVersion()
        {
            using (var app = new App(load: false))
            {
                Assert.Equal("Version " + typeof(frmMain).Assembly.GetName().Version, app.Get<Label>("programVersionLabel").Text);
            }
        }
    }
}
