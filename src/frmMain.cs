/*
 * Sets up and drives the main window: the constructor starts a background worker, prepares two
 * timers tied to the UI thread, stops the process if another copy of the program is running, and
 * then loads settings and the form. The database helpers open a SQLite connection, check a set of
 * tables and build the schema when the first table is missing. Loading a profile fills the shared
 * Operations block and colour-slot collections from the database, merges in PressedKeys entries
 * not yet saved, and highlights the matching buttons. RunCycle picks its step from the number of
 * entries in Operations.Blocks: exactly eight, zero, or any other count.
 */
#region

using App.Resources;

using Nordeza.Shared;

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

#endregion

namespace Nordeza {
    public partial class frmMain : Form {
        #region Variables

        private frmBlock blockForm = new frmBlock();
        private bool autoSwitchEnabled = true;
        private byte channelIndex = 4;
        private byte channelMode = 50;
        private Color accentColor = Color.FromArgb(34, 144, 202);
        private Color DefaultButtonColor = Color.FromArgb(255, 64, 64, 64);
        private Color maroonColor = Color.FromArgb(255, 162, 0, 0);
        private Color brightRedColor = Color.FromArgb(255, 255, 0, 0);
        private Color silverGrayColor = Color.FromArgb(255, 123, 123, 123);
        private Color HighlightColor = Color.FromArgb(255, 179, 126, 0);
        private Color redColor = Color.Red;
        private Color orangeColor = Color.FromArgb(255, 255, 128, 0);
        private Color yellowColor = Color.Yellow;
        private Color limeColor = Color.Lime;
        private Color aquaColor = Color.Aqua;
        private Color blueColor = Color.Blue;
        private Color fuchsiaColor = Color.Fuchsia;
        private bool gameModeBeforeRecording = true;
        private System.Timers.Timer refreshTimer = new System.Timers.Timer();
        private System.Timers.Timer pollTimer = new System.Timers.Timer();
        private byte[] serialBuffer = new byte[65];
        private byte[] macroBuffer = new byte[513];
        private byte[] headerBuffer = new byte[9];
        private int ValueA = 255;
        private int ValueB = 255;
        private int ValueC = 255;
        private int reportCount = 8;
        /// <summary>
        /// Starts at -1, which is below every valid list index.
        /// </summary>
        private int selectedKeyPosition = -1;
        private bool isAcknowledged = true;
        private string CurrentCode = "";

        private ImageList keyImages = new ImageList();
        private List<macroAdvanced> advancedMacros = new List<macroAdvanced>();

        private macroAdvanced currentAdvancedMacro = new macroAdvanced();
        private string selectedKeyName = "";
        private BindingSource keyBindings = new BindingSource();
        private BindingSource macroBindings = new BindingSource();
        private BindingSource colorBindings = new BindingSource();
        /// <summary>
        /// Entries whose saved flag is false survive LoadKeyBlocks: they are appended after the
        /// keys rebuilt from Operations.
        /// </summary>
        private List<pressKey> PressedKeys = new List<pressKey>();
        /// <summary>
        /// Filled by LoadKeyBlocks with the unsaved PressedKeys entries, taken before PressedKeys
        /// is replaced.
        /// </summary>
        private List<pressKey> extraKeys = new List<pressKey>();
        private int keyIndex = -1;
        private int macroIndex = -1;
        private List<pressKey> RecordedKeys = new List<pressKey>();
        private List<pressKey> slotKeyColours = new List<pressKey>();
        private int pressedIndex = -1;
        private int macroSlotIndex = -1;
        private string lastProfileText = "";
        private string lastSerialText = "";
        private string lastMessage = "";
        private Stopwatch elapsedTimer = new Stopwatch();
        private List<pressMacroKey> macroKeys = new List<pressMacroKey>();
        private List<rioMacroList> rioMacroLists = new List<rioMacroList>();
        private List<keyboardColor> keyboardColors = new List<keyboardColor>();
        #endregion

        #region Constructor

        // Main form constructor
        public frmMain() {
            InitializeComponent();
            // The handler is attached before RunWorkerAsync, so the work starts on a pool thread
            // while the rest of this constructor is still running.
            initWorker.DoWork += BackgroundWorker1_DoWork;
            initWorker.RunWorkerAsync();
            // Captured on the constructing thread so later code has a context to post back to that
            // thread.
            uiContext = SynchronizationContext.Current;

            // 120000 ms is two minutes and 3000 ms below is three seconds; SynchronizingObject =
            // this raises Elapsed through the form on its UI thread. Neither timer is started
            // here.
            refreshTimer.Interval = 120000;
            refreshTimer.SynchronizingObject = this;

            pollTimer.Interval = 3000;
            pollTimer.SynchronizingObject = this;

            // The count includes this process itself, so a value of 1 means no other copy was
            // found by name.
            var otherInstance = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location)).Count();
            // Mono names another mono-run program's process after the runtime (and gives its modules the runtime's path): count those that have this program's file mapped.
            otherInstance += Process.GetProcessesByName("mono-sgen").Count(p => File.ReadAllText("/proc/" + p.Id + "/maps").Contains(Assembly.GetExecutingAssembly().Location));

