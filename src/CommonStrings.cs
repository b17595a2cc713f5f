namespace Nordeza
{
    /// <summary>
    /// Constants shared by Operations and frmMain.
    /// </summary>
    internal static class CommonStrings
    {
        // Directions of a recorded macro key (pressMacroKey.direction); the same text as StringTable 30250 / 30290.
        internal const string arrUp = "Up";
        internal const string arrDown = "Down";

        // Operations.IntToHex: two digits at least, so that IntToHex(high) + IntToHex(low) reads back as one number.
        internal const string hex = "X2";

        // The keyboard: vendor id, product id (as Windows writes them in "VID_0C45&PID_652F"; TryOpenDevice compares
        // them lower-cased) and the part of the HID device path of its command interface (StringTable 30360, 30369,
        // 30378), which frmMain also hands to Operations.DevicePath.
        internal const string VendorId = "0C45";
        internal const string ProductId = "652F";
        internal const string DeviceInterface = "mi_01";

        internal const string DeviceName = "Nordeza Keyboard";
        internal const string Error = "Error";
        internal const string FailedToCreateDatabaseMessage = "The Nordeza database could not be created. The program will close now.";
        internal const string GameModeTooltip = "Game mode: the Windows key is locked while you play.";

        // AutoUpdater: the title of its dialogs and the update file it reads.
        internal const string UpdaterTitle = "Nordeza";
        internal const string UpdateFileUrl = "https://www.nordeza.com/update/nordeza.xml";
    }
}
