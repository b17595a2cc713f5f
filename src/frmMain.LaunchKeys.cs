/*
 * Binds launch actions (a sound, a program, a data file or a folder) and recorded macro lists to
 * keys in the main form. The browse handlers store a chosen path on currentAdvancedMacro and set
 * its currentIndex to a code from 0 to 3. The toggle handlers let only one of the four launch
 * check boxes be switched on at a time. AddAdvancedMacroKey turns a stored macro into a
 * PressedKeys entry, and ResetSelectedKey removes such an entry and clears its launch fields. The
 * clearPending flag is shared by most of these methods, and each one simply overwrites it. The
 * macro-list methods reload rioMacroLists for a profile and rebuild the event grid and the working
 * macroKeys list from one list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using Microsoft.Win32;
using System.Media;
using System.Management;
using System.Xml.Serialization;
using System.Drawing.Imaging;
using System.Data.SQLite;
using Newtonsoft.Json;
using AutoUpdaterDotNET;
using App.Resources;
using Nordeza.Shared;



namespace Nordeza
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Sets clearPending from the advanced macros: it is true if any entry with currentIndex
        /// above 1 is bound to key.F13, and false otherwise. If the list is empty, or no entry
        /// passes the index filter, clearPending keeps its previous value. For example, entries
        /// with currentIndex 0 and 2, where the second is on F13, give true.
        /// </summary>
        private void SyncAdvancedMacroFlag(List<macroAdvanced> keyboardMacros)
        {

            if (keyboardMacros.Count > 0)
            {
                // The browse handlers below use 2 for a data file and 3 for a folder, so this
                // filter keeps file and folder launches and drops sound (0) and program (1).
                var fileMacros = keyboardMacros.Where(x => x.currentIndex > 1);
                if (fileMacros.Count() > 0)
                {
                    var selectedMacros = fileMacros.Where(x => x.key == key.F13);

                    if (selectedMacros.Count() > 0)
                    {

                        clearPending = true;
                    }
                    else
                    {
                        clearPending = false;
                    }
                }
            }
        }
        /// <summary>
        /// Follows the same rule as SyncAdvancedMacroFlag, but on pressKey entries, reading each
        /// key code through RIOKey; clearPending is untouched when nothing passes the currentIndex
        /// filter.
        /// </summary>
        private void SyncPressKeyFlag(List<pressKey> pressKeys)
        {
            if (pressKeys.Count > 0)
            {
                var advancedKeys = pressKeys.Where(x => x.currentIndex > 1);
                if (advancedKeys.Count() > 0)
                {
                    // Each filtered entry must have a non-null RIOKey, or this lambda throws a
                    // NullReferenceException when the query is counted.
                    var selectedMacros = advancedKeys.Where(x => x.RIOKey.keyCode == key.F13);

                    if (selectedMacros.Count() > 0)
                    {

                        clearPending = true;
                    }
                    else
                    {
                        clearPending = false;
                    }
                }
            }
        }
        /// <summary>
        /// Wraps the macro in a new pressKey whose RIOKey is the code table looked up by the
        /// macro's keyEvent name. The key is appended to PressedKeys whether or not the macro is
        /// selected. Only a selected macro sets clearPending and installs the global hook, and the
        /// IsHooked check keeps the hook from being installed a second time.
        /// </summary>
        private void AddAdvancedMacroKey(macroAdvanced macro, pressKey pressedKey)
        {
            pressKey newKey = new pressKey();
            keyCodeTable table = Operations.FindTableByName(macro.keyEvent);
            newKey.advancedMacro = macro;
            newKey.RIOKey = table;
            newKey.macroType = macro.macroType;
            if (macro.selected)
            {
                clearPending = true;
                if (!GlobalKeyHook.IsHooked)
                {
                    GlobalKeyHook.Hook();
                }
            }

            PressedKeys.Add(newKey);
        }
        /// <summary>
        /// Replaces the contents of rioMacroLists with the lists stored for the profile. The combo
        /// box is reloaded only when at least one list comes back, so an empty result leaves the
        /// old combo items in place while rioMacroLists is empty.
        /// </summary>
        private void LoadMacroLists(int profileId)
        {
            rioMacroLists.Clear();
            List<rioMacroList> loadedLists = LoadMacros(profileId);
            foreach (rioMacroList macroGroup in loadedLists)
            {
                List<pressMacroKey> keyList = macroGroup.macroList;

                macroGroup.macroList = keyList;
                rioMacroLists.Add(macroGroup);
            }
            if (loadedLists.Count > 0)
            {
                LoadMacroComboBox();
            }
        }
        /// <summary>
        /// Rebuilds the event grid and macroKeys from the list at listIndex, which must be a valid
        /// index into rioMacroLists. Each key adds one row: a delay row when ellapsedDelay is
        /// positive, otherwise a direction row. A null macroList simply leaves the grid empty.
        /// </summary>
        private void RefreshMacroGrid(int listIndex)
        {
            eventRowCount = 0;
            macroKeys.Clear();
            eventGrid.RowCount = 0;

            if (rioMacroLists[listIndex].macroList != null)
            {
                foreach (pressMacroKey macroKey in rioMacroLists[listIndex].macroList)
                {

                    if (macroKey.ellapsedDelay > 0)
                    {
                        eventRowCount++;
                        eventGrid.RowCount = eventRowCount;
                        eventGrid[eventRowCount, 2].Text = macroKey.keyString;
                        // The delay is held in milliseconds and is divided as a double, so 1500 is
                        // shown as 1.5 between the two table strings.
                        eventGrid[eventRowCount, 3].Text = StringTable.Get(30255) + ((double)macroKey.ellapsedDelay / 1000).ToString() + StringTable.Get(30279);

                    }
                    else
                    {
                        eventRowCount++;
                        eventGrid.RowCount = eventRowCount;
                        // totalRecords counts only direction rows that match this string, and it
                        // is not reset here, so it keeps adding up across refreshes.
                        if (macroKey.direction == StringTable.Get(30290)) { totalRecords++; }
                        eventGrid[eventRowCount, 2].Text = macroKey.keyString;

                        eventGrid[eventRowCount, 3].Text = StringTable.Get(30299) + ((macroKey.direction == StringTable.Get(30290)) ? StringTable.Get(30308) : StringTable.Get(30311));
                    }

                    // Copies each field into a new object, so the working macroKeys list does not
                    // hold the same pressMacroKey instances as rioMacroLists.
                    pressMacroKey keyCopy = new pressMacroKey();
                    keyCopy.direction = macroKey.direction;
                    keyCopy.ellapsedDelay = macroKey.ellapsedDelay;
                    keyCopy.index=macroKey.index;
                    keyCopy.key=macroKey.key;
                    keyCopy.keyString=macroKey.keyString;
                    keyCopy.loop=macroKey.loop;
                    macroKeys.Add(keyCopy);


                }
            }
        }
        private void ComboIndexChanged(object sender, EventArgs e)
        {
            // The cast runs in the default unchecked context, so a SelectedIndex of -1 (no
            // selection) is stored as 255.
            assignMacroIndex = (byte)assignMacroComboBox.SelectedIndex;

        }
        private void OnComboLoaded(object sender, EventArgs e)
        {
        }
        private void OnStatusPanelClick(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Inputs are reset for this mode before recording begins, so the recording starts from
        /// cleared fields.
        /// </summary>
        private void StartCombinationRemap(object sender, EventArgs e)
        {
            ResetInputsByMode(StringTable.Get(31684));
            BeginRecording();
        }
        private void OnAssignMacroDropDown(object sender, EventArgs e)
        {
            ResetInputsByMode(StringTable.Get(31673));
        }
        private void OnEffectDropDown(object sender, EventArgs e)
        {
            ResetInputsByMode(StringTable.Get(31699));

        }
        private void OnRecordingTick(object sender, EventArgs e)
        {
        }
        private void OnAdvancedOptionChanged(bool enabled)
        {
        }
        /// <summary>
        /// All four toggle handlers follow one rule, and each first requires a selected key. If
        /// none of the four boxes is checked, this box is checked; otherwise this box is cleared.
        /// For example, with the program box on, clicking sound leaves sound off, so the user has
        /// to turn program off first. The text box, the browse button and clearPending then follow
        /// this box's state.
        /// </summary>
        private void ToggleSoundLaunch(object sender, EventArgs e)
        {
            ResetInputsByMode(StringTable.Get(31710));

            if (selectedKeyName == "")
            {
                MessageBox.Show(StringTable.Get(32634), StringTable.Get(545), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                if (!soundCheckBox.Checked && !programCheckBox.Checked && !fileCheckBox.Checked && !folderCheckBox.Checked)
                {
                    soundCheckBox.Checked = true;
                }
                else
                {
                    soundCheckBox.Checked = false;
                }

                soundTextBox.Enabled = soundCheckBox.Checked;
                browseSoundButton.Enabled = soundCheckBox.Checked;
                OnAdvancedOptionChanged(soundCheckBox.Checked);
                clearPending = soundCheckBox.Checked;

            }

        }
        /// <summary>
        /// Applies the ToggleSoundLaunch rule to the program box and its controls.
        /// </summary>
        private void ToggleProgramLaunch(object sender, EventArgs e)
        {

            ResetInputsByMode(StringTable.Get(31710));

            if (selectedKeyName == "")
            {
                MessageBox.Show(StringTable.Get(32634), StringTable.Get(545), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                if (!soundCheckBox.Checked && !programCheckBox.Checked && !fileCheckBox.Checked && !folderCheckBox.Checked)
                {
                    programCheckBox.Checked = true;
                }
                else
                {
                    programCheckBox.Checked = false;
                }

                programTextBox.Enabled = programCheckBox.Checked;
                browseProgramButton.Enabled = programCheckBox.Checked;
                OnAdvancedOptionChanged(programCheckBox.Checked);
                clearPending = programCheckBox.Checked;
            }
        }
        /// <summary>
        /// Applies the ToggleSoundLaunch rule to the data-file box and its controls.
        /// </summary>
        private void ToggleFileLaunch(object sender, EventArgs e)
        {
            ResetInputsByMode(StringTable.Get(31710));
            if (selectedKeyName == "")
            {
                MessageBox.Show(StringTable.Get(32634), StringTable.Get(545), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                if (!soundCheckBox.Checked && !programCheckBox.Checked && !fileCheckBox.Checked && !folderCheckBox.Checked)
                {
                    fileCheckBox.Checked = true;
                }
                else
                {
                    fileCheckBox.Checked = false;
                }

                fileTextBox.Enabled = fileCheckBox.Checked;
                browseDataFileButton.Enabled = fileCheckBox.Checked;
                OnAdvancedOptionChanged(fileCheckBox.Checked);
                clearPending = fileCheckBox.Checked;
            }
        }
        /// <summary>
        /// Applies the ToggleSoundLaunch rule to the folder box and its controls.
        /// </summary>
        private void ToggleFolderLaunch(object sender, EventArgs e)
        {
            ResetInputsByMode(StringTable.Get(31710));
            if (selectedKeyName == "")
            {
                MessageBox.Show(StringTable.Get(32634), StringTable.Get(545), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                if (!soundCheckBox.Checked && !programCheckBox.Checked && !fileCheckBox.Checked && !folderCheckBox.Checked)
                {
                    folderCheckBox.Checked = true;
                }
                else
                {
                    folderCheckBox.Checked = false;
                }

                folderTextBox.Enabled = folderCheckBox.Checked;
                browseFolderButton.Enabled = folderCheckBox.Checked;
                OnAdvancedOptionChanged(folderCheckBox.Checked);
                clearPending = folderCheckBox.Checked;
            }
        }
        /// <summary>
        /// After a Yes answer, removes the selected list everywhere: it clears the working keys,
        /// deletes the stored macro, drops the list from rioMacroLists, empties the grid, then
        /// saves to the device with the removed list. macroList is not reset to null here, so it
        /// still refers to the removed list.
        /// </summary>
        private void DeleteSelectedMacro(object sender, EventArgs e)
        {

            if (macroList != null)
            {
                if (MessageBox.Show(StringTable.Get(32737), StringTable.Get(545), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    isPlaying = true;
                    macroKeys.Clear();

                    DeleteMacro(macroList);

                    rioMacroLists.Remove(macroList);

                    eventGrid.RowCount = 0;
                    SaveMacroToDevice(macroList);
                    recordMacroButton.Enabled = false;
                    sendMacroButton.Enabled = false;

                }

            }


        }
        private void OnMacroListChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The shared openFileDialog gets its filter reset on each call. Code 0 marks a sound
        /// launch, and the later browse handlers use 1 to 3. Cancelling the dialog changes nothing.
        /// </summary>
        private void BrowseSoundFile(object sender, EventArgs e)
        {

            openFileDialog.Filter = StringTable.Get(32822);
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                string SelectedFile = openFileDialog.FileName;
                currentAdvancedMacro.soundFileName = SelectedFile;
                soundTextBox.Text = SelectedFile;
                currentAdvancedMacro.currentIndex = 0;
            }
        }
        private void OnSoundFileChanged(object sender, EventArgs e)
        {

        }

        private void BrowseProgramFile(object sender, EventArgs e)
        {

            openFileDialog.Filter = StringTable.Get(32869);
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                string SelectedFile = openFileDialog.FileName;
                currentAdvancedMacro.exeFileName = SelectedFile;
                programTextBox.Text = SelectedFile;
                currentAdvancedMacro.currentIndex = 1;
            }

        }
        private void BrowseDataFile(object sender, EventArgs e)
        {


            openFileDialog.Filter = StringTable.Get(32914);
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                string SelectedFile = openFileDialog.FileName;
                currentAdvancedMacro.fileFileName = SelectedFile;
                fileTextBox.Text = SelectedFile;
                currentAdvancedMacro.currentIndex = 2;
            }


        }
        /// <summary>
        /// Only a non-blank path is accepted, and the using block disposes the dialog on every path
        /// out of it.
        /// </summary>
        private void BrowseFolder(object sender, EventArgs e)
        {
            using (var dialog = new FolderBrowserDialog())
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    string folder = dialog.SelectedPath;

                    if (!string.IsNullOrWhiteSpace(folder))
                    {
                        currentAdvancedMacro.folderPath = dialog.SelectedPath;
                        folderTextBox.Text = dialog.SelectedPath;
                        currentAdvancedMacro.currentIndex = 3;

                    }
                }
            }
        }
        private void OnFolderChanged(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Starts the path only when a file exists there; a missing path is ignored without any
        /// message.
        /// </summary>
        private void OpenFileIfExists(string path)
        {
            if (File.Exists(path))
            {
                Process.Start(path);
            }

        }
        /// <summary>
        /// A folder-type macro is checked with Directory.Exists and every other type with
        /// File.Exists, both against exeFileName; a missing target is ignored without any message.
        /// </summary>
        private void OpenMacroTarget(macroAdvanced macro)
        {
            if (macro.macroType == macroType.advancedfolder)
            {
                if (Directory.Exists(macro.exeFileName))
                {
                    Process.Start(macro.exeFileName);
                }

            }
            else
            {
                if (File.Exists(macro.exeFileName))
                {
                    Process.Start(macro.exeFileName);
                }
            }

        }
        /// <summary>
        /// Needs a selected key, whose table id comes from the clicked button's Tag. int.Parse
        /// throws if the Tag is not an integer string. The assignment is undone only when
        /// PressedKeys holds an entry for that key; otherwise the call only resets the editor
        /// fields.
        /// </summary>
        private void ResetSelectedKey(object sender, EventArgs e)
        {

            if (selectedKeyName == "")
            {
                MessageBox.Show(StringTable.Get(32941), StringTable.Get(545), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {

                Operations.CurrentTable = Operations.FindTableById(int.Parse(clickedKeyButton.Tag.ToString()));
                // if we have a valid macro loaded
                if (Operations.CurrentTable != null)
                {
                    ResetEditorFields();

                    pressKey keyFound = FindKeyByName(Operations.CurrentTable.winKeyName);

                    if (keyFound != null)
                    {
                        // IsSuspended is set before the entry is removed and the blocks are sent,
                        // and this method never clears it.
                        Operations.IsSuspended = true;
                        PressedKeys.Remove(keyFound);

                        // Loads the block for the current table just before SendKeyBlocks.
                        Operations.GetTableBlock(Operations.CurrentTable);

                        SendKeyBlocks(5, true, false);
                        ClearAllInputs();
                        resetKeyButton.Enabled = false;
                        selectedKeyName = "";
                        clickedKeyButton.BackColor = DefaultButtonColor;
                        // The button is recoloured before the reference is dropped; code that
                        // reads clickedKeyButton before the next key click will find null.
                        clickedKeyButton = null;

                        // Only the four advanced launch types own a stored advanced macro and
                        // launch fields; other macro types just lose their PressedKeys entry.
                        if (keyFound.macroType == macroType.advancedProgram || keyFound.macroType == macroType.advancedFile || keyFound.macroType == macroType.advancedfolder || keyFound.macroType == macroType.advancedSound) // program type of macro
                        {
                            DeleteMacro(keyFound.advancedMacro);
                            soundCheckBox.Checked = programCheckBox.Checked = fileCheckBox.Checked = folderCheckBox.Checked = false;
                            soundTextBox.Text = StringTable.Get(33020);
                            programTextBox.Text = StringTable.Get(33020);
                            fileTextBox.Text = StringTable.Get(33020);
                            folderTextBox.Text = StringTable.Get(33020);

                        }
                    }


                }
            }

        }
        /// <summary>
        /// Clears recorded keys, the Operations key list (when it exists), both key text boxes,
        /// CurrentCode and the swatch selection. ResetSelectedKey calls it before looking up the
        /// key's assignment.
        /// </summary>
        private void ResetEditorFields()
        {
            RecordedKeys.Clear();
            if (Operations.PressKeys != null)
            {
                Operations.PressKeys.Clear();
            }
            combinationTextBox.Text = "";
            singleKeyTextBox.Text = "";
            CurrentCode = "";
            ClearSelectedSwatch();
        }
    }
}
