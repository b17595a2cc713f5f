/*
 * Stores and reads per-fwId data in SQLite through the form's shared `database` connection. The
 * profiles table holds eight binary blocks per row, and the keyboard table holds seven
 * red/green/blue triplets per row. Every method opens the connection if it is closed and leaves it
 * open, binds fwId as a parameter, and catches every exception. On failure the writers return -1,
 * the existence checks return false, and the loaders return whatever they had collected so far.
 * The writers choose insert or update SQL from sqliteSchemaAgent by a mode flag, and the loaders
 * read only the first matching row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Syncfusion.Windows.Forms.Grid;
using static System.Windows.Forms.ListViewItem;

using AutoUpdaterDotNET;

namespace Nordeza
{
    public partial class frmMain : Form
    {

        /// <summary>
        /// Writes the key-frame record: fwId, profId and outputMode are bound as Int16, and
        /// macros[0] through macros[7] are bound as blobs. macros must hold at least eight entries;
        /// a shorter list throws inside the try, the catch swallows it, and the method returns -1.
        /// Otherwise it returns the row count reported by ExecuteNonQuery.
        /// </summary>
        private int SaveColourSlotFrames(int mode, int fwId, int outputMode, int profId, List<byte[]> macros)
        {
            SQLiteCommand sqlite_cmd;
            sqlite_cmd = new SQLiteCommand();
            var rslt = -1;
            try
            {
                // The connection is only opened here, never closed, so it stays open for the next
                // call that uses the shared field.
                if (database.State == ConnectionState.Closed) database.Open();

                sqlite_cmd.Connection = database;
                // Only mode 0 selects the insert statement; any other value, such as 1 or -1,
                // selects the update statement.
                if (mode == 0) sqlite_cmd.CommandText = sqliteSchemaAgent.sqlInsertKeyFrames;
                else sqlite_cmd.CommandText = sqliteSchemaAgent.sqlUpdateKeyFrames;

                var pr1 = new SQLiteParameter("@fwId", DbType.Int16);
                pr1.Value = fwId;
                int n = sqlite_cmd.Parameters.Add(pr1);

                var pr2 = new SQLiteParameter("@profId", DbType.Int16);
                pr2.Value = profId;
                int i = sqlite_cmd.Parameters.Add(pr2);

                var pr3 = new SQLiteParameter("@outputMode", DbType.Int16);
                pr3.Value = outputMode;
                sqlite_cmd.Parameters.Add(pr3);

                var pr4 = new SQLiteParameter("@macro0", DbType.Binary);
                pr4.Value = macros[0];
                int n3 = sqlite_cmd.Parameters.Add(pr4);

                var pr5 = new SQLiteParameter("@macro1", DbType.Binary);
                pr5.Value = macros[1];
                sqlite_cmd.Parameters.Add(pr5);

                var pr6 = new SQLiteParameter("@macro2", DbType.Binary);
                pr6.Value = macros[2];
                sqlite_cmd.Parameters.Add(pr6);

                var pr7 = new SQLiteParameter("@macro3", DbType.Binary);
                pr7.Value = macros[3];
                int n7 = sqlite_cmd.Parameters.Add(pr7);

                var pr8 = new SQLiteParameter("@macro4", DbType.Binary);
                pr8.Value = macros[4];
                int n8 = sqlite_cmd.Parameters.Add(pr8);

                var pr9 = new SQLiteParameter("@macro5", DbType.Binary);
                pr9.Value = macros[5];
                int n9 = sqlite_cmd.Parameters.Add(pr9);

                var pr10 = new SQLiteParameter("@macro6", DbType.Binary);
                pr10.Value = macros[6];
                sqlite_cmd.Parameters.Add(pr10);

                var pr11 = new SQLiteParameter("@macro7", DbType.Binary);
                pr11.Value = macros[7];
                int n10 = sqlite_cmd.Parameters.Add(pr11);

                // A statement that executes but changes no rows returns 0, which callers can tell
                // apart from the -1 left in place by any exception.
                rslt = sqlite_cmd.ExecuteNonQuery();
            }
            catch (Exception Ex)
            {
            }
            return rslt;
        }

        /// <summary>
        /// Reports whether the profiles table has at least one row for fwId. A database error also
        /// yields false, so a failure cannot be told apart from a missing entry.
        /// </summary>
        private bool HasEntry(int fwId)
        {
            bool rslt = false;
            try
            {
                if (database.State == ConnectionState.Closed)
                    database.Open();
                SQLiteCommand sqlite_cmd = new SQLiteCommand();
                sqlite_cmd.Connection = database;
                sqlite_cmd.CommandText = "SELECT * FROM profiles WHERE fwId = @fwId";
                // The parameter type here is inferred from the int value, unlike the writers,
                // which declare Int16 explicitly.
                int n = sqlite_cmd.Parameters.Add(new SQLiteParameter("@fwId", fwId));

                var reader = sqlite_cmd.ExecuteReader();
                rslt = reader.HasRows;
                reader.Close();
            }
            catch (Exception Ex)
            {
                return false;
            }

            return rslt;
        }

        /// <summary>
        /// Returns the blocks of the first profiles row for fwId in column order macro0 to macro7,
        /// or an empty list when no row matches. If a read fails partway, for example when a NULL
        /// column cannot be cast to byte[], the catch returns the blocks read so far. A count below
        /// eight therefore marks an incomplete load.
        /// </summary>
        private List<byte[]> LoadEntryBlocks(int fwId)
        {
            List<byte[]> data = new List<byte[]>();
            try
            {
                if (database.State == ConnectionState.Closed)
                    database.Open();

                SQLiteCommand sqlite_cmd = new SQLiteCommand();
                sqlite_cmd.Connection = database;
                sqlite_cmd.CommandText = "SELECT * FROM profiles WHERE fwId = @fwId";
                int n = sqlite_cmd.Parameters.Add(new SQLiteParameter("@fwId", fwId));
                var reader = sqlite_cmd.ExecuteReader();

                if (reader.HasRows)
                {
                    // Only this first Read is done, so any further rows with the same fwId are
                    // ignored.
                    bool row = reader.Read();

                    // The cast replaces the fresh 64-byte array, so each block has the length
                    // stored in the database rather than a fixed 64 bytes.
                    byte[] datax = new byte[64];
                    datax = (byte[])reader["macro0"];
                    data.Add(datax);

                    datax = new byte[64];
                    datax = (byte[])reader["macro1"];
                    data.Add(datax);

                    datax = new byte[64];
                    datax = (byte[])reader["macro2"];
                    data.Add(datax);

                    datax = new byte[64];
                    datax = (byte[])reader["macro3"];
                    data.Add(datax);

                    datax = new byte[64];
                    datax = (byte[])reader["macro4"];
                    data.Add(datax);

                    datax = new byte[64];
                    datax = (byte[])reader["macro5"];
                    data.Add(datax);

                    datax = new byte[64];
                    datax = (byte[])reader["macro6"];
                    data.Add(datax);

                    datax = new byte[64];
                    datax = (byte[])reader["macro7"];
                    data.Add(datax);
                }
                reader.Close();


            }
            catch (Exception Ex)
            {
                // On an exception the partly filled list is returned instead of being discarded.
                return data;
            }

            return data;
        }

        /// <summary>
        /// Follows the same pattern as SaveColourSlotFrames but uses the key-block statements and
        /// has no outputMode parameter. Mode 0 inserts and any other mode updates. It needs eight
        /// entries in macros and returns the affected row count, or -1 on any exception.
        /// </summary>
        private int UpdateEntryBlocks(int mode, int fwId, int profId, List<byte[]> macros)
        {
            SQLiteCommand sqlite_cmd;
            sqlite_cmd = new SQLiteCommand();
            var rslt = -1;
            try
            {
                if (database.State == ConnectionState.Closed) database.Open();

                sqlite_cmd.Connection = database;
                if (mode == 0) sqlite_cmd.CommandText = sqliteSchemaAgent.sqlInsertKeyBlocks;
                else sqlite_cmd.CommandText = sqliteSchemaAgent.sqlUpdateKeyBlocks;

                var pr1 = new SQLiteParameter("@fwId", DbType.Int16);
                pr1.Value = fwId;
                int n = sqlite_cmd.Parameters.Add(pr1);

                var pr2 = new SQLiteParameter("@profId", DbType.Int16);
                pr2.Value = profId;
                int i = sqlite_cmd.Parameters.Add(pr2);

                // The binary parameters start at pr4, but their order and names still run from
                // @macro0 to @macro7 against macros[0] to macros[7].
                var pr4 = new SQLiteParameter("@macro0", DbType.Binary);
                pr4.Value = macros[0];
                sqlite_cmd.Parameters.Add(pr4);

                var pr5 = new SQLiteParameter("@macro1", DbType.Binary);
                pr5.Value = macros[1];
                sqlite_cmd.Parameters.Add(pr5);

                var pr6 = new SQLiteParameter("@macro2", DbType.Binary);
                pr6.Value = macros[2];
                int n1 = sqlite_cmd.Parameters.Add(pr6);

                var pr7 = new SQLiteParameter("@macro3", DbType.Binary);
                pr7.Value = macros[3];
                int n2 = sqlite_cmd.Parameters.Add(pr7);

                var pr8 = new SQLiteParameter("@macro4", DbType.Binary);
                pr8.Value = macros[4];
                int n3 = sqlite_cmd.Parameters.Add(pr8);

                var pr9 = new SQLiteParameter("@macro5", DbType.Binary);
                pr9.Value = macros[5];
                int n4 = sqlite_cmd.Parameters.Add(pr9);

                var pr10 = new SQLiteParameter("@macro6", DbType.Binary);
                pr10.Value = macros[6];
                sqlite_cmd.Parameters.Add(pr10);

                var pr11 = new SQLiteParameter("@macro7", DbType.Binary);
                pr11.Value = macros[7];
                int n6 = sqlite_cmd.Parameters.Add(pr11);

                rslt = sqlite_cmd.ExecuteNonQuery();
            }
            catch (Exception Ex)
            {
            }
            return rslt;
        }

        /// <summary>
        /// Builds seven colour entries, index 0 to 6, from the r, g and b columns of the first
        /// keyboard row for fwId, and returns an empty list when there is no row. Each value goes
        /// through ToString and Int32.Parse; for example, a stored 255 becomes "255" and then 255.
        /// A NULL column turns into an empty string, Parse throws FormatException, and the catch
        /// returns the entries built before that colour.
        /// </summary>
        private List<Shared.keyboardColor> LoadKeyboardColors(int fwId)
        {
            List<Shared.keyboardColor> colors = new List<Shared.keyboardColor>();
            try
            {
                if (database.State == ConnectionState.Closed)
                    database.Open();

                SQLiteCommand sqlite_cmd = new SQLiteCommand();
                sqlite_cmd.Connection = database;
                sqlite_cmd.CommandText = "SELECT * FROM keyboard WHERE fwId = @fwId";
                int n = sqlite_cmd.Parameters.Add(new SQLiteParameter("@fwId", fwId));
                var reader = sqlite_cmd.ExecuteReader();

                if (reader.HasRows)
                {
                    bool row = reader.Read();

                    // index always equals the digit suffix of the columns it was read from, so
                    // position in the list and index agree.
                    Shared.keyboardColor clr = new Shared.keyboardColor();
                    clr.index = 0;
                    clr.red = Int32.Parse(reader["r0"].ToString());
                    clr.green = Int32.Parse(reader["g0"].ToString());
                    clr.blue = Int32.Parse(reader["b0"].ToString());
                    colors.Add(clr);

                    clr = new Shared.keyboardColor();
                    clr.index = 1;
                    clr.red = Int32.Parse(reader["r1"].ToString());
                    clr.green = Int32.Parse(reader["g1"].ToString());
                    clr.blue = Int32.Parse(reader["b1"].ToString());
                    colors.Add(clr);

                    clr = new Shared.keyboardColor();
                    clr.index = 2;
                    clr.red = Int32.Parse(reader["r2"].ToString());
                    clr.green = Int32.Parse(reader["g2"].ToString());
                    clr.blue = Int32.Parse(reader["b2"].ToString());
                    colors.Add(clr);

                    clr = new Shared.keyboardColor();
                    clr.index = 3;
                    clr.red = Int32.Parse(reader["r3"].ToString());
                    clr.green = Int32.Parse(reader["g3"].ToString());
                    clr.blue = Int32.Parse(reader["b3"].ToString());
                    colors.Add(clr);

                    clr = new Shared.keyboardColor();
                    clr.index = 4;
                    clr.red = Int32.Parse(reader["r4"].ToString());
                    clr.green = Int32.Parse(reader["g4"].ToString());
                    clr.blue = Int32.Parse(reader["b4"].ToString());
                    colors.Add(clr);

                    clr = new Shared.keyboardColor();
                    clr.index = 5;
                    clr.red = Int32.Parse(reader["r5"].ToString());
                    clr.green = Int32.Parse(reader["g5"].ToString());
                    clr.blue = Int32.Parse(reader["b5"].ToString());
                    colors.Add(clr);

                    clr = new Shared.keyboardColor();
                    clr.index = 6;
                    clr.red = Int32.Parse(reader["r6"].ToString());
                    clr.green = Int32.Parse(reader["g6"].ToString());
                    clr.blue = Int32.Parse(reader["b6"].ToString());
                    colors.Add(clr);
                }
                reader.Close();
            }
            catch (Exception Ex)
            {
                // Colours completed before the failing parse are kept, so the list can be shorter
                // than seven.
                return colors;
            }

            return colors;
        }

        /// <summary>
        /// Reports whether any keyboard row exists for fwId, in the same way as HasEntry for
        /// profiles. The catch is empty, so on an error rslt keeps its initial false.
        /// </summary>
        private bool HasKeyboardColors(int fwId)
        {
            bool rslt = false;
            try
            {
                if (database.State == ConnectionState.Closed)
                    database.Open();
                SQLiteCommand sqlite_cmd = new SQLiteCommand();
                sqlite_cmd.Connection = database;
                sqlite_cmd.CommandText = "SELECT * FROM keyboard WHERE fwId = @fwId";
                int n = sqlite_cmd.Parameters.Add(new SQLiteParameter("@fwId", fwId));

                var reader = sqlite_cmd.ExecuteReader();
                // HasRows only checks that a match exists; no row is read before the reader is
                // closed.
                rslt = reader.HasRows;
                reader.Close();
            }
            catch (Exception Ex)
            {
            }

            return rslt;
        }
    }
}
