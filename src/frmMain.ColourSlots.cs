/*
 * Drives the colour-slot part of the main form. Five slot labels each pick a stored key-colour
 * group by setting lightingMode, colourSlotMode and colourSlot, then call SelectSlotLabel.
 * SelectSlotLabel marks the label as active and pushes that group to the device through
 * SendColourSlot. Eight swatch buttons send their own back colour through SendColorToDevice, which
 * does nothing while lightingMode is 0. SendColourSlot reuses the shared Operations.HeaderBytes
 * buffer for two commands in a row and then blocks until ProcessKeyAsync finishes, so the order of
 * its steps matters.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.IO.Ports;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Imaging;
using System.Management;
using Microsoft.Win32;
using AutoUpdaterDotNET;
using System.Data.SQLite;
using Syncfusion.Windows.Forms;
using Nordeza.Shared;
using App.Resources;

namespace Nordeza
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Fills in one of four advanced-macro rows from currentAdvancedMacro, chosen by its
        /// macroType. The checkbox is only ever set to true here and never cleared, so a box
        /// checked earlier stays checked. A matched row also sets clearPending. Any other macro
        /// type leaves every control and clearPending untouched.
        /// </summary>
        void ApplyMacroState(ButtonAdv button)
        {
            if (currentAdvancedMacro.macroType == macroType.advancedSound)
            {
                if (currentAdvancedMacro.selected)
                {
                    soundCheckBox.Checked = true;
                }
                soundTextBox.Text = currentAdvancedMacro.exeFileName;
                browseSoundButton.Enabled = true;
                clearPending = true;
                return;
            }
            if (currentAdvancedMacro.macroType == macroType.advancedProgram)
            {
                if (currentAdvancedMacro.selected)
                {
                    programCheckBox.Checked = true;
                }
                programTextBox.Text = currentAdvancedMacro.exeFileName;
                browseProgramButton.Enabled = true;
                clearPending = true;
                return;
            }
            if (currentAdvancedMacro.macroType == macroType.advancedFile)
            {
                if (currentAdvancedMacro.selected)
                {
                    fileCheckBox.Checked = true;
                }
                fileTextBox.Text = currentAdvancedMacro.exeFileName;
                browseDataFileButton.Enabled = true;
                clearPending = true;
                return;
            }
            if (currentAdvancedMacro.macroType == macroType.advancedfolder)
            {
                if (currentAdvancedMacro.selected)
                {
                    folderCheckBox.Checked = true;
                }
                folderTextBox.Text = currentAdvancedMacro.exeFileName;
                browseFolderButton.Enabled = true;
                // The folder branch is last, so reaching the end of the method has the same effect
                // as the early returns above.
                clearPending = true;
            }
        }

        /// <summary>
        /// Restores the default colour and drops the reference, so a second call does nothing.
        /// </summary>
        void ClearSelectedSwatch()
        {
            if (highlightedKeyButton != null)
            {
                highlightedKeyButton.BackColor = DefaultButtonColor;
                highlightedKeyButton = null;
            }
        }

        void SendFirstSwatchColor(object sender, EventArgs e)
        {
            // The colour sent is whatever the clicked button shows. The cast throws
            // InvalidCastException if this handler is attached to anything other than a ButtonAdv.
            Color clr = ((ButtonAdv)sender).BackColor;
            SendColorToDevice(clr);
        }

        /// <summary>
        /// Colours reach the device only when lightingMode is not zero, and the slot handlers set
        /// it to 51–55. For example, a swatch coloured (255,128,0) results in
        /// SendCommandSequence(0, 0, 255, 128, 0).
        /// </summary>
        void SendColorToDevice(Color clr)
        {
            if (lightingMode != 0)
            {
                SendCommandSequence(0, 0, clr.R, clr.G, clr.B);
            }
        }

        /// <summary>
        /// Same body as SendFirstSwatchColor; the colour comes from the sender, so any of these
        /// handlers works on any swatch.
        /// </summary>
        private void SendSecondSwatchColor(object sender, EventArgs e)
        {
            Color clr = ((ButtonAdv)sender).BackColor;
            SendColorToDevice(clr);
        }

        private void SendThirdSwatchColor(object sender, EventArgs e)
        {
            Color clr = ((ButtonAdv)sender).BackColor;
            SendColorToDevice(clr);
        }

        private void SendFourthSwatchColor(object sender, EventArgs e)
        {
            Color clr = ((ButtonAdv)sender).BackColor;
            SendColorToDevice(clr);
        }

        private void SendFifthSwatchColor(object sender, EventArgs e)
        {
            Color clr = ((ButtonAdv)sender).BackColor;
            SendColorToDevice(clr);
        }

        private void SendSixthSwatchColor(object sender, EventArgs e)
        {
            Color clr = ((ButtonAdv)sender).BackColor;
            SendColorToDevice(clr);
        }

        private void SendSeventhSwatchColor(object sender, EventArgs e)
        {
            Color clr = ((ButtonAdv)sender).BackColor;
            SendColorToDevice(clr);
        }

        private void SendEighthSwatchColor(object sender, EventArgs e)
        {
            Color clr = ((ButtonAdv)sender).BackColor;
            SendColorToDevice(clr);
        }

        /// <summary>
        /// Empty handler; wiring an event to it has no effect.
        /// </summary>
        private void OnNoOpClick(object sender, EventArgs e)
        {
        }

        private void DoNothing()
        {
        }

        private void OnNoOpChanged(object sender, EventArgs e)
        {
        }

        private void OnNoOpLoad(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Screen.FromRectangle picks the screen holding the largest part of the window's bounds,
        /// or the nearest screen if none intersects.
        /// </summary>
        private Screen GetFormScreen(Form window)
        {
            return Screen.FromRectangle(new Rectangle(window.Location, window.Size));
        }

        #region Menu Control
        /// <summary>
        /// Hover highlight. The active slot label is skipped, so its maroon selection colour is not
        /// overwritten while the pointer is over it.
        /// </summary>
        private void HighlightLabelOnEnter(object sender, EventArgs e)
        {
            Label label = (Label)sender;
            if (activeSlotLabel != label)
                label.BackColor = Color.FromArgb(54, 170, 178);
        }

        /// <summary>
        /// Restores the idle colour (64,79,85) on leave, again skipping the active label so the
        /// selected slot stays maroon.
        /// </summary>
        private void ResetLabelOnLeave(object sender, EventArgs e)
        {
            Label label = (Label)sender;
            if (activeSlotLabel != label)
                ((Label)sender).BackColor = Color.FromArgb(64, 79, 85);
        }

        /// <summary>
        /// Identical to HighlightLabelOnEnter; each slot label has its own pair of hover handlers.
        /// </summary>
        private void HighlightLabelOnEnter2(object sender, EventArgs e)
        {
            Label label = (Label)sender;
            if (activeSlotLabel != label)
                label.BackColor = Color.FromArgb(54, 170, 178);
        }

        private void ResetLabelOnLeave2(object sender, EventArgs e)
        {
            Label label = (Label)sender;
            if (activeSlotLabel != label)
                ((Label)sender).BackColor = Color.FromArgb(64, 79, 85);
        }

        private void HighlightLabelOnEnter3(object sender, EventArgs e)
        {
            Label label = (Label)sender;
            if (activeSlotLabel != label)
                label.BackColor = Color.FromArgb(54, 170, 178);
        }

        private void ResetLabelOnLeave3(object sender, EventArgs e)
        {
            Label label = (Label)sender;
            if (activeSlotLabel != label)
                ((Label)sender).BackColor = Color.FromArgb(64, 79, 85);
        }

        private void HighlightLabelOnEnter4(object sender, EventArgs e)
        {
            Label label = (Label)sender;
            if (activeSlotLabel != label)
                label.BackColor = Color.FromArgb(54, 170, 178);
        }

        private void ResetLabelOnLeave4(object sender, EventArgs e)
        {
            Label label = (Label)sender;
            if (activeSlotLabel != label)
                ((Label)sender).BackColor = Color.FromArgb(64, 79, 85);
        }

        private void HighlightLabelOnEnter5(object sender, EventArgs e)
        {
            Label label = (Label)sender;
            if (activeSlotLabel != label)
                label.BackColor = Color.FromArgb(54, 170, 178);
        }

        private void ResetLabelOnLeave5(object sender, EventArgs e)
        {
            Label label = (Label)sender;
            if (activeSlotLabel != label)
                ((Label)sender).BackColor = Color.FromArgb(64, 79, 85);
        }

        /// <summary>
        /// Sets all five labels to the idle colour but leaves activeSlotLabel set, so the hover
        /// handlers still skip that label even though it no longer looks selected.
        /// </summary>
        private void ResetAllPanelColors()
        {
            slot1Label.BackColor = Color.FromArgb(64, 79, 85);
            slot2Label.BackColor = Color.FromArgb(64, 79, 85);
            slot3Label.BackColor = Color.FromArgb(64, 79, 85);
            slot4Label.BackColor = Color.FromArgb(64, 79, 85);
            slot5Label.BackColor = Color.FromArgb(64, 79, 85);
        }

        /// <summary>
        /// Takes a 1-based index: 1 turns slot1Label maroon and the other four idle. Values outside
        /// 1–5 match no case and change nothing. activeSlotLabel is not updated here.
        /// </summary>
        private void HighlightPanelByIndex(int _ctrlNr)
        {
            switch (_ctrlNr)
            {
                case 1:
                    slot1Label.BackColor = maroonColor;
                    slot2Label.BackColor = Color.FromArgb(64, 79, 85);
                    slot3Label.BackColor = Color.FromArgb(64, 79, 85);
                    slot4Label.BackColor = Color.FromArgb(64, 79, 85);
                    slot5Label.BackColor = Color.FromArgb(64, 79, 85);
                    break;
                case 2:
                    slot2Label.BackColor = maroonColor;
                    slot1Label.BackColor = Color.FromArgb(64, 79, 85);
                    slot3Label.BackColor = Color.FromArgb(64, 79, 85);
                    slot4Label.BackColor = Color.FromArgb(64, 79, 85);
                    slot5Label.BackColor = Color.FromArgb(64, 79, 85);
                    break;
                case 3:
                    slot3Label.BackColor = maroonColor;
                    slot2Label.BackColor = Color.FromArgb(64, 79, 85);
                    slot1Label.BackColor = Color.FromArgb(64, 79, 85);
                    slot4Label.BackColor = Color.FromArgb(64, 79, 85);
                    slot5Label.BackColor = Color.FromArgb(64, 79, 85);
                    break;
                case 4:
                    slot4Label.BackColor = maroonColor;
                    slot2Label.BackColor = Color.FromArgb(64, 79, 85);
                    slot3Label.BackColor = Color.FromArgb(64, 79, 85);
                    slot1Label.BackColor = Color.FromArgb(64, 79, 85);
                    slot5Label.BackColor = Color.FromArgb(64, 79, 85);
                    break;
                case 5:
                    slot5Label.BackColor = maroonColor;
                    slot2Label.BackColor = Color.FromArgb(64, 79, 85);
                    slot3Label.BackColor = Color.FromArgb(64, 79, 85);
                    slot4Label.BackColor = Color.FromArgb(64, 79, 85);
                    slot1Label.BackColor = Color.FromArgb(64, 79, 85);
                    break;
            }
        }

        /// <summary>
        /// Needs the caller to have set colourSlot and colourSlotMode first, because the group
        /// lookup and the device send at the end read them.
        /// </summary>
        private void SelectSlotLabel(Label lblPanel)
        {
            applyButton.Enabled = false;
            chosenKeyLabel.Text = StringTable.Get(31727);
            ResetButtonColors();
            sendSlotButton.Visible = true;
            // With this list emptied, the send below can only go through if the stored group
            // itself has frames.
            slotKeyColours.Clear();
            //Panel Object
            if (activeSlotLabel == null)
                activeSlotLabel = lblPanel;
            //Panel activa anterior, atualizar el backcolor para estandar
            if (activeSlotLabel != lblPanel)
                activeSlotLabel.BackColor = Color.FromArgb(64, 79, 85);
            //Panel Activa Actual
            lblPanel.BackColor = maroonColor;
            //Guardar panel anterior en el variable para tener el control
            activeSlotLabel = lblPanel;
            isMacroDirty = false;

            // Bounds check on the group list. For example, colourSlot 4 needs at least five
            // groups; with three groups, slots 4 and 5 load and send nothing.
            if (Operations.KeyBlockGroups.Count >= colourSlot + 1)
            {
                ApplyKeyColorFrames(Operations.KeyBlockGroups[colourSlot]);
                SendColourSlot(colourSlotMode, colourSlot, Operations.KeyBlockGroups[colourSlot]);
            }
        }

        /// <summary>
        /// Slot n uses mode 50+n and index n−1. These fields must be set before SelectSlotLabel,
        /// which reads them.
        /// </summary>
        private void SelectSlot1(object sender)
        {
            resetKeyButton.Enabled = false;
            Label lblPanel = (Label)sender;
            isAcknowledged = false;
            lightingMode = 51;
            colourSlotMode = 51;
            colourSlot = 0;
            SelectSlotLabel(lblPanel);
            isCtrlDown = false;
        }

        private void OnSlot1Click(object sender, EventArgs e)
        {
            SelectSlot1(sender);
        }

        /// <summary>
        /// Same steps as SelectSlot1 written inline, with mode 52 and index 1.
        /// </summary>
        private void OnSlot2Click(object sender, EventArgs e)
        {
            resetKeyButton.Enabled = false;
            Label lblPanel = (Label)sender;
            isAcknowledged = false;
            lightingMode = 52;
            colourSlotMode = 52;
            colourSlot = 1;
            SelectSlotLabel(lblPanel);
            isCtrlDown = false;
        }

        private void OnSlot3Click(object sender, EventArgs e)
        {
            resetKeyButton.Enabled = false;
            Label lblPanel = (Label)sender;
            isAcknowledged = false;
            lightingMode = 53;
            colourSlotMode = 53;
            colourSlot = 2;
            SelectSlotLabel(lblPanel);
            isCtrlDown = false;
        }

        private void OnSlot4Click(object sender, EventArgs e)
        {
            resetKeyButton.Enabled = false;
            Label lblPanel = (Label)sender;
            isAcknowledged = false;
            lightingMode = 54;
            colourSlotMode = 54;
            colourSlot = 3;
            SelectSlotLabel(lblPanel);
            isCtrlDown = false;
        }

        private void OnSlot5Click(object sender, EventArgs e)
        {
            resetKeyButton.Enabled = false;
            Label lblPanel = (Label)sender;
            isAcknowledged = false;
            lightingMode = 55;
            colourSlotMode = 55;
            colourSlot = 4;
            SelectSlotLabel(lblPanel);
            isCtrlDown = false;
        }
        #endregion

        private void OnNoOpBytes(byte modifier, byte keyCode)
        {
        }

        /// <summary>
        /// Callers pass the slot mode as modifier and the slot index as keyCode. It sends when
        /// pendingFrames has entries. If that list is empty, it first tries to write slotKeyColours
        /// into the slot and sends only when WriteKeyBlock reports success. When neither holds,
        /// nothing reaches the device. The result is false on every path.
        /// </summary>
        private bool SendColourSlot(byte modifier, byte keyCode, List<byte[]> pendingFrames)
        {
            bool breter = false;
            bool setState = false;
            if (pendingFrames.Count > 0)
                setState = true;
            else if (slotKeyColours.Count > 0 && Operations.WriteKeyBlock(colourSlot, slotKeyColours))
            {
                int qkeyState = 0;
                // State 1 marks that a macro already exists for this profile serial and slot;
                // otherwise it stays 0.
                if (MacroExists(currentProfile.serial, colourSlot))
                    qkeyState = 1;
                // Both shown callers pass colourSlot as keyCode, so this saves the same group that
                // WriteKeyBlock just updated.
                SaveColourSlotFrames(qkeyState, currentProfile.serial, keyCode, 0x41, Operations.KeyBlockGroups[keyCode]);
                setState = true;
            }
            if (setState)
            {
                // HeaderBytes is one shared buffer edited in place. Each WriteCommand must run
                // before the next round of edits, or the first command would go out with the
                // second command's bytes. The first command carries the slot mode (51–55) in byte
                // 3.
                Operations.HeaderBytes[1] = 0x08; //length
                Operations.HeaderBytes[2] = 0x01;
                Operations.HeaderBytes[3] = modifier;
                Operations.HeaderBytes[4] = 0x04;
                Operations.HeaderBytes[5] = 0x00;
                Operations.HeaderBytes[6] = 0x00;
                Operations.HeaderBytes[7] = 0x03;
                Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 0x01);
                // The second command reuses the buffer and carries the slot index (0–4) in byte 3.
                Operations.HeaderBytes[1] = 0x12; //length
                Operations.HeaderBytes[2] = 0x00;
                Operations.HeaderBytes[3] = keyCode;
                Operations.HeaderBytes[4] = 0x08;
                Operations.HeaderBytes[5] = 0x00;
                Operations.HeaderBytes[6] = 0x00;
                Operations.HeaderBytes[7] = 0x00;
                Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 0x01);
                // Task.WaitAll blocks the calling thread, here the UI thread, until the task
                // finishes; a failure inside it surfaces as an AggregateException.
                Task.WaitAll(new Task[] { Task.Run(() => ProcessKeyAsync(keyCode)) });
            }

            return breter;
        }

        /// <summary>
        /// Passes an empty list, so only the slotKeyColours path can send. Right after a slot is
        /// selected that list has been cleared, and a click sends nothing until colours are added.
        /// </summary>
        private void OnSendSlotClick(object sender, EventArgs e)
        {
            SendColourSlot(colourSlotMode, colourSlot, new List<byte[]>());
        }

        /// <summary>
        /// Click handler that hands the work to ApplyKeyAssignment.
        /// </summary>
        private void OnApplyClick(object sender, EventArgs e)
        {
            ApplyKeyAssignment();
        }
    }
}
