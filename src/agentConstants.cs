namespace Nordeza
{
    /// <summary>
    /// Column names under which the readers in frmMain.MacroDatabase.cs (LoadMacros, LoadMacroData, LoadColourSlotFrames) take
    /// the macro rows and the per-key colour frame rows. sqliteSchemaAgent selects under exactly these names.
    /// </summary>
    internal static class agentConstants
    {
        internal const string storageProfileID = "profileID";
        internal const string storageMacroIndex = "macroIndex";
        internal const string storageData = "data";
        internal const string storageData2 = "data2";
        internal const string storageData3 = "data3";
        internal const string storageData4 = "data4";
        internal const string storageData5 = "data5";
        internal const string storageData6 = "data6";
        internal const string storageData7 = "data7";
        internal const string storageData8 = "data8";
        internal const string storageMacroData = "macroList";
    }
}
