using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Nordeza.Shared;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Tools;
using Xunit;

namespace Nordeza.Tests
{
    public class MacroTests
    {
        // New, record (keys as GlobalKeyHook hands them to frmMain_KeyDown/KeyUp), stop, and save under a name (none: no save).
        static rioMacroList Record(App app, string name, params Keys[] keys)
        {
            app.Click("CreateNewMacro");
            app.Click("ToggleRecording");
            foreach (Keys key in keys)
            {
                app.Call("frmMain_KeyDown", null, new KeyEventArgs(key));
                Thread.Sleep(5);
                app.Call("frmMain_KeyUp", null, new KeyEventArgs(key));
                Thread.Sleep(5);
            }
            app.Click("ToggleRecording");
            if (name != null)
            {
                app.Get<TextBoxExt>("macroNameTextBox").Text = name;
                Dialogs.Answer(DialogResult.OK, () => app.Click("SaveCurrentMacro"));
            }
            return app.Get<rioMacroList>("macroList");
        }

        // The grid's rows as "key action", delays without their time.
        static List<string> Rows(App app)
        {
            GridControl grid = app.Get<GridControl>("eventGrid");
            return Enumerable.Range(1, grid.RowCount).Select(r => (grid[r, 2].Text + " " + grid[r, 3].Text).Split(':')[0]).ToList();
        }

        static string Text(IEnumerable<pressMacroKey> rows)
        {
            return string.Join(", ", rows.Select(k => k.keyString + " " + (k.ellapsedDelay > 0 ? k.ellapsedDelay.ToString() : k.direction) + (k.loop > 0 ? " x" + k.loop : "")));
        }

        [Fact]
        public void NewStartsAnEmptyMacroWithTheDefaultNameAndEnablesRecordAndSave()
        {
            using (var app = new App())
            {
                app.Click("CreateNewMacro");
                Assert.True(app.Get<rioMacroList>("macroList").isNew);
                Assert.Empty(app.Get<rioMacroList>("macroList").macroList);
                Assert.Equal(StringTable.Get(32271), app.Get<TextBoxExt>("macroNameTextBox").Text);
                Assert.True(app.Get<ButtonAdv>("recordMacroButton").Enabled && app.Get<ButtonAdv>("saveMacroButton").Enabled);
            }
        }

        [Fact]
        public void RecordWantsALoopCountWhenLoopIsTickedOtherwiseListsEveryKeyEventAndTheDelaysBetween()
        {
            using (var app = new App())
            {
                app.Click("CreateNewMacro");
                app.Get<CheckBoxAdv>("macroLoopCheckBox").Checked = true;
                Assert.True(app.Get<TextBoxExt>("loopCountTextBox").Visible);
                Assert.False(app.Get<CheckBoxAdv>("autoDelayCheckBox").Enabled);
                Assert.Contains(Dialogs.Answer(DialogResult.OK, () => app.Click("ToggleRecording")), d => d.Contains(StringTable.Get(32060)));
                Assert.False(GlobalKeyHook.IsHooked);

                app.Get<CheckBoxAdv>("macroLoopCheckBox").Checked = false;
                Record(app, null, Keys.A, Keys.B);
                Assert.False(GlobalKeyHook.IsHooked);
                Assert.Equal(new[] { "A Key \u2193", "A Delay", "A Key \u2191", "B Delay", "B Key \u2193", "B Delay", "B Key \u2191" }, Rows(app));
                Assert.Equal(7, app.Get<List<pressMacroKey>>("macroKeys").Count);

                Environment.SetEnvironmentVariable("NORDEZA_KEYBOARD", "unplugged");
                try
                {
                    Assert.False(((Task<bool>)app.Call("ConfirmBlockAsync")).Result);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("NORDEZA_KEYBOARD", null);
                }
            }
        }

        [Fact]
        public void AClickedRowIsDeletedFromGridAndMacroAndClearEmptiesTheRecording()
        {
            using (var app = new App())
            {
                Record(app, null, Keys.A, Keys.B);
                ((DataGridView)app.Get<GridControl>("eventGrid").Controls[0]).Rows[3].Selected = true;
                app.Call("OnGridCellClick", null, new GridCellClickEventArgs(0, 2));
                app.Click("DeleteSelectedRows");
                Assert.Equal(7, Rows(app).Count);
                app.Call("OnGridCellClick", null, new GridCellClickEventArgs(4, 2));
                app.Click("DeleteSelectedRows");
                Assert.Equal(new[] { "A Key \u2193", "A Delay", "A Key \u2191", "B Key \u2193", "B Delay", "B Key \u2191" }, Rows(app));
                Assert.Equal(Text(app.Get<List<pressMacroKey>>("macroKeys")), Text(app.Get<rioMacroList>("macroList").macroList));
                Assert.Equal(6, app.Get<List<pressMacroKey>>("macroKeys").Count);

                app.Click("ResetMacroEditor");
                Assert.Empty(Rows(app));
                Assert.Empty(app.Get<List<pressMacroKey>>("macroKeys"));
            }
        }

