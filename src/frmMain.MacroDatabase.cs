/*
 * Stores and reads profiles and macros in SQLite through the form's shared `database` connection,
 * which each method opens only if it is closed and never closes. Each method builds a command from
 * SQL text held by `sqliteSchemaAgent`, binds named parameters, and either runs it or maps the
 * returned row columns onto `profile` or `rioMacroList` objects. Profiles are looked up and
 * deleted by upper-cased name or by ID. Macros are keyed by profile ID plus macro index and carry
 * binary blobs alongside a JSON key list. Seven of the ten methods catch every exception and
 * return a default (false, -1 or a possibly empty list). `LoadProfile`, `LoadMacros` and
 * `SaveProfile` let errors reach the caller, and `RefreshProfileList` does not touch the database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Data.SQLite;
using Nordeza.Shared;
using Newtonsoft.Json;
using System.Security.Cryptography;
using AutoUpdaterDotNET;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Tools;
using Newtonsoft.Json.Serialization;
using System.Management;

namespace Nordeza
{
    public partial class frmMain : Form
    {
        #region "Database Functions"
        /// <summary>
        /// Deletes the macro row matching the buffer's profile ID and macro index. It returns true
        /// only when at least one row was removed, so a missing row and a failed query both give
        /// false.
        /// </summary>
        bool DeleteMacro(rioMacroList rioMacroListBuffer)
        {
            int rowResult = 0;
            try
            {
                // The connection is shared by every method here and reopened lazily, so later
                // calls reuse it while it stays open.
                if (database.State == System.Data.ConnectionState.Closed) database.Open();
                SQLiteCommand cmd = new SQLiteCommand { Connection = database };
                cmd.CommandText = sqliteSchemaAgent.sqlDeleteMacroByMacroIndex;
                cmd.Parameters.Add(new SQLiteParameter("@profileID", rioMacroListBuffer.profileID));
                cmd.Parameters.Add(new SQLiteParameter("@macroIndex", rioMacroListBuffer.macroIndex));
                rowResult = cmd.ExecuteNonQuery();
            }
            catch (System.Exception ex)
            {

            }
            if (rowResult > 0) return true;
            return false;
        }
        /// <summary>
        /// Deletes the profile row and then its macros, reusing one command object with its SQL
        /// text swapped before the second run.
        /// </summary>
        bool DeleteProfileById(int profileIDBuffer)
        {
            int rowResult = 0;
            try
            {
                if (database.State == System.Data.ConnectionState.Closed) database.Open();
                SQLiteCommand cmd = new SQLiteCommand { Connection = database };
                cmd.CommandText = sqliteSchemaAgent.sqlDeleteProfileByProfileID;
                cmd.Parameters.Add(new SQLiteParameter("@profileID", profileIDBuffer));
                rowResult = cmd.ExecuteNonQuery();
                cmd.CommandText = sqliteSchemaAgent.sqlDeleteMacroByProfileID;
                cmd.Parameters.Add(new SQLiteParameter("@profileID", profileIDBuffer));
                cmd.ExecuteNonQuery();
            }
            catch (System.Exception)
            {
            }
            // The result reflects only the profile delete. A missing profile gives false even if
            // macro rows were removed, and a deleted profile gives true even with no macros.
            if (rowResult > 0) return true;
            return false;
        }
        /// <summary>
        /// Rebuilds the combo box from the in-memory `profiles` collection, not from the database.
        /// The name comparison is case-sensitive. If several profiles share the name, the last one
        /// added stays selected, and if none match this method selects nothing.
        /// </summary>
        void RefreshProfileList(string profileName)
        {
            profileListComboBox.Items.Clear();
            foreach (var profile in profiles)
            {
                this.profileListComboBox.Items.Add(profile);
                if (profile.name == profileName)
                {
                    this.profileListComboBox.SelectedItem = profile;
                }
            }
        }
        /// <summary>
        /// Finds a profile by upper-cased name and reads only the first matching row. With no
        /// match, the fresh `profile` is returned untouched, carrying whatever defaults its
        /// constructor sets, so callers must check its fields. Errors are rethrown.
        /// </summary>
        profile LoadProfile(string profileName)
        {
            var profileNew = new profile();
            try
            {
                if (database.State == System.Data.ConnectionState.Closed) database.Open();
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = database;
                cmd.CommandText = sqliteSchemaAgent.sqlCheckProfileName;
                cmd.Parameters.Add(new SQLiteParameter("@profileName", profileName.ToUpper()));
                SQLiteDataReader reader = cmd.ExecuteReader();
                using (reader)
                {
                    if (reader.HasRows)
                    {
                        reader.Read();
                        profileNew.isNew = false;
                        profileNew.status = "loaded";
                        // The ID passes through text to `Int32.Parse`, so a non-numeric value
                        // throws `FormatException` and propagates.
                        profileNew.serial = Int32.Parse(reader["profileID"].ToString());
                        profileNew.name = reader["profileName"].ToString();
                        profileNew.description = reader["profileDescription"].ToString();
                    }
                    reader.Close();
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
            return profileNew;
        }
        /// <summary>
        /// Chooses the insert or update statement from `isNew`, but binds the same five parameters
        /// either way. It has no exception handling, so failures reach the caller.
        /// </summary>
        long SaveProfile(profile profileBuffer)
        {
            if (database.State == System.Data.ConnectionState.Closed) database.Open();
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = database;
            if (profileBuffer.isNew)
            {
                cmd.CommandText = sqliteSchemaAgent.sqlInsertProfile;
            }
            else
            {
                cmd.CommandText = sqliteSchemaAgent.sqlUpdateProfile;
            }

            cmd.Parameters.Add(new SQLiteParameter("@profileName", profileBuffer.name));
            cmd.Parameters.Add(new SQLiteParameter("@profileCreatedDate", true));
            cmd.Parameters.Add(new SQLiteParameter("@profileModifiedDate", true));
            cmd.Parameters.Add(new SQLiteParameter("@profileDescription", profileBuffer.description));
            cmd.Parameters.Add(new SQLiteParameter("@profileID", profileBuffer.serial));
            cmd.ExecuteNonQuery();

            // An existing profile with serial 7 returns 7. A new one returns the rowid SQLite gave
            // its insert, read from the shared connection, so no other insert may run on it
            // between `ExecuteNonQuery` and this read.
            if (!profileBuffer.isNew) return profileBuffer.serial;
            return database.LastInsertRowId;
        }
        /// <summary>
        /// Deletes profiles by upper-cased name, matching how `LoadProfile` looks names up. It
        /// issues no macro delete, unlike `DeleteProfileById`. It returns true when one or more
        /// rows were removed.
        /// </summary>
        bool DeleteProfileByName(string profileName)
        {
            int rowResult = 0;
            try
            {
                if (database.State == System.Data.ConnectionState.Closed) database.Open();
                SQLiteCommand cmd = new SQLiteCommand { Connection = database };
                cmd.CommandText = sqliteSchemaAgent.sqlDeleteProfileByProfileName;
                cmd.Parameters.Add(new SQLiteParameter("@profileName", profileName.ToUpper()));
                rowResult = cmd.ExecuteNonQuery();
            }
            catch (System.Exception)
            {
            }
            if (rowResult > 0) return true;
            return false;
        }
        int SaveMacro(int cloneFrom, rioMacroList rioMacroListDestination, int cloneTo)
        {
            int rowResult = -1;
            SQLiteCommand cmd = new SQLiteCommand();
            try
            {
                if (database.State == System.Data.ConnectionState.Closed) database.Open();
                cmd.Connection = database;
                if (cloneFrom == 0)
                {
                    cmd.CommandText = sqliteSchemaAgent.sqlInsertMacroByMacroIndex;
                }
                else
                {
                    cmd.CommandText = sqliteSchemaAgent.sqlUpdateMacroByMacroIndex;
                }

                // Profile ID, serial and macro index are all declared as `DbType.Int16`
                // parameters.
                SQLiteParameter sqlPara = new SQLiteParameter("@profileID", DbType.Int16);
                sqlPara.Value = rioMacroListDestination.profileID;
                cmd.Parameters.Add(sqlPara);
                sqlPara = new SQLiteParameter("@serial", DbType.Int16);
                sqlPara.Value = cloneTo;
                cmd.Parameters.Add(sqlPara);
                sqlPara = new SQLiteParameter("@macroIndex", DbType.Int16);
                sqlPara.Value = rioMacroListDestination.macroIndex;
                cmd.Parameters.Add(sqlPara);
                sqlPara = new SQLiteParameter("@profileName", DbType.String);
                sqlPara.Value = rioMacroListDestination.name;
                cmd.Parameters.Add(sqlPara);
                // A null `macroData` stores a zero-filled 65-byte array in each of the three blob
                // slots. A non-null list must hold at least three entries, or indexing throws and
                // the method returns -1.
                cmd.Parameters.Add(new SQLiteParameter("@data", DbType.Binary)
                {
                    Value = (rioMacroListDestination.macroData != null) ? rioMacroListDestination.macroData[0] : new byte[65],
                });
                cmd.Parameters.Add(new SQLiteParameter("@data2", DbType.Binary)
                {
                    Value = (rioMacroListDestination.macroData != null) ? rioMacroListDestination.macroData[1] : new byte[65],
                });
                cmd.Parameters.Add(new SQLiteParameter("@data3", DbType.Binary)
                {
                    Value = (rioMacroListDestination.macroData != null) ? rioMacroListDestination.macroData[2] : new byte[65],
                });
                // The key list is stored as indented JSON text, which `LoadMacros` deserializes
                // back into `List<pressMacroKey>`.
                cmd.Parameters.Add(new SQLiteParameter("@macroList", DbType.String)
                {
                    Value = JsonConvert.SerializeObject(rioMacroListDestination.macroList, Newtonsoft.Json.Formatting.Indented),
                });
                rowResult = cmd.ExecuteNonQuery();
            }
            catch (System.Exception ex)
            {
            }
            return rowResult;
        }
        /// <summary>
        /// Returns the three blobs of the first matching row in the order data, data2, data3. It
        /// returns an empty list when no row matches or the query fails.
        /// </summary>
        List<byte[]> LoadMacroData(int profileID, int macroIndex)
        {
            List<byte[]> dataCloneTo = new List<byte[]>();
            try
            {
                if (database.State == System.Data.ConnectionState.Closed) database.Open();
                SQLiteCommand cmd = new SQLiteCommand { Connection = database, CommandText = sqliteSchemaAgent.sqlGetMacroDataByMacroIndex };
                cmd.Parameters.Add(new SQLiteParameter("@profileID", profileID));
                cmd.Parameters.Add(new SQLiteParameter("@macroIndex", macroIndex));
                SQLiteDataReader reader = cmd.ExecuteReader();
                if (reader.HasRows)
                {
                    reader.Read();
                    byte[] data = new byte[64];
                    // Each cast takes the array the reader returns. If a column is not a blob, the
                    // cast throws and the catch returns the entries already added, so callers can
                    // receive fewer than three.
                    data = (byte[])reader[agentConstants.storageData];
                    dataCloneTo.Add(data);
                    data = new byte[64];
                    data = (byte[])reader[agentConstants.storageData2];
                    dataCloneTo.Add(data);
                    data = new byte[64];
                    data = (byte[])reader[agentConstants.storageData3];
                    dataCloneTo.Add(data);
                }
                // The reader is closed here only on the normal path, because it is not wrapped in
                // `using`.
                reader.Close();
            }
            catch (System.Exception ex)
            {

            }
            return dataCloneTo;
        }
        /// <summary>
        /// Maps every macro row of a profile into a `rioMacroList` with three blobs and its
        /// deserialized key list. Any error is rethrown, so callers get either the full list or an
        /// exception.
        /// </summary>
        List<rioMacroList> LoadMacros(int profileID)
        {
            var foundProfileByID = new List<rioMacroList>();
            try
            {
                if (database.State == System.Data.ConnectionState.Closed) database.Open();
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = database;
                cmd.CommandText = sqliteSchemaAgent.sqlGetMacroByProfileID;
                cmd.Parameters.Add(new SQLiteParameter("@profileID", profileID));
                SQLiteDataReader reader = cmd.ExecuteReader();
                using (reader)
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            rioMacroList rioMacroListBuffer = new rioMacroList();
                            rioMacroListBuffer.isNew = false;
                            // The macro's display name comes from the column named `profileName`.
                            rioMacroListBuffer.name = reader["profileName"].ToString();
                            rioMacroListBuffer.profileID = Int32.Parse(reader[agentConstants.storageProfileID].ToString());
                            rioMacroListBuffer.macroIndex = Int32.Parse(reader[agentConstants.storageMacroIndex].ToString());
                            rioMacroListBuffer.macroData = new List<byte[]>();
                            // `serial` is read from the column named `profileID`, which is
                            // separate from the `storageProfileID` constant used above.
                            rioMacroListBuffer.serial = Int32.Parse(reader["profileID"].ToString());
                            byte[] data = new byte[64];
                            data = (byte[])reader[agentConstants.storageData];
                            rioMacroListBuffer.macroData.Add(data);
                            data = new byte[64];
                            data = (byte[])reader[agentConstants.storageData2];
                            rioMacroListBuffer.macroData.Add(data);
                            data = new byte[64];
                            data = (byte[])reader[agentConstants.storageData3];
                            rioMacroListBuffer.macroData.Add(data);
                            // The buffer is added before `macroList` is set. Because the list
                            // holds a reference, the stored entry still receives the key list
                            // assigned on the next line.
                            foundProfileByID.Add(rioMacroListBuffer);
                            // A malformed JSON value throws here, and the partly built result is
                            // discarded by the rethrow.
                            rioMacroListBuffer.macroList = JsonConvert.DeserializeObject<List<pressMacroKey>>(reader[agentConstants.storageMacroData].ToString());
                        }
                    }
                    reader.Close();
                }
            }
            catch (System.Exception)
            {
                throw;
            }
            return foundProfileByID;
        }
        /// <summary>
        /// Returns true when the lookup yields any row. A database error also returns false, so a
        /// failure reads the same as a missing macro.
        /// </summary>
        bool MacroExists(int profileID, int macroIndex)
        {
            bool isMacroFound = false;
            try
            {
                if (database.State == System.Data.ConnectionState.Closed) database.Open();
                SQLiteCommand cmd = new SQLiteCommand { Connection = database, CommandText = sqliteSchemaAgent.sqlGetMacroByMacroIndexAndProfileID };
                cmd.Parameters.Add(new SQLiteParameter("@profileID", profileID));
                cmd.Parameters.Add(new SQLiteParameter("@macroIndex", macroIndex));
                SQLiteDataReader reader = cmd.ExecuteReader();
                isMacroFound = (reader.HasRows);
                reader.Close();
            }
            catch (System.Exception ex)
            {
                return false;
            }
            return isMacroFound;
        }
        /// <summary>
        /// Runs the same lookup as `MacroExists` and reads eight blob columns from the first row,
        /// for example eight arrays when the row is found. On an exception the list can be empty or
        /// partial, such as three entries if the fourth cast fails.
        /// </summary>
        List<byte[]> LoadColourSlotFrames(int profileID, int macroIndex)
        {
            List<byte[]> data = new List<byte[]>();
            try
            {
                if (database.State == System.Data.ConnectionState.Closed) database.Open();
                SQLiteCommand cmd = new SQLiteCommand { Connection = database, CommandText = sqliteSchemaAgent.sqlGetMacroByMacroIndexAndProfileID };
                cmd.Parameters.Add(new SQLiteParameter("@profileID", profileID));
                cmd.Parameters.Add(new SQLiteParameter("@macroIndex", macroIndex));
                SQLiteDataReader reader = cmd.ExecuteReader();
                if (reader.HasRows)
                {
                    reader.Read();
                    byte[] d = new byte[64];
                    d = (byte[])reader[agentConstants.storageData];
                    data.Add(d);
                    d = new byte[64];
                    d = (byte[])reader[agentConstants.storageData2];
                    data.Add(d);
                    d = new byte[64];
                    d = (byte[])reader[agentConstants.storageData3];
                    data.Add(d);
                    d = new byte[64];
                    d = (byte[])reader[agentConstants.storageData4];
                    data.Add(d);
                    d = new byte[64];
                    d = (byte[])reader[agentConstants.storageData5];
                    data.Add(d);
                    d = new byte[64];
                    d = (byte[])reader[agentConstants.storageData6];
                    data.Add(d);
                    d = new byte[64];
                    d = (byte[])reader[agentConstants.storageData7];
                    data.Add(d);
                    d = new byte[64];
                    d = (byte[])reader[agentConstants.storageData8];
                    data.Add(d);
                }
                reader.Close();
                // This fallback runs only when no exception occurred and no row matched. Callers
                // then receive eight zero-filled 65-byte arrays and can index 0 through 7.
                if (data.Count == 0)
                    for (int i = 0; i < 8; i++) data.Add(new byte[65]);
            }
            catch (System.Exception)
            {
            }
            return data;
        }
        #endregion

    }
}
