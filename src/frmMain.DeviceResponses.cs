/*
 * Drives the keyboard device from the main form and reflects its replies on the on-screen key
 * buttons. Every device command fills bytes 1 to 7 of the shared Operations.HeaderBytes buffer and
 * then calls Operations.WriteCommand. The read requests then call ReceiveData and hand off to
 * ReadDeviceReports. Colour replies are parsed into slotKeyColours and painted onto the
 * keyboardPanel buttons, which are found by their Tag. Macro playback and saving send a header
 * followed by feature reports. Two static helpers convert between enum values and their
 * Description text.
 */
using App.Resources;
using Nordeza.Shared;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Nordeza
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Sends the header carrying the current colourSlotMode, and selects slot 1 when no mode is
        /// set. When the filter flag is on, it then clears several pending flags in a fixed order,
        /// and may reload the current profile by name.
        /// </summary>
        private void ApplyStartupSequence()
        {
            Operations.HeaderBytes[1] = 8;
            Operations.HeaderBytes[2] = 2;
            Operations.HeaderBytes[3] = this.colourSlotMode;
            Operations.HeaderBytes[4] = 4;
            Operations.HeaderBytes[5] = 50;
            Operations.HeaderBytes[6] = 0;
            Operations.HeaderBytes[7] = 3;
            Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
            // A colourSlotMode of 0 means no slot mode has been chosen yet, so the first slot's
            // label is selected.
            bool flag = this.colourSlotMode == 0;
            if (flag)
            {
                this.SelectSlot1(this.slot1Label);
            }
            // This branch runs at most once per set: isFilterEnabled is cleared before the second
            // header is sent, so a later call skips it until something sets the flag again.
            bool flag2 = this.isFilterEnabled;
            if (flag2)
            {
                this.isFilterEnabled = false;
                Operations.HeaderBytes[1] = 8;
                Operations.HeaderBytes[2] = 2;
                Operations.HeaderBytes[3] = 51;
                Operations.HeaderBytes[4] = 4;
                Operations.HeaderBytes[5] = 50;
                Operations.HeaderBytes[6] = 0;
                Operations.HeaderBytes[7] = 3;
                Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
                this.isBusy = false;
                bool flag3 = this.isHidden;
                if (flag3)
                {
                    this.isHidden = false;
                    // isNewProfile is only consulted when isHidden was set, and both flags are
                    // cleared before LoadProfileByName runs.
                    bool flag4 = this.isNewProfile;
                    if (flag4)
                    {
                        this.isNewProfile = false;
                        this.LoadProfileByName(this.currentProfile.name);
                    }
                }
            }
        }

        /// <summary>
        /// Sends a header built from colourSlotMode, then maps profileIndex 1 to 4 onto
        /// colourSlotMode 52 to 55 and colourSlot 1 to 4.
        /// </summary>
        private void SetModeFromIndex(int profileIndex)
        {
            Operations.HeaderBytes[1] = 8;
            Operations.HeaderBytes[2] = 2;
            // This reads colourSlotMode before the mapping below changes it. The header therefore
            // carries the mode held on entry, and the new mode reaches the device only through a
            // later command that reads the field.
            Operations.HeaderBytes[3] = this.colourSlotMode;
            Operations.HeaderBytes[4] = 4;
            Operations.HeaderBytes[5] = 50;
            Operations.HeaderBytes[6] = 0;
            Operations.HeaderBytes[7] = 3;
            Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
            // Example: profileIndex 3 sets colourSlotMode 54 and colourSlot 3. Any value outside 1
            // to 4 leaves both fields as they were.
            int num = profileIndex;
            if (num != 1)
            {
                if (num != 2)
                {
                    if (num == 3)
                    {
                        this.colourSlotMode = 54;
                        this.colourSlot = 3;
                    }
                    else if (num == 4)
                    {
                        this.colourSlotMode = 55;
                        this.colourSlot = 4;
                    }
                }
                else
                {
                    this.colourSlotMode = 53;
                    this.colourSlot = 2;
                }
            }
            else
            {
                this.colourSlotMode = 52;
                this.colourSlot = 1;
            }
        }

        /// <summary>
        /// Does nothing when isUnlocked is false. Otherwise it picks one action in priority order:
        /// a connection refresh when connected, deleting macroList when a delete is being
        /// confirmed, and otherwise a fixed header.
        /// </summary>
        private void SendStateChange(bool isUnlocked)
        {
            bool flag = isUnlocked;
            if (flag)
            {
                bool flag2 = this.isConnected;
                if (flag2)
                {
                    this.RefreshConnection();
                }
                else
                {
                    bool flag3 = this.isConfirmDelete;
                    if (flag3)
                    {
                        this.DeleteMacro(this.macroList);
                    }
                    else
                    {
                        // These are the same seven bytes that ShowSetupPrompt sends when a request
                        // is pending.
                        Operations.HeaderBytes[1] = 8;
                        Operations.HeaderBytes[2] = 2;
                        Operations.HeaderBytes[3] = 3;
                        Operations.HeaderBytes[4] = 5;
                        Operations.HeaderBytes[5] = 50;
                        Operations.HeaderBytes[6] = 8;
                        Operations.HeaderBytes[7] = 1;
                        Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Runs two independent checks. A pending request sends a fixed header, and active playback
        /// shows a message box and ends playback. Either, both or neither may happen in one call.
        /// </summary>
        private void ShowSetupPrompt(bool isUnlocked)
        {
            bool flag = this.hasPendingRequest;
            if (flag)
            {
                Operations.HeaderBytes[1] = 8;
                Operations.HeaderBytes[2] = 2;
                Operations.HeaderBytes[3] = 3;
                Operations.HeaderBytes[4] = 5;
                Operations.HeaderBytes[5] = 50;
                Operations.HeaderBytes[6] = 8;
                Operations.HeaderBytes[7] = 1;
                Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
            }
            bool flag2 = this.isPlaying;
            if (flag2)
            {
                // MessageBox.Show blocks until the user closes the box, so EndPlayback runs only
                // after that.
                MessageBox.Show(StringTable.Get(31746), StringTable.Get(545), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                this.EndPlayback();
            }
        }

        /// <summary>
        /// Colours every matching button whose Tag text equals keyName with maroonColor. Other
        /// buttons keep their colours, so callers that want a single highlight call
        /// ResetButtonColors first.
        /// </summary>
        private void HighlightButtonsByTag(string keyName)
        {
            foreach (object obj in this.keyboardPanel.Controls)
            {
                // Controls are filtered by the full name of their runtime type against a
                // string-table entry before the cast to ButtonAdv. Any control that does not match
                // is skipped.
                bool flag = obj.GetType().FullName != StringTable.Get(31815);
                if (!flag)
                {
                    Syncfusion.Windows.Forms.ButtonAdv buttonAdv = (Syncfusion.Windows.Forms.ButtonAdv)obj;
                    bool flag2 = buttonAdv.Tag != null;
                    if (flag2)
                    {
                        bool flag3 = buttonAdv.Tag.ToString() == keyName;
                        if (flag3)
                        {
                            buttonAdv.BackColor = this.maroonColor;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets every control that passes the same type-name filter back to DefaultButtonColor,
        /// whatever its Tag.
        /// </summary>
        private void ResetButtonColors()
        {
            foreach (object obj in this.keyboardPanel.Controls)
            {
                bool flag = obj.GetType().FullName != StringTable.Get(31815);
                if (!flag)
                {
                    Syncfusion.Windows.Forms.ButtonAdv buttonAdv = (Syncfusion.Windows.Forms.ButtonAdv)obj;
                    buttonAdv.BackColor = this.DefaultButtonColor;
                }
            }
        }

        /// <summary>
        /// Returns the first button whose Tag text equals buttonTag, in the order of
        /// keyboardPanel.Controls.
        /// </summary>
        private Syncfusion.Windows.Forms.ButtonAdv FindButtonByTag(string buttonTag)
        {
            // When nothing matches, this fresh button is returned instead of null. It has no Tag
            // and is not on the panel, so callers test Tag != null to tell a miss from a hit.
            Syncfusion.Windows.Forms.ButtonAdv result = new Syncfusion.Windows.Forms.ButtonAdv();
            foreach (object obj in this.keyboardPanel.Controls)
            {
                bool flag = obj.GetType().FullName != StringTable.Get(31815);
                if (!flag)
                {
                    bool flag2 = ((Syncfusion.Windows.Forms.ButtonAdv)obj).Tag != null;
                    if (flag2)
                    {
                        bool flag3 = ((Syncfusion.Windows.Forms.ButtonAdv)obj).Tag.ToString() == buttonTag;
                        if (flag3)
                        {
                            return (Syncfusion.Windows.Forms.ButtonAdv)obj;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The order of calls matters here: device state is initialised before macros are read from
        /// the keyboard, and the effect list is filled last.
        /// </summary>
        private void HandleStartup(object sender, EventArgs e)
        {
            this.InitializeDeviceState();
            this.ReadMacrosFromKeyboard();
            this.PopulateEffectList();
        }

        /// <summary>
        /// Writes a header with command byte 146 and the given index, waits for a reply, and then
        /// reads reports with a final argument of 0. RequestColourSlot is identical apart from that
        /// final argument.
        /// </summary>
        private void SendModeCommand(byte index)
        {
            Operations.HeaderBytes[1] = 146;
            Operations.HeaderBytes[2] = 0;
            Operations.HeaderBytes[3] = index;
            Operations.HeaderBytes[4] = 8;
            Operations.HeaderBytes[5] = 0;
            Operations.HeaderBytes[6] = 0;
            Operations.HeaderBytes[7] = 0;
            Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
            // The reply is received before ReadDeviceReports runs, and Operations.IsCommunicating
            // is passed by reference so that ReceiveData can update the shared flag.
            Operations.ReceiveData(Operations.Channel, Operations.DeviceHandleObtained, Operations.Driver, Operations.HidHandle, Operations.DeviceStream, ref Operations.IsCommunicating, 9);
            this.ReadDeviceReports(65, 3, 0);
        }

        /// <summary>
        /// This is the same exchange as SendModeCommand, but the final ReadDeviceReports argument
        /// is 2.
        /// </summary>
        private void RequestColourSlot(byte index)
        {
            Operations.HeaderBytes[1] = 146;
            Operations.HeaderBytes[2] = 0;
            Operations.HeaderBytes[3] = index;
            Operations.HeaderBytes[4] = 8;
            Operations.HeaderBytes[5] = 0;
            Operations.HeaderBytes[6] = 0;
            Operations.HeaderBytes[7] = 0;
            Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
            Operations.ReceiveData(Operations.Channel, Operations.DeviceHandleObtained, Operations.Driver, Operations.HidHandle, Operations.DeviceStream, ref Operations.IsCommunicating, 9);
            this.ReadDeviceReports(65, 3, 2);
        }

        /// <summary>
        /// Takes no index, zeroes bytes 2 to 7 around command byte 141, and reads reports with a
        /// final argument of 1. OnReadKeysClick uses this to trigger the read from the UI.
        /// </summary>
        private void RequestKeyBlocks()
        {
            Operations.HeaderBytes[1] = 141;
            Operations.HeaderBytes[2] = 0;
            Operations.HeaderBytes[3] = 0;
            Operations.HeaderBytes[4] = 0;
            Operations.HeaderBytes[5] = 0;
            Operations.HeaderBytes[6] = 0;
            Operations.HeaderBytes[7] = 0;
            Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
            Operations.ReceiveData(Operations.Channel, Operations.DeviceHandleObtained, Operations.Driver, Operations.HidHandle, Operations.DeviceStream, ref Operations.IsCommunicating, 9);
            this.ReadDeviceReports(65, 3, 1);
        }

        private void OnReadKeysClick(object sender, EventArgs e)
        {
            this.RequestKeyBlocks();
        }

        /// <summary>
        /// Rebuilds slotKeyColours from the first eight entries of Operations.InputReports and
        /// paints each found key's button with its RGB. It then logs if debugging is on and sends
        /// SendCommandSequence with the current step and values.
        /// </summary>
        private void ApplyKeyColorData(byte[] profileData)
        {
            // The list is cleared first so that colours from an earlier read do not stay on keys
            // that are now dark.
            this.slotKeyColours.Clear();
            for (int index = 0; index < 8; index++)
            {
                this.ParseKeyColors(Operations.InputReports[index], this.slotKeyColours, index);
            }
            using (List<pressKey>.Enumerator enumerator = this.slotKeyColours.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    pressKey current = enumerator.Current;
                    Syncfusion.Windows.Forms.ButtonAdv buttonAdv = this.FindButtonByTag(current.RIOKey.keyBlockPos.ToString());
                    // A Tag of null here means FindButtonByTag found no button for that key
                    // position, so the colour is dropped.
                    bool flag3 = buttonAdv.Tag != null;
                    if (flag3)
                    {
                        buttonAdv.BackColor = Color.FromArgb(current.Red, current.Green, current.Blue);
                    }
                }
            }
            bool logEnabled = this.debugLogging;
            if (logEnabled)
            {
                Console.WriteLine(StringTable.Get(31884));
            }
            // Each value is cast to byte, so only values from 0 to 255 pass through unchanged.
            this.SendCommandSequence(1, (byte)this.CurrentStep, (byte)this.ValueA, (byte)this.ValueB, (byte)this.ValueC);
        }

        /// <summary>
        /// Does the same parse and paint as ApplyKeyColorData, but takes its eight frames from the
        /// caller and sends no command afterwards.
        /// </summary>
        private void ApplyKeyColorFrames(List<byte[]> profileData)
        {
            this.slotKeyColours.Clear();
            // profileData must hold at least eight entries, or List indexing throws. A null entry
            // is skipped inside ParseKeyColors.
            for (int index = 0; index < 8; index++)
            {
                this.ParseKeyColors(profileData[index], this.slotKeyColours, index);
            }
            using (List<pressKey>.Enumerator enumerator = this.slotKeyColours.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    pressKey current = enumerator.Current;
                    Syncfusion.Windows.Forms.ButtonAdv buttonAdv = this.FindButtonByTag(current.RIOKey.keyBlockPos.ToString());
                    bool flag3 = buttonAdv.Tag != null;
                    if (flag3)
                    {
                        buttonAdv.BackColor = Color.FromArgb(current.Red, current.Green, current.Blue);
                    }
                }
            }
        }

        /// <summary>
        /// Appends one pressKey for each non-black 4-byte group in a report. A null report adds
        /// nothing.
        /// </summary>
        private void ParseKeyColors(byte[] profileData, List<pressKey> keyList, int profileNumber)
        {
            int location = 0;
            bool flag = profileData != null;
            if (flag)
            {
                // Groups start at index 1 and step by 4. The byte at i is not read, and i+1 to i+3
                // hold red, green and blue. The length must be 4k+1, or reading i+3 runs past the
                // end. A 65-byte report gives exactly 16 groups, from i=1 to i=61.
                for (int i = 1; i < profileData.Length; i += 4)
                {
                    // Keys whose colour is all zero are left out, so their buttons keep whatever
                    // colour they already show.
                    bool flag2 = profileData[i + 1] != 0 || profileData[i + 2] != 0 || profileData[i + 3] != 0;
                    if (flag2)
                    {
                        // Each report covers 16 positions. Example: with profileNumber 2 and i=5,
                        // location is 5/4 + 32 = 33. With profileNumber 0 and i=61, it is 15.
                        location = i / 4 + 16 * profileNumber;
                        pressKey keyAtLocation = new pressKey();
                        keyAtLocation.RIOKey = Operations.FindTableById(location);
                        keyAtLocation.Red = profileData[i + 1];
                        keyAtLocation.Green = profileData[i + 2];
                        keyAtLocation.Blue = profileData[i + 3];
                        keyList.Add(keyAtLocation);
                    }
                }
            }
        }

        private void OnPanelPaint2(object sender, PaintEventArgs e)
        {
        }

        /// <summary>
        /// With recorded keys, playback goes ahead only if WriteMacroBuffers returns true. With no
        /// keys, it runs only while isPlaying, and the input reports are cleared first. In both
        /// cases a header with byte 17 and the macro index is written, and three reports are sent.
        /// </summary>
        private void StartMacroPlayback(byte macroIndex)
        {
            if (this.macroKeys.Count > 0)
            {
                if (Operations.WriteMacroBuffers(this.macroKeys))
                {
                    this.isAltDown = false;
                    // reportCount and reportIndex are reset before sending starts, so that
                    // SendReportsInTurn begins from the first report.
                    this.reportCount = 3;
                    this.reportIndex = 1;
                    Operations.HeaderBytes[1] = 17;
                    Operations.HeaderBytes[2] = 0;
                    Operations.HeaderBytes[3] = macroIndex;
                    Operations.HeaderBytes[4] = 3;
                    Operations.HeaderBytes[5] = 0;
                    Operations.HeaderBytes[6] = 0;
                    Operations.HeaderBytes[7] = 0;
                    Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
                    // The task is not awaited, so this method returns while the reports may still
                    // be going out.
                    Task<bool> task = this.SendReportsInTurn(3, 2);
                    return;
                }
            }
            else if (this.isPlaying)
            {
                Operations.ClearInputReports();
                this.isAltDown = false;
                this.reportCount = 3;
                this.reportIndex = 1;
                Operations.HeaderBytes[1] = 17;
                Operations.HeaderBytes[2] = 0;
                Operations.HeaderBytes[3] = macroIndex;
                Operations.HeaderBytes[4] = 3;
                Operations.HeaderBytes[5] = 0;
                Operations.HeaderBytes[6] = 0;
                Operations.HeaderBytes[7] = 0;
                Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
                Task<bool> task = this.SendReportsInTurn(3, 2);
            }
        }

        /// <summary>
        /// While playing, it sends the feature reports after a reset, with no new data, and clears
        /// macroList. Otherwise it builds buffers from macroKeys, stores them on macroList, saves
        /// through SaveMacro, and sends the first three buffers.
        /// </summary>
        private void SaveMacroToDevice(rioMacroList rioMacro)
        {
            if (this.isPlaying)
            {
                Operations.ResetFeatureReports();
                Operations.HeaderBytes[1] = 17;
                Operations.HeaderBytes[2] = 0;
                Operations.HeaderBytes[3] = (byte)rioMacro.macroIndex;
                Operations.HeaderBytes[4] = 3;
                Operations.HeaderBytes[5] = 0;
                Operations.HeaderBytes[6] = 0;
                Operations.HeaderBytes[7] = 0;
                Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
                // macroList is set to null here, so a later call that takes the other branch would
                // need it assigned again before macroData is set.
                this.macroList = null;
                this.SendReports(Operations.FeatureReports, 3, 2);
            }
            else
            {
                List<byte[]> list = Operations.BuildMacroBuffers(this.macroKeys);
                // The buffers are stored on this.macroList, not on the rioMacro argument. rioMacro
                // supplies only the index for byte 3.
                this.macroList.macroData = list;
                this.SaveMacro(1, this.macroList, 65);
                this.isAltDown = false;
                this.reportCount = 3;
                this.reportIndex = 1;
                Operations.HeaderBytes[1] = 17;
                Operations.HeaderBytes[2] = 0;
                Operations.HeaderBytes[3] = (byte)rioMacro.macroIndex;
                Operations.HeaderBytes[4] = 3;
                Operations.HeaderBytes[5] = 0;
                Operations.HeaderBytes[6] = 0;
                Operations.HeaderBytes[7] = 0;
                Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
                Operations.ResetFeatureReports();
                // BuildMacroBuffers must return at least three buffers, or these reads throw. Any
                // buffers past the third are not sent.
                Operations.FeatureReports[0] = list[0];
                Operations.FeatureReports[1] = list[1];
                Operations.FeatureReports[2] = list[2];
                this.SendReports(Operations.FeatureReports, 3, 2);
            }
        }

        /// <summary>
        /// Returns the DescriptionAttribute text of an enum member, or its name when it has none. A
        /// value that is not a single defined name, such as an undefined number, gives no field,
        /// and the call on the null result throws NullReferenceException.
        /// </summary>
        public static string stringValueOf(Enum value)
        {
            DescriptionAttribute[] array = (DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            bool flag = array.Length != 0;
            string result;
            if (flag)
            {
                result = array[0].Description;
            }
            else
            {
                result = value.ToString();
            }
            return result;
        }

        /// <summary>
        /// Walks the names in Enum.GetNames order and returns the first member whose description,
        /// or name, equals value exactly and with case. When two members share a description, the
        /// earlier one wins.
        /// </summary>
        public static object enumValueOf(string value, Type enumType)
        {
            string[] names = Enum.GetNames(enumType);
            foreach (string text in names)
            {
                bool flag = frmMain.stringValueOf((Enum)Enum.Parse(enumType, text)).Equals(value);
                if (flag)
                {
                    return Enum.Parse(enumType, text);
                }
            }
            // This is reached on no match, including a null value, because Equals(null) is false
            // for every member.
            throw new ArgumentException(StringTable.Get(31933));
        }
    }
}
