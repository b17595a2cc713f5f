using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Nordeza.Shared;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using Xunit;

namespace Nordeza.Tests
{
    public class LaunchKeyTests
    {
        const int F9 = 65, F10 = 71;

        static void Launch(App app, int key, string toggle, string box, string path)
        {
            app.Key(key).PerformClick();
            app.Get<TabControlAdv>("assignmentTabControl").SelectedIndex = 4;
            app.Call(toggle, null, null);
            app.Get<TextBoxExt>(box).Text = path;
            app.Get<ButtonAdv>("applyButton").PerformClick();
        }

        [Fact]
        public void TickingAnOptionNeedsAKeyAndEnablesItsPath()
        {
            using (var app = new App())
            {
                Assert.Contains(Dialogs.Answer(DialogResult.OK, () => app.Call("ToggleProgramLaunch", null, null)), s => s.Contains("Please choose a key"));
                Assert.False(app.Get<CheckBoxAdv>("programCheckBox").Checked);
                app.Key(F9).PerformClick();
                app.Call("ToggleProgramLaunch", null, null);
                Assert.True(app.Get<CheckBoxAdv>("programCheckBox").Checked);
                Assert.True(app.Get<TextBoxExt>("programTextBox").Enabled);
            }
        }

        [Fact]
        public void AppliedLaunchKeysAreSavedSentRunAndComeBackWithTheProfile()
        {
            using (var app = new App())
            {
                string script = Path.Combine(app.Dir, "hello.sh"), folder = Path.Combine(app.Dir, "folder");
                File.WriteAllText(script, "#!/bin/sh\ntouch launched\n");
                Process("chmod", "+x " + script);
                Directory.CreateDirectory(folder);
                Launch(app, F9, "ToggleProgramLaunch", "programTextBox", script);
                Launch(app, F10, "ToggleFolderLaunch", "folderTextBox", folder);
                Assert.Equal(new object[] { "F9", (long)macroType.advancedProgram, true, script, "F10", (long)macroType.advancedfolder, true, folder },
                    app.Query("SELECT KEY_EVENT, MACRO_TYPE, SELECTED, EXE_FILE_NAME FROM MACRO_ADVANCED ORDER BY ID").SelectMany(r => r));
                Assert.Equal(app.Get<System.Drawing.Color>("maroonColor"), app.Key(F9).BackColor);
                Assert.Contains("00 0A 00 5A 00", app.Log);
                Assert.True(GlobalKeyHook.IsHooked);
                app.Call("frmMain_KeyDown", null, new KeyEventArgs(Keys.F9));
                for (int i = 0; i < 50 && !File.Exists("launched"); i++)
                    Thread.Sleep(100);
                Assert.True(File.Exists("launched"));

                ProfileTests.Choose(app, "Default");
                app.Key(F10).PerformClick();
                Assert.Equal(4, app.Get<TabControlAdv>("assignmentTabControl").SelectedIndex);
                Assert.Equal(folder, app.Get<TextBoxExt>("folderTextBox").Text);
                Assert.True(app.Get<CheckBoxAdv>("folderCheckBox").Checked);
            }
        }

        [Fact]
        public void UntickingAndApplyingAfterARestartKeepsThePathButGivesTheKeyItsOwnCode()
        {
            string dir, script;
            using (var app = new App())
            {
                dir = app.Dir;
                script = Path.Combine(app.Dir, "hello.sh");
                Launch(app, F9, "ToggleProgramLaunch", "programTextBox", script);
            }
            using (var app = new App(dir: dir))
            {
                app.Key(F9).PerformClick();
                app.Call("ToggleProgramLaunch", null, null);
                app.Get<ButtonAdv>("applyButton").PerformClick();
                Assert.Equal(new object[] { false, script }, app.Query("SELECT SELECTED, EXE_FILE_NAME FROM MACRO_ADVANCED").Single());
                Assert.False(app.Get<List<pressKey>>("PressedKeys").Single(k => k.RIOKey.winKeyName == "F9").advancedMacro.selected);
                Assert.Equal("00 00 42 00", KeyAssignmentTests.SentSlot(app, F9));
            }
        }

        [Fact]
        public void ResettingAKeyOrAllKeysForgetsTheirLaunches()
        {
            using (var app = new App())
            {
                Launch(app, F9, "ToggleProgramLaunch", "programTextBox", "/bin/true");
                Launch(app, F10, "ToggleFolderLaunch", "folderTextBox", app.Dir);
                app.Key(F10).PerformClick();
                app.Get<ButtonAdv>("resetKeyButton").PerformClick();
                Assert.Equal("F9", app.Query("SELECT KEY_EVENT FROM MACRO_ADVANCED").Single()[0]);
                app.Call("OnResetClicked", null, null);
                Assert.Empty(app.Query("SELECT * FROM MACRO_ADVANCED"));
                ProfileTests.Choose(app, "Default");
                Assert.DoesNotContain(app.Get<List<pressKey>>("PressedKeys"), k => k.advancedMacro != null);
            }
        }

        static void Process(string file, string args) { System.Diagnostics.Process.Start(file, args).WaitForExit(); }
    }
}