        [Fact]
        public void SaveStoresEachNewMacroUnderItsOwnIndexListsItAndSendsItSavingAgainUpdatesAndSendToKeyboardResends()
        {
            using (var app = new App())
            {
                app.ClearLog();
                Record(app, "greet", Keys.A);
                Record(app, "long", Keys.A, Keys.B, Keys.C, Keys.D, Keys.E, Keys.F, Keys.G, Keys.H, Keys.I, Keys.J, Keys.K, Keys.L, Keys.M, Keys.N, Keys.O, Keys.P, Keys.Q, Keys.R);
                Assert.Equal("0 greet, 1 long", string.Join(", ", app.Query("SELECT macroIndex, macroName FROM rioMacroList ORDER BY macroIndex").Select(r => r[0] + " " + r[1])));
                Assert.Equal(new[] { "greet", "long" }, app.Get<ComboBoxAdv>("macroListComboBox").Items.Cast<rioMacroList>().Select(m => m.name));
                Assert.Equal(new[] { "greet", "long" }, app.Get<ComboBoxAdv>("assignMacroComboBox").Items.Cast<rioMacroList>().Select(m => m.name));
                foreach (string slot in new[] { "0", "1" })
                {
                    Assert.Contains("cmd 17 announce macro " + slot + ": 3 reports follow", app.Log);
                    Assert.Contains("| macro " + slot + " report 3/3", app.Log);
                }
                Assert.DoesNotMatch(@"OUT 00( 00){64} \| macro 1 report 2/3", app.Log);

                app.Get<ComboBoxAdv>("macroListComboBox").SelectedIndex = 0;
                app.Get<TextBoxExt>("macroNameTextBox").Text = "hello";
                Dialogs.Answer(DialogResult.OK, () => app.Click("SaveCurrentMacro"));
                Assert.Equal("hello", app.Query("SELECT macroName FROM rioMacroList WHERE macroIndex = 0").Single()[0]);
                Assert.Equal(2, app.Query("SELECT * FROM rioMacroList").Count);

                app.ClearLog();
                app.Click("OnSendMacroClick");
                Assert.Contains("cmd 17 announce macro 0", app.Log);
                Assert.Contains("| macro 0 report 3/3", app.Log);
            }
        }

        [Fact]
        public void ChoosingAStoredMacroShowsItsNameAndRows()
        {
            string dir;
            List<string> rows;
            using (var app = new App())
            {
                dir = app.Dir;
                Record(app, "greet", Keys.A, Keys.B);
                rows = Rows(app);
            }
            using (var app = new App(dir: dir))
            {
                app.Get<ComboBoxAdv>("macroListComboBox").SelectedIndex = 0;
                Assert.Equal("greet", app.Get<TextBoxExt>("macroNameTextBox").Text);
                Assert.Equal(rows, Rows(app));
            }
        }

        [Fact]
        public void DeleteAfterYesRemovesTheMacroFromDatabaseAndListsAndClearsItsSlot()
        {
            using (var app = new App())
            {
                Record(app, "greet", Keys.A);
                app.Get<ComboBoxAdv>("macroListComboBox").SelectedIndex = 0;
                app.ClearLog();
                Assert.Contains(Dialogs.Answer(DialogResult.Yes, () => app.Click("DeleteSelectedMacro")), d => d.Contains(StringTable.Get(32737)));
                Assert.Empty(app.Query("SELECT * FROM rioMacroList"));
                Assert.Empty(app.Get<ComboBoxAdv>("macroListComboBox").Items);
                Assert.Empty(app.Get<ComboBoxAdv>("assignMacroComboBox").Items);
                Assert.Contains("cmd 17 announce macro 0", app.Log);
                Assert.Matches(@"OUT 00( 00){64} \| macro 0 report 1/3", app.Log);
                app.Get<ButtonAdv>("sendMacroButton").PerformClick();
                Assert.False(app.Get<ButtonAdv>("sendMacroButton").Enabled);
            }
        }

        [Fact]
        public void ReadingTheSlotsBackFromTheKeyboardListsTheSavedMacroWithItsKeys()
        {
            using (var app = new App())
            {
                rioMacroList saved = Record(app, "greet", Keys.A, Keys.B);
                app.Call("ReadMacrosFromKeyboard");
                rioMacroList read = app.Get<ComboBoxAdv>("macroListComboBox").Items.Cast<rioMacroList>().Single(m => m.macroIndex == saved.macroIndex);
                Assert.Equal(Text(saved.macroList), Text(read.macroList));
                Assert.Contains("cmd 0x91 read macro 34", app.Log);
            }
        }

