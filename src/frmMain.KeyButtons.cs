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

        private void UpdateKeyButton(ButtonAdv button, Shared.pressKey key)
        {
            try
            {
                browseFileButton.Enabled = true;
                selectedIndex2 = int.Parse(button.Tag.ToString());

                if (statusLabel != null)
                {
                    colorDialog.FullOpen = true;

                    if (colorDialog.ShowDialog() == DialogResult.OK)
                    {
                        button.BackColor = colorDialog.Color;

                        Shared.pressKey tempKey = new Shared.pressKey();

                        tempKey.RIOKey = Operations.FindTableById(selectedIndex2);
                        tempKey.Red = button.BackColor.R;
                        tempKey.Green = button.BackColor.G;
                        tempKey.Blue = button.BackColor.B;

                        pendingKeys.Add(tempKey);
                    }
                }
                else
                {
                    if (button.Tag.ToString() == StringTable.GetString(31172) || button.Tag.ToString() == StringTable.GetString(31175) || button.Tag.ToString() == StringTable.GetString(31180) || button.Tag.ToString() == StringTable.GetString(31185) || button.Tag.ToString() == StringTable.GetString(31190))
                    {
                        string tag = button.Tag.ToString();

                        if (tag == StringTable.GetString(31175))
                        {
                            copyrightLabel.Text = StringTable.GetString(31195);
                            selectedMacroName = StringTable.GetString(31260);
                        }
                        else if (tag == StringTable.GetString(31180))
                        {
                            copyrightLabel.Text = StringTable.GetString(31281);
                            selectedMacroName = StringTable.GetString(31342);
                        }
                        else if (tag == StringTable.GetString(31185))
                        {
                            copyrightLabel.Text = StringTable.GetString(31359);
                            selectedMacroName = StringTable.GetString(31424);
                        }
                        else if (tag == StringTable.GetString(31190))
                        {
                            copyrightLabel.Text = StringTable.GetString(31445);
                            selectedMacroName = StringTable.GetString(31512);
                        }
                        else if (tag == StringTable.GetString(31172))
                        {
                            copyrightLabel.Text = StringTable.GetString(31535);
                            selectedMacroName = StringTable.GetString(31604);
                        }
                    }
                    else
                    {
                        copyrightLabel.Text = StringTable.GetString(31627) + button.Text + StringTable.GetString(31668);
                        selectedMacroName = button.Text;
                    }

                    if (stopButton != button)
                    {
                        if (key == null)
                        {
                            button.BackColor = brightRedColor;

                            if (stopButton != null)
                            {
                                if (FindKeyById(int.Parse(stopButton.Tag.ToString())) == null)
                                {
                                    stopButton.BackColor = DefaultButtonColor;
                                }
                            }
                        }

                        if (stopButton != null)
                        {
                            if (FindKeyById(int.Parse(stopButton.Tag.ToString())) == null)
                            {
                                stopButton.BackColor = DefaultButtonColor;
                            }
                            else
                            {
                                stopButton.BackColor = maroonColor;
                            }
                        }

                        stopButton = button;
                        stopButton.BackColor = HighlightColor;
                    }

                    ClearPendingCount(true);
                }
            }
            catch (Exception)
            {

            }
        }

        private void ResetInputsByMode(string mode)
        {
            if (mode == StringTable.GetString(31673))
            {
                PrimaryTextBox.Text = "";
                SecondaryTextBox.Text = "";
                modeComboBox.Text = "";
                modeComboBox.SelectedText = "";
                modeComboBox.SelectedIndex = -1;
                scrollEventsCheckBox.Checked = false;
                repeatTextBox.Text = "";
                searchButton.Enabled = false;
                keyboardEventsCheckBox.Checked = false;
                delayMaxTextBox.Text = "";
                copyLogButton.Enabled = false;
                mouseEventsCheckBox.Checked = false;
                delayMinTextBox.Text = "";
                exportLogButton.Enabled = false;
                moveEventsCheckBox.Checked = false;
                searchTextBox.Text = "";
                clearLogButton.Enabled = false;
                RecordedKeys.Clear();
            }
            else if (mode == StringTable.GetString(31159))
            {
                PrimaryTextBox.Text = "";
                speedComboBox.Text = "";
                speedComboBox.SelectedIndex = -1;
                speedComboBox.SelectedText = "";
                modeComboBox.Text = "";
                modeComboBox.SelectedText = "";
                modeComboBox.SelectedIndex = -1;
                scrollEventsCheckBox.Checked = false;
                repeatTextBox.Text = "";
                searchButton.Enabled = false;
                keyboardEventsCheckBox.Checked = false;
                delayMaxTextBox.Text = "";
                copyLogButton.Enabled = false;
                mouseEventsCheckBox.Checked = false;
                delayMinTextBox.Text = "";
                exportLogButton.Enabled = false;
                moveEventsCheckBox.Checked = false;
                searchTextBox.Text = "";
                clearLogButton.Enabled = false;
                RecordedKeys.Clear();
            }
            else if (mode == StringTable.GetString(31684))
            {
                SecondaryTextBox.Text = "";
                speedComboBox.Text = "";
                speedComboBox.SelectedIndex = -1;
                speedComboBox.SelectedText = "";
                modeComboBox.Text = "";
                modeComboBox.SelectedText = "";
                modeComboBox.SelectedIndex = -1;
                scrollEventsCheckBox.Checked = false;
                repeatTextBox.Text = "";
                searchButton.Enabled = false;
                keyboardEventsCheckBox.Checked = false;
                delayMaxTextBox.Text = "";
                copyLogButton.Enabled = false;
                mouseEventsCheckBox.Checked = false;
                delayMinTextBox.Text = "";
                exportLogButton.Enabled = false;
                moveEventsCheckBox.Checked = false;
                searchTextBox.Text = "";
                clearLogButton.Enabled = false;
                RecordedKeys.Clear();
            }
            else if (mode == StringTable.GetString(31699))
            {
                PrimaryTextBox.Text = "";
                SecondaryTextBox.Text = "";
                speedComboBox.Text = "";
                speedComboBox.SelectedIndex = -1;
                speedComboBox.SelectedText = "";
                scrollEventsCheckBox.Checked = false;
                repeatTextBox.Text = "";
                searchButton.Enabled = false;
                keyboardEventsCheckBox.Checked = false;
                delayMaxTextBox.Text = "";
                copyLogButton.Enabled = false;
                mouseEventsCheckBox.Checked = false;
                delayMinTextBox.Text = "";
                exportLogButton.Enabled = false;
                moveEventsCheckBox.Checked = false;
                searchTextBox.Text = "";
                clearLogButton.Enabled = false;
                RecordedKeys.Clear();
            }
            else if (mode == StringTable.GetString(31710))
            {
                PrimaryTextBox.Text = "";
                SecondaryTextBox.Text = "";
                speedComboBox.Text = "";
                speedComboBox.SelectedIndex = -1;
                speedComboBox.SelectedText = "";
                modeComboBox.Text = "";
                modeComboBox.SelectedText = "";
                modeComboBox.SelectedIndex = -1;
                RecordedKeys.Clear();
            }
        }

        private void ClearAllInputs()
        {
            scrollEventsCheckBox.Checked = false;
            repeatTextBox.Text = "";
            searchButton.Enabled = false;
            keyboardEventsCheckBox.Checked = false;
            delayMaxTextBox.Text = "";
            copyLogButton.Enabled = false;
            mouseEventsCheckBox.Checked = false;
            delayMinTextBox.Text = "";
            exportLogButton.Enabled = false;
            moveEventsCheckBox.Checked = false;
            searchTextBox.Text = "";
            clearLogButton.Enabled = false;
            copyrightLabel.Text = StringTable.GetString(31727);
            SecondaryTextBox.Text = "";
            PrimaryTextBox.Text = "";
            modeComboBox.Text = "";
            modeComboBox.SelectedText = "";
            modeComboBox.SelectedIndex = -1;
            speedComboBox.Text = "";
            speedComboBox.SelectedText = "";
            speedComboBox.SelectedIndex = -1;
            isWaitingForInput = false;
        }

        private void OnKeyButtonClick(object sender, EventArgs e)
        {
            ClearAllInputs();

            Shared.pressKey key = FindKeyById(int.Parse(((ButtonAdv)sender).Tag.ToString()));

            helpButton.Enabled = true;
            recordButton = (ButtonAdv)sender;

            if (key != null)
            {
                Shared.macroType macroType = key.macroType;

                switch (macroType)
                {
                    case (Shared.macroType.singleRemap):
                        SecondaryTextBox.BackColor = Color.FromArgb(255, 255, 0, 0);
                        PrimaryTextBox.BackColor = Color.Black;
                        PrimaryTextBox.Text = "";
                        modeComboBox.BackColor = Color.Black;
                        modeComboBox.SelectedIndex = -1;
                        modeComboBox.TextBox.Text = "";
                        speedComboBox.BackColor = Color.Black;
                        speedComboBox.SelectedIndex = -1;
                        SecondaryTextBox.Text = key.macroTextValue;
                        speedComboBox.SelectedText = "";
                        optionsTabControl.SelectedIndex = 1;
                        break;
                    case (Shared.macroType.combineRemap):
                        PrimaryTextBox.BackColor = Color.FromArgb(255, 255, 0, 0);
                        SecondaryTextBox.BackColor = Color.Black;
                        SecondaryTextBox.Text = "";
                        modeComboBox.TextBox.Text = "";
                        modeComboBox.BackColor = Color.Black;
                        modeComboBox.SelectedIndex = -1;
                        speedComboBox.BackColor = Color.Black;
                        speedComboBox.SelectedIndex = -1;
                        PrimaryTextBox.Text = key.macroTextValue;
                        speedComboBox.SelectedText = "";
                        optionsTabControl.SelectedIndex = 2;
                        break;
                    case (Shared.macroType.basic):
                        modeComboBox.BackColor = Color.FromArgb(255, 255, 0, 0);
                        PrimaryTextBox.BackColor = Color.Black;
                        PrimaryTextBox.Text = "";
                        SecondaryTextBox.BackColor = Color.Black;
                        SecondaryTextBox.Text = "";
                        speedComboBox.BackColor = Color.Black;
                        speedComboBox.SelectedIndex = -1;
                        speedComboBox.SelectedText = "";
                        optionsTabControl.SelectedIndex = 3;

                        if (Operations.MacroEffects.Find(effect => effect.trigger == key.macroAction.trigger) != null)
                        {
                            modeComboBox.Text = "";
                            modeComboBox.SelectedText = key.macroAction.name;
                        }
                        break;
                    case (Shared.macroType.macro):
                        speedComboBox.BackColor = Color.FromArgb(255, 255, 0, 0);
                        modeComboBox.BackColor = Color.Black;
                        modeComboBox.SelectedIndex = -1;
                        modeComboBox.SelectedText = "";
                        modeComboBox.TextBox.Text = "";
                        PrimaryTextBox.BackColor = Color.Black;
                        PrimaryTextBox.Text = "";
                        SecondaryTextBox.BackColor = Color.Black;
                        SecondaryTextBox.Text = "";
                        optionsTabControl.SelectedIndex = 0;

                        if (key.macroIndex >= 0)
                        {
                            speedComboBox.Text = "";

                            if (key.macroIndex < speedComboBox.Items.Count)
                            {
                                speedComboBox.SelectedIndex = key.macroIndex;
                            }
                        }
                        break;
                    case (Shared.macroType.advancedSound):
                    case (Shared.macroType.advancedProgram):
                    case (Shared.macroType.advancedFile):
                    case (Shared.macroType.advancedfolder):
                        Shared.macroAdvanced macroAdvanced = GetMacro(currentProfile.serial, key.RIOKey.winKeyName);

                        if (macroAdvanced.keyEvent != null)
                        {
                            currentAdvancedMacro = key.advancedMacro = macroAdvanced;
                            ApplyMacroState((ButtonAdv)sender);
                        }

                        optionsTabControl.SelectedIndex = 4;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                PrimaryTextBox.BackColor = Color.Black;
                SecondaryTextBox.BackColor = Color.Black;
                modeComboBox.BackColor = Color.Black;
                speedComboBox.BackColor = Color.Black;
            }

            UpdateKeyButton((ButtonAdv)sender, key);
        }

        #endregion
    }
}
