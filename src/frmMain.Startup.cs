/*
 * Starts the main window and connects it to a HID keyboard through the shared static Operations
 * state. On load it sets up the UI, runs InitializeDeviceState, and starts the updater and timers.
 * InitializeDeviceState fills the device path, product id and vendor id, looks the keyboard up
 * over WMI, opens the profile database, and then either opens the device or shows a blocking
 * dialog. The colour and speed handlers, and the command senders, check Operations.IsCommunicating
 * and send through Operations.WriteCommand or SendCommandSequence, so they all share its channel,
 * stream and handle. A one-value JSON settings file is read by CheckAppSettings and written on
 * exit or close, and it holds only the auto-switch flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using App.Resources;
using Newtonsoft.Json;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Tools;

namespace Nordeza
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Sends one command to the device. It does nothing while a transfer is already running, so
        /// it never overlaps with one.
        /// </summary>
        private void HandleDeviceLoad(object sender, EventArgs e)
        {
            try
            {
                if (Operations.IsCommunicating)
                {
                    return;
                }
                else
                {
                    // Sets the device identity again before the write, so the command goes to the
                    // keyboard even if other code changed these shared fields. The packet is
                    // whatever Operations.HeaderBytes holds when the write runs.
                    transferType = Shared.TransferTypes.Control;
                    Operations.DevicePath = CommonStrings.DeviceInterface;
                    Operations.DeviceProductId = CommonStrings.ProductId;
                    Operations.DeviceVendorId = CommonStrings.VendorId;
                    Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
                }
            }
            catch (Exception ex)
            {
                // The error is logged with the form name and then thrown again, so the caller
                // still sees the failure.
                Operations.LogError(this.Name, ex);
                throw;
            }
        }
        /// <summary>
        /// Writes the auto-switch flag to the settings file whenever the form closes, so it
        /// persists even when the window is closed without the Exit command.
        /// </summary>
        private void HandleFormClosing(object sender, EventArgs e)
        {
            try
            {
                SaveUserPreferences();
            }
            catch (Exception ex)
            {
                Operations.LogError(this.Name, ex);
                throw;
            }
        }
        /// <summary>
        /// The key hooks are attached before the try block, so they stay attached even if device
        /// setup fails. Order matters: the device identity must be set before the key-code table
        /// and the WMI lookup, and the database must open before any profile is used.
        /// </summary>
        private void InitializeDeviceState()
        {
            GlobalKeyHook.KeyDown += new KeyEventHandler(frmMain_KeyDown);
            GlobalKeyHook.KeyUp += new KeyEventHandler(frmMain_KeyUp);
            try
            {
                Operations.Driver = new HidDevice();
                sentPacketBuffers = new List<byte[]>();
                keyBindings.DataSource = macroKeys;
                eventGrid.ActivateCurrentCellBehavior = Syncfusion.Windows.Forms.Grid.GridCellActivateAction.None;
                SetupToolTips();
                transferType = Shared.TransferTypes.Control;
                Operations.DevicePath = CommonStrings.DeviceInterface;
                Operations.DeviceProductId = CommonStrings.ProductId;
                Operations.DeviceVendorId = CommonStrings.VendorId;
                Operations.PopulateKeyCodeTable();
                // isKeyboardFound decides below whether the device is opened or the blocking
                // dialog is shown.
                isKeyboardFound = Operations.FindDeviceUsingWmi(CommonStrings.VendorId, CommonStrings.ProductId);
                PopulateEffectList();
                if (OpenDatabase())
                {
                    // When LoadProfiles returns false, the database is filled with fresh data. On
                    // success, the first loaded profile is applied by name.
                    if (!LoadProfiles())
                    {
                        CreateDatabaseData();
                    }
                    else
                    {
                        isProfileLoaded = true;
                        // profileChangePending is set together with isProfileLoaded, so the loaded
                        // profile is still marked as needing to be sent.
                        profileChangePending = true;
                        ProfileDataLoaded(profiles.FirstOrDefault().name);
                    }

                    if (isKeyboardFound)
                    {
                        // Opens the device and fills the shared driver, handle, stream and
                        // handle-obtained fields by ref. Every later WriteCommand call reads these
                        // same fields.
                        Operations.TryOpenDevice(Operations.Channel, ref Operations.Driver, ref Operations.HidHandle, ref Operations.DeviceStream, ref Operations.DeviceHandleObtained, CommonStrings.VendorId, CommonStrings.ProductId, CommonStrings.DeviceInterface);
                        deviceList.ListBox.Items.Clear();
                        deviceList.ListBox.Items.Add(CommonStrings.DeviceName);
                        deviceConnectedButton.BackColor = Color.Red;
                    }
                    else
                    {
                        // The blocking form is created only once and reused on later calls.
                        if (blockForm == null)
                        {
                            blockForm = new frmBlock();
                        }
                        if (!isBlockingSuppressed)
                        {
                            // blockDialogOpen is set before the modal ShowDialog call.
                            // HandleFormLoad reads it afterwards to skip the first updater check.
                            blockDialogOpen = true;
                            var result = blockForm.ShowDialog();
                        }

                    }
                }
                else
                {
                    // When the database can't be opened, the user sees an error. Preferences are
                    // saved and then the application is asked to exit.
                    MessageBox.Show(CommonStrings.FailedToCreateDatabaseMessage, CommonStrings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    SaveUserPreferences();
                    Application.Exit();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Sets up one styled tooltip for the game-mode checkbox. It appears after 500 ms, stays up
        /// for 5000 ms, and shows even when the form is not active.
        /// </summary>
        private void SetupToolTips()
        {
            solToolTip Tooltip = new solToolTip
            {
                AutoPopDelay = 5000,
                InitialDelay = 500,
                ReshowDelay = 500,
                BackColor = Color.Black,
                ForeColor = Color.Red,
                IsBalloon = false,
                ShowAlways = true
            };
            Tooltip.SetToolTip(gameModeCheckBox, CommonStrings.GameModeTooltip);
        }
        /// <summary>
        /// Preferences are saved before Application.Exit, so the current auto-switch flag is on
        /// disk when the process ends.
        /// </summary>
        private void HandleExitClick(object sender, EventArgs e)
        {
            SaveUserPreferences();
            System.Windows.Forms.Application.Exit();
        }
        /// <summary>
        /// Runs the startup steps in order: layout and icons first, then report setup, then device
        /// and database setup. After that come the update check and the two timers.
        /// </summary>
        private void HandleFormLoad(object sender, EventArgs e)
        {
            DoubleBuffered = true;
            InitializeLayout();
            ApplyButtonIcons();
            GridControlBase.UseOldHiddenScrollLogic = true;
            Operations.InitializeReports();
            InitializeDeviceState();
            // The immediate update check runs only when the blocking dialog was not shown during
            // InitializeDeviceState.
            if (!blockDialogOpen)
            {
                AutoUpdaterDotNET.AutoUpdater.AppTitle = CommonStrings.UpdaterTitle;
                AutoUpdaterDotNET.AutoUpdater.Start(CommonStrings.UpdateFileUrl);
            }
            // Each refreshTimer tick starts ConfigureAutoUpdater on a task, so the update check
            // repeats without running inside the timer handler.
            refreshTimer.Elapsed += delegate
            {
                Task.Factory.StartNew(ConfigureAutoUpdater);
            };
            refreshTimer.Start();
            // pollTimer runs OnProfileTimerElapsed on every tick for the life of the form.
            pollTimer.Elapsed += OnProfileTimerElapsed;
            pollTimer.Start();
        }
        /// <summary>
        /// Gives each navigation and special-key button a 16-pixel white Font Awesome glyph with no
        /// border. The four direction buttons reuse the same arrow glyphs as the arrow-key buttons.
        /// </summary>
        private void ApplyButtonIcons()
        {
            upArrowKeyButton.Image = com.fkosoft.FontAwesome.FontAwesomeExtensions.AsImage(new com.fkosoft.FontAwesome.FontAwesome.Properties(com.fkosoft.FontAwesome.FontAwesome.Type.ArrowUp) { ForeColor = Color.White, Size = 16, ShowBorder = false });
            downArrowKeyButton.Image = com.fkosoft.FontAwesome.FontAwesomeExtensions.AsImage(new com.fkosoft.FontAwesome.FontAwesome.Properties(com.fkosoft.FontAwesome.FontAwesome.Type.ArrowDown) { ForeColor = Color.White, Size = 16, ShowBorder = false });
            leftArrowKeyButton.Image = com.fkosoft.FontAwesome.FontAwesomeExtensions.AsImage(new com.fkosoft.FontAwesome.FontAwesome.Properties(com.fkosoft.FontAwesome.FontAwesome.Type.ArrowLeft) { ForeColor = Color.White, Size = 16, ShowBorder = false });
            rightArrowKeyButton.Image = com.fkosoft.FontAwesome.FontAwesomeExtensions.AsImage(new com.fkosoft.FontAwesome.FontAwesome.Properties(com.fkosoft.FontAwesome.FontAwesome.Type.ArrowRight) { ForeColor = Color.White, Size = 16, ShowBorder = false });
            windowsKeyButton.Image = com.fkosoft.FontAwesome.FontAwesomeExtensions.AsImage(new com.fkosoft.FontAwesome.FontAwesome.Properties(com.fkosoft.FontAwesome.FontAwesome.Type.Windows) { ForeColor = Color.White, Size = 16, ShowBorder = false });
            menuKeyButton.Image = com.fkosoft.FontAwesome.FontAwesomeExtensions.AsImage(new com.fkosoft.FontAwesome.FontAwesome.Properties(com.fkosoft.FontAwesome.FontAwesome.Type.Bars) { ForeColor = Color.White, Size = 16, ShowBorder = false });
            directionLeftButton.Image = com.fkosoft.FontAwesome.FontAwesomeExtensions.AsImage(new com.fkosoft.FontAwesome.FontAwesome.Properties(com.fkosoft.FontAwesome.FontAwesome.Type.ArrowLeft) { ForeColor = Color.White, Size = 16, ShowBorder = false });
            directionUpButton.Image = com.fkosoft.FontAwesome.FontAwesomeExtensions.AsImage(new com.fkosoft.FontAwesome.FontAwesome.Properties(com.fkosoft.FontAwesome.FontAwesome.Type.ArrowUp) { ForeColor = Color.White, Size = 16, ShowBorder = false });
            directionDownButton.Image = com.fkosoft.FontAwesome.FontAwesomeExtensions.AsImage(new com.fkosoft.FontAwesome.FontAwesome.Properties(com.fkosoft.FontAwesome.FontAwesome.Type.ArrowDown) { ForeColor = Color.White, Size = 16, ShowBorder = false });
            directionRightButton.Image = com.fkosoft.FontAwesome.FontAwesomeExtensions.AsImage(new com.fkosoft.FontAwesome.FontAwesome.Properties(com.fkosoft.FontAwesome.FontAwesome.Type.ArrowRight) { ForeColor = Color.White, Size = 16, ShowBorder = false });
        }
        private void InitializeLayout()
        {
        }
        /// <summary>
        /// Lets the user drag the form by holding the left mouse button on its client area.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                // Mouse capture is released first, so the window manager can take over the drag.
                Capture = false;
                // 0xA1 with wParam 0x2 is the Win32 non-client left-button-down message on the
                // caption. Passing it to WndProc starts a normal window move.
                Message m = Message.Create(Handle, 0xA1, new IntPtr(0x2), IntPtr.Zero);
                WndProc(ref m);
            }
        }
        private void HandlePlaceholderClick(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Sends two fixed packets, one after the other, through the shared header buffer. Bytes 1
        /// to 7 are overwritten before each write, and byte 0 is left as it was.
        /// </summary>
        private void ApplyColorPreset(object sender, EventArgs e)
        {
            try
            {
                if (Operations.IsCommunicating)
                {
                    return;
                }
                else
                {
                    // The header is global state, so these values replace whatever an earlier
                    // command left in it. The second block overwrites them in turn.
                    Operations.HeaderBytes[1] = 20;
                    Operations.HeaderBytes[2] = 0;
                    Operations.HeaderBytes[3] = 0;
                    Operations.HeaderBytes[4] = 255;
                    Operations.HeaderBytes[5] = 0;
                    Operations.HeaderBytes[6] = 128;
                    Operations.HeaderBytes[7] = 0;
                    Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
                    Operations.HeaderBytes[1] = 8;
                    Operations.HeaderBytes[2] = 2;
                    Operations.HeaderBytes[3] = 1;
                    Operations.HeaderBytes[4] = 4;
                    Operations.HeaderBytes[5] = 50;
                    Operations.HeaderBytes[6] = 1;
                    Operations.HeaderBytes[7] = 3;
                    Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
                }
            }
            catch (Exception ex)
            {
                Operations.LogError(Name, ex);
                throw;
            }
        }
        private void HandleEmptyClick1(object sender, EventArgs e)
        {
        }
        private void HandleEmptyClick2(object sender, EventArgs e)
        {

        }
        private void HandleColorPicked(object sender, ColorPickerUIAdv.ColorPickedEventArgs e)
        {
        }
        private void HandleEmptyEvent1(object sender, EventArgs e)
        {
        }
        private void HandleEmptyEvent2(object sender, EventArgs e)
        {
        }
        private void HandleEmptyEvent3(object sender, EventArgs e)
        {
        }
        private void HandleEmptyChange1(bool gBool, int gButton, int gState)
        {
        }
        private void HandleEmptyChange2(bool gBool, int gButton, int gState)
        {
        }
        private void HandleEmptyChange3(bool gBool, int gButton, int gState)
        {
        }
        /// <summary>
        /// Applies the colour chosen in colorPicker to the button for the current step and sends it
        /// to the keyboard. Steps map to buttons in reverse: 1 is ButtonOne, then 2 through 7 are
        /// ButtonEight down to ButtonThree.
        /// </summary>
        private void HandleColorSelected(object sender, EventArgs e)
        {
            // The RGB parts are kept in ValueA, ValueB and ValueC, so OnSpeedChanged can send the
            // last chosen colour again.
            ValueA = colorPicker.SelectedColor.R;
            ValueB = colorPicker.SelectedColor.G;
            ValueC = colorPicker.SelectedColor.B;
            switch (CurrentStep)
            {
                case 1:
                    ButtonOne.BackColor = Color.FromArgb(ValueA, ValueB, ValueC);
                    // The hover colour is set to match, so the button does not flash another
                    // colour under the mouse.
                    ButtonOne.FlatAppearance.MouseOverBackColor = ButtonOne.BackColor;
                    break;
                case 2:
                    ButtonEight.BackColor = Color.FromArgb(ValueA, ValueB, ValueC);
                    ButtonEight.FlatAppearance.MouseOverBackColor = ButtonEight.BackColor;
                    break;
                case 3:
                    ButtonSeven.BackColor = Color.FromArgb(ValueA, ValueB, ValueC);
                    ButtonSeven.FlatAppearance.MouseOverBackColor = ButtonSeven.BackColor;
                    break;
                case 4:
                    ButtonSix.BackColor = Color.FromArgb(ValueA, ValueB, ValueC);
                    ButtonSix.FlatAppearance.MouseOverBackColor = ButtonSix.BackColor;
                    break;
                case 5:
                    ButtonFive.BackColor = Color.FromArgb(ValueA, ValueB, ValueC);
                    ButtonFive.FlatAppearance.MouseOverBackColor = ButtonFive.BackColor;
                    break;
                case 6:
                    ButtonFour.BackColor = Color.FromArgb(ValueA, ValueB, ValueC);
                    ButtonFour.FlatAppearance.MouseOverBackColor = ButtonFour.BackColor;
                    break;
                case 7:
                    ButtonThree.BackColor = Color.FromArgb(ValueA, ValueB, ValueC);
                    ButtonThree.FlatAppearance.MouseOverBackColor = ButtonThree.BackColor;
                    break;
            }
            // SetKeyColor takes a zero-based index, so it gets CurrentStep minus one. For example,
            // step 3 recolours ButtonSeven, calls SetKeyColor(2), and sends SendCommandSequence(0,
            // 3, R, G, B). A step outside 1 to 7 changes no button but still runs these two calls.
            SetKeyColor(CurrentStep - 1);
            SendCommandSequence(0, (byte)CurrentStep, (byte)ValueA, (byte)ValueB, (byte)ValueC);
        }
        private void HandleEmptyEvent4(object sender, EventArgs e)
        {
        }
        private void HandleEmptyEvent5(object sender, EventArgs e)
        {
        }
        private void HandleEmptyText(string text)
        {
        }
        private void HandleEmptyEvent6(object sender, EventArgs e)
        {
        }
        private void HandleEmptyEvent7(object sender, EventArgs e)
        {
        }
        private void HandleEmptyEvent8(object sender, EventArgs e)
        {
        }
        private void HandleEmptyEvent9(object sender, EventArgs e)
        {
        }
        private void HandleEmptyEvent10(object sender, EventArgs e)
        {
        }
        private void HandleEmptyEvent11(object sender, EventArgs e)
        {
        }
        private void HandleEmptyEvent12(object sender, EventArgs e)
        {
        }
        private void HandleEmptyEvent13(object sender, EventArgs e)
        {
        }
        private void HandleEmptyEvent14(object sender, EventArgs e)
        {
        }
        private void HandleEmptyEvent15(object sender, EventArgs e)
        {
        }
        private void HandleEmptyEvent16(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Stores the track-bar value in channelMode. It then sends the command again with mode 2,
        /// using the current step and the last chosen colour values.
        /// </summary>
        private void OnSpeedChanged(object sender, EventArgs e)
        {
            channelMode = (byte)speedTrackBar.Value;
            SendCommandSequence(2, (byte)CurrentStep, (byte)ValueA, (byte)ValueB, (byte)ValueC);
        }
        /// <summary>
        /// Shows the colour picker and sets CurrentStep to 1, so the next HandleColorSelected call
        /// colours ButtonOne.
        /// </summary>
        private void OpenColorPicker1(object sender, EventArgs e)
        {
            colorPicker.Visible = true;
            CurrentStep = 1;
        }

        /// <summary>
        /// A relative file name, so File.Exists and the read and write calls look for it in the
        /// process's current working directory.
        /// </summary>
        private const string settingsFileName = "nordeza.settings.json";

        #region Start and preferences

        private void BackgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
        }

        /// <summary>
        /// Loads the auto-switch flag only when the settings file exists. Otherwise
        /// autoSwitchEnabled keeps its current value.
        /// </summary>
        private void CheckAppSettings()
        {
            if (File.Exists(settingsFileName))
            {
                // The file holds one JSON boolean, the same value that SaveUserPreferences writes.
                autoSwitchEnabled = JsonConvert.DeserializeObject<bool>(File.ReadAllText(settingsFileName));
            }
        }

        /// <summary>
        /// Copies the loaded flag to the menu checkbox only when applySettings is true. Otherwise
        /// the menu is left as it is.
        /// </summary>
        private void setForm(bool applySettings)
        {
            if (applySettings)
            {
                autoSwitchMenuItem.Checked = autoSwitchEnabled;
            }
        }

        /// <summary>
        /// Writes the whole settings file again with only the auto-switch flag.
        /// </summary>
        private void SaveUserPreferences()
        {
            File.WriteAllText(settingsFileName, JsonConvert.SerializeObject(autoSwitchEnabled));
        }

        /// <summary>
        /// Sets the updater title and starts an update check against the configured file. The
        /// refresh timer calls this on a task for each tick.
        /// </summary>
        private void ConfigureAutoUpdater()
        {
            AutoUpdaterDotNET.AutoUpdater.AppTitle = CommonStrings.UpdaterTitle;
            AutoUpdaterDotNET.AutoUpdater.Start(CommonStrings.UpdateFileUrl);
        }

        /// <summary>
        /// Output goes through Console.WriteLine only while debugLogging is set.
        /// </summary>
        private void WriteLineToDebugConsole(bool newLine, string message)
        {
            if (debugLogging)
            {
                Console.WriteLine(message);
            }
        }

        // First activation: read the five per-key colour slots back from the keyboard.
        private void initializeDevice()
        {
            // The counter and the shared KeyBlockGroups list are reset first, so slots from an
            // earlier read are not counted again. The read then starts at slot 0.
            colourSlotsRead = 0;
            Operations.KeyBlockGroups.Clear();
            RequestColourSlot(0);
        }

        /// <summary>
        /// Ends the slot read by logging how many groups were collected and clearing isBusy, so
        /// other commands can run again.
        /// </summary>
        private void FinishKeyBlockRead()
        {
            WriteLineToDebugConsole(true, "Key colour slots read: " + Operations.KeyBlockGroups.Count);
            isBusy = false;
        }

        #endregion
    }
}
