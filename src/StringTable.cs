using System.Collections.Generic;
using System.Windows.Forms;

namespace Nordeza
{
    /// <summary>
    /// The program's string table, looked up by id (Get; GetString is the same lookup).
    /// Names of Windows keys (keyCodeTable.winKeyName) are compared with KeyEventArgs.KeyCode.ToString(); where the
    /// Keys enum has two names for one value the runtimes differ in the one ToString gives (.NET: "Return", Mono:
    /// "Enter"), so those entries are taken from the enum itself.
    /// </summary>
    internal static class StringTable
    {
        private static readonly Dictionary<int, string> strings = new Dictionary<int, string>
        {
            // System, event log, messages
            { 337, "SELECT Name FROM Win32_Process WHERE ProcessId = " },
            { 491, "Name" },
            { 500, "Nordeza will close now" },
            { 545, "Nordeza" },
            { 560, "Application" },
            { 583, "General" },

            // Database schema (CreateDatabaseSchema runs 598 ... 16249 in this order)
            { 598, "DROP TABLE IF EXISTS [PROFILE]" },
            { 659, "CREATE TABLE [PROFILE] ([ID] INTEGER PRIMARY KEY AUTOINCREMENT, [PROFILE_NAME] TEXT DEFAULT '', " +
                "[DESCRIPTION] TEXT DEFAULT '', [SERIAL] INTEGER DEFAULT 0, [KEYBOARD_ID] INTEGER, " +
                "[ACTIVE] BOOLEAN NOT NULL DEFAULT 1, [STATUS] BOOLEAN NOT NULL DEFAULT 1, [IS_LINKED] INTEGER NOT NULL DEFAULT 0, " +
                "[LINKED_PROGRAM] TEXT DEFAULT '', [GAME_MODE_ENABLED] INTEGER NOT NULL DEFAULT 1, " +
                "[START_MENU_ENABLED] INTEGER NOT NULL DEFAULT 1)" },
            { 1237, "CREATE INDEX [IX_PROFILE_SERIAL] ON [PROFILE] ([SERIAL])" },
            { 1395, "DROP TABLE IF EXISTS [MACRO_ADVANCED]" },
            { 1482, "CREATE TABLE [MACRO_ADVANCED] ([ID] INTEGER PRIMARY KEY AUTOINCREMENT, [PROFILE_ID] INTEGER NOT NULL, " +
                "[MACRO_TYPE] INTEGER NOT NULL DEFAULT 0, [KEY_EVENT] TEXT, [SELECTED] BOOLEAN NOT NULL DEFAULT 0, " +
                "[EXE_FILE_NAME] TEXT DEFAULT '')" },
            { 1914, "DROP TABLE IF EXISTS [KEY]" },
            { 1985, "CREATE TABLE [KEY] ([PROFILE_ID] INTEGER NOT NULL, [SLOT] INTEGER NOT NULL, [FRAME0] BLOB, [FRAME1] BLOB, " +
                "[FRAME2] BLOB, [FRAME3] BLOB, [FRAME4] BLOB, [FRAME5] BLOB, [FRAME6] BLOB, [FRAME7] BLOB, " +
                "PRIMARY KEY ([PROFILE_ID], [SLOT]))" },
            { 3119, "DROP TABLE IF EXISTS [profiles]" },
            { 3192, "CREATE TABLE [profiles] ([fwId] INTEGER PRIMARY KEY, [profId] INTEGER NOT NULL DEFAULT 65, [macro0] BLOB, " +
                "[macro1] BLOB, [macro2] BLOB, [macro3] BLOB, [macro4] BLOB, [macro5] BLOB, [macro6] BLOB, [macro7] BLOB)" },
            { 3554, "DROP TABLE IF EXISTS [keyboard]" },
            { 3627, "CREATE TABLE [keyboard] ([fwId] INTEGER PRIMARY KEY, [profId] INTEGER NOT NULL DEFAULT 0, " +
                "[r0] INTEGER NOT NULL DEFAULT 0, [g0] INTEGER NOT NULL DEFAULT 0, [b0] INTEGER NOT NULL DEFAULT 0, " +
                "[r1] INTEGER NOT NULL DEFAULT 0, [g1] INTEGER NOT NULL DEFAULT 0, [b1] INTEGER NOT NULL DEFAULT 0, " +
                "[r2] INTEGER NOT NULL DEFAULT 0, [g2] INTEGER NOT NULL DEFAULT 0, [b2] INTEGER NOT NULL DEFAULT 0, " +
                "[r3] INTEGER NOT NULL DEFAULT 0, [g3] INTEGER NOT NULL DEFAULT 0, [b3] INTEGER NOT NULL DEFAULT 0, " +
                "[r4] INTEGER NOT NULL DEFAULT 0, [g4] INTEGER NOT NULL DEFAULT 0, [b4] INTEGER NOT NULL DEFAULT 0, " +
                "[r5] INTEGER NOT NULL DEFAULT 0, [g5] INTEGER NOT NULL DEFAULT 0, [b5] INTEGER NOT NULL DEFAULT 0, " +
                "[r6] INTEGER NOT NULL DEFAULT 0, [g6] INTEGER NOT NULL DEFAULT 0, [b6] INTEGER NOT NULL DEFAULT 0)" },
            { 4175, "DROP TABLE IF EXISTS [rioMacroList]" },
            { 4252, "CREATE TABLE [rioMacroList] ([profileID] INTEGER NOT NULL, [macroIndex] INTEGER NOT NULL, [macroName] TEXT, " +
                "[data] BLOB, [data2] BLOB, [data3] BLOB, [macroList] TEXT, PRIMARY KEY ([profileID], [macroIndex]))" },
            { 4850, "CREATE INDEX [IX_PROFILE_NAME] ON [PROFILE] (UPPER([PROFILE_NAME]))" },
            { 7114, "CREATE INDEX [IX_MACRO_ADVANCED_KEY] ON [MACRO_ADVANCED] ([PROFILE_ID], [KEY_EVENT])" },
            // A profile's SERIAL is its rowid: SaveProfile returns last_insert_rowid and GetProfileById looks it up as
            // SERIAL, whatever serial the insert carried (0 for a new profile); an update cannot change it either.
            { 9380, "CREATE TRIGGER [PROFILE_SERIAL_KEEP] AFTER UPDATE OF [SERIAL] ON [PROFILE] WHEN NEW.[SERIAL] IS NOT NEW.[ID] " +
                "BEGIN UPDATE [PROFILE] SET [SERIAL] = NEW.[ID] WHERE [ID] = NEW.[ID]; END" },
            { 11646, "CREATE TRIGGER [PROFILE_SERIAL] AFTER INSERT ON [PROFILE] " +
                "BEGIN UPDATE [PROFILE] SET [SERIAL] = NEW.[ID] WHERE [ID] = NEW.[ID]; END" },
            { 13912, "DROP TRIGGER IF EXISTS [PROFILE_DELETE]" },
            { 16178, "CREATE TRIGGER [PROFILE_DELETE] AFTER DELETE ON [PROFILE] " +
                "BEGIN DELETE FROM [MACRO_ADVANCED] WHERE [PROFILE_ID] = OLD.[SERIAL]; " +
                "DELETE FROM [KEY] WHERE [PROFILE_ID] = OLD.[SERIAL]; DELETE FROM [profiles] WHERE [fwId] = OLD.[SERIAL]; " +
                "DELETE FROM [keyboard] WHERE [fwId] = OLD.[SERIAL]; DELETE FROM [rioMacroList] WHERE [profileID] = OLD.[SERIAL]; END" },
            { 16249, "PRAGMA user_version = 1" },

            // Opening the database: connection, the six tables, the table-exists query
            { 16877, "data source=nordeza.sqlite;Version=3" },
            { 17033, "PROFILE" },
            { 17048, "MACRO_ADVANCED" },
            { 17089, "KEY" },
            { 17114, "profiles" },
            { 17141, "keyboard" },
            { 17172, "rioMacroList" },
            { 17197, "The Nordeza database could not be opened. Please restart the program." },
            { 17345, "SELECT name FROM sqlite_master WHERE type='table' AND name=@name" },
            { 17477, "@name" },
            { 17488, "RunCycle: checking keys" },
            { 17535, "Key blocks ready: syncing" },
            { 17586, "Connected: game mode sync" },
            { 17637, "Not connected: reloading the profile" },

            // Macro events grid, key directions
            { 30250, "Up" },
            { 30255, "Delay: " },
            { 30279, " sec." },
            { 30290, "Down" },
            { 30299, "Key " },
            { 30308, "\u2193" },
            { 30311, "\u2191" },

            // The keyboard: vendor id, product id, device path part (TryOpenDevice; = CommonStrings.VendorId ...)
            { 30360, "0C45" },
            { 30369, "652F" },
            { 30378, "mi_01" },

            // Key buttons, assignment modes
            { 31116, Keys.Capital.ToString() },
            { 31159, "Single" },
            { 31172, "0" },
            { 31175, "84" },
            { 31180, "91" },
            { 31185, "90" },
            { 31190, "96" },
            { 31195, "Key to be changed: 'Left Arrow'." },
            { 31260, "Left" },
            { 31281, "Key to be changed: 'Up Arrow'." },
            { 31342, "Up" },
            { 31359, "Key to be changed: 'Down Arrow'." },
            { 31424, "Down" },
            { 31445, "Key to be changed: 'Right Arrow'." },
            { 31512, "Right" },
            { 31535, "Key to be changed: 'Left Control'." },
            { 31604, "ControlKey" },
            { 31627, "Key to be changed: '" },
            { 31668, "'." },
            { 31673, "Macro" },
            { 31684, "Combine" },
            { 31699, "Basic" },
            { 31710, "Advanced" },
            { 31727, "Key: none" },
            { 31746, "The macro was deleted successfully" },
            { 31815, "Syncfusion.Windows.Forms.ButtonAdv" },
            { 31884, "Key colour data applied." },
            { 31933, "No enum member has a description which matches the given value." },

            // Macros, launch keys
            { 32060, "Please enter how many times the macro should be looped!" },
            { 32171, "Macro Name" },
            { 32192, "Please enter a name for the macro first" },
            { 32271, "New Macro" },
            { 32290, "All 35 macro slots are in use. Please delete a macro first." },
            { 32450, "The macro was saved." },
            { 32491, "The macro could not be stored. Try again!" },
            { 32574, "Unable to save changes!" },
            { 32621, "Macro " },
            { 32634, "Please choose a key before ticking a launch option!" },
            { 32737, "Are you sure you want to delete the macro?" },
            { 32822, "WAV files (*.wav)|*.wav" },
            { 32869, "Programs (*.exe)|*.exe" },
            { 32914, "All files|*.*" },
            { 32941, "Please select the key you want to reset" },
            { 33020, "" },
            { 33048, "Default" },
            { 33537, "/" },
            { 33696, "Auto-switching of linked profiles is on." },
            { 33777, "Auto-switching of linked profiles is off." },

            // Letters, digits, function keys (display name and Windows key name alike)
            { 34115, "X" },
            { 34933, "B" },
            { 34951, "G" },
            { 34969, "R" },
            { 36369, "5" },
            { 36401, "F1" },
            { 36471, "F2" },
            { 36533, "F3" },
            { 36584, "F4" },
            { 36613, "3" },
            { 36638, "F5" },
            { 36667, "2" },
            { 36692, "F6" },
            { 36721, "1" },
            { 36746, "F7" },
            { 36775, "6" },
            { 36800, "F8" },
            { 36851, "F9" },
            { 36880, "4" },
            { 36907, "F10" },
            { 36971, "F11" },
            { 37037, "F12" },
            { 37068, "9" },
            { 37150, "8" },
            { 37230, "7" },
            { 37414, "Home" },
            { 37733, "End" },
            { 38259, "`" },
            { 38351, "." },
            { 38402, "," },
            { 38445, "M" },
            { 38488, "N" },
            { 38571, "V" },
            { 38614, "C" },
            { 38692, "Z" },
            { 38848, "=" },
            { 38920, "Back" },
            { 38949, "L" },
            { 39005, "K" },
            { 39056, "J" },
            { 39109, "H" },
            { 39230, "Q" },
            { 39253, "F" },
            { 39276, "W" },
            { 39299, "D" },
            { 39322, "E" },
            { 39345, "S" },
            { 39383, "A" },
            { 39406, "T" },
            { 39428, "Tab" },
            { 39455, "Y" },
            { 39519, "U" },
            { 39583, "I" },
            { 39606, "P" },
            { 39629, "O" },

            // Start-up, profile switching
            { 44900, "Auto-switching to profile: " },
            { 44955, "Nordeza is already running! Only one copy of it can be opened." },
            { 45080, "Version " },

            // PopulateKeyCodeTable: display names (HID usage names) and Windows key names (Keys)
            { 45917, "Reserved" },
            { 45934, "ErrorRollOver" },
            { 45961, "POST Fail" },
            { 45980, "ErrorUndefined" },
            { 46009, "D1" },
            { 46014, "D2" },
            { 46019, "D3" },
            { 46024, "D4" },
            { 46029, "D5" },
            { 46034, "D6" },
            { 46039, "D7" },
            { 46044, "D8" },
            { 46049, "D9" },
            { 46054, "D0" },
            { 46059, Keys.Return.ToString() },
            { 46072, "Escape" },
            { 46085, "Backspace" },
            { 46104, "Space" },
            { 46115, "-" },
            { 46118, "OemMinus" },
            { 46135, "Oemplus" },
            { 46150, "[" },
            { 46153, Keys.OemOpenBrackets.ToString() },
            { 46184, "]" },
            { 46187, Keys.OemCloseBrackets.ToString() },
            { 46196, "\\" },
            { 46199, Keys.OemPipe.ToString() },
            { 46208, "Non-US #" },
            { 46225, ";" },
            { 46228, Keys.OemSemicolon.ToString() },
            { 46237, "'" },
            { 46240, Keys.OemQuotes.ToString() },
            { 46249, Keys.Oemtilde.ToString() },
            { 46266, "Oemcomma" },
            { 46283, "OemPeriod" },
            { 46302, Keys.OemQuestion.ToString() },
            { 46325, "CapsLock" },
            { 46342, Keys.PrintScreen.ToString() },
            { 46365, "ScrollLock" },
            { 46386, "Scroll" },
            { 46399, "Break" },
            { 46410, "Pause" },
            { 46421, "Insert" },
            { 46434, Keys.PageUp.ToString() },
            { 46447, "Delete" },
            { 46460, "PageDown" },
            { 46477, Keys.PageDown.ToString() },
            { 46486, "RightArrow" },
            { 46505, "Right" },
            { 46516, "LeftArrow" },
            { 46533, "Left" },
            { 46542, "DownArrow" },
            { 46561, "UpArrow" },
            { 46576, "NumLock" },
            { 46591, "Keypad/" },
            { 46606, "Divide" },
            { 46619, "Keypad*" },
            { 46634, "Multiply" },
            { 46651, "Keypad-" },
            { 46666, "Subtract" },
            { 46683, "Keypad+" },
            { 46698, "Add" },
            { 46705, "KeypadEnter" },
            { 46728, "Keypad1End" },
            { 46749, "Keypad2Down" },
            { 46772, "Keypad3PageDn" },
            { 46799, "Keypad4Left" },
            { 46822, "Keypad5" },
            { 46837, "Clear" },
            { 46848, "Keypad6Right" },
            { 46873, "Keypad7Home" },
            { 46896, "Keypad8Up" },
            { 46915, "Keypad9PageUp" },
            { 46942, "Keypad0Insert" },
            { 46969, "KeypadDelete" },
            { 46994, "Non-US\\" },
            { 47009, "App" },
            { 47016, "Apps" },
            { 47025, "KeyboardPower" },
            { 47052, "Keypad=" },
            { 47067, "F13" },
            { 47074, "F14" },
            { 47081, "F15" },
            { 47088, "F16" },
            { 47095, "F17" },
            { 47102, "F18" },
            { 47109, "F19" },
            { 47116, "F20" },
            { 47123, "F21" },
            { 47130, "F22" },
            { 47137, "F23" },
            { 47144, "F24" },
            { 47151, "KeypadComma(BR)" },
            { 47182, "Ro/Underscore" },
            { 47209, "Kana/Hiragana" },
            { 47236, "Yen/Back Slash" },
            { 47265, "Henkan/Conversion" },
            { 47300, "Muhenkan/Nonconvert" },
            { 47339, "Hangul/Eng (LANG1)" },
            { 47376, "Hanja/Eisuu (LANG2)" },
            { 47415, "LeftControl" },
            { 47438, "LeftShift" },
            { 47457, "ShiftKey" },
            { 47476, "LeftAlt" },
            { 47491, "Menu" },
            { 47502, "LeftGUI" },
            { 47517, "LWin" },
            { 47526, "RightControl" },
            { 47551, "ControlKey" },
            { 47574, "RightShift" },
            { 47595, "ShiftKey" },
            { 47614, "RightAlt" },
            { 47631, "Menu" },
            { 47642, "RightGUI" },
            { 47659, "SystemPower" },
            { 47682, "SystemSleep" },
            { 47705, "SystemWake" },
            { 47726, "ScanNextTrack" },
            { 47753, "ScanPreviousTrack" },
            { 47788, "Stop" },
            { 47797, "Play" },
            { 47806, "Mute" },
            { 47815, "VolumeUp" },
            { 47832, "VolumeDown" },
            { 47853, "MediaSelect" },
            { 47876, "Mail" },
            { 47885, "Calculator" },
            { 47906, "MyComputer" },
            { 47927, "WWWSearch" },
            { 47946, "WWWHome" },
            { 47961, "WWWBack" },
            { 47976, "WWWForward" },
            { 47997, "WWWStop" },
            { 48012, "WWWRefresh" },
            { 48033, "WWWFavorites" },
            { 48058, "Light Off" },
            { 48077, "Light +" },
            { 48092, "Light On" },
            { 48109, "Dimmer" },
            { 48122, "MacroKey" },
            { 48139, "Profile Key" },
            { 48162, "Effect Speed" },
            { 48187, "Speed Down" },
            { 48208, "Launch App" },
            { 48229, "Mouse Left" },
            { 48250, "Mouse Right" },
            { 48273, "Mouse Middle" },
            { 48298, "Mouse X1" },
            { 48315, "Mouse X2" },

            // Tooltip, debug output
            { 51170, "This tooltip cannot be shown as a balloon (IsBalloon)." },
            { 51279, "Arial Unicode MS" },
            { 51312, "Saving slot " },
            { 51337, "Per-key colour frames sent, slot " },
            { 51404, "Macro report received: " },
        };

        internal static string Get(int id)
        {
            string value;
            if (strings.TryGetValue(id, out value))
            {
                return value;
            }

            throw new KeyNotFoundException("StringTable has no string " + id);
        }

        internal static string GetString(int id)
        {
            return Get(id);
        }
    }
}