            // One other copy makes the total 2, which shows the error and kills this process
            // before the version label, settings or form setup run.
            if (otherInstance > 1) {
                MessageBox.Show(StringTable.Get(44955), StringTable.Get(545), MessageBoxButtons.OK, MessageBoxIcon.Error);
                Process.GetCurrentProcess().Kill();
            }

            programVersionLabel.Text = StringTable.Get(45080) + Assembly.GetExecutingAssembly().GetName().Version;
            CheckAppSettings();
            setForm(true);
        }

        #endregion

        #region System

        /// <summary>
        /// The id is appended to a query prefix; only the first result is read, and null is
        /// returned when the query matches nothing.
        /// </summary>
        private string GetWmiProperty(int id) {
            using (var searcher = new ManagementObjectSearcher(StringTable.Get(337) + id)) {
                using (var results = searcher.Get()) {
                    var item = results.Cast<ManagementObject>().FirstOrDefault();
                    if (item != null) {
                        // A non-string property value would make this cast throw; a null value is
                        // returned as null.
                        return (string)item[StringTable.Get(491)];
                    }
                }
            }

            return null;
        }

        private bool IsProcessRunning(string processName) {
            var filter = new ProcessNameFilter { ProcessName = processName };
            // True as soon as any running process passes ProcessNameFilter.MatchesProcessName.
            return Process.GetProcesses().Any(filter.MatchesProcessName);
        }

        private void CloseAfterDelay() {
            Text = StringTable.Get(500);

            // Blocks the calling thread for five seconds before the exit request; if this is the
            // UI thread, the window handles no messages during that time.
            Thread.Sleep(5000);
            Application.Exit();
        }

        #endregion

        #region SysLog

        private void SetupEventLog() {
            eventSourceName = StringTable.Get(545);
            eventLogName = StringTable.Get(560);
            eventLogTarget = StringTable.Get(583);

            // EventLog.CreateEventSource throws when the source already exists, so it is called
            // only for a new source.
            if (!EventLog.SourceExists(eventSourceName)) {
                EventLog.CreateEventSource(eventSourceName, eventLogName);
            }
        }

        #endregion

        #region Database

        /// <summary>
        /// Runs 20 statements one after another through one command object by swapping CommandText.
        /// Returns true only if all of them finish; a SQLiteException stops at the failing
        /// statement and returns false, with earlier statements already applied, since no
        /// transaction is opened here. Other exception types reach the caller.
        /// </summary>
        private bool CreateDatabaseSchema(SQLiteConnection con) {
            var result = false;
            try {
                var strCommand = StringTable.Get(598);

                DbCommand dbCommand = new SQLiteCommand(strCommand, con);
                using (dbCommand) {
                    var intResult = dbCommand.ExecuteNonQuery();

                    strCommand = StringTable.Get(659);
                    dbCommand.CommandText = strCommand;
                    intResult = dbCommand.ExecuteNonQuery();

                    strCommand = StringTable.Get(1237);
                    dbCommand.CommandText = strCommand;
                    intResult = dbCommand.ExecuteNonQuery();

                    strCommand = StringTable.Get(1395);
                    dbCommand.CommandText = strCommand;
                    intResult = dbCommand.ExecuteNonQuery();

                    strCommand = StringTable.Get(1482);
                    dbCommand.CommandText = strCommand;
                    intResult = dbCommand.ExecuteNonQuery();

                    strCommand = StringTable.Get(1914);
                    dbCommand.CommandText = strCommand;
                    dbCommand.ExecuteNonQuery();

                    strCommand = StringTable.Get(1985);
                    dbCommand.CommandText = strCommand;
                    intResult = dbCommand.ExecuteNonQuery();

                    strCommand = StringTable.Get(3119);
                    dbCommand.CommandText = strCommand;
                    dbCommand.ExecuteNonQuery();

                    strCommand = StringTable.Get(3192);
                    dbCommand.CommandText = strCommand;
                    dbCommand.ExecuteNonQuery();

                    strCommand = StringTable.Get(3554);
                    dbCommand.CommandText = strCommand;
                    intResult = dbCommand.ExecuteNonQuery();

                    strCommand = StringTable.Get(3627);
                    dbCommand.CommandText = strCommand;
                    intResult = dbCommand.ExecuteNonQuery();

                    strCommand = StringTable.Get(4175);
                    dbCommand.CommandText = strCommand;
                    dbCommand.ExecuteNonQuery();

                    strCommand = StringTable.Get(4252);
                    dbCommand.CommandText = strCommand;
                    intResult = dbCommand.ExecuteNonQuery();

                    strCommand = StringTable.Get(4850);
                    dbCommand.CommandText = strCommand;
                    intResult = dbCommand.ExecuteNonQuery();

                    strCommand = StringTable.Get(7114);
                    dbCommand.CommandText = strCommand;
                    dbCommand.ExecuteNonQuery();

                    strCommand = StringTable.Get(9380);
                    dbCommand.CommandText = strCommand;
                    intResult = dbCommand.ExecuteNonQuery();

                    strCommand = StringTable.Get(11646);
                    dbCommand.CommandText = strCommand;
                    dbCommand.ExecuteNonQuery();

                    strCommand = StringTable.Get(13912);
                    dbCommand.CommandText = strCommand;
                    intResult = dbCommand.ExecuteNonQuery();

                    strCommand = StringTable.Get(16178);
                    dbCommand.CommandText = strCommand;
                    intResult = dbCommand.ExecuteNonQuery();

                    strCommand = StringTable.Get(16249);
                    dbCommand.CommandText = strCommand;
                    dbCommand.ExecuteNonQuery();
                }
                result = true;
            } catch (SQLiteException) {
                result = false;
            }

            return result;
        }

        private bool OpenDatabase() {
            var result = false;
            try {
                // The connection string is set on every call, before the state check.
                database.ConnectionString = StringTable.Get(16877);
                if (database.State == ConnectionState.Closed) {
                    database.Open();
                }

                // A missing first table is taken as a new database and the whole schema is built;
                // the result then comes from CreateDatabaseSchema alone.
                result = TableExists(StringTable.Get(17033), database);
                if (!result) {
                    result = CreateDatabaseSchema(database);
                } else {
                    // With the first table present, the other five are checked in order and the
                    // chain stops at the first one missing, leaving result false.
                    if (result) result = TableExists(StringTable.Get(17048), database);
                    if (result) result = TableExists(StringTable.Get(17089), database);
                    if (result) result = TableExists(StringTable.Get(17114), database);
                    if (result) result = TableExists(StringTable.Get(17141), database);
                    if (result) result = TableExists(StringTable.Get(17172), database);
                }
            } catch (Exception) {
                // Any exception here, from opening, checking tables or building the schema, ends
                // in this message box instead of reaching the caller.
                MessageBox.Show(StringTable.Get(17197), StringTable.Get(545), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return result;
        }

        private bool TableExists(string sTableName, SQLiteConnection sqlCon) {
            using (var sqlCmd = new SQLiteCommand()) {
                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.Connection = sqlCon;
                sqlCmd.CommandText = StringTable.Get(17345);

                // The table name is bound as a parameter, not pasted into the query text.
                sqlCmd.Parameters.AddWithValue(StringTable.Get(17477), sTableName);

                using (var sqlReader = sqlCmd.ExecuteReader()) {
                    // Only the presence of a row is tested; no column value is read.
                    if (sqlReader.Read()) return true;
                    return false;
                }
            }
        }

        #endregion

        #region Syndicate Events

        private bool InitializeKeys() {
            var success = false;
            // Keys are written only when the block set is complete at exactly eight entries.
            if (Operations.Blocks.Count == 8) {
                SaveKeys();
            }

            // Every path that returns sets isConnected, saves the colours, re-highlights the keys
            // and returns true; exceptions from these calls pass to the caller.
            isConnected = true;
            SaveKeyboardColors();
            SendRioKeys();
            success = true;

            return success;
        }

        private void RunCycle() {
            if (debugLogging) Console.WriteLine(StringTable.Get(17488));
            // With a full set of eight blocks, data is sent only while a drag is in progress.
            if (Operations.Blocks.Count == 8) {
                if (debugLogging) Console.WriteLine(StringTable.Get(17535));

                if (isDragging) {
                    SendKeyBlocks(5, true, false);
                }
            } else {
                if (Operations.Blocks.Count == 0) {
                    // Blocks this thread until the Task.Run task finishes, and only then clears
                    // isBusy.
                    Task.WaitAll(Task.Run(() => SendDefaultKeyBlocksAsync()));
                    isBusy = false;
                } else {
                    if (isConnected) {
                        if (debugLogging) Console.WriteLine(StringTable.Get(17586));
                        updateForGames();
                    } else {
                        if (debugLogging) Console.WriteLine(StringTable.Get(17637));
                        isHidden = false;

                        if (isNewProfile) {
                            // The flag is cleared before the load, so the profile is reloaded once
                            // per time isNewProfile is set, even if the load throws.
                            isNewProfile = false;
                            LoadProfileByName(currentProfile.name);
                        }
                    }
                }
            }
        }

        #endregion

        #region Profile Stuff

        private bool SaveKeys() {
            var mode = 0;
            // Mode is 1 when an entry already exists for the serial and 0 otherwise; the choice is
            // passed to UpdateEntryBlocks.
            if (HasEntry(currentProfile.serial)) {
                mode = 1;
            }

            var result = UpdateEntryBlocks(mode, currentProfile.serial, 65, Operations.Blocks);
            // Keys are marked saved only for a result above 1, while the method returns true for
            // any result above 0: a result of 1 returns true and leaves every saved flag as it
            // was.
            if (result > 1) {
                foreach (var key in PressedKeys.Where(key => !key.saved).ToList()) {
                    key.saved = true;
                }
            }

            return result > 0;
        }

        private bool LoadProfile(int profileID) {
            var success = false;
            // Loads only while isProfileLoaded is false; later calls return false without touching
            // anything until that flag is cleared.
            if (!isProfileLoaded) {
                keyboardColors.Clear();
                keyboardColors = LoadKeyboardColors(profileID);
                // Colours are loaded and applied first, then colour slots, key blocks and macro
                // lists; clearPending is reset just before the macro events load.
                ApplyKeyColors();
                LoadColourSlots(profileID);
                LoadKeyBlocks(profileID);
                LoadMacroLists(profileID);
                clearPending = false;
                LoadMacroEvents(profileID);
                isProfileLoaded = true;
                success = true;
            }

            return success;
        }

        #endregion

        #region Keys Table Data

        /// <summary>
        /// Loads slots 0 to 4 and adds only the non-empty ones, so a group's index can differ from
        /// its slot number: with only slots 0 and 2 filled, slot 2 ends up at index 1.
        /// </summary>
        private void LoadColourSlots(int profileID) {
            Operations.KeyBlockGroups.Clear();

            var blocks = LoadColourSlotFrames(profileID, 0);
            if (blocks.Count > 0) {
                Operations.KeyBlockGroups.Add(blocks);
            }

            blocks = LoadColourSlotFrames(profileID, 1);
            if (blocks.Count > 0) {
                Operations.KeyBlockGroups.Add(blocks);
            }

            blocks = LoadColourSlotFrames(profileID, 2);
            if (blocks.Count > 0) {
                Operations.KeyBlockGroups.Add(blocks);
            }

            blocks = LoadColourSlotFrames(profileID, 3);
            if (blocks.Count > 0) {
                Operations.KeyBlockGroups.Add(blocks);
            }

            blocks = LoadColourSlotFrames(profileID, 4);
            if (blocks.Count > 0) {
                Operations.KeyBlockGroups.Add(blocks);
            }
        }

        private void LoadKeyBlocks(int profileID) {
            // Cleared first, so unless the database returns exactly eight blocks,
            // Operations.Blocks stays empty, the count that RunCycle handles by sending default
            // blocks.
            Operations.Blocks.Clear();

            var blocks = LoadEntryBlocks(profileID);
            if (blocks.Count == 8) {
                Operations.Blocks = blocks;
                // Unsaved keys are taken before PressedKeys is replaced; with 3 unsaved keys and
                // 10 keys from GetAllKeys, the list ends with 13 entries, the first 10 marked
                // saved. Keys found in both lists are not merged.
                extraKeys = PressedKeys.Where(key => !key.saved).ToList();
                PressedKeys = Operations.GetAllKeys();

                foreach (var key in PressedKeys) {
                    key.saved = true;
                }

                if (extraKeys.Count > 0) {
                    PressedKeys.AddRange(extraKeys);
                }

                SendRioKeys();
            }
        }

        private void SendRioKeys() {
            if (PressedKeys.Count > 0) {
                foreach (var key in PressedKeys) {
                    // Keys without a RIOKey are skipped; the others highlight the buttons whose
                    // tag matches their block position as text.
                    if (key.RIOKey != null) {
                        HighlightButtonsByTag(key.RIOKey.keyBlockPos.ToString());
                    }
                }
            }
        }

        private pressKey FindKeyById(int blockPosition) {
            var filter = new KeyBlockFilter { BlockPosition = blockPosition };
            // List.Find returns the first key whose block position matches, or null when none
            // does.
            return PressedKeys.Find(filter.MatchesKeyBlockPosition);
        }

        private pressKey FindKeyByName(string winKeyName) {
            var filter = new KeyNameFilter { WinKeyName = winKeyName };
            // Same as FindKeyById but matched on the Windows key name; null when no key matches.
            return PressedKeys.Find(filter.MatchesWinKeyName);
        }

        #endregion
    }
}
