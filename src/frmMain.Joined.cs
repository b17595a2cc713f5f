using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using Newtonsoft.Json;
using Nordeza.Shared;

namespace Nordeza
{
    public partial class frmMain : Form
    {
        private const string settingsFileName = "nordeza.settings.json";

        #region Start and preferences

        private void BackgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
        }

        private void CheckAppSettings()
        {
            if (File.Exists(settingsFileName))
            {
                autoSwitchEnabled = JsonConvert.DeserializeObject<bool>(File.ReadAllText(settingsFileName));
            }
        }

        private void setForm(bool applySettings)
        {
            if (applySettings)
            {
                trayExitItem.Checked = autoSwitchEnabled;
            }
        }

        private void SaveUserPreferences()
        {
            File.WriteAllText(settingsFileName, JsonConvert.SerializeObject(autoSwitchEnabled));
        }

        private void ConfigureAutoUpdater()
        {
            AutoUpdaterDotNET.AutoUpdater.AppTitle = CommonStrings.DownloadNordeZa;
            AutoUpdaterDotNET.AutoUpdater.Start(CommonStrings.NordeZaWebLink);
        }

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
            mouseHookId = 0;
            Operations.KeyBlockGroups.Clear();
            SendPresetCommand(0);
        }

        private void FinishKeyBlockRead()
        {
            WriteLineToDebugConsole(true, "Key colour slots read: " + Operations.KeyBlockGroups.Count);
            isBusy = false;
        }

        #endregion

        #region Profiles

        private void CreateDatabaseData()
        {
            profile defaultProfile = new profile();
            defaultProfile.name = StringTable.Get(33048);
            defaultProfile.serial = (int)SaveProfile(true, defaultProfile);
            initializeKeyboardColors();
            writeKeyboardColors(0, defaultProfile.serial, keyboardColors);
            profiles.Add(defaultProfile);
            ProfileDataLoaded(defaultProfile.name);
        }

        private void ProfileDataLoaded(string profileName)
        {
            RefreshProfileList(profileName);
            OnProfileSelected(-1);
        }

        private void LoadProfileByName(string profileName)
        {
            isMinimizedToTray = false;
            LoadProfile(GetProfileByName(profileName).serial);
        }

        // Sends the profile's swatch colours, then (RunCycle) its key blocks.
        private void send_Profile_Lighting_To_Driver()
        {
            for (int i = 0; i < keyboardColors.Count; i++)
            {
                SendCommandSequence(0, (byte)(i + 1), (byte)keyboardColors[i].red, (byte)keyboardColors[i].green, (byte)keyboardColors[i].blue);
            }
            RunCycle();
        }

        private void updateForGames()
        {
            SendFlagCommand(currentProfile.gameModeEnabled == 1);
        }

        #endregion

        #region Keyboard colours

        private void readKeyboardColors()
        {
            if (keyboardColors.Count == 0)
            {
                initializeKeyboardColors();
            }
        }

        private bool initializeKeyboardColors()
        {
            keyboardColors.Clear();
            foreach (Color color in new Color[] { redColor, orangeColor, yellowColor, limeColor, aquaColor, blueColor, fuchsiaColor })
            {
                keyboardColors.Add(new keyboardColor { index = keyboardColors.Count, red = color.R, green = color.G, blue = color.B });
            }
            return true;
        }

        private int writeKeyboardColors(int mode, int fwId, List<keyboardColor> colors)
        {
            if (database.State == ConnectionState.Closed) database.Open();
            SQLiteCommand sqlite_cmd = new SQLiteCommand { Connection = database };
            sqlite_cmd.CommandText = mode == 0 ? sqliteSchemaAgent.sqlInsertKeyboardColors : sqliteSchemaAgent.sqlUpdateKeyboardColors;
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@fwId", fwId));
            for (int i = 0; i < 7; i++)
            {
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@r" + i, colors[i].red));
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@g" + i, colors[i].green));
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@b" + i, colors[i].blue));
            }
            return sqlite_cmd.ExecuteNonQuery();
        }

        #endregion

        #region Device transfers

        // Sends the eight key blocks after the command header that announces them.
        private bool Changing(int step, bool wait, bool reset)
        {
            isAltDown = false;
            slotCount = 8;
            selectedIndex = 1;
            Operations.HeaderBytes[1] = 0x08;
            Operations.HeaderBytes[2] = 0x01;
            Operations.HeaderBytes[3] = 0x03;
            Operations.HeaderBytes[4] = 0x05;
            Operations.HeaderBytes[5] = 0x00;
            Operations.HeaderBytes[6] = 0x08;
            Operations.HeaderBytes[7] = 0x01;
            Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
            Operations.HeaderBytes[1] = 13;
            Operations.HeaderBytes[2] = 0;
            Operations.HeaderBytes[3] = 0;
            Operations.HeaderBytes[4] = 8;
            Operations.HeaderBytes[5] = 0;
            Operations.HeaderBytes[6] = 0;
            Operations.HeaderBytes[7] = 0;
            Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
            if (step == 6)
            {
                Task.WaitAll(Task.Run(() => SendReports(Operations.ConfigReports, 3, step)));
            }
            else
            {
                Task.WaitAll(Task.Run(() => retry(3, step)));
            }
            return SaveKeys();
        }

        private Task<bool> SendCommandAsync(byte modifier, byte keyCode, List<byte[]> pendingFrames)
        {
            SendLoopStateMachine stateMachine = new SendLoopStateMachine();
            stateMachine.owner = this;
            stateMachine.modifier = modifier;
            stateMachine.keyCode = keyCode;
            stateMachine.pendingFrames = pendingFrames;
            stateMachine.builder = AsyncTaskMethodBuilder<bool>.Create();
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
            return stateMachine.builder.Task;
        }

        private Task<bool> ProcessKeyAsync(byte keyCode)
        {
            return new KeyContext { owner = this, keyCode = keyCode }.ProcessKeyAsync();
        }

        private void CloseForSend()
        {
            Operations.CloseForSend(Operations.HidHandle, Operations.DeviceStream, Operations.IsCommunicating, transferDirection, Operations.DeviceHandleObtained);
        }

        private void RefreshConnection()
        {
            isConnected = false;
            SendStateChange(true);
        }

        private Task<bool> RefreshDeviceStateAsync()
        {
            return SendOperationsAsync();
        }

        #endregion

        #region Key assignment and macros

        private void cfee4d29445b02ff1796f338197b1d66d()
        {
            isWaitingForInput = false;
            switch (optionsTabControl.SelectedIndex)
            {
                case 0:
                    performBasicRemap(StringTable.Get(31673));
                    break;
                case 1:
                    performRemap(StringTable.Get(31159), SecondaryTextBox.Text);
                    break;
                case 2:
                    performRemap(StringTable.Get(31684), PrimaryTextBox.Text);
                    break;
                case 3:
                    performBasicRemap(StringTable.Get(31699));
                    break;
                case 4:
                    saveAdvancedMacro();
                    Changing(3, false, false);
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
            isWaitingForInput = true;
            if (!GlobalKeyHook.IsHooked)
                GlobalKeyHook.Hook();
        }

        private bool HasAdvancedMacroKey(pressKey key)
        {
            return key.advancedMacro != null;
        }

        private void LoadMacroComboBox()
        {
            profileComboBox.Items.Clear();
            speedComboBox.Items.Clear();
            foreach (rioMacroList macro in rioMacroLists)
            {
                profileComboBox.Items.Add(macro);
                speedComboBox.Items.Add(macro);
            }
        }

        private void EndPlayback()
        {
            isPlaying = false;
            LoadMacroComboBox();
        }

        private void frmMain_KeyDown(object sender, KeyEventArgs e)
        {
            if (isGradientLocked)
            {
                RecordMacroKey(e, CommonStrings.arrDown);
                return;
            }
            keyCodeTable table = Operations.AllTables.FirstOrDefault(t => t.winKeyName == e.KeyCode.ToString());
            if (isWaitingForInput)
            {
                int maxKeys = optionsTabControl.SelectedIndex == 1 ? 1 : 3;
                if (table != null && !RecordedKeys.Any(k => k.RIOKey == table))
                {
                    RecordedKeys.Add(new pressKey { RIOKey = table });
                }
                string keys = string.Join(" + ", RecordedKeys.Select(k => k.RIOKey.winKeyName));
                if (maxKeys == 1)
                    SecondaryTextBox.Text = keys;
                else
                    PrimaryTextBox.Text = keys;
                isWaitingForInput = RecordedKeys.Count < maxKeys;
                e.Handled = true;
                return;
            }
            pressKey launchKey = PressedKeys.FirstOrDefault(k => k.advancedMacro != null && k.advancedMacro.selected && table != null && k.RIOKey == table);
            if (launchKey != null)
            {
                OpenMacroTarget(launchKey.advancedMacro);
            }
        }

        private void frmMain_KeyUp(object sender, KeyEventArgs e)
        {
            if (isGradientLocked)
            {
                RecordMacroKey(e, CommonStrings.arrUp);
            }
        }

        // Adds a "Delay" row for the time since the last event, then the key's row (see RefreshMacroGrid).
        private void RecordMacroKey(KeyEventArgs e, string direction)
        {
            string keyString = e.KeyCode.ToString();
            if (macroKeys.Count > 0)
            {
                pressMacroKey delay = new pressMacroKey { keyString = keyString, ellapsedDelay = Math.Max(1, (int)elapsedTimer.ElapsedMilliseconds) };
                AddMacroRow(delay, StringTable.Get(30255) + ((double)delay.ellapsedDelay / 1000).ToString() + StringTable.Get(30279));
            }
            pressMacroKey macroKey = new pressMacroKey { keyString = keyString, direction = direction };
            if (macroKeys.Count == 0)
            {
                macroKey.loop = loopOnStartCheckBox.Checked ? (int)double.Parse(intervalTextBox.Text, System.Globalization.CultureInfo.InvariantCulture) : 1;
            }
            if (direction == CommonStrings.arrDown)
                totalRecords++;
            AddMacroRow(macroKey, StringTable.Get(30299) + (direction == CommonStrings.arrDown ? StringTable.Get(30308) : StringTable.Get(30311)));
            elapsedTimer.Restart();
            e.Handled = true;
        }

        private void AddMacroRow(pressMacroKey macroKey, string action)
        {
            macroKey.index = macroKeys.Count + 1;
            macroKeys.Add(macroKey);
            macroList.macroList.Add(macroKey);
            lastTickCount++;
            eventGrid.RowCount = lastTickCount;
            eventGrid[lastTickCount, 2].Text = macroKey.keyString;
            eventGrid[lastTickCount, 3].Text = action;
        }

        #endregion

        #region Filters

        private sealed class ProcessNameFilter
        {
            public string ProcessName;

            internal bool MatchesProcessName(Process process)
            {
                return process.ProcessName == ProcessName;
            }
        }

        private sealed class KeyBlockFilter
        {
            public int BlockPosition;

            internal bool MatchesKeyBlockPosition(pressKey key)
            {
                return key.RIOKey != null && key.RIOKey.keyBlockPos == BlockPosition;
            }
        }

        private sealed class KeyNameFilter
        {
            public string WinKeyName;

            internal bool MatchesWinKeyName(pressKey key)
            {
                return key.RIOKey != null && key.RIOKey.winKeyName == WinKeyName;
            }
        }

        private sealed class StatusTimerContext
        {
            public frmMain Owner;
            public string Message;
            public System.Timers.Timer DelayTimer;

            internal void OnTimerElapsed(object sender, ElapsedEventArgs e)
            {
                DelayTimer.Stop();
                if (Owner.isLocked)
                    Owner.showGraphic(false, Message);
            }
        }

        #endregion
    }
}
