/*
 * Turns the choices made on the key-assignment tabs into entries of the PressedKeys list, and
 * records keyboard input for remaps and macros. ApplyKeyAssignment reads the selected tab and
 * routes to a basic remap, a single or combined remap, or an advanced macro save. Each of these
 * paths first sets Operations.CurrentTable from selectedKeyPosition, and then SendRioKeys and/or
 * SendKeyBlocks(3, false, false) are called. Key presses reach frmMain_KeyDown, which does one of
 * three things: appends to a macro being recorded, collects keys for a remap while isRecordingKeys
 * is set, or launches an advanced macro bound to the key. The remaining handlers cover device
 * start-up, profile selection, the tray icon, status messages and button styling.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SQLite;
using App.Resources;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using System.Linq;
using System.Threading;
using System.Management;
using System.Timers;
using System.Configuration;
using Nordeza.Shared;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms;
using AutoUpdaterDotNET;
using System.Media;
using Newtonsoft.Json;

namespace Nordeza
{
    public partial class frmMain : Form
    {
        #region Methods

        #region Misc

        /// <summary>
        /// Invokes key remap on selected key on keyboard layout and stores new value under temp list
        /// </summary>
        /// <param name="KeyType">Remap type; decides between a single and a combined remap</param>
        /// <param name="macro">Macro/keystroke that is going to be assiged to key</param>
        void performRemap(string KeyType, string macro)
        {
            // The key table for the selected key becomes the shared current table, and the new
            // PressedKeys entry points at it through RIOKey.
            Operations.CurrentTable = Operations.FindTableById(selectedKeyPosition);

            Operations.PressKeys = RecordedKeys;

            pressKey PK = new pressKey();

            PK.RIOKey = Operations.CurrentTable;

            // This is the same string ApplyKeyAssignment passes for tab 1, so only that tab gives
            // a single remap. Any other KeyType, including tab 2's string, is treated as a
            // combined remap.
            if (KeyType == (StringTable.Get(31159)))
            {
                PK.macroType = macroType.singleRemap;
            }
            else
            {
                PK.macroType = macroType.combineRemap;
            }

            PK.macroTextValue = macro;

            // Any existing entry for this key is removed before the new one is added, so the key
            // ends up with one remap entry. If FindKeyById finds nothing, there is nothing to
            // remove and the add still happens.
            PressedKeys.Remove(FindKeyById(selectedKeyPosition));
            PressedKeys.Add(PK);

            SendRioKeys();

            PK.saved = false;

            // This is the same SendKeyBlocks(3, false, false) call that performBasicRemap and the
            // advanced tab use after changing PressedKeys.
            SendKeyBlocks(3, false, false);
        }

        #endregion

        #region Macro / Remap

        /// <summary>
        /// Saves the advanced macro (sound, program, file or folder) for the selected key, then
        /// mirrors it into PressedKeys. If a check box is ticked, the macro is stored as selected.
        /// If none is ticked but a macro already exists, it is stored again as not selected, so its
        /// path is kept but the key no longer launches it.
        /// </summary>
        void saveAdvancedMacro()
        {
            // clearPending stays false unless one of the four check boxes is ticked (see the
            // assignment inside that branch).
            clearPending = false;

            Operations.CurrentTable = Operations.FindTableById(selectedKeyPosition);

            // Whether a stored macro already exists for this profile and key decides between
            // insert and update. SaveMacro(true, …) is used for a new macro and SaveMacro(false,
            // …) for an existing one.
            macroAdvanced existing = GetMacro(currentProfile.serial, Operations.CurrentTable.winKeyName);

            if (soundCheckBox.Checked || (programCheckBox.Checked || fileCheckBox.Checked || folderCheckBox.Checked))
            {
                // Only the first ticked box counts, in the order sound, program, file, folder.
                // With sound and folder both ticked, the macro becomes advancedSound with the
                // sound path.
                if (soundCheckBox.Checked)
                {
                    currentAdvancedMacro.macroType = macroType.advancedSound;
                    currentAdvancedMacro.selected = true;
                    currentAdvancedMacro.exeFileName = soundTextBox.Text;
                }
                else if (programCheckBox.Checked)
                {
                    currentAdvancedMacro.macroType = macroType.advancedProgram;
                    currentAdvancedMacro.selected = true;
                    currentAdvancedMacro.exeFileName = programTextBox.Text;
                }
                else if (fileCheckBox.Checked)
                {
                    currentAdvancedMacro.macroType = macroType.advancedFile;
                    currentAdvancedMacro.selected = true;
                    currentAdvancedMacro.exeFileName = fileTextBox.Text;
                }
                else if (folderCheckBox.Checked)
                {
                    currentAdvancedMacro.macroType = macroType.advancedfolder;
                    currentAdvancedMacro.selected = true;
                    currentAdvancedMacro.exeFileName = folderTextBox.Text;
                }

                clearPending = true;

                currentAdvancedMacro.profileID = currentProfile.serial;

                Operations.CurrentTable = Operations.FindTableById(selectedKeyPosition);

                currentAdvancedMacro.keyEvent = Operations.CurrentTable.winKeyName;

                // These effect bytes are written to Operations.CurrentEffect for every advanced
                // macro type, whichever box was ticked.
                Operations.CurrentEffect.byte0 = 10;
                Operations.CurrentEffect.byte1 = 0;
                Operations.CurrentEffect.byte2 = 90;
                Operations.CurrentEffect.byte3 = 0;

                int result = 0;

                bool isNew = true;

                if (existing != null && existing.keyEvent != null)
                {
                    isNew = false;

                    result = SaveMacro(false, currentAdvancedMacro);
                }
                else
                {
                    result = SaveMacro(true, currentAdvancedMacro);
                }

                // && binds tighter than ||. So the PressedKeys entry is updated for any positive
                // result, and for -1 only when an existing macro was being updated, never for a
                // failed insert.
                if (result > 0 || result == -1 && !isNew)
                {
                    // Only selected, macroType and exeFileName are copied into the entry's
                    // existing advancedMacro object; the key's other fields stay as they were.
                    pressKey PK = PressedKeys.Find(MatchesKeyEvent);

                    if (PK != null)
                    {
                        PK.advancedMacro.selected = currentAdvancedMacro.selected;
                        PK.advancedMacro.macroType = currentAdvancedMacro.macroType;
                        PK.advancedMacro.exeFileName = currentAdvancedMacro.exeFileName;
                    }
                    else
                    {
                        pressKey namedKey = FindKeyByName(currentAdvancedMacro.keyEvent);

                        if (namedKey == null)
                        {
                            AddAdvancedMacroKey(currentAdvancedMacro, namedKey);
                        }
                    }

                    // The clicked key button is coloured maroon to show that it now carries an
                    // advanced macro.
                    clickedKeyButton.BackColor = maroonColor;
                }

                // The current table is reset by name here, whereas earlier steps looked it up by
                // selectedKeyPosition.
                Operations.CurrentTable = Operations.FindTableByName(selectedKeyName);
            }
            else if (existing != null && existing.keyEvent != null)
            {
                // No box is ticked in this branch, so every !Checked test below passes. The first
                // non-empty text box, in order sound, program, file, folder, decides the type. If
                // all are empty, currentAdvancedMacro is saved with whatever it already held.
                Operations.IsSuspended = true;
                if (!soundCheckBox.Checked && soundTextBox.Text.Trim() != "")
                {
                    currentAdvancedMacro.macroType = macroType.advancedSound;
                    currentAdvancedMacro.selected = false;
                    currentAdvancedMacro.exeFileName = soundTextBox.Text;
                }
                else if (!programCheckBox.Checked && programTextBox.Text.Trim() != "")
                {
                    currentAdvancedMacro.macroType = macroType.advancedProgram;
                    currentAdvancedMacro.selected = false;
                    currentAdvancedMacro.exeFileName = programTextBox.Text;
                }
                else if (!fileCheckBox.Checked && fileTextBox.Text.Trim() != "")
                {
                    currentAdvancedMacro.macroType = macroType.advancedFile;
                    currentAdvancedMacro.selected = false;
                    currentAdvancedMacro.exeFileName = fileTextBox.Text;
                }
                else if (!folderCheckBox.Checked && folderTextBox.Text.Trim() != "")
                {
                    currentAdvancedMacro.macroType = macroType.advancedfolder;
                    currentAdvancedMacro.selected = false;
                    currentAdvancedMacro.exeFileName = folderTextBox.Text;
                }

                SaveMacro(false, currentAdvancedMacro);
            }

            // Every PressedKeys entry that has an advanced macro is handed to SyncPressKeyFlag,
            // whichever branch ran above.
            SyncPressKeyFlag(PressedKeys.Where(HasAdvancedMacroKey).ToList());
        }

        /// <summary>
        /// Assigns either a recorded macro or a named lighting effect to the selected key. The
        /// macro is chosen when macroPage equals tab 0's string; any other page string looks up the
        /// effect by the effect combo box text. If that lookup fails, nothing is changed or sent.
        /// </summary>
        void performBasicRemap(string macroPage)
        {
            Operations.CurrentTable = Operations.FindTableById(selectedKeyPosition);

            bool matched = false;

            pressKey K = new pressKey();

            if (macroPage == StringTable.Get(31673))
            {
                // The macro's position is carried in byte2 through assignMacroIndex, and the first
                // two bytes are fixed for a macro assignment.
                Operations.CurrentEffect.byte0 = 0x04;
                Operations.CurrentEffect.byte1 = 0x01;

                Operations.CurrentEffect.byte2 = assignMacroIndex;

                Operations.CurrentEffect.byte3 = 0x00;

                // The macroList field is shared with AddMacroRow, which appends newly recorded
                // keys to macroList.macroList. From here on, recording goes into the macro chosen
                // in this combo box.
                macroList = (rioMacroList)assignMacroComboBox.SelectedItem;

                matched = true;

                K.macroType = macroType.macro;

                // SelectedIndex follows the order LoadMacroComboBox fills the combo box from
                // rioMacroLists, and is -1 when nothing is selected.
                K.macroIndex = assignMacroComboBox.SelectedIndex;
            }
            else
            {
                // The name match is exact and case-sensitive, and the first effect with that name
                // wins.
                macroEffect child = Operations.MacroEffects.Find(delegate(macroEffect test)
                {
                    if (effectComboBox.Text.Equals(test.name))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                });

                if (child != null)
                {
                    Operations.CurrentEffect.byte0 = child.byte0;
                    Operations.CurrentEffect.byte1 = child.byte1;
                    Operations.CurrentEffect.byte2 = child.byte2;
                    Operations.CurrentEffect.byte3 = child.byte3;

                    matched = true;

                    K.macroType = macroType.basic;

                    // The effect bytes are copied into a new macroEffect, so the PressedKeys entry
                    // keeps its own values even when Operations.CurrentEffect is changed later.
                    K.macroAction = new macroEffect(true, effectComboBox.Text, Operations.CurrentEffect.byte0, Operations.CurrentEffect.byte1, Operations.CurrentEffect.byte2, Operations.CurrentEffect.byte3, false);

                }
            }

            if (matched)
            {

                K.RIOKey = Operations.CurrentTable;

                K.saved = false;

                // Keys are matched on the absolute block position, so entries at -5 and 5 count as
                // the same key. An existing entry is updated in place and keeps its own RIOKey.
                pressKey PK = PressedKeys.FirstOrDefault(c => Math.Abs(c.RIOKey.keyBlockPos) == Math.Abs(K.RIOKey.keyBlockPos));

                if (PK != null)
                {
                    PK.macroType = K.macroType;
                    PK.macroAction = K.macroAction;
                    PK.saved = K.saved;

                    PK.macroIndex = K.macroIndex;
                }
                else
                {
                    PressedKeys.Add(K);
                }

                SendRioKeys();

                isConfirmDelete = false;

                isResizing = true;

                isConnected = true;

                isTransferring = true;


                SendKeyBlocks(3, false, false);
            }
        }

        #endregion


        #region Form Events

        #region Device Events

        /// <summary>
        /// isCtrlDown works as a once-only guard shared by firstActivation, firstActivation2 and
        /// firstActivation3. Whichever fires first runs initializeDevice, and the others then do
        /// nothing.
        /// </summary>
        private void firstActivation(object sender, EventArgs e)
        {
            if (!isCtrlDown)
            {
                isCtrlDown = true;

                initializeDevice();
            }
        }

        /// <summary>
        /// Unlike the firstActivation handlers, this one calls initializeDevice every time it
        /// fires.
        /// </summary>
        private void reinitialize(object sender, EventArgs e)
        {
            initializeDevice();
        }

        private void firstActivation2(object sender, EventArgs e)
        {
            if (!isCtrlDown)
            {
                isCtrlDown = true;

                initializeDevice();
            }
        }

        private void firstActivation3(object sender, EventArgs e)
        {
            if (!isCtrlDown)
            {
                isCtrlDown = true;

                initializeDevice();
            }
        }

        #endregion

        #region Configuration Button Events

        private void gameModeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Sends the new check state on every change, both when it is ticked and when it is
            // cleared.
            SendFlagCommand(gameModeCheckBox.Checked);
        }

        /// <summary>
        /// The button's Tag must hold the key id as an integer, because int.Parse throws otherwise.
        /// Each OK in the colour dialog appends a new entry to slotKeyColours, so picking twice for
        /// one button adds two entries.
        /// </summary>
        private void lblClear_MouseClick(object sender, EventArgs e)
        {
            ButtonAdv bA = (ButtonAdv)sender;


            int value = int.Parse(bA.Tag.ToString());

            if (activeSlotLabel != null)
            {
                colorDialog.FullOpen = true;

                if (colorDialog.ShowDialog() == DialogResult.OK)
                {
                    bA.BackColor = colorDialog.Color;

                    pressKey key = new pressKey();

                    key.RIOKey = Operations.FindTableById(value);

                    key.Red = bA.BackColor.R;
                    key.Green = bA.BackColor.G;
                    key.Blue = bA.BackColor.B;

                    slotKeyColours.Add(key);
                }
            }

        }

        /// <summary>
        /// Enables the text box and the browse button on any change of the check box.
        /// </summary>
        private void linkedProgramCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            linkedProgramTextBox.Enabled = true;

            browseLinkedProgramButton.Enabled = true;
        }

        private void BrowseLinkedProgram(object sender, EventArgs e)
        {
            openFileDialog.Filter = StringTable.Get(32869);

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // SafeFileName holds only the file name and extension, without the folder.
                String file = openFileDialog.SafeFileName;

                linkedProgramTextBox.Text = file;

            }
        }

        private void lblImageDisplay_TextChanged(object sender, EventArgs e)
        {

        }

        #endregion

        #region Graphics

        #region Functions

        /// <summary>
        /// Shows a status message and starts a timer for it
        /// </summary>
        /// 
        /// <param name="errorOrConfirmation">True shows the message panel and disables the main controls</param>
        /// <param name="log">String -  Value to be displayed</param>
        /// 
        void showGraphic(bool errorOrConfirmation, string log)
        {
            // Each call makes its own StatusTimerContext and timer, so earlier messages keep their
            // own timers running.
            StatusTimerContext timer = new StatusTimerContext();

            timer.Owner = this;

            timer.Message = log;

            isLocked = errorOrConfirmation;

            System.Timers.Timer Mag = new System.Timers.Timer();

            timer.DelayTimer = Mag;

            // The Elapsed handler runs 5000 ms after the call. Because SynchronizingObject is the
            // form, that handler is marshalled onto the UI thread and can touch controls.
            Mag.Interval = 5000;

            Mag.SynchronizingObject = this;

            Mag.Elapsed += new ElapsedEventHandler(timer.OnTimerElapsed);

            Mag.Start();

            // True shows the panel and disables the main panels and window buttons until something
            // re-enables them. False hides the panel and enables them.
            statusMessagePanel.Visible = errorOrConfirmation;

            statusMessageLabel.Text = timer.Message;


            lightingPanel.Enabled = !errorOrConfirmation;

            profilePanel.Enabled = !errorOrConfirmation;

            macroPanel.Enabled = !errorOrConfirmation;

            assignmentPanel.Enabled = !errorOrConfirmation;

            minimizeWindowButton.Enabled = !errorOrConfirmation;

            exitButton.Enabled = !errorOrConfirmation;

            saveProfileButton.Enabled = !errorOrConfirmation;

            assignmentPanel.Enabled = !errorOrConfirmation;

            keyboardPanel.Enabled = !errorOrConfirmation;
        }


        #endregion

        #endregion

        #region Config Update Check

        private void updateData(object sender, EventArgs e)
        {

        }

        private void updateData(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }

        private void updateDataChanged(object sender, EventArgs e)
        {

        }

        #endregion

        #region Advanced

        private void autoSwitchMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            // The flag follows the menu item's check state. The change is logged to the console
            // only when debugLogging is on.
            if (autoSwitchMenuItem.Checked)
            {
                autoSwitchEnabled = true;
                if (debugLogging)
                    Console.WriteLine(StringTable.Get(33696));
            }
            else
            {
                autoSwitchEnabled = false;
                if (debugLogging)
                    Console.WriteLine(StringTable.Get(33777));
            }

        }

        #endregion

        #region TrayMenu

        private void ShowWindowClick(object sender, EventArgs e)
        {
            // The window is activated and then restored to Normal, which also brings it back from
            // a minimized state.
            this.Activate();
            WindowState = System.Windows.Forms.FormWindowState.Normal;
        }

        private void notifyIcon_MouseClick(object sender, MouseEventArgs e)
        {
            // The tray menu opens only on a right click, offset from the cursor. A cursor at (800,
            // 600) places the menu at (790, 560).
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                int _X = Control.MousePosition.X;

                int _Y = Control.MousePosition.Y;

                _X = _X - 10;

                _Y = _Y - 40;

                trayMenu.Show(_X, _Y);
            }
        }

        private void notifyIcon_MouseMove(object sender, MouseEventArgs e)
        {

        }

        private void lblColors_Paint(object sender, PaintEventArgs e)
        {

        }

        private void MouseLeaveMenu(object sender, EventArgs e)
        {
            previewPanel.Visible = false;
        }

        private void MouseEnterMenu(object sender, EventArgs e)
        {
            previewPanel.Visible = true;
        }

        private void profileListComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Committing a selection only marks a change. The profile is loaded when the drop-down
            // closes (see profileListComboBox_DropDownClosed).
            profileChangePending = true;
        }

        #endregion

        #endregion

        #region Focus Buttons

        /// <summary>
        /// Each focus button gets back its own fill colour and a 1-pixel red border. ButtonTwo only
        /// has its border size reset.
        /// </summary>
        void resetFocusButtonColor()
        {
            ButtonOne.BackColor = redColor;
            ButtonOne.FlatAppearance.BorderColor = Color.Red;
            ButtonOne.FlatAppearance.BorderSize = 1;

            ButtonEight.BackColor = orangeColor;
            ButtonEight.FlatAppearance.BorderColor = Color.Red;
            ButtonEight.FlatAppearance.BorderSize = 1;

            ButtonSeven.BackColor = yellowColor;
            ButtonSeven.FlatAppearance.BorderColor = Color.Red;
            ButtonSeven.FlatAppearance.BorderSize = 1;

            ButtonSix.BackColor = limeColor;
            ButtonSix.FlatAppearance.BorderColor = Color.Red;
            ButtonSix.FlatAppearance.BorderSize = 1;

            ButtonFive.BackColor = aquaColor;
            ButtonFive.FlatAppearance.BorderColor = Color.Red;
            ButtonFive.FlatAppearance.BorderSize = 1;

            ButtonFour.BackColor = blueColor;
            ButtonFour.FlatAppearance.BorderColor = Color.Red;
            ButtonFour.FlatAppearance.BorderSize = 1;

            ButtonThree.BackColor = fuchsiaColor;
            ButtonThree.FlatAppearance.BorderColor = Color.Red;
            ButtonThree.FlatAppearance.BorderSize = 1;

            ButtonTwo.FlatAppearance.BorderSize = 1;

        }

        private void profileListComboBox_DropDownClosed(object sender, EventArgs e)
        {
            if (profileChangePending)
            {
                // OnProfileSelected is called with -1 only when a selection was committed while
                // the list was open.
                OnProfileSelected(-1);
            }

            deleteProfileButton.Enabled = true;
        }

        private void profileMenu_Opened(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// ButtonEnter and ButtonLeave swap the gradient image as the pointer enters and leaves, so
        /// any ButtonAdv wired to both shows a hover state.
        /// </summary>
        void ButtonEnter(object sender, EventArgs e)
        {
            ButtonAdv bA = (ButtonAdv)sender;

            bA.BackgroundImage = ImageResources.buttonBlackGradient22;
        }

        void ButtonLeave(object sender, EventArgs e)
        {
            ButtonAdv bA = (ButtonAdv)sender;

            bA.BackgroundImage = ImageResources.buttonRedGradient22;
        }

        #endregion

        #endregion

        #region Key assignment and macros

        /// <summary>
        /// Recording stops before the tab is applied, so keys pressed afterwards are no longer
        /// collected. Tab indexes other than 0 to 4 do nothing.
        /// </summary>
        private void ApplyKeyAssignment()
        {
            isRecordingKeys = false;
            switch (assignmentTabControl.SelectedIndex)
            {
                case 0:
                    performBasicRemap(StringTable.Get(31673));
                    break;
                case 1:
                    performRemap(StringTable.Get(31159), singleKeyTextBox.Text);
                    break;
                case 2:
                    performRemap(StringTable.Get(31684), combinationTextBox.Text);
                    break;
                case 3:
                    performBasicRemap(StringTable.Get(31699));
                    break;
                case 4:
                    // After the advanced macro is saved, a fresh macroAdvanced replaces the
                    // current one, so the next edit does not carry over type or path.
                    saveAdvancedMacro();
                    SendKeyBlocks(3, false, false);
                    currentAdvancedMacro = new macroAdvanced();
                    break;
            }
        }

        private void StartSingleRemap(object sender, EventArgs e)
        {
            ResetInputsByMode(StringTable.Get(31159));
            BeginRecording();
        }

        // Takes the keys for a single or combined remap from the keyboard (frmMain_KeyDown).
        private void BeginRecording()
        {
            // The global hook is installed only if it is not already in place, so repeated starts
            // do not hook twice.
            isRecordingKeys = true;
            if (!GlobalKeyHook.IsHooked)
                GlobalKeyHook.Hook();
        }

        /// <summary>
        /// Predicate used by saveAdvancedMacro to pick the PressedKeys entries that carry an
        /// advanced macro.
        /// </summary>
        private bool HasAdvancedMacroKey(pressKey key)
        {
            return key.advancedMacro != null;
        }

        /// <summary>
        /// Both combo boxes are cleared and refilled from rioMacroLists in the same order, so an
        /// index in one matches the same macro in the other and in rioMacroLists.
        /// </summary>
        private void LoadMacroComboBox()
        {
            macroListComboBox.Items.Clear();
            assignMacroComboBox.Items.Clear();
            foreach (rioMacroList macro in rioMacroLists)
            {
                macroListComboBox.Items.Add(macro);
                assignMacroComboBox.Items.Add(macro);
            }
        }

        private void EndPlayback()
        {
            // The combo boxes are reloaded when playback ends, so they show the current contents
            // of rioMacroLists.
            isPlaying = false;
            LoadMacroComboBox();
        }

        private void frmMain_KeyDown(object sender, KeyEventArgs e)
        {
            // Macro recording takes precedence: the key goes to the macro, and no remap or launch
            // is considered.
            if (isRecordingMacro)
            {
                RecordMacroKey(e, CommonStrings.arrDown);
                return;
            }
            // The key is matched by comparing the Keys enum name with winKeyName. table is null
            // when no table has that name.
            keyCodeTable table = Operations.AllTables.FirstOrDefault(t => t.winKeyName == e.KeyCode.ToString());
            if (isRecordingKeys)
            {
                // Tab 1 accepts one key and any other tab up to three. With three distinct keys
                // pressed on tab 2, the box shows them joined by " + ", and recording stops after
                // the third.
                int maxKeys = assignmentTabControl.SelectedIndex == 1 ? 1 : 3;
                // Keys without a table and keys already recorded are not added, but the text box
                // is still refreshed and the count checked.
                if (table != null && !RecordedKeys.Any(k => k.RIOKey == table))
                {
                    RecordedKeys.Add(new pressKey { RIOKey = table });
                }
                string keys = string.Join(" + ", RecordedKeys.Select(k => k.RIOKey.winKeyName));
                if (maxKeys == 1)
                    singleKeyTextBox.Text = keys;
                else
                    combinationTextBox.Text = keys;
                isRecordingKeys = RecordedKeys.Count < maxKeys;
                e.Handled = true;
                return;
            }
            // When not recording, pressing a key whose entry holds a selected advanced macro opens
            // that macro's target.
            pressKey launchKey = PressedKeys.FirstOrDefault(k => k.advancedMacro != null && k.advancedMacro.selected && table != null && k.RIOKey == table);
            if (launchKey != null)
            {
                OpenMacroTarget(launchKey.advancedMacro);
            }
        }

        /// <summary>
        /// Key releases are only used while a macro is being recorded.
        /// </summary>
        private void frmMain_KeyUp(object sender, KeyEventArgs e)
        {
            if (isRecordingMacro)
            {
                RecordMacroKey(e, CommonStrings.arrUp);
            }
        }

        // Adds a "Delay" row for the time since the last event, then the key's row (see RefreshMacroGrid).
        private void RecordMacroKey(KeyEventArgs e, string direction)
        {
            // Every key after the first is preceded by a delay row holding the milliseconds since
            // the previous event, never less than 1. A 250 ms gap is shown as 0.25 between the two
            // delay-label strings.
            string keyString = e.KeyCode.ToString();
            if (macroKeys.Count > 0)
            {
                pressMacroKey delay = new pressMacroKey { keyString = keyString, ellapsedDelay = Math.Max(1, (int)elapsedTimer.ElapsedMilliseconds) };
                AddMacroRow(delay, StringTable.Get(30255) + ((double)delay.ellapsedDelay / 1000).ToString() + StringTable.Get(30279));
            }
            pressMacroKey macroKey = new pressMacroKey { keyString = keyString, direction = direction };
            if (macroKeys.Count == 0)
            {
                // Only the first event carries the loop count. The text is parsed with the
                // invariant culture and then truncated, so "2.7" gives 2, and non-numeric text
                // makes double.Parse throw. An unticked loop box gives 1.
                macroKey.loop = macroLoopCheckBox.Checked ? (int)double.Parse(loopCountTextBox.Text, System.Globalization.CultureInfo.InvariantCulture) : 1;
            }
            // totalRecords counts key-downs only, so one press and release adds one.
            if (direction == CommonStrings.arrDown)
                totalRecords++;
            AddMacroRow(macroKey, StringTable.Get(30299) + (direction == CommonStrings.arrDown ? StringTable.Get(30308) : StringTable.Get(30311)));
            // The stopwatch is restarted after each event, so the next delay measures only the gap
            // since this one.
            elapsedTimer.Restart();
            e.Handled = true;
        }

        private void AddMacroRow(pressMacroKey macroKey, string action)
        {
            // index is 1-based and counts delay rows as well. The row is added to both macroKeys
            // and the selected macroList, so the two lists grow together.
            macroKey.index = macroKeys.Count + 1;
            macroKeys.Add(macroKey);
            macroList.macroList.Add(macroKey);
            eventRowCount++;
            // eventRowCount is kept separately from macroKeys.Count. The grid grows by one row per
            // call, and the key text and action text go into columns 2 and 3 of that new row.
            eventGrid.RowCount = eventRowCount;
            eventGrid[eventRowCount, 2].Text = macroKey.keyString;
            eventGrid[eventRowCount, 3].Text = action;
        }

        #endregion
    }
}
