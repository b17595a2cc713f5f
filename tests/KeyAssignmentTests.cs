using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Nordeza.Shared;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using Xunit;

namespace Nordeza.Tests
{
    public class KeyAssignmentTests
    {
        const int A = 8, CapsLock = 2, F1 = 17, G = 26, S = 14, Z = 7, RShift = 67;

        // The slot of the key at keyBlockPos in the last key blocks the keyboard was sent (after "cmd 13").
        internal static string SentSlot(App app, int keyBlockPos)
        {
            string[] lines = app.Log.Split('\n');
            int announce = System.Array.FindLastIndex(lines, l => l.Contains("cmd 13 announce key blocks"));
            string[] bytes = lines[announce + 1 + keyBlockPos / 16].Split(new[] { " OUT " }, System.StringSplitOptions.None)[1].Split(' ');
            int k = keyBlockPos % 16;
            return string.Join(" ", bytes.Skip(1 + 4 * k).Take(4));
        }

        static void Assign(App app, int keyBlockPos, int tab, System.Action choose)
        {
            app.Key(keyBlockPos).PerformClick();
            app.Get<TabControlAdv>("assignmentTabControl").SelectedIndex = tab;
            choose();
            app.ClearLog();
            app.Get<ButtonAdv>("applyButton").PerformClick();
        }

        static void Press(App app, params Keys[] keys)
        {
            foreach (Keys key in keys)
                app.Call("frmMain_KeyDown", null, new KeyEventArgs(key));
        }

        [Fact]
        public void ChoosingAKeyMarksItNamesItAndEnablesReset()
        {
            using (var app = new App())
            {
                app.Key(A).PerformClick();
                Assert.Equal("Key to be changed: 'A'.", app.Get<Label>("chosenKeyLabel").Text);
                Assert.True(app.Get<ButtonAdv>("resetKeyButton").Enabled);
                Assert.Same(app.Key(A), app.Get<ButtonAdv>("highlightedKeyButton"));
            }
        }

        [Fact]
        public void EachKindOfAssignmentIsSentMarkedKeptAndShownAgain()
        {
            using (var app = new App())
            {
                Assign(app, A, 1, () => { app.Call("StartSingleRemap", null, null); Press(app, Keys.B); });
                Assert.Equal("B", app.Get<TextBox>("singleKeyTextBox").Text);
                Assert.Equal("00 00 05 00", SentSlot(app, A));
                Assign(app, CapsLock, 2, () => { app.Call("StartCombinationRemap", null, null); Press(app, Keys.ControlKey, Keys.ShiftKey, Keys.T); });
                Assert.Equal("ControlKey + ShiftKey + T", app.Get<TextBox>("combinationTextBox").Text);
                Assert.Equal("00 E0 E1 17", SentSlot(app, CapsLock));
                // R Shift's own bytes are 00 00 E1 1E: a combination that keeps two of them is still a remap.
                Assign(app, RShift, 2, () => { app.Call("StartCombinationRemap", null, null); Press(app, Keys.ControlKey, Keys.ShiftKey, Keys.D1); });
                Assert.Equal("00 E0 E1 1E", SentSlot(app, RShift));
                Assign(app, F1, 3, () => { app.Call("OnEffectDropDown", null, null); app.Get<ComboBoxAdv>("effectComboBox").Text = "Volume up"; });
                Assert.Equal("03 00 E9 00", SentSlot(app, F1));
                var macros = app.Get<List<rioMacroList>>("rioMacroLists");
                macros.Add(new rioMacroList { name = "greet", macroIndex = 0 });
                app.Call("LoadMacroComboBox");
                Assign(app, G, 0, () => { app.Call("OnAssignMacroDropDown", null, null); app.Get<ComboBoxAdv>("assignMacroComboBox").SelectedIndex = 0; });
                Assert.Equal("04 01 00 00", SentSlot(app, G));
                Assert.Equal(app.Get<System.Drawing.Color>("maroonColor"), app.Key(CapsLock).BackColor);

                ProfileTests.Choose(app, "Default");
                foreach (int key in new[] { A, CapsLock, F1, G, RShift })
                    Assert.Equal(app.Get<System.Drawing.Color>("maroonColor"), app.Key(key).BackColor);
                app.Key(A).PerformClick();
                Assert.Equal("B", app.Get<TextBox>("singleKeyTextBox").Text);
                app.Key(CapsLock).PerformClick();
                Assert.Equal("ControlKey + ShiftKey + T", app.Get<TextBox>("combinationTextBox").Text);
                app.Key(RShift).PerformClick();
                Assert.Equal("ControlKey + ShiftKey + D1", app.Get<TextBox>("combinationTextBox").Text);
                app.Key(F1).PerformClick();
                Assert.Equal(3, app.Get<TabControlAdv>("assignmentTabControl").SelectedIndex);
            }
        }

        [Fact]
        public void ApplyRightAfterSavingANewProfileSendsAndStoresTheRemapUnderIt()
        {
            using (var app = new App())
            {
                ProfileTests.NewProfile(app, "Fresh");
                Assign(app, A, 1, () => { app.Call("StartSingleRemap", null, null); Press(app, Keys.B); });
                Assert.Equal("00 00 05 00", SentSlot(app, A));
                Assert.Equal(new byte[] { 0, 0, 5, 0 }, ((byte[])app.Query("SELECT macro0 FROM profiles WHERE fwId = 2").Single()[0]).Skip(33).Take(4));
            }
        }

