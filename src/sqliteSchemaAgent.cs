namespace Nordeza
{
    /// <summary>
    /// SQL of the data code in frmMain.MacroDatabase.cs, on the one schema that StringTable creates (CreateDatabaseSchema):
    ///   PROFILE        the profiles (SERIAL is the profile's id, kept equal to its rowid by a trigger)
    ///   rioMacroList   the recorded macros: profileID, macroIndex, macroName, data ... data3, macroList (JSON)
    ///   KEY            the per-key colour frames: PROFILE_ID, SLOT (0 ... 4), FRAME0 ... FRAME7
    ///   profiles       the eight key blocks of a profile: fwId (= SERIAL), profId, macro0 ... macro7
    ///   keyboard       the seven swatch colours of a profile: fwId (= SERIAL), profId, r0, g0, b0 ... b6
    ///   MACRO_ADVANCED the launch keys (sound, program, file, folder)
    /// Columns that frmMain.MacroDatabase.cs reads under other names are selected with aliases (agentConstants).
    /// </summary>
    internal static class sqliteSchemaAgent
    {
        #region Profiles

        internal const string sqlCheckProfileName =
            "SELECT [SERIAL] AS profileID, [PROFILE_NAME] AS profileName, [DESCRIPTION] AS profileDescription " +
            "FROM [PROFILE] WHERE UPPER([PROFILE_NAME]) = @profileName";

        // @profileID is the profile's serial (0 for a new one): the PROFILE_SERIAL trigger sets SERIAL to the new
        // rowid, which is what SaveProfile returns (LastInsertRowId).
        internal const string sqlInsertProfile =
            "INSERT INTO [PROFILE] ([PROFILE_NAME], [DESCRIPTION], [SERIAL]) " +
            "VALUES (@profileName, @profileDescription, @profileID)";

        internal const string sqlUpdateProfile =
            "UPDATE [PROFILE] SET [PROFILE_NAME] = @profileName, [DESCRIPTION] = @profileDescription " +
            "WHERE [SERIAL] = @profileID";

        // The PROFILE_DELETE trigger removes the profile's key blocks, colours, frames, macros and launch keys.
        internal const string sqlDeleteProfileByProfileID =
            "DELETE FROM [PROFILE] WHERE [SERIAL] = @profileID";

        internal const string sqlDeleteProfileByProfileName =
            "DELETE FROM [PROFILE] WHERE UPPER([PROFILE_NAME]) = @profileName";

        #endregion

        #region Macros

        internal const string sqlGetMacroByProfileID =
            "SELECT [profileID] AS " + agentConstants.storageProfileID +
            ", [macroIndex] AS " + agentConstants.storageMacroIndex +
            ", [macroName] AS profileName" +
            ", [data] AS " + agentConstants.storageData +
            ", [data2] AS " + agentConstants.storageData2 +
            ", [data3] AS " + agentConstants.storageData3 +
            ", [macroList] AS " + agentConstants.storageMacroData +
            " FROM [rioMacroList] WHERE [profileID] = @profileID ORDER BY [macroIndex]";

        internal const string sqlGetMacroDataByMacroIndex =
            "SELECT [data] AS " + agentConstants.storageData +
            ", [data2] AS " + agentConstants.storageData2 +
            ", [data3] AS " + agentConstants.storageData3 +
            " FROM [rioMacroList] WHERE [profileID] = @profileID AND [macroIndex] = @macroIndex";

        // @profileName is the macro's name; @serial (the report size SaveMacro passes) is not stored.
        internal const string sqlInsertMacroByMacroIndex =
            "INSERT INTO [rioMacroList] ([profileID], [macroIndex], [macroName], [data], [data2], [data3], [macroList]) " +
            "VALUES (@profileID, @macroIndex, @profileName, @data, @data2, @data3, @macroList)";

        internal const string sqlUpdateMacroByMacroIndex =
            "UPDATE [rioMacroList] SET [macroName] = @profileName, [data] = @data, [data2] = @data2, [data3] = @data3, " +
            "[macroList] = @macroList WHERE [profileID] = @profileID AND [macroIndex] = @macroIndex";

        internal const string sqlDeleteMacroByMacroIndex =
            "DELETE FROM [rioMacroList] WHERE [profileID] = @profileID AND [macroIndex] = @macroIndex";

        internal const string sqlDeleteMacroByProfileID =
            "DELETE FROM [rioMacroList] WHERE [profileID] = @profileID";

        // For FindFreeSlot (frmMain.ProfileDatabase.cs), which reads "SERIAL": the macro slots a profile already uses.
        internal const string sqlGetMacroIndexesByProfileID =
            "SELECT [macroIndex] AS SERIAL FROM [rioMacroList] WHERE [profileID] = @profileID ORDER BY [macroIndex] ASC";

        #endregion

        #region Per-key colour frames (slot 0 ... 4, eight frames each)

        // Read by MacroExists and LoadColourSlotFrames (@macroIndex is the slot).
        internal const string sqlGetMacroByMacroIndexAndProfileID =
            "SELECT [PROFILE_ID] AS " + agentConstants.storageProfileID +
            ", [SLOT] AS " + agentConstants.storageMacroIndex +
            ", [FRAME0] AS " + agentConstants.storageData +
            ", [FRAME1] AS " + agentConstants.storageData2 +
            ", [FRAME2] AS " + agentConstants.storageData3 +
            ", [FRAME3] AS " + agentConstants.storageData4 +
            ", [FRAME4] AS " + agentConstants.storageData5 +
            ", [FRAME5] AS " + agentConstants.storageData6 +
            ", [FRAME6] AS " + agentConstants.storageData7 +
            ", [FRAME7] AS " + agentConstants.storageData8 +
            " FROM [KEY] WHERE [PROFILE_ID] = @profileID AND [SLOT] = @macroIndex";

        // For SaveColourSlotFrames (frmMain.KeyBlockDatabase.cs), mode 0 and mode 1: @fwId = profile serial, @outputMode = slot.
        internal const string sqlInsertKeyFrames =
            "REPLACE INTO [KEY] ([PROFILE_ID], [SLOT], [FRAME0], [FRAME1], [FRAME2], [FRAME3], [FRAME4], [FRAME5], [FRAME6], [FRAME7]) " +
            "VALUES (@fwId, @outputMode, @macro0, @macro1, @macro2, @macro3, @macro4, @macro5, @macro6, @macro7)";

        internal const string sqlUpdateKeyFrames =
            "UPDATE [KEY] SET [FRAME0] = @macro0, [FRAME1] = @macro1, [FRAME2] = @macro2, [FRAME3] = @macro3, " +
            "[FRAME4] = @macro4, [FRAME5] = @macro5, [FRAME6] = @macro6, [FRAME7] = @macro7 " +
            "WHERE [PROFILE_ID] = @fwId AND [SLOT] = @outputMode";

        #endregion

        #region Key blocks and swatch colours

        // For UpdateEntryBlocks (frmMain.KeyBlockDatabase.cs), mode 0 and mode 1; read back by LoadEntryBlocks/HasEntry.
        internal const string sqlInsertKeyBlocks =
            "REPLACE INTO [profiles] ([fwId], [profId], [macro0], [macro1], [macro2], [macro3], [macro4], [macro5], [macro6], [macro7]) " +
            "VALUES (@fwId, @profId, @macro0, @macro1, @macro2, @macro3, @macro4, @macro5, @macro6, @macro7)";

        internal const string sqlUpdateKeyBlocks =
            "UPDATE [profiles] SET [profId] = @profId, [macro0] = @macro0, [macro1] = @macro1, [macro2] = @macro2, " +
            "[macro3] = @macro3, [macro4] = @macro4, [macro5] = @macro5, [macro6] = @macro6, [macro7] = @macro7 " +
            "WHERE [fwId] = @fwId";

        // For writeKeyboardColors, mode 0 and mode 1 (@r0 ... @b6 = colours[0] ... colours[6]); read back by
        // LoadKeyboardColors/HasKeyboardColors.
        internal const string sqlInsertKeyboardColors =
            "REPLACE INTO [keyboard] ([fwId], [r0], [g0], [b0], [r1], [g1], [b1], [r2], [g2], [b2], [r3], [g3], [b3], " +
            "[r4], [g4], [b4], [r5], [g5], [b5], [r6], [g6], [b6]) " +
            "VALUES (@fwId, @r0, @g0, @b0, @r1, @g1, @b1, @r2, @g2, @b2, @r3, @g3, @b3, " +
            "@r4, @g4, @b4, @r5, @g5, @b5, @r6, @g6, @b6)";

        internal const string sqlUpdateKeyboardColors =
            "UPDATE [keyboard] SET [r0] = @r0, [g0] = @g0, [b0] = @b0, [r1] = @r1, [g1] = @g1, [b1] = @b1, " +
            "[r2] = @r2, [g2] = @g2, [b2] = @b2, [r3] = @r3, [g3] = @g3, [b3] = @b3, [r4] = @r4, [g4] = @g4, [b4] = @b4, " +
            "[r5] = @r5, [g5] = @g5, [b5] = @b5, [r6] = @r6, [g6] = @g6, [b6] = @b6 WHERE [fwId] = @fwId";

        #endregion
    }
}