        [Theory]
        [InlineData(2)]
        [InlineData(30)]
        public void MacroReportsParseBackToTheRowsTheyWereBuiltFromShortAndLong(int keyCount)
        {
            using (new App())
            {
                var rows = new List<pressMacroKey>();
                for (int i = 0; i < keyCount; i++)
                {
                    string key = ((char)('A' + i % 26)).ToString();
                    if (i > 0)
                        rows.Add(new pressMacroKey { keyString = key, ellapsedDelay = i % 3 == 0 ? 300 + i : 20 + i });
                    rows.Add(new pressMacroKey { keyString = key, direction = StringTable.Get(30290), loop = i == 0 ? 2 : 0 });
                    rows.Add(new pressMacroKey { keyString = key, ellapsedDelay = 40 });
                    rows.Add(new pressMacroKey { keyString = key, direction = StringTable.Get(30250) });
                }
                List<byte[]> reports = Operations.BuildMacroBuffers(rows);
                Assert.Equal(keyCount > 10, reports[1].Any(b => b != 0));
                Assert.Equal(Text(rows), Text(Operations.ParseMacroKeys(reports)));
            }
        }

        [Fact]
        public void TheFreeIndexIsTheFirstGapOrTheNextOneAndWithAll35UsedSaveSaysSo()
        {
            using (var app = new App())
            {
                int serial = app.Get<profile>("currentProfile").serial;
                Assert.Equal(0, app.Call("FindFreeSlot", serial));
                for (int index = 0; index < 35; index++)
                {
                    app.Query("INSERT INTO rioMacroList (profileID, macroIndex) VALUES (" + serial + ", " + index + ")");
                    if (index == 1)
                        Assert.Equal(2, app.Call("FindFreeSlot", serial));
                }
                Assert.Equal(-1, app.Call("FindFreeSlot", serial));
                Record(app, null, Keys.A);
                Assert.Contains(Dialogs.Answer(DialogResult.OK, () => app.Click("SaveCurrentMacro")), d => d.Contains(StringTable.Get(32290)));
                app.Query("DELETE FROM rioMacroList WHERE macroIndex = 5");
                Assert.Equal(5, app.Call("FindFreeSlot", serial));
                app.Query("DELETE FROM rioMacroList WHERE macroIndex = 0");
                Assert.Equal(0, app.Call("FindFreeSlot", serial));
            }
        }

        [Fact]
        public void AStoredRowThatDoesNotReadBackFailsTheReadInsteadOfComingBackEmpty()
        {
            using (var app = new App())
            {
                int serial = app.Get<profile>("currentProfile").serial;
                app.Query("INSERT INTO rioMacroList (profileID, macroIndex) VALUES (" + serial + ", 0)");
                Assert.Throws<InvalidCastException>(() => app.Call("LoadMacros", serial));
                app.Query("INSERT INTO MACRO_ADVANCED (PROFILE_ID, KEY_EVENT, SELECTED) VALUES (" + serial + ", 'F10', 'x')");
                Assert.Throws<ArgumentException>(() => app.Call("GetMacro", serial, "F10"));
                Assert.Throws<ArgumentException>(() => app.Call("GetMacrosByProfile", serial));
            }
        }

        [Fact]
        public void EachEventAfterTheFirstGetsADelayRowOfTheTimeSinceThePreviousAndTheFirstCarriesTheLoopCount()
        {
            using (var app = new App())
            {
                app.Click("CreateNewMacro");
                app.Get<CheckBoxAdv>("macroLoopCheckBox").Checked = true;
                var loopCount = app.Get<TextBoxExt>("loopCountTextBox");
                var thirdDecimal = new KeyPressEventArgs('6');
                loopCount.Text = "3.45";
                loopCount.SelectionStart = 4;
                app.Call("OnDecimalKeyPress", loopCount, thirdDecimal);
                Assert.True(thirdDecimal.Handled);
                loopCount.Text = "3.5";
                app.Click("ToggleRecording");
                app.Call("frmMain_KeyDown", null, new KeyEventArgs(Keys.A));
                Thread.Sleep(150);
                app.Call("frmMain_KeyUp", null, new KeyEventArgs(Keys.A));
                app.Click("ToggleRecording");
                List<pressMacroKey> keys = app.Get<List<pressMacroKey>>("macroKeys");
                Assert.Equal(3, keys[0].loop);
                Assert.Equal("A", keys[1].keyString);
                Assert.InRange(keys[1].ellapsedDelay, 150, 2000);
                Assert.Equal(StringTable.Get(30255) + ((double)keys[1].ellapsedDelay / 1000) + StringTable.Get(30279), app.Get<GridControl>("eventGrid")[2, 3].Text);
            }
        }
    }
}
