/*
 * Handles clicks on the on-screen key buttons and keeps the assignment panel in step with the key
 * that was clicked. OnKeyButtonClick first wipes every input through ClearAllInputs, looks up the
 * stored assignment by the integer in the button's Tag, then fills the matching controls, marks
 * them red and switches to the matching tab. It ends by calling UpdateKeyButton, which either
 * records a colour for the active slot or updates the chosen-key label and moves the highlight.
 * Form fields shared across these calls include highlightedKeyButton, clickedKeyButton,
 * selectedKeyPosition, selectedKeyName and slotKeyColours. ResetInputsByMode is a separate helper
 * that clears every input group except the one belonging to the given mode.
 */
using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Management;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using Newtonsoft.Json;
using System.Linq;
using System.Drawing.Drawing2D;
using AutoUpdaterDotNET;
using System.Text;
using App.Resources;

namespace Nordeza
{
    public partial class frmMain : Form
    {
        #region :: Event Handlers ::

        /// <summary>
        /// Runs last in a key click, after the panel has been filled. The button's Tag must hold an
        /// integer, or int.Parse throws before any colour or label work happens. The key argument
        /// is the stored assignment for this button, or null when it has none.
        /// </summary>
        private void UpdateKeyButton(ButtonAdv button, Shared.pressKey key)
        {
            try
            {
                applyButton.Enabled = true;
                // Stored even in slot-colour mode, so later code sees the last clicked position
                // whichever branch runs.
                selectedKeyPosition = int.Parse(button.Tag.ToString());

                // A non-null activeSlotLabel switches the click from selecting a key to painting
                // it for a colour slot.
                if (activeSlotLabel != null)
                {
                    colorDialog.FullOpen = true;

                    // Cancelling the dialog leaves the button colour and slotKeyColours unchanged.
                    if (colorDialog.ShowDialog() == DialogResult.OK)
                    {
                        button.BackColor = colorDialog.Color;

                        // Each accepted colour appends a new entry, so picking a colour for the
                        // same button twice leaves two entries for that key in slotKeyColours.
                        Shared.pressKey tempKey = new Shared.pressKey();

                        tempKey.RIOKey = Operations.FindTableById(selectedKeyPosition);
                        tempKey.Red = button.BackColor.R;
                        tempKey.Green = button.BackColor.G;
                        tempKey.Blue = button.BackColor.B;

                        slotKeyColours.Add(tempKey);
                    }
                }
                else
                {
                    // Five particular tags get fixed label and name texts from the string table.
                    // Every other tag builds the label from the button's own caption.
                    if (button.Tag.ToString() == StringTable.GetString(31172) || button.Tag.ToString() == StringTable.GetString(31175) || button.Tag.ToString() == StringTable.GetString(31180) || button.Tag.ToString() == StringTable.GetString(31185) || button.Tag.ToString() == StringTable.GetString(31190))
                    {
                        string tag = button.Tag.ToString();

                        if (tag == StringTable.GetString(31175))
                        {
                            chosenKeyLabel.Text = StringTable.GetString(31195);
                            selectedKeyName = StringTable.GetString(31260);
                        }
                        else if (tag == StringTable.GetString(31180))
                        {
                            chosenKeyLabel.Text = StringTable.GetString(31281);
                            selectedKeyName = StringTable.GetString(31342);
                        }
                        else if (tag == StringTable.GetString(31185))
                        {
                            chosenKeyLabel.Text = StringTable.GetString(31359);
                            selectedKeyName = StringTable.GetString(31424);
                        }
                        else if (tag == StringTable.GetString(31190))
                        {
                            chosenKeyLabel.Text = StringTable.GetString(31445);
                            selectedKeyName = StringTable.GetString(31512);
                        }
                        else if (tag == StringTable.GetString(31172))
                        {
                            chosenKeyLabel.Text = StringTable.GetString(31535);
                            selectedKeyName = StringTable.GetString(31604);
                        }
                    }
                    else
                    {
                        // The caption is wrapped between two string-table fragments for display,
                        // while selectedKeyName keeps the bare caption.
                        chosenKeyLabel.Text = StringTable.GetString(31627) + button.Text + StringTable.GetString(31668);
                        selectedKeyName = button.Text;
                    }

                    // Clicking the already highlighted button skips the recolouring. The label,
                    // the name and the ClearPendingCount call below still run.
                    if (highlightedKeyButton != button)
                    {
                        if (key == null)
                        {
                            // This colour does not last, because the clicked button is set to
                            // HighlightColor a few lines below in the same branch.
                            button.BackColor = brightRedColor;

                            if (highlightedKeyButton != null)
                            {
                                if (FindKeyById(int.Parse(highlightedKeyButton.Tag.ToString())) == null)
                                {
                                    highlightedKeyButton.BackColor = DefaultButtonColor;
                                }
                            }
                        }

                        // Decides the final colour of the button that is losing the highlight. It
                        // goes back to DefaultButtonColor if no assignment is found for its Tag,
                        // or to maroonColor if one exists. This lets assigned keys stay visibly
                        // marked.
                        if (highlightedKeyButton != null)
                        {
                            if (FindKeyById(int.Parse(highlightedKeyButton.Tag.ToString())) == null)
                            {
                                highlightedKeyButton.BackColor = DefaultButtonColor;
                            }
                            else
                            {
                                highlightedKeyButton.BackColor = maroonColor;
                            }
                        }

                        // The highlight moves only after the old button has been restored, so
                        // exactly one button carries HighlightColor.
                        highlightedKeyButton = button;
                        highlightedKeyButton.BackColor = HighlightColor;
                    }

                    ClearPendingCount(true);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Each recognised mode string keeps its own input group and clears the rest. The first
        /// mode keeps the macro combo, the second keeps the single-key box, the third keeps the
        /// combination box, and the fourth keeps the effect combo. The fifth keeps the sound,
        /// program, file and folder groups. A mode matching none of them changes nothing and leaves
        /// RecordedKeys intact.
        /// </summary>
        private void ResetInputsByMode(string mode)
        {
            if (mode == StringTable.GetString(31673))
            {
                combinationTextBox.Text = "";
                singleKeyTextBox.Text = "";
                effectComboBox.Text = "";
                // Text, SelectedText and SelectedIndex are all reset, so neither typed nor
                // selected content survives in the combo box.
                effectComboBox.SelectedText = "";
                effectComboBox.SelectedIndex = -1;
                soundCheckBox.Checked = false;
                soundTextBox.Text = "";
                // Each browse button is disabled together with its unchecked box, so a path cannot
                // be picked while its option is off.
                browseSoundButton.Enabled = false;
                programCheckBox.Checked = false;
                programTextBox.Text = "";
                browseProgramButton.Enabled = false;
                fileCheckBox.Checked = false;
                fileTextBox.Text = "";
                browseDataFileButton.Enabled = false;
                folderCheckBox.Checked = false;
                folderTextBox.Text = "";
                browseFolderButton.Enabled = false;
                // Recorded keystrokes are discarded in every recognised mode, including the fifth.
                RecordedKeys.Clear();
            }
            else if (mode == StringTable.GetString(31159))
            {
                combinationTextBox.Text = "";
                assignMacroComboBox.Text = "";
                assignMacroComboBox.SelectedIndex = -1;
                assignMacroComboBox.SelectedText = "";
                effectComboBox.Text = "";
                effectComboBox.SelectedText = "";
                effectComboBox.SelectedIndex = -1;
                soundCheckBox.Checked = false;
                soundTextBox.Text = "";
                browseSoundButton.Enabled = false;
                programCheckBox.Checked = false;
                programTextBox.Text = "";
                browseProgramButton.Enabled = false;
                fileCheckBox.Checked = false;
                fileTextBox.Text = "";
                browseDataFileButton.Enabled = false;
                folderCheckBox.Checked = false;
                folderTextBox.Text = "";
                browseFolderButton.Enabled = false;
                RecordedKeys.Clear();
            }
            else if (mode == StringTable.GetString(31684))
            {
                singleKeyTextBox.Text = "";
                assignMacroComboBox.Text = "";
                assignMacroComboBox.SelectedIndex = -1;
                assignMacroComboBox.SelectedText = "";
                effectComboBox.Text = "";
                effectComboBox.SelectedText = "";
                effectComboBox.SelectedIndex = -1;
                soundCheckBox.Checked = false;
                soundTextBox.Text = "";
                browseSoundButton.Enabled = false;
                programCheckBox.Checked = false;
                programTextBox.Text = "";
                browseProgramButton.Enabled = false;
                fileCheckBox.Checked = false;
                fileTextBox.Text = "";
                browseDataFileButton.Enabled = false;
                folderCheckBox.Checked = false;
                folderTextBox.Text = "";
                browseFolderButton.Enabled = false;
                RecordedKeys.Clear();
            }
            else if (mode == StringTable.GetString(31699))
            {
                combinationTextBox.Text = "";
                singleKeyTextBox.Text = "";
                assignMacroComboBox.Text = "";
                assignMacroComboBox.SelectedIndex = -1;
                assignMacroComboBox.SelectedText = "";
                soundCheckBox.Checked = false;
                soundTextBox.Text = "";
                browseSoundButton.Enabled = false;
                programCheckBox.Checked = false;
                programTextBox.Text = "";
                browseProgramButton.Enabled = false;
                fileCheckBox.Checked = false;
                fileTextBox.Text = "";
                browseDataFileButton.Enabled = false;
                folderCheckBox.Checked = false;
                folderTextBox.Text = "";
                browseFolderButton.Enabled = false;
                RecordedKeys.Clear();
            }
            else if (mode == StringTable.GetString(31710))
            {
                combinationTextBox.Text = "";
                singleKeyTextBox.Text = "";
                assignMacroComboBox.Text = "";
                assignMacroComboBox.SelectedIndex = -1;
                assignMacroComboBox.SelectedText = "";
                effectComboBox.Text = "";
                effectComboBox.SelectedText = "";
                effectComboBox.SelectedIndex = -1;
                RecordedKeys.Clear();
            }
        }

        /// <summary>
        /// Clears every input group at once and puts the default prompt back in chosenKeyLabel.
        /// Unlike ResetInputsByMode, it leaves RecordedKeys alone and only stops recording through
        /// isRecordingKeys. It does not reset control background colours; OnKeyButtonClick sets
        /// those afterwards.
        /// </summary>
        private void ClearAllInputs()
        {
            soundCheckBox.Checked = false;
            soundTextBox.Text = "";
            browseSoundButton.Enabled = false;
            programCheckBox.Checked = false;
            programTextBox.Text = "";
            browseProgramButton.Enabled = false;
            fileCheckBox.Checked = false;
            fileTextBox.Text = "";
            browseDataFileButton.Enabled = false;
            folderCheckBox.Checked = false;
            folderTextBox.Text = "";
            browseFolderButton.Enabled = false;
            chosenKeyLabel.Text = StringTable.GetString(31727);
            singleKeyTextBox.Text = "";
            combinationTextBox.Text = "";
            effectComboBox.Text = "";
            effectComboBox.SelectedText = "";
            effectComboBox.SelectedIndex = -1;
            assignMacroComboBox.Text = "";
            assignMacroComboBox.SelectedText = "";
            assignMacroComboBox.SelectedIndex = -1;
            isRecordingKeys = false;
        }

        /// <summary>
        /// Clearing has to come first, so that only the fields of the clicked key's assignment are
        /// filled once the switch has run.
        /// </summary>
        private void OnKeyButtonClick(object sender, EventArgs e)
        {
            ClearAllInputs();

            // The Tag must be an integer string, and it is used as the key id for the lookup.
            Shared.pressKey key = FindKeyById(int.Parse(((ButtonAdv)sender).Tag.ToString()));

            resetKeyButton.Enabled = true;
            clickedKeyButton = (ButtonAdv)sender;

            // Each assignment type paints its own input opaque red, which is Color.FromArgb(255,
            // 255, 0, 0), and paints the other three black. It also selects a tab: macro 0, single
            // remap 1, combination 2, basic effect 3, advanced 4.
            if (key != null)
            {
                Shared.macroType macroType = key.macroType;

                switch (macroType)
                {
                    case (Shared.macroType.singleRemap):
                        singleKeyTextBox.BackColor = Color.FromArgb(255, 255, 0, 0);
                        combinationTextBox.BackColor = Color.Black;
                        combinationTextBox.Text = "";
                        effectComboBox.BackColor = Color.Black;
                        effectComboBox.SelectedIndex = -1;
                        effectComboBox.TextBox.Text = "";
                        assignMacroComboBox.BackColor = Color.Black;
                        assignMacroComboBox.SelectedIndex = -1;
                        singleKeyTextBox.Text = key.macroTextValue;
                        assignMacroComboBox.SelectedText = "";
                        assignmentTabControl.SelectedIndex = 1;
                        break;
                    case (Shared.macroType.combineRemap):
                        combinationTextBox.BackColor = Color.FromArgb(255, 255, 0, 0);
                        singleKeyTextBox.BackColor = Color.Black;
                        singleKeyTextBox.Text = "";
                        effectComboBox.TextBox.Text = "";
                        effectComboBox.BackColor = Color.Black;
                        effectComboBox.SelectedIndex = -1;
                        assignMacroComboBox.BackColor = Color.Black;
                        assignMacroComboBox.SelectedIndex = -1;
                        combinationTextBox.Text = key.macroTextValue;
                        assignMacroComboBox.SelectedText = "";
                        assignmentTabControl.SelectedIndex = 2;
                        break;
                    case (Shared.macroType.basic):
                        effectComboBox.BackColor = Color.FromArgb(255, 255, 0, 0);
                        combinationTextBox.BackColor = Color.Black;
                        combinationTextBox.Text = "";
                        singleKeyTextBox.BackColor = Color.Black;
                        singleKeyTextBox.Text = "";
                        assignMacroComboBox.BackColor = Color.Black;
                        assignMacroComboBox.SelectedIndex = -1;
                        assignMacroComboBox.SelectedText = "";
                        assignmentTabControl.SelectedIndex = 3;

                        // The stored effect name is shown only when some effect in
                        // Operations.MacroEffects has the same trigger as the key's saved action.
                        // Otherwise the combo stays empty.
                        if (Operations.MacroEffects.Find(effect => effect.trigger == key.macroAction.trigger) != null)
                        {
                            effectComboBox.Text = "";
                            effectComboBox.SelectedText = key.macroAction.name;
                        }
                        break;
                    case (Shared.macroType.macro):
                        assignMacroComboBox.BackColor = Color.FromArgb(255, 255, 0, 0);
                        effectComboBox.BackColor = Color.Black;
                        effectComboBox.SelectedIndex = -1;
                        effectComboBox.SelectedText = "";
                        effectComboBox.TextBox.Text = "";
                        combinationTextBox.BackColor = Color.Black;
                        combinationTextBox.Text = "";
                        singleKeyTextBox.BackColor = Color.Black;
                        singleKeyTextBox.Text = "";
                        assignmentTabControl.SelectedIndex = 0;

                        // The saved index is applied only if it points at an existing item. For
                        // example, macroIndex 3 with two items in the combo, or a negative index,
                        // leaves nothing selected.
                        if (key.macroIndex >= 0)
                        {
                            assignMacroComboBox.Text = "";

                            if (key.macroIndex < assignMacroComboBox.Items.Count)
                            {
                                assignMacroComboBox.SelectedIndex = key.macroIndex;
                            }
                        }
                        break;
                    // All four advanced types share one path: the macro is fetched by the current
                    // profile's serial and the key's Windows key name.
                    case (Shared.macroType.advancedSound):
                    case (Shared.macroType.advancedProgram):
                    case (Shared.macroType.advancedFile):
                    case (Shared.macroType.advancedfolder):
                        Shared.macroAdvanced macroAdvanced = GetMacro(currentProfile.serial, key.RIOKey.winKeyName);

                        // The fetched macro is stored on both currentAdvancedMacro and the key,
                        // and the controls are filled, only when it has a keyEvent. Either way,
                        // the advanced tab is shown.
                        if (macroAdvanced.keyEvent != null)
                        {
                            currentAdvancedMacro = key.advancedMacro = macroAdvanced;
                            ApplyMacroState((ButtonAdv)sender);
                        }

                        assignmentTabControl.SelectedIndex = 4;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // A key with no assignment gets all four inputs painted black and no tab change,
                // so the panel shows no active type.
                combinationTextBox.BackColor = Color.Black;
                singleKeyTextBox.BackColor = Color.Black;
                effectComboBox.BackColor = Color.Black;
                assignMacroComboBox.BackColor = Color.Black;
            }

            // UpdateKeyButton receives the looked-up key, possibly null, and uses it to choose the
            // clicked button's colours.
            UpdateKeyButton((ButtonAdv)sender, key);
        }

        #endregion
    }
}
