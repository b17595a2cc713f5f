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
        void ApplyMacroState(ButtonAdv button)
        {
            if (currentAdvancedMacro.macroType == macroType.advancedSound)
            {
                if (currentAdvancedMacro.selected)
                {
                    scrollEventsCheckBox.Checked = true;
                }
                repeatTextBox.Text = currentAdvancedMacro.exeFileName;
                searchButton.Enabled = true;
                clearPending = true;
                return;
            }
            if (currentAdvancedMacro.macroType == macroType.advancedProgram)
            {
                if (currentAdvancedMacro.selected)
                {
                    keyboardEventsCheckBox.Checked = true;
                }
                delayMaxTextBox.Text = currentAdvancedMacro.exeFileName;
                copyLogButton.Enabled = true;
                clearPending = true;
                return;
            }
            if (currentAdvancedMacro.macroType == macroType.advancedFile)
            {
                if (currentAdvancedMacro.selected)
                {
                    mouseEventsCheckBox.Checked = true;
                }
                delayMinTextBox.Text = currentAdvancedMacro.exeFileName;
                exportLogButton.Enabled = true;
                clearPending = true;
                return;
            }
            if (currentAdvancedMacro.macroType == macroType.advancedfolder)
            {
                if (currentAdvancedMacro.selected)
                {
                    moveEventsCheckBox.Checked = true;
                }
                searchTextBox.Text = currentAdvancedMacro.exeFileName;
                clearLogButton.Enabled = true;
                clearPending = true;
            }
        }

        void ClearSelectedSwatch()
        {
            if (stopButton != null)
            {
                stopButton.BackColor = DefaultButtonColor;
                stopButton = null;
            }
        }

        void SendFirstSwatchColor(object sender, EventArgs e)
        {
            Color clr = ((ButtonAdv)sender).BackColor;
            SendColorToDevice(clr);
        }

        void SendColorToDevice(Color clr)
        {
            if (CurrentSelection != 0)
            {
                SendCommandSequence(0, 0, clr.R, clr.G, clr.B);
            }
        }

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

        private Screen GetFormScreen(Form window)
        {
            return Screen.FromRectangle(new Rectangle(window.Location, window.Size));
        }

        #region Menu Control
        private void HighlightLabelOnEnter(object sender, EventArgs e)
        {
            Label label = (Label)sender;
            if (statusLabel != label)
                label.BackColor = Color.FromArgb(54, 170, 178);
        }

        private void ResetLabelOnLeave(object sender, EventArgs e)
        {
            Label label = (Label)sender;
            if (statusLabel != label)
                ((Label)sender).BackColor = Color.FromArgb(64, 79, 85);
        }

        private void HighlightLabelOnEnter2(object sender, EventArgs e)
        {
            Label label = (Label)sender;
            if (statusLabel != label)
                label.BackColor = Color.FromArgb(54, 170, 178);
        }

        private void ResetLabelOnLeave2(object sender, EventArgs e)
        {
            Label label = (Label)sender;
            if (statusLabel != label)
                ((Label)sender).BackColor = Color.FromArgb(64, 79, 85);
        }

        private void HighlightLabelOnEnter3(object sender, EventArgs e)
        {
            Label label = (Label)sender;
            if (statusLabel != label)
                label.BackColor = Color.FromArgb(54, 170, 178);
        }

        private void ResetLabelOnLeave3(object sender, EventArgs e)
        {
            Label label = (Label)sender;
            if (statusLabel != label)
                ((Label)sender).BackColor = Color.FromArgb(64, 79, 85);
        }

        private void HighlightLabelOnEnter4(object sender, EventArgs e)
        {
            Label label = (Label)sender;
            if (statusLabel != label)
                label.BackColor = Color.FromArgb(54, 170, 178);
        }

        private void ResetLabelOnLeave4(object sender, EventArgs e)
        {
            Label label = (Label)sender;
            if (statusLabel != label)
                ((Label)sender).BackColor = Color.FromArgb(64, 79, 85);
        }

        private void HighlightLabelOnEnter5(object sender, EventArgs e)
        {
            Label label = (Label)sender;
            if (statusLabel != label)
                label.BackColor = Color.FromArgb(54, 170, 178);
        }

        private void ResetLabelOnLeave5(object sender, EventArgs e)
        {
            Label label = (Label)sender;
            if (statusLabel != label)
                ((Label)sender).BackColor = Color.FromArgb(64, 79, 85);
        }

        private void ResetAllPanelColors()
        {
            delayValueLabel.BackColor = Color.FromArgb(64, 79, 85);
            loopLabel.BackColor = Color.FromArgb(64, 79, 85);
            playbackStatusLabel.BackColor = Color.FromArgb(64, 79, 85);
            recordDurationLabel.BackColor = Color.FromArgb(64, 79, 85);
            recordStatusLabel.BackColor = Color.FromArgb(64, 79, 85);
        }

        private void HighlightPanelByIndex(int _ctrlNr)
        {
            switch (_ctrlNr)
            {
                case 1:
                    delayValueLabel.BackColor = maroonColor;
                    loopLabel.BackColor = Color.FromArgb(64, 79, 85);
                    playbackStatusLabel.BackColor = Color.FromArgb(64, 79, 85);
                    recordDurationLabel.BackColor = Color.FromArgb(64, 79, 85);
                    recordStatusLabel.BackColor = Color.FromArgb(64, 79, 85);
                    break;
                case 2:
                    loopLabel.BackColor = maroonColor;
                    delayValueLabel.BackColor = Color.FromArgb(64, 79, 85);
                    playbackStatusLabel.BackColor = Color.FromArgb(64, 79, 85);
                    recordDurationLabel.BackColor = Color.FromArgb(64, 79, 85);
                    recordStatusLabel.BackColor = Color.FromArgb(64, 79, 85);
                    break;
                case 3:
                    playbackStatusLabel.BackColor = maroonColor;
                    loopLabel.BackColor = Color.FromArgb(64, 79, 85);
                    delayValueLabel.BackColor = Color.FromArgb(64, 79, 85);
                    recordDurationLabel.BackColor = Color.FromArgb(64, 79, 85);
                    recordStatusLabel.BackColor = Color.FromArgb(64, 79, 85);
                    break;
                case 4:
                    recordDurationLabel.BackColor = maroonColor;
                    loopLabel.BackColor = Color.FromArgb(64, 79, 85);
                    playbackStatusLabel.BackColor = Color.FromArgb(64, 79, 85);
                    delayValueLabel.BackColor = Color.FromArgb(64, 79, 85);
                    recordStatusLabel.BackColor = Color.FromArgb(64, 79, 85);
                    break;
                case 5:
                    recordStatusLabel.BackColor = maroonColor;
                    loopLabel.BackColor = Color.FromArgb(64, 79, 85);
                    playbackStatusLabel.BackColor = Color.FromArgb(64, 79, 85);
                    recordDurationLabel.BackColor = Color.FromArgb(64, 79, 85);
                    delayValueLabel.BackColor = Color.FromArgb(64, 79, 85);
                    break;
            }
        }

        private void SelectOperationLabel(Label lblPanel)
        {
            browseFileButton.Enabled = false;
            copyrightLabel.Text = StringTable.Get(31727);
            ResetButtonColors();
            recordToggleButton.Visible = true;
            pendingKeys.Clear();
            //Panel Object
            if (statusLabel == null)
                statusLabel = lblPanel;
            //Panel activa anterior, atualizar el backcolor para estandar
            if (statusLabel != lblPanel)
                statusLabel.BackColor = Color.FromArgb(64, 79, 85);
            //Panel Activa Actual
            lblPanel.BackColor = maroonColor;
            //Guardar panel anterior en el variable para tener el control
            statusLabel = lblPanel;
            isMacroDirty = false;

            if (Operations.KeyBlockGroups.Count >= hotKeyCode + 1)
            {
                ApplyKeyColorFrames(Operations.KeyBlockGroups[(int)hotKeyCode]);
                SendCommand(hotKeyModifier, hotKeyCode, Operations.KeyBlockGroups[(int)hotKeyCode]);
            }
        }

        private void SelectFirstOperation(object sender)
        {
            helpButton.Enabled = false;
            Label lblPanel = (Label)sender;
            isAcknowledged = false;
            CurrentSelection = 51;
            hotKeyModifier = 51;
            hotKeyCode = 0;
            SelectOperationLabel(lblPanel);
            isCtrlDown = false;
        }

        private void OnFirstOperationClick(object sender, EventArgs e)
        {
            SelectFirstOperation(sender);
        }

        private void OnSecondOperationClick(object sender, EventArgs e)
        {
            helpButton.Enabled = false;
            Label lblPanel = (Label)sender;
            isAcknowledged = false;
            CurrentSelection = 52;
            hotKeyModifier = 52;
            hotKeyCode = 1;
            SelectOperationLabel(lblPanel);
            isCtrlDown = false;
        }

        private void OnThirdOperationClick(object sender, EventArgs e)
        {
            helpButton.Enabled = false;
            Label lblPanel = (Label)sender;
            isAcknowledged = false;
            CurrentSelection = 53;
            hotKeyModifier = 53;
            hotKeyCode = 2;
            SelectOperationLabel(lblPanel);
            isCtrlDown = false;
        }

        private void OnFourthOperationClick(object sender, EventArgs e)
        {
            helpButton.Enabled = false;
            Label lblPanel = (Label)sender;
            isAcknowledged = false;
            CurrentSelection = 54;
            hotKeyModifier = 54;
            hotKeyCode = 3;
            SelectOperationLabel(lblPanel);
            isCtrlDown = false;
        }

        private void OnFifthOperationClick(object sender, EventArgs e)
        {
            helpButton.Enabled = false;
            Label lblPanel = (Label)sender;
            isAcknowledged = false;
            CurrentSelection = 55;
            hotKeyModifier = 55;
            hotKeyCode = 4;
            SelectOperationLabel(lblPanel);
            isCtrlDown = false;
        }
        #endregion

        private void OnNoOpBytes(byte modifier, byte keyCode)
        {
        }

        private bool SendCommand(byte modifier, byte keyCode, List<byte[]> pendingFrames)
        {
            bool breter = false;
            bool setState = false;
            if (pendingFrames.Count > 0)
                setState = true;
            else if (pendingKeys.Count > 0 && Operations.WriteKeyBlock(hotKeyCode, pendingKeys))
            {
                int qkeyState = 0;
                if (MacroExists(currentProfile.serial, hotKeyCode))
                    qkeyState = 1;
                SaveEntryBlocks(qkeyState, currentProfile.serial, keyCode, 0x41, Operations.KeyBlockGroups[(int)keyCode]);
                setState = true;
            }
            if (setState)
            {
                Operations.HeaderBytes[1] = 0x08; //length
                Operations.HeaderBytes[2] = 0x01;
                Operations.HeaderBytes[3] = modifier;
                Operations.HeaderBytes[4] = 0x04;
                Operations.HeaderBytes[5] = 0x00;
                Operations.HeaderBytes[6] = 0x00;
                Operations.HeaderBytes[7] = 0x03;
                Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 0x01);
                Operations.HeaderBytes[1] = 0x12; //length
                Operations.HeaderBytes[2] = 0x00;
                Operations.HeaderBytes[3] = keyCode;
                Operations.HeaderBytes[4] = 0x08;
                Operations.HeaderBytes[5] = 0x00;
                Operations.HeaderBytes[6] = 0x00;
                Operations.HeaderBytes[7] = 0x00;
                Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 0x01);
                Task.WaitAll(new Task[] { Task.Run(() => ProcessKeyAsync(keyCode)) });
            }

            return breter;
        }

        private void OnSendCommandClick(object sender, EventArgs e)
        {
            bool breterbool = SendCommand(hotKeyModifier, hotKeyCode, new List<byte[]>());
        }

        private void OnApplyClick(object sender, EventArgs e)
        {
            ApplyKeyAssignment();
        }
    }
}
