/*
 * Runs the macro editor inside the main form: while a global keyboard hook is active, key events
 * are recorded into macroKeys and shown in eventGrid, and the user can pick, rename, trim and save
 * macros. ToggleRecording clears macroKeys, the grid and macroList.macroList before hooking.
 * Saving turns macroKeys into buffers with Operations.BuildMacroBuffers and calls SaveMacro with
 * mode 0 for a new macro (after FindFreeSlot) or mode 1 for an existing one.
 * ReadMacrosFromKeyboard clears Operations.ReportGroups and requests block 0, and RefreshMacroList
 * turns report groups 0–34 into list entries. Handlers share flags such as isRecordingMacro,
 * gameModeBeforeRecording and lastProfileText, so game mode is switched off while recording and
 * restored afterwards.
 */
using Newtonsoft.Json;
using App.Resources;
using Nordeza.Shared;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Tools;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Nordeza
{
    public partial class frmMain : Form
    {
        #region Search Box Helpers

        // Check decimal separator
        private bool FindDecimalPoint(string containsDec, ref char sep)
        {
            // Only '.' is recognised. sep is written only when a dot is found, so on false it
            // keeps the value the caller passed in.
            if (containsDec.IndexOf('.') > -1)
            {
                sep = '.';
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Rejects a key by setting e.Handled to true. Digits, control keys and '.' pass the first
        /// check. A dot is then refused if the box is empty, the caret is at position 0, a dot
        /// already exists, or it would be inserted with more than 6 characters after the caret. A
        /// digit is refused when it would land after the dot and two decimals already exist: with
        /// "12.34" and the caret at 5, the dot is at 2 and "34" has length 2, so '5' is rejected;
        /// with the caret at 1 it is accepted.
        /// </summary>
        private void FilterNumericKeyPress(TextBox textbox, KeyPressEventArgs e)
        {
            //controll no character allow
            if (char.IsControl(e.KeyChar) == false)
            {
                // Any printable character that is neither a digit nor '.' is refused here.
                if (char.IsDigit(e.KeyChar) == false)
                {
                    if (e.KeyChar != '.')
                        e.Handled = true;
                }
            }

            if (char.IsControl(e.KeyChar) == false)
            {
                if (char.IsDigit(e.KeyChar) == false)
                {
                    if (e.KeyChar != '.')
                        e.Handled = true;
                }
            }

            // Control decimal seperator
            char sep = 's';
            // sep starts as 's' and becomes '.' only if FindDecimalPoint finds a dot. The
            // 6-character check is skipped when an earlier check has already refused the key.
            if (e.KeyChar == '.')
            {
                // first num check
                if (textbox.Text.Length == 0)
                    e.Handled = true;

                // first index check
                if (textbox.SelectionStart == 0)
                    e.Handled = true;

                // more than one char detect
                if (FindDecimalPoint(textbox.Text, ref sep) == true)
                    e.Handled = true;

                // before 6 digits check
                if (textbox.SelectionStart != textbox.Text.Length && e.Handled == false)
                    if (textbox.Text.Substring(textbox.SelectionStart).Length > 6)
                        e.Handled = true;
            }

            // Control if more than 2 characters after char is .
            if (char.IsDigit(e.KeyChar) == true)
            {
                // Only a caret past the dot position is limited, so the integer part can still
                // grow after two decimals exist.
                if (FindDecimalPoint(textbox.Text, ref sep) == true)
                {
                    int PKtu = textbox.Text.IndexOf(sep);
                    string ondalik = textbox.Text.Substring(PKtu + 1);
                    if (textbox.SelectionStart > PKtu)
                    {
                        if (ondalik.Length >= 2)
                            e.Handled = true;
                    }
                }
            }
        }

        #endregion

        private void HandlePaint(object sender, PaintEventArgs e)
        {
        }

        /// <summary>
        /// Starts recording when isRecordingMacro is false and stops it otherwise. Stopping unhooks
        /// the keyboard and restores game mode but leaves the recorded keys in place.
        /// </summary>
        private void ToggleRecording(object sender, EventArgs e)
        {
            if (!isRecordingMacro)
            {
                if (macroLoopCheckBox.Checked)
                {
                    // With looping on, an empty loop count blocks recording: a warning is shown
                    // and focus is returned to the box.
                    if (loopCountTextBox.Text == "")
                    {
                        // No Selection warning
                        DialogResult dialogResult = MessageBox.Show(StringTable.Get(32060),
                                                            StringTable.Get(545), MessageBoxButtons.OK,
                                                            MessageBoxIcon.Stop);
                        loopCountTextBox.Focus();
                        return;
                    }
                }

                // The game-mode state is saved so that stopping, resetting or saving can put it
                // back.
                gameModeBeforeRecording = gameModeCheckBox.Checked;
                if (gameModeCheckBox.Checked)
                    gameModeCheckBox.Checked = false;

                // Change button appearance state.

                recordMacroButton.BackgroundImage = ImageResources.buttonRedGradient19;
                // The hook is installed only if it is not already active, so repeated starts do
                // not hook twice.
                if (!GlobalKeyHook.IsHooked)
                    GlobalKeyHook.Hook();

                deleteRowsButton.Enabled = true;

                // Starting discards any unsaved events: the counter, the key list, the grid rows
                // and the macro's own list are all emptied.
                eventRowCount = 0;
                macroKeys.Clear();
                eventGrid.RowCount = 0; // clear grid
                macroList.macroList.Clear(); // empty macro

                recordMacroButton.BackColor = maroonColor;
                isRecordingMacro = true;
                totalRecords = 0;
                lastMessage = lastProfileText = "";
                // The elapsed timer is stopped and reset here but is not started by this method.
                elapsedTimer.Stop();
                elapsedTimer.Reset();

                return;
            }

            if (GlobalKeyHook.IsHooked)
                GlobalKeyHook.Unhook();

            deleteRowsButton.Enabled = true;

            recordMacroButton.BackColor = DefaultButtonColor;
            isRecordingMacro = false;
            gameModeCheckBox.Checked = gameModeBeforeRecording;
        }

        /// <summary>
        /// Manual and auto delay modes disable each other and the loop option. Each handler clears
        /// isSettingsLoaded, but manual sets isHelpShown to true and auto sets it to false.
        /// </summary>
        private void OnManualModeChecked(object sender, EventArgs e)
        {
            autoDelayCheckBox.Enabled = !manualDelayCheckBox.Checked;
            macroLoopCheckBox.Enabled = !manualDelayCheckBox.Checked;
            isHelpShown = true;
            isSettingsLoaded = false;
        }

        private void OnAutoModeChecked(object sender, EventArgs e)
        {
            manualDelayCheckBox.Enabled = !autoDelayCheckBox.Checked;
            macroLoopCheckBox.Enabled = !autoDelayCheckBox.Checked;
            isHelpShown = false;
            isSettingsLoaded = false;
        }

        private void OnEmptyClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The loop count box and label are shown only while looping is checked, and both delay
        /// modes are disabled during that time. This handler sets isSettingsLoaded to true, while
        /// the two delay handlers clear it.
        /// </summary>
        private void OnMacroLoopToggled(object sender, EventArgs e)
        {
            loopCountTextBox.Visible = macroLoopCheckBox.Checked;
            loopCountLabel.Visible = macroLoopCheckBox.Checked;
            autoDelayCheckBox.Enabled = !macroLoopCheckBox.Checked;
            manualDelayCheckBox.Enabled = !macroLoopCheckBox.Checked;
            isSettingsLoaded = true;
            isHelpShown = false;
        }

        private void OnNameKeyPress(object sender, KeyPressEventArgs e)
        {
        }

        private void ClearPlaceholderText(object sender, EventArgs e)
        {
            // The name box is cleared only when it still holds string table entry 32171; any other
            // text is kept.
            if (macroNameTextBox.Text == StringTable.Get(32171))
            {
                macroNameTextBox.Text = "";
            }
        }

        /// <summary>
        /// Clears the grid, macroKeys and the recording state, and restores the saved game mode.
        /// macroList.macroList is not changed here.
        /// </summary>
        private void ResetMacroEditor(object sender, EventArgs e)
        {
            recordMacroButton.BackgroundImage = ImageResources.buttonBlackGradient19;
            isRecordingMacro = false;
            eventRowCount = 0;
            eventGrid.RowCount = eventRowCount; //Clear

            lastProfileText = "";
            recordMacroButton.BackColor = DefaultButtonColor;

            macroKeys.Clear(); // empty macro

            gameModeCheckBox.Checked = gameModeBeforeRecording;
        }

        private void OnDecimalKeyPress(object sender, KeyPressEventArgs e)
        {
            // The form is marked dirty for every key press, including keys the filter then
            // rejects.
            isDirty = true;
            FilterNumericKeyPress(sender as TextBox, e);
        }

        private void CloseDatabaseOnExit(object sender, FormClosingEventArgs e)
        {
            // The connection is closed only when its state is Open.
            if (database.State == ConnectionState.Open)
                database.Close();
        }

        private void OnSendMacroClick(object sender, EventArgs e)
        {
            // When isStartupSilent is set, an empty macro name stops the send with a warning.
            if (isStartupSilent)
            {
                if (macroNameTextBox.Text.Length < 1)
                {
                    // No Selection warning
                    DialogResult dialogResult = MessageBox.Show(StringTable.Get(32192),
                                                        StringTable.Get(545), MessageBoxButtons.OK,
                                                        MessageBoxIcon.Stop);
                    return;
                }
            }

            // The hook is released before SaveMacroToDevice runs.
            if (GlobalKeyHook.IsHooked)
                GlobalKeyHook.Unhook();

            SaveMacroToDevice(macroList);
        }

        private void DeleteSelectedRows(object sender, EventArgs e)
        {
            // Nothing is removed unless a grid row at index 1 or higher was clicked and the grid
            // has rows and a selection.
            if (pressedIndex < 1) return;
            if (eventGrid.RowCount > 0)
            {
                if (eventGrid.Selections.Count > 0)
                {
                    // pressedIndex and macroSlotIndex both hold the last clicked row, as set in
                    // OnGridCellClick.
                    eventGrid.Rows.RemoveRange(pressedIndex, macroSlotIndex);
                    // Both lists are indexed one less than the grid row, so grid row 1 maps to
                    // list entry 0. The two lists must stay in step with each other.
                    macroKeys.RemoveAt(pressedIndex - 1);

                    macroList.macroList.RemoveAt(pressedIndex - 1);
                }
            }
        }

        private void OnGridCellClick(object sender, GridCellClickEventArgs e)
        {

            // Clicking row 0 stores 0, which DeleteSelectedRows ignores.
            pressedIndex = e.RowIndex;
            macroSlotIndex = e.RowIndex;

        }

        private void OnGridSelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Starts an empty macro with isNew set, so that SaveCurrentMacro takes the insert path.
        /// The grid and key list are cleared, and the record and save buttons are enabled.
        /// </summary>
        private void CreateNewMacro(object sender, EventArgs e)
        {
            macroList = new rioMacroList();
            macroList.isNew = true;
            macroList.macroList = new List<pressMacroKey>();

            macroNameTextBox.Text = StringTable.Get(32271);
            isRecordingMacro = false;
            eventRowCount = 0;
            eventGrid.RowCount = eventRowCount; //Clear

            lastProfileText = "";
            recordMacroButton.BackColor = DefaultButtonColor;

            macroKeys.Clear(); // empty macro

            isMouseDown = true;

            //Button Control
            recordMacroButton.Enabled = true;
            saveMacroButton.Enabled = true;
        }

        private void SaveCurrentMacro(object sender, EventArgs e)
        {
            // Runs only when there is a macro that is either new or matched by a combo box
            // selection.
            if (macroList != null && (macroList.isNew || macroListComboBox.SelectedIndex >= 0))
            {
                isPlaying = false;

                if (macroList != null && macroList.isNew)
                {
                    // Find Available Macro Index.
                    int avIndex = FindFreeSlot(currentProfile.serial);
                    // FindFreeSlot returns -1 when no slot is free. In that case a warning is
                    // shown and nothing is saved, but the cleanup steps below still run.
                    if (avIndex == -1)
                    {
                        MessageBox.Show(StringTable.Get(32290),
                            StringTable.Get(545), MessageBoxButtons.OK,
                                            MessageBoxIcon.Stop);
                    }
                    else
                    {
                        macroList.macroIndex = avIndex;
                        macroList.name = macroNameTextBox.Text;
                        macroList.profileID = currentProfile.serial;
                        // macroKeys is converted into the byte buffers that SaveMacro writes.
                        macroList.macroData = Operations.BuildMacroBuffers(macroKeys);

                        // A positive result from SaveMacro means success. Only then is the macro
                        // added to rioMacroLists and isNew cleared, so after a failed save the
                        // next attempt still takes the new-macro path.
                        if (SaveMacro(0, macroList, 65) > 0)
                        {
                            rioMacroLists.Add(macroList);
                            macroList.isNew = false;

                            LoadMacroComboBox();
                            ProcessMacro(macroList);

                            DialogResult dialogResult = MessageBox.Show(StringTable.Get(32450),
                                                            StringTable.Get(545), MessageBoxButtons.OK,
                                                            MessageBoxIcon.Information);
                        }
                        else
                        {
                            DialogResult dialogResult = MessageBox.Show(StringTable.Get(32491),
                                                            StringTable.Get(545), MessageBoxButtons.OK,
                                                            MessageBoxIcon.Stop);
                        }
                    }
                }
                else if (macroList != null)
                {
                    // An existing macro takes its name from the text box, rebuilds its data from
                    // macroKeys and is saved with mode 1.
                    if (macroList.name != macroNameTextBox.Text)
                    {
                        macroList.name = macroNameTextBox.Text;
                    }

                    macroList.macroData = Operations.BuildMacroBuffers(macroKeys);

                    if (SaveMacro(1, macroList, 65) > 0)
                    {
                        ProcessMacro(macroList);
                        DialogResult dialogResult = MessageBox.Show(StringTable.Get(32450),
                                                        StringTable.Get(545), MessageBoxButtons.OK,
                                                        MessageBoxIcon.Information);
                    }
                    else
                    {
                        DialogResult dialogResult = MessageBox.Show(StringTable.Get(32574),
                                                        StringTable.Get(545), MessageBoxButtons.OK,
                                                        MessageBoxIcon.Stop);
                    }
                }

                // The hook is released and the button image reset unless clearPending is set.
                if (GlobalKeyHook.IsHooked && !clearPending)
                {
                    recordMacroButton.BackgroundImage = ImageResources.buttonBlackGradient19;
                    GlobalKeyHook.Unhook();
                }

                // hasPendingRequest is set before ConfirmBlockAsync runs. Task.WaitAll blocks the
                // calling thread until that task finishes.
                hasPendingRequest = true;

                Task.WaitAll(new Task[]
                    {Task.Run(() => { return ConfirmBlockAsync(); })});

                // Recording state and game mode are restored, and the combo box is reloaded
                // whether or not the save succeeded.
                gameModeCheckBox.Checked = gameModeBeforeRecording;
                isRecordingMacro = false;
                lastProfileText = "";
                recordMacroButton.BackColor = DefaultButtonColor;

                LoadMacroComboBox();
            }
        }

        /// <summary>
        /// Rewrites the current macro from macroKeys using mode 1. The result of SaveMacro is not
        /// checked, and macroList must already be set.
        /// </summary>
        private void RefreshMacroData()
        {
            List<byte[]> macroData = Operations.BuildMacroBuffers(macroKeys);

            macroList.macroData = macroData;

            SaveMacro(1, macroList, 65);
        }

        private void OnPanelPaint(object sender, PaintEventArgs e)
        {
        }

        private void OnMacroSelected(object sender, EventArgs e)
        {
            if (macroListComboBox.SelectedIndex >= 0)
            {
                // The cast to byte keeps only the low 8 bits of the index.
                macroListIndex = (byte)macroListComboBox.SelectedIndex;

                // The grid is refreshed before macroList is replaced by the selected item. The
                // send button is enabled only when the refreshed grid has rows.
                RefreshMacroGrid(macroListIndex);

                macroList = macroListComboBox.SelectedItem as rioMacroList;
                macroNameTextBox.Text = macroList.name;

                recordMacroButton.Enabled = true;
                saveMacroButton.Enabled = true;
                deleteMacroButton.Enabled = true;

                if (eventGrid.RowCount > 0)
                {
                    sendMacroButton.Enabled = true;
                }
                else
                {
                    sendMacroButton.Enabled = false;
                }
            }
        }

        private bool ReadMacrosFromKeyboard()
        {
            // Resets the read counter and report groups, then starts a device read from block 0.
            // This method always returns true.
            macrosRead = 0;
            Operations.ReportGroups.Clear();
            RequestMacro(0);
            return true;
        }

        #region Effect Box

        private bool PopulateEffectList()
        {
            // Only effects marked visible are listed. Items are appended to the existing list,
            // which is not cleared first.
            foreach (macroEffect effect in Operations.MacroEffects)
            {
                if (effect.visible == false)
                    continue;

                effectComboBox.Items.Add(effect.name);
            }

            return true;
        }

        #endregion

        #region Profile Box

        private void RequestMacro(byte blockPosition)
        {
            // Header bytes 1–7 are filled in before every write: 0x91 goes in byte 1, the block
            // position in byte 3, and the rest are set to zero.
            Operations.HeaderBytes[1] = 0x91;
            Operations.HeaderBytes[2] = 0x00;
            Operations.HeaderBytes[3] = blockPosition;
            Operations.HeaderBytes[4] = 0x00;
            Operations.HeaderBytes[5] = 0x00;
            Operations.HeaderBytes[6] = 0x00;
            Operations.HeaderBytes[7] = 0x00;
            Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained,
                                    Operations.HidHandle, Operations.Driver, 1);
            byte[] oPacket =
                Operations.ReceiveData(Operations.Channel, Operations.DeviceHandleObtained, Operations.Driver,
                                       Operations.HidHandle, Operations.DeviceStream, ref Operations.IsCommunicating, 9);
            // ReadDeviceReports runs after the write and the 9-byte receive have finished.
            ReadDeviceReports(65, 5, blockPosition); // send 65 key same time
        }

        private void RefreshMacroList()
        {
            rioMacroLists.Clear();
            macroListComboBox.Items.Clear();
            assignMacroComboBox.Items.Clear();

            // Reads Operations.ReportGroups at indices 0 to 34, so at least 35 groups must be
            // present. Slots whose parsed key list is empty are skipped, and each kept entry keeps
            // its slot number i as macroIndex.
            for (int i = 0; i < 35; i++)
            {
                List<pressMacroKey> data = Operations.ParseMacroKeys(Operations.ReportGroups[i]);
                if (data.Count > 0)
                    rioMacroLists.Add(new rioMacroList { macroIndex = i, profileID = currentProfile.serial, macroData = Operations.ReportGroups[i], macroList = data });
            }

            // Names are numbered in list order rather than by slot. If only slots 3 and 7 hold
            // data, they are named with the prefix followed by 1 and 2, while their macroIndex
            // values stay 3 and 7.
            int macroCount = 0;
            foreach (rioMacroList rML in rioMacroLists)
            {
                macroCount++;
                rML.name = StringTable.Get(32621) + macroCount;

                macroListComboBox.Items.Add(rML);
                assignMacroComboBox.Items.Add(rML);
            }
        }

        private void LoadMacroEvents(int profileID)
        {
            // Each stored advanced entry replaces the key it names in PressedKeys with an advanced
            // version. The keys are then sent once and the advanced flag is synced from the same
            // list.
            List<macroAdvanced> advancedList = GetMacrosByProfile(profileID);
            foreach (macroAdvanced advanced in advancedList)
            {
                pressKey key = FindKeyByName(advanced.keyEvent);
                PressedKeys.Remove(key);
                AddAdvancedMacroKey(advanced, key);
            }

            SendRioKeys();
            SyncAdvancedMacroFlag(advancedList);
        }

        #endregion
    }
}
