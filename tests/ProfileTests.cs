using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Nordeza.Shared;
using Syncfusion.Windows.Forms.Tools;
using Xunit;

namespace Nordeza.Tests
{
    public class ProfileTests
    {
        internal static void NewProfile(App app, string name, bool linked = false, string program = "", bool gameMode = false, bool startMenu = false)
        {
            Dialogs.Answer(DialogResult.OK, () => app.Click("OnNewProfileClicked"));
            app.Get<TextBoxExt>("profileNameTextBox").Text = name;
            app.Get<CheckBoxAdv>("linkedProgramCheckBox").Checked = linked;
            app.Get<TextBoxExt>("linkedProgramTextBox").Text = program;
            app.Get<CheckBoxAdv>("gameModeCheckBox").Checked = gameMode;
            app.Get<CheckBoxAdv>("startMenuKeyCheckBox").Checked = startMenu;
            Dialogs.Answer(DialogResult.OK, () => app.Click("OnSaveClicked"));
        }

        internal static void Choose(App app, string name)
        {
            var list = app.Get<ComboBoxAdv>("profileListComboBox");
            list.SelectedItem = list.Items.Cast<profile>().First(p => p.name == name);
            app.Click("profileListComboBox_SelectionChangeCommitted");
            app.Click("profileListComboBox_DropDownClosed");
        }

        [Fact]
        public void SavingWithAnEmptyNameSaysSoAndSavesNothing()
        {
            using (var app = new App())
            {
                Dialogs.Answer(DialogResult.OK, () => app.Click("OnNewProfileClicked"));
                app.Get<TextBoxExt>("profileNameTextBox").Text = "";
                var said = Dialogs.Answer(DialogResult.OK, () => app.Click("OnSaveClicked"));
                Assert.Contains(said, s => s.Contains("Please enter a name for your profile!"));
                Assert.Single(app.Query("SELECT * FROM PROFILE"));
            }
        }

        [Fact]
        public void NewProfilesAreSavedWithTheirOwnSerialsListedAndChosen()
        {
            using (var app = new App())
            {
                NewProfile(app, "Work", true, "xterm");
                NewProfile(app, "Play", gameMode: true);
                var rows = app.Query("SELECT SERIAL, PROFILE_NAME, IS_LINKED, LINKED_PROGRAM, GAME_MODE_ENABLED FROM PROFILE ORDER BY SERIAL");
                Assert.Equal(new object[] { 2L, "Work", 1L, "xterm", 0L }, rows[1]);
                Assert.Equal(new object[] { 3L, "Play", 0L, "", 1L }, rows[2]);
                Assert.Equal(new[] { "Default", "Work", "Play" }, app.Get<ComboBoxAdv>("profileListComboBox").Items.Cast<profile>().Select(p => p.name));
                Assert.Equal(3, app.Get<profile>("currentProfile").serial);
                Assert.True((bool)app.Call("InitializeKeys"));
                Assert.Equal(2L, app.Call("SaveProfile", new profile { isNew = false, serial = 2, name = "Work" }));
            }
        }

        [Fact]
        public void ChoosingAProfileShowsItAndSendsItsLightingAndKeyBlocks()
        {
            using (var app = new App())
            {
                NewProfile(app, "Work", true, "xterm");
                NewProfile(app, "Play", gameMode: true, startMenu: true);
                app.ClearLog();
                Choose(app, "Work");
                Assert.Equal("Work", app.Get<TextBoxExt>("profileNameTextBox").Text);
                Assert.True(app.Get<CheckBoxAdv>("linkedProgramCheckBox").Checked);
                Assert.Equal("xterm", app.Get<TextBoxExt>("linkedProgramTextBox").Text);
                Assert.False(app.Get<CheckBoxAdv>("gameModeCheckBox").Checked);
                Assert.False(app.Get<CheckBoxAdv>("startMenuKeyCheckBox").Checked);
                Assert.Contains("cmd 20 set colour slot 6 r=255 g=0 b=255", app.Log);
                Assert.Contains("cmd 13 announce key blocks", app.Log);
                Choose(app, "Play");
                Assert.Equal(3, app.Get<profile>("currentProfile").serial);
                Assert.True(app.Get<CheckBoxAdv>("gameModeCheckBox").Checked);
                Assert.True(app.Get<CheckBoxAdv>("startMenuKeyCheckBox").Checked);
            }
        }

        [Fact]
        public void DeletingNeedsAChoiceThenRemovesTheProfileAndWhatItKeeps()
        {
            using (var app = new App())
            {
                NewProfile(app, "Play");
                var list = app.Get<ComboBoxAdv>("profileListComboBox");
                list.SelectedItem = null;
                Assert.Contains(Dialogs.Answer(DialogResult.OK, () => app.Click("OnDeleteProfileClicked")), s => s.Contains("Please select a profile!"));
                Choose(app, "Play");
                Dialogs.Answer(DialogResult.Yes, () => app.Click("OnDeleteProfileClicked"));
                Assert.Empty(app.Query("SELECT * FROM PROFILE WHERE SERIAL = 2"));
                Assert.Empty(app.Query("SELECT * FROM keyboard WHERE fwId = 2"));
                Assert.DoesNotContain(list.Items.Cast<profile>(), p => p.name == "Play");
                NewProfile(app, "Work");
                Assert.True((bool)app.Call("DeleteProfileById", 3));
                Assert.Empty(app.Query("SELECT * FROM PROFILE WHERE SERIAL = 3"));
            }
        }

        [Fact]
        public void TheProfileLinkedToTheProgramInFrontIsChosenWhileAutoSwitchIsOn()
        {
            using (var app = new App())
            {
                NewProfile(app, "Work", true, "xterm");
                NewProfile(app, "Play");
                using (var xterm = Process.Start("xterm", "-geometry 20x2+0+0"))
                {
                    Thread.Sleep(1500);
                    Process.Start("xdotool", "search --sync --class xterm windowfocus --sync").WaitForExit(5000);
                    app.Get<ToolStripMenuItem>("autoSwitchMenuItem").Checked = false;
                    app.Call("OnProfileTimerElapsed", null, null);
                    Assert.Equal("Play", app.Get<profile>("currentProfile").name);
                    app.Get<ToolStripMenuItem>("autoSwitchMenuItem").Checked = true;
                    app.Call("OnProfileTimerElapsed", null, null);
                    Assert.Equal("Work", app.Get<profile>("currentProfile").name);
                    Assert.Equal("Work", app.Get<TextBoxExt>("profileNameTextBox").Text);
                    xterm.Kill();
                }
            }
        }
    }
}
