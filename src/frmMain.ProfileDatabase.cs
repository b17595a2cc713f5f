namespace Nordeza
{
    using Nordeza.Shared;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SQLite;
    using System.Windows.Forms;

    public partial class frmMain : Form
    {
        #region DAL

        private macroAdvanced GetMacro(int profileID, string keyEvent)
        {
            macroAdvanced macro = new macroAdvanced();

            try
            {
                if (database.State == ConnectionState.Closed)
                {
                    database.Open();
                }

                SQLiteCommand sqlCommand = new SQLiteCommand();
                sqlCommand.Connection = database;
                sqlCommand.CommandText = @"SELECT * FROM MACRO_ADVANCED WHERE PROFILE_ID = @profileID AND KEY_EVENT = @keyEvent";
                sqlCommand.Parameters.Add(new SQLiteParameter("@profileID", profileID));
                sqlCommand.Parameters.Add(new SQLiteParameter("@keyEvent", keyEvent));

                SQLiteDataReader resultReader = sqlCommand.ExecuteReader();
                using (resultReader)
                {
                    if (resultReader.HasRows)
                    {
                        resultReader.Read();
                        macro = new macroAdvanced();
                        macro.profileID = int.Parse(resultReader["PROFILE_ID"].ToString());
                        macro.macroType = (macroType)int.Parse(resultReader["MACRO_TYPE"].ToString());
                        macro.keyEvent = resultReader["KEY_EVENT"].ToString();
                        macro.selected = (bool)resultReader["SELECTED"];
                        macro.exeFileName = resultReader["EXE_FILE_NAME"].ToString();
                    }

                    resultReader.Close();
                }
            }
            catch (Exception ex)
            {
                throw;
            }

            return macro;
        }

        private List<macroAdvanced> GetMacrosByProfile(int profileID)
        {
            List<macroAdvanced> _macros = new List<macroAdvanced>();

            try
            {
                if (database.State == ConnectionState.Closed)
                {
                    database.Open();
                }

                SQLiteCommand sqlCommand = new SQLiteCommand();
                sqlCommand.Connection = database;
                sqlCommand.CommandText = @"SELECT * FROM MACRO_ADVANCED WHERE PROFILE_ID = @profileID";
                sqlCommand.Parameters.Add(new SQLiteParameter("@profileID", profileID));

                SQLiteDataReader resultReader = sqlCommand.ExecuteReader();
                using (resultReader)
                {
                    if (resultReader.HasRows)
                    {
                        while (resultReader.Read())
                        {
                            macroAdvanced macro = new macroAdvanced();
                            macro.profileID = int.Parse(resultReader["PROFILE_ID"].ToString());
                            macro.macroType = (macroType)int.Parse(resultReader["MACRO_TYPE"].ToString());
                            macro.keyEvent = resultReader["KEY_EVENT"].ToString();
                            macro.selected = (bool)resultReader["SELECTED"];
                            macro.exeFileName = resultReader["EXE_FILE_NAME"].ToString();

                            _macros.Add(macro);
                        }
                    }

                    resultReader.Close();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            return _macros;
        }

        private int SaveMacro(bool isNew, macroAdvanced macroAdvanced)
        {
            if (database.State == ConnectionState.Closed)
            {
                database.Open();
            }

            SQLiteCommand sqlCommand = new SQLiteCommand();
            sqlCommand.Connection = database;
            int lastMacroID = -1;
            if (isNew)
            {
                sqlCommand.CommandText = @"INSERT INTO MACRO_ADVANCED (PROFILE_ID, MACRO_TYPE, KEY_EVENT, SELECTED, EXE_FILE_NAME) VALUES (@profileID, @macroType, @keyEvent, @selected, @exeFileName)";
            }
            else
            {
                sqlCommand.CommandText = @"UPDATE MACRO_ADVANCED SET MACRO_TYPE = @macroType, SELECTED = @selected, EXE_FILE_NAME = @exeFileName WHERE PROFILE_ID = @profileID AND KEY_EVENT = @keyEvent;";
            }
            sqlCommand.Parameters.Add(new SQLiteParameter("@profileID", macroAdvanced.profileID));
            sqlCommand.Parameters.Add(new SQLiteParameter("@macroType", macroAdvanced.macroType));
            sqlCommand.Parameters.Add(new SQLiteParameter("@keyEvent", macroAdvanced.keyEvent));
            sqlCommand.Parameters.Add(new SQLiteParameter("@selected", macroAdvanced.selected));
            sqlCommand.Parameters.Add(new SQLiteParameter("@exeFileName", macroAdvanced.exeFileName));

            int rowsAffected = sqlCommand.ExecuteNonQuery();

            if (isNew)
            {
                sqlCommand.CommandText = @"select last_insert_rowid();";
                lastMacroID = Convert.ToInt32(sqlCommand.ExecuteScalar());
            }
            return lastMacroID;
        }

        private bool DeleteMacro(macroAdvanced macroAdvanced)
        {
            int rowsAffected = 0;
            try
            {
                if (database.State == ConnectionState.Closed)
                {
                    database.Open();
                }

                SQLiteCommand sqlCommand = new SQLiteCommand();
                sqlCommand.Connection = database;
                sqlCommand.CommandText = @"DELETE FROM MACRO_ADVANCED WHERE PROFILE_ID = @profileID AND KEY_EVENT = @keyEvent";
                sqlCommand.Parameters.Add(new SQLiteParameter("@profileID", macroAdvanced.profileID));
                sqlCommand.Parameters.Add(new SQLiteParameter("@keyEvent", macroAdvanced.keyEvent));

                rowsAffected = sqlCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {

            }
            if (rowsAffected > 0)
            {
                return true;
            }

            return false;
        }

        private bool ProfileNameExists(string profileName)
        {
            bool result = false;
            try
            {
                if (database.State == ConnectionState.Closed)
                {
                    database.Open();
                }

                SQLiteCommand sqlCommand = new SQLiteCommand();
                sqlCommand.Connection = database;
                sqlCommand.CommandText = @"SELECT * FROM PROFILE WHERE UPPER(PROFILE_NAME) = @profileName";
                sqlCommand.Parameters.Add(new SQLiteParameter("@profileName", profileName.ToUpper()));

                SQLiteDataReader resultReader = sqlCommand.ExecuteReader();
                result = resultReader.HasRows;

                resultReader.Close();
            }
            catch (Exception ex)
            {
                throw;
            }

            return result;
        }

        private int FindFreeSlot(int activeKeyboardID)
        {
            int result = -1;
            int currentSerial = -1;
            int lastSerial = -1;
            try
            {
                if (database.State == ConnectionState.Closed)
                {
                    database.Open();
                }

                SQLiteCommand sqlCommand = new SQLiteCommand();
                sqlCommand.Connection = database;
                sqlCommand.CommandText = sqliteSchemaAgent.sqlGetMacroIndexesByProfileID;

                sqlCommand.Parameters.Add(new SQLiteParameter("@profileID", activeKeyboardID));
                SQLiteDataReader resultReader = sqlCommand.ExecuteReader();
                using (resultReader)
                {
                    if (resultReader.HasRows)
                    {
                        while (resultReader.Read())
                        {
                            currentSerial = int.Parse(resultReader["SERIAL"].ToString());

                            if (currentSerial - lastSerial > 1)
                            {
                                return (lastSerial + 1);
                            }
                            else
                            {
                                if (currentSerial != lastSerial)
                                {
                                    lastSerial = currentSerial;
                                }
                            }
                        }

                        if (currentSerial < 34)
                        {
                            result = currentSerial + 1; //No available serial found in the middle, doing normal increment
                        }
                    }
                    else
                    {
                        result = 0;
                    }

                    resultReader.Close();
                }
            }
            catch (Exception ex)
            {

            }

            return result;
        }

        private bool LoadProfiles()
        {
            bool result = false;
            try
            {
                if (profiles == null)
                {
                    profiles = new List<profile>();
                }

                if (database.State == ConnectionState.Closed)
                {
                    database.Open();
                }

                SQLiteCommand sqlCommand = new SQLiteCommand();
                sqlCommand.Connection = database;
                sqlCommand.CommandText = @"SELECT * FROM PROFILE ORDER BY SERIAL ASC";

                SQLiteDataReader resultReader = sqlCommand.ExecuteReader();
                if (resultReader.HasRows)
                {
                    while (resultReader.Read())
                    {
                        profile _profile = new profile();
                        if (resultReader["DESCRIPTION"] != null)
                        {
                            _profile.description = resultReader["DESCRIPTION"].ToString();
                        }
                        _profile.isNew = false;
                        _profile.status = "Inactive";
                        _profile.serial = int.Parse(resultReader["SERIAL"].ToString());
                        _profile.name = resultReader["PROFILE_NAME"].ToString();
                        _profile.isLinked = resultReader["IS_LINKED"].ToString() == "" ? 0 : int.Parse(resultReader["IS_LINKED"].ToString());
                        _profile.linkedProgram = resultReader["LINKED_PROGRAM"].ToString();
                        _profile.gameModeEnabled = resultReader["GAME_MODE_ENABLED"].ToString() == "" ? 1 : int.Parse(resultReader["GAME_MODE_ENABLED"].ToString());
                        _profile.startMenuEnabled = resultReader["START_MENU_ENABLED"].ToString() == "" ? 1 : int.Parse(resultReader["START_MENU_ENABLED"].ToString());
                        profiles.Add(_profile);
                    }
                    result = true;
                }

                resultReader.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to initialize software based on stored configuration. Try rebooting your computer", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return result;
        }

        private profile GetProfileByName(string profileName)
        {
            profile _profile = new profile();
            try
            {
                if (database.State == ConnectionState.Closed)
                {
                    database.Open();
                }

                SQLiteCommand sqlCommand = new SQLiteCommand();
                sqlCommand.Connection = database;
                sqlCommand.CommandText = @"SELECT * FROM PROFILE WHERE UPPER(PROFILE_NAME) = @profileName";
                sqlCommand.Parameters.Add(new SQLiteParameter("@profileName", profileName.ToUpper()));
                SQLiteDataReader resultReader = sqlCommand.ExecuteReader();

                if (resultReader.HasRows)
                {
                    resultReader.Read();
                    _profile.isNew = false;
                    _profile.status = "Inactive";
                    _profile.serial = int.Parse(resultReader["SERIAL"].ToString());
                    _profile.name = resultReader["PROFILE_NAME"].ToString();
                    _profile.description = resultReader["DESCRIPTION"].ToString();
                    _profile.isLinked = int.Parse(resultReader["IS_LINKED"].ToString());
                    _profile.linkedProgram = resultReader["LINKED_PROGRAM"].ToString();
                    _profile.gameModeEnabled = int.Parse(resultReader["GAME_MODE_ENABLED"].ToString());
                    _profile.startMenuEnabled = int.Parse(resultReader["START_MENU_ENABLED"].ToString());
                }

                resultReader.Close();
            }
            catch (Exception ex)
            {

            }

            return _profile;
        }

        private profile GetProfileById(int profileID)
        {
            profile _profile = new profile();
            try
            {

                if (database.State == ConnectionState.Closed)
                {
                    database.Open();
                }

                SQLiteCommand sqlCommand = new SQLiteCommand();
                sqlCommand.Connection = database;
                sqlCommand.CommandText = @"SELECT * FROM PROFILE WHERE SERIAL = @profileID";
                sqlCommand.Parameters.Add(new SQLiteParameter("@profileID", profileID));
                SQLiteDataReader resultReader = sqlCommand.ExecuteReader();

                if (resultReader.HasRows)
                {
                    resultReader.Read();
                    _profile.isNew = false;
                    _profile.status = "Inactive";
                    _profile.serial = int.Parse(resultReader["SERIAL"].ToString());
                    _profile.name = resultReader["PROFILE_NAME"].ToString();
                    _profile.description = resultReader["DESCRIPTION"].ToString();
                    _profile.isLinked = int.Parse(resultReader["IS_LINKED"].ToString());
                    _profile.linkedProgram = resultReader["LINKED_PROGRAM"].ToString();
                    _profile.gameModeEnabled = int.Parse(resultReader["GAME_MODE_ENABLED"].ToString());
                    _profile.startMenuEnabled = int.Parse(resultReader["START_MENU_ENABLED"].ToString());
                }

                resultReader.Close();
            }
            catch (Exception ex)
            {

            }

            return _profile;
        }

        private long SaveProfile(bool isNew, profile targetProfile)
        {
            if (database.State == ConnectionState.Closed)
            {
                database.Open();
            }

            SQLiteCommand sqlCommand = new SQLiteCommand();
            sqlCommand.Connection = database;
            if (isNew)
            {
                sqlCommand.CommandText = @"INSERT INTO PROFILE (PROFILE_NAME, ACTIVE, STATUS, DESCRIPTION, SERIAL, IS_LINKED, LINKED_PROGRAM, GAME_MODE_ENABLED, START_MENU_ENABLED) 
                                                VALUES (@profileName, @active, @status, @description, @serial, @isLinked, @linkedProgram, @gameModeEnabled, @startMenuEnabled)";
            }
            else
            {
                sqlCommand.CommandText = @"UPDATE PROFILE
                                            SET PROFILE_NAME = @profileName, ACTIVE = @active, STATUS = @status, DESCRIPTION = @description, SERIAL = @serial, IS_LINKED = @isLinked, 
                                                LINKED_PROGRAM = @linkedProgram, GAME_MODE_ENABLED = @gameModeEnabled, START_MENU_ENABLED = @startMenuEnabled
                                            WHERE PROFILE_NAME = @profileName";
            }
            sqlCommand.Parameters.Add(new SQLiteParameter("@profileName", targetProfile.name));
            sqlCommand.Parameters.Add(new SQLiteParameter("@active", true));
            sqlCommand.Parameters.Add(new SQLiteParameter("@status", true));
            sqlCommand.Parameters.Add(new SQLiteParameter("@description", targetProfile.description));
            sqlCommand.Parameters.Add(new SQLiteParameter("@serial", targetProfile.serial));
            sqlCommand.Parameters.Add(new SQLiteParameter("@isLinked", targetProfile.isLinked));
            sqlCommand.Parameters.Add(new SQLiteParameter("@linkedProgram", targetProfile.linkedProgram));
            sqlCommand.Parameters.Add(new SQLiteParameter("@gameModeEnabled", targetProfile.gameModeEnabled));
            sqlCommand.Parameters.Add(new SQLiteParameter("@startMenuEnabled", targetProfile.startMenuEnabled));

            int rowsAffected = sqlCommand.ExecuteNonQuery();
            if (isNew)
            {
                sqlCommand.CommandText = @"select last_insert_rowid();";
                return Convert.ToInt32(sqlCommand.ExecuteScalar());
            }
            else
            {
                return rowsAffected;
            }
        }

        private bool DeleteProfile(int serial)
        {
            int rowsAffected = 0;
            try
            {
                if (database.State == ConnectionState.Closed)
                {
                    database.Open();
                }

                SQLiteCommand sqlCommand = new SQLiteCommand();
                sqlCommand.Connection = database;
                sqlCommand.CommandText = @"DELETE FROM PROFILE WHERE SERIAL = @profileID";
                sqlCommand.Parameters.Add(new SQLiteParameter("@profileID", serial));
                rowsAffected = sqlCommand.ExecuteNonQuery();

                sqlCommand.CommandText = @"DELETE FROM MACRO_ADVANCED WHERE PROFILE_ID = @profileID";
                sqlCommand.ExecuteNonQuery();

                sqlCommand.CommandText = @"DELETE FROM KEY WHERE PROFILE_ID = @profileID";
                sqlCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {

            }
            if (rowsAffected > 0)
            {
                return true;
            }

            return false;
        }

        #endregion
    }
}