        [Fact]
        public void ApplyOrChoosingAnotherKeyEndsTheKeyRecording()
        {
            using (var app = new App())
            {
                var typed = new KeyEventArgs(Keys.O);
                Assign(app, CapsLock, 2, () => { app.Call("StartCombinationRemap", null, null); Press(app, Keys.ControlKey, Keys.B); });
                app.Call("frmMain_KeyDown", null, typed);
                Assert.False(typed.Handled);
                app.Call("StartCombinationRemap", null, null);
                app.Key(A).PerformClick();
                app.Call("frmMain_KeyDown", null, typed);
                Assert.False(typed.Handled);
                Assert.Equal("", app.Get<TextBox>("combinationTextBox").Text);
            }
        }

        [Fact]
        public void ASecondRemapOfAKeyReplacesTheFirst()
        {
            using (var app = new App())
            {
                Assign(app, Z, 2, () => { app.Call("StartCombinationRemap", null, null); Press(app, Keys.ControlKey, Keys.B); });
                Assign(app, Z, 1, () => { app.Call("StartSingleRemap", null, null); Press(app, Keys.N); });
                Assert.Single(app.Get<List<pressKey>>("PressedKeys"), k => k.RIOKey.keyBlockPos == Z);
                app.Key(Z).PerformClick();
                Assert.Equal(1, app.Get<TabControlAdv>("assignmentTabControl").SelectedIndex);
                Assert.Equal("N", app.Get<TextBox>("singleKeyTextBox").Text);
            }
        }

        [Fact]
        public void ResettingAKeyNeedsAChoiceThenSendsItsDefaultBytes()
        {
            using (var app = new App())
            {
                Assert.Contains(Dialogs.Answer(DialogResult.OK, () => app.Get<ButtonAdv>("resetKeyButton").PerformClick()).Concat(
                    Dialogs.Answer(DialogResult.OK, () => app.Call("ResetSelectedKey", null, null))), s => s.Contains("Please select the key you want to reset"));
                app.Key(S).PerformClick();
                app.Get<ButtonAdv>("resetKeyButton").PerformClick();
                Assign(app, A, 1, () => { app.Call("StartSingleRemap", null, null); Press(app, Keys.B); });
                Assert.Equal("00 00 05 00", SentSlot(app, A));
                app.Key(A).PerformClick();
                app.ClearLog();
                app.Get<ButtonAdv>("resetKeyButton").PerformClick();
                Assert.Equal("00 00 04 00", SentSlot(app, A));
                Assert.NotEqual(app.Get<System.Drawing.Color>("maroonColor"), app.Key(A).BackColor);
                Assert.Empty(app.Get<List<pressKey>>("PressedKeys"));
            }
        }

        [Fact]
        public void ResettingAllSendsTheDefaultBlocksAndKeepsNoAssignment()
        {
            using (var app = new App())
            {
                Assign(app, A, 1, () => { app.Call("StartSingleRemap", null, null); Press(app, Keys.B); });
                app.ClearLog();
                app.Call("OnResetClicked", null, null);
                Assert.Equal("00 00 04 00", SentSlot(app, A));
                Assert.Empty(app.Get<List<pressKey>>("PressedKeys"));
                ProfileTests.Choose(app, "Default");
                Assert.DoesNotContain(app.Get<List<pressKey>>("PressedKeys"), k => k.RIOKey.keyBlockPos == A);
            }
        }

        [Fact]
        public void ReadingBackTakesTheKeyBlocksTheKeyboardHolds()
        {
            using (var app = new App())
            {
                Assign(app, A, 1, () => { app.Call("StartSingleRemap", null, null); Press(app, Keys.B); });
                Operations.Blocks[0][33] = 9;
                app.Call("OnReadKeysClick", null, null);
                for (int i = 0; i < 20 && Operations.Blocks[0][33] != 0; i++)
                    App.Pump();
                Assert.Contains("cmd 0x8D", app.Log);
                Assert.Equal(new byte[] { 0, 0, 5, 0 }, Operations.Blocks[0].Skip(33).Take(4));
            }
        }

        [Fact]
        public void EverySlotFormIsWrittenAndParsedBack()
        {
            using (var app = new App())
            {
                keyCodeTable key = Operations.FindTableById(A);
                var forms = new Dictionary<macroType, System.Action>
                {
                    { macroType.singleRemap, () => Operations.PressKeys = new List<pressKey> { new pressKey { RIOKey = Operations.FindTableByName("B") } } },
                    { macroType.combineRemap, () => Operations.PressKeys = new[] { "ControlKey", "ShiftKey", "T" }.Select(n => new pressKey { RIOKey = Operations.FindTableByName(n) }).ToList() },
                    { macroType.basic, () => { Operations.PressKeys = null; var e = Operations.MacroEffects.First(m => m.name == "Alt+F4"); Operations.CurrentEffect = new macroEffect(true, e.name, e.byte0, e.byte1, e.byte2, e.byte3, true); } },
                    { macroType.macro, () => { Operations.PressKeys = null; Operations.CurrentEffect = new macroEffect(true, "", 4, 1, 7, 0, true); } },
                };
                foreach (var form in forms)
                {
                    Operations.CurrentTable = null;
                    Operations.RefreshReports();
                    Operations.CurrentTable = key;
                    form.Value();
                    Operations.WriteKeys(Operations.Blocks[0]);
                    pressKey parsed = Operations.GetAllKeys().Single(k => k.RIOKey.keyBlockPos == A);
                    Assert.Equal(form.Key, parsed.macroType);
                }
                Operations.IsSuspended = true;
                Operations.WriteKeys(Operations.Blocks[0]);
                Assert.Equal(new byte[] { 0, 0, 4, 0 }, Operations.Blocks[0].Skip(33).Take(4));
                Assert.DoesNotContain(Operations.GetAllKeys(), k => k.RIOKey.keyBlockPos == A);
            }
        }
    }
}
