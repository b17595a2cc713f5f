// Stands in for: the keyboard itself, a USB HID device (it cannot be had here).
// A memory-backed keyboard that speaks the protocol the program writes (see HidDevice.cs for the driver side):
//   9-byte command packets: byte 0 report id, byte 1 the command, bytes 2-7 its arguments, byte 8 the checksum
//   (0xFF minus the byte sum of bytes 0-7, as Operations.calculateChecksum computes it);
//   65-byte reports: byte 0 report id (0), bytes 1-64 data.
// It keeps 8 key blocks, 5 per-key colour slots of 8 frames, 35 macros of 3 reports and the lighting settings, in
// this process (they survive closing and reopening the handle), and answers the read commands from what it keeps.
// Key blocks, frames and macros never written read back zero-filled (the keyboard's own defaults are the program's,
// written to it by its first activation). Every packet in and out is appended to keyboard.log in the current
// directory. NORDEZA_KEYBOARD=unplugged (environment, read at each use) unplugs it.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32.SafeHandles;

namespace Nordeza
{
    internal static class StandInKeyboard
    {
        internal const int ReportLength = 65;
        internal const int CommandLength = 9;
        const int KeyBlocks = 8, ColourSlots = 5, FramesPerSlot = 8, Macros = 35, ReportsPerMacro = 3;

        static readonly object gate = new object();

        // What the keyboard keeps (64 data bytes per report; the report id is not stored).
        static readonly byte[][] keyBlocks = NewReports(KeyBlocks);
        static readonly byte[][][] colourFrames = NewGroups(ColourSlots, FramesPerSlot);
        static readonly byte[][][] macros = NewGroups(Macros, ReportsPerMacro);
        static readonly SortedDictionary<int, byte[]> colours = new SortedDictionary<int, byte[]>();
        static int mode, level, gameMode;
        static int openTarget = -1;              // byte 3 of the (8, 1, ...) that opened the current write
        static int appliedTarget = -1;           // byte 3 of the last (8, 2, ...)

        // Reports announced by 13 / 17 / 18 and still to come.
        static byte[][] incoming;
        static string incomingName;
        static int incomingCount;

        // What it has to send: the answer to the last command, and the reports asked for by 0x91 / 0x92 / 0x8D.
        static byte[] reply;
        static readonly Queue<KeyValuePair<byte[], string>> toSend = new Queue<KeyValuePair<byte[], string>>();
        static int inputBuffers = 32;

        static readonly Dictionary<SafeFileHandle, string> handles = new Dictionary<SafeFileHandle, string>();

        internal static bool PluggedIn
        {
            get
            {
                string v = Environment.GetEnvironmentVariable("NORDEZA_KEYBOARD");
                bool plugged = v == null || !v.Trim().Equals("unplugged", StringComparison.OrdinalIgnoreCase);
                if (!plugged)
                    lock (gate)
                    {
                        // Unplugging loses what was in flight, not what the keyboard stores.
                        reply = null;
                        toSend.Clear();
                        incoming = null;
                        openTarget = -1;
                        handles.Clear();
                    }
                return plugged;
            }
        }

        // ---- handles ----

        internal static SafeFileHandle Open(string path)
        {
            // Any real descriptor will do for the FileStream the program wraps around the handle; no state lives there.
            FileStream sink = new FileStream(File.Exists("/dev/null") ? "/dev/null" : Path.GetTempFileName(),
                FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            SafeFileHandle handle = sink.SafeFileHandle;
            GC.SuppressFinalize(sink);           // the handle now belongs to the caller, who closes it
            lock (gate)
            {
                handles[handle] = path;
                toSend.Clear();                  // a new handle has an empty input queue of the default size
                inputBuffers = 32;
                Log("--", null, "opened " + path);
            }
            return handle;
        }

        internal static bool IsOpen(SafeFileHandle handle)
        {
            if (handle == null || handle.IsInvalid || handle.IsClosed)
                return false;
            lock (gate)
                return handles.ContainsKey(handle);
        }

        static bool IsOpen(FileStream stream, bool forWriting)
        {
            if (stream == null || !(forWriting ? stream.CanWrite : stream.CanRead))
                return false;
            return IsOpen(stream.SafeFileHandle);
        }

        internal static bool Usable(SafeFileHandle handle, string what)
        {
            if (!PluggedIn) { Log("--", null, what + " failed: keyboard unplugged"); return false; }
            if (!IsOpen(handle)) { Log("--", null, what + " failed: handle not open"); return false; }
            return true;
        }

        internal static bool Usable(FileStream stream, bool forWriting, string what)
        {
            if (!PluggedIn) { Log("--", null, what + " failed: keyboard unplugged"); return false; }
            if (!IsOpen(stream, forWriting)) { Log("--", null, what + " failed: stream not open"); return false; }
            return true;
        }

        internal static int InputBuffers
        {
            get { lock (gate) return inputBuffers; }
            set { lock (gate) inputBuffers = value; }
        }

        internal static void Flush()
        {
            lock (gate)
            {
                if (toSend.Count > 0)
                    Log("--", null, "input queue flushed (" + toSend.Count + " reports dropped)");
                toSend.Clear();
            }
        }

        internal static int ReplyLength
        {
            get { lock (gate) return reply == null ? 0 : reply.Length; }
        }

        // ---- from the program ----

        internal static void TakeCommand(byte[] p)
        {
            lock (gate)
            {
                byte sum = 0;
                for (int i = 0; i < CommandLength - 1; i++)
                    sum += p[i];
                byte expected = (byte)(0xFF - sum);
                if (p[8] != expected)
                {
                    Log("OUT", p, string.Format("bad checksum (expected {0:X2}), ignored", expected));
                    return;
                }
                reply = (byte[])p.Clone();       // the keyboard acknowledges a command by echoing it
                Log("OUT", p, Execute(p));
            }
        }

        static string Execute(byte[] p)
        {
            int cmd = p[1];
            switch (cmd)
            {
                case 0x08:
                    if (p[2] == 1)
                    {
                        openTarget = p[3];
                        return string.Format("cmd 8 open write for mode/slot {0} (args {1:X2} {2:X2} {3:X2} {4:X2})", p[3], p[4], p[5], p[6], p[7]);
                    }
                    if (p[2] == 2)
                    {
                        string was = openTarget == p[3] ? "" : openTarget < 0 ? " (none was open)" : " (open was " + openTarget + ")";
                        openTarget = -1;
                        appliedTarget = p[3];
                        return string.Format("cmd 8 close write, apply mode/slot {0}{1} (args {2:X2} {3:X2} {4:X2} {5:X2}); {6}", p[3], was, p[4], p[5], p[6], p[7], Settings());
                    }
                    return "cmd 8 with unknown sub-command " + p[2] + ", ignored";
                case 0x01:
                    mode = p[2];
                    return "cmd 1 set mode " + mode;
                case 0x04:
                    level = p[2];
                    return "cmd 4 set level " + level;
                case 0x09:
                    gameMode = p[2];
                    return "cmd 9 set game-mode flag " + gameMode;
                case 20:
                    colours[p[3]] = new byte[] { p[4], p[5], p[6] };
                    return string.Format("cmd 20 set colour slot {0} r={1} g={2} b={3}", p[3], p[4], p[5], p[6]);
                case 13:
                    return Announce(keyBlocks, "key block", KeyBlocks, p, "cmd 13 announce key blocks");
                case 17:
                    if (p[3] >= Macros)
                        return Announce(null, "macro " + p[3] + " report", ReportsPerMacro, p, "cmd 17 announce macro " + p[3] + " (no such macro: reports will be dropped)");
                    return Announce(macros[p[3]], "macro " + p[3] + " report", ReportsPerMacro, p, "cmd 17 announce macro " + p[3]);
                case 18:
                    if (p[3] >= ColourSlots)
                        return Announce(null, "colour slot " + p[3] + " frame", FramesPerSlot, p, "cmd 18 announce colour slot " + p[3] + " (no such slot: frames will be dropped)");
                    return Announce(colourFrames[p[3]], "colour slot " + p[3] + " frame", FramesPerSlot, p, "cmd 18 announce colour slot " + p[3]);
                case 0x91:
                    return Answer(p[3] < Macros ? macros[p[3]] : NewReports(ReportsPerMacro),
                        "macro " + p[3] + " report", "cmd 0x91 read macro " + p[3] + (p[3] < Macros ? "" : " (no such macro: blank reports)"));
                case 0x92:
                    return Answer(p[3] < ColourSlots ? colourFrames[p[3]] : NewReports(FramesPerSlot),
                        "colour slot " + p[3] + " frame", "cmd 0x92 read colour slot " + p[3] + (p[3] < ColourSlots ? "" : " (no such slot: blank frames)"));
                case 0x8D:
                    return Answer(keyBlocks, "key block", "cmd 0x8D read key blocks");
                default:
                    return string.Format("cmd {0} (0x{0:X2}) unknown, ignored", cmd);
            }
        }

        static string Settings()
        {
            string s = string.Format("keyboard now: mode/slot {0}, mode {1}, level {2}, game mode {3}, colours", appliedTarget, mode, level, gameMode);
            foreach (KeyValuePair<int, byte[]> c in colours)
                s += string.Format(" {0}=#{1:X2}{2:X2}{3:X2}", c.Key, c.Value[0], c.Value[1], c.Value[2]);
            return colours.Count == 0 ? s + " none" : s;
        }

        static string Announce(byte[][] target, string name, int count, byte[] p, string what)
        {
            string abandoned = incoming != null
                ? string.Format("; {0}s abandoned after {1}", incomingName, incomingCount)
                : "";
            incoming = target ?? NewReports(count);
            incomingName = name;
            incomingCount = 0;
            return string.Format("{0}: {1} reports follow (count byte {2}){3}", what, count, p[4], abandoned);
        }

        static string Answer(byte[][] source, string name, string what)
        {
            int dropped = toSend.Count;
            toSend.Clear();                      // a new request replaces an answer not (fully) read
            for (int i = 0; i < source.Length; i++)
                Queue(Report(source[i]), string.Format("{0} {1}/{2}", name, i + 1, source.Length));
            return string.Format("{0}: {1} reports to send{2}", what, source.Length,
                dropped > 0 ? " (" + dropped + " unread reports of the previous answer dropped)" : "");
        }

        static void Queue(byte[] report, string label)
        {
            while (toSend.Count >= inputBuffers)
                toSend.Dequeue();                // a full HID input ring drops its oldest report
            toSend.Enqueue(new KeyValuePair<byte[], string>(report, label));
        }

        internal static void TakeReport(byte[] r)
        {
            lock (gate)
            {
                if (incoming == null)
                {
                    Log("OUT", r, "report not announced, ignored");
                    return;
                }
                Array.Copy(r, 1, incoming[incomingCount], 0, ReportLength - 1);
                incomingCount++;
                string what = string.Format("{0} {1}/{2}", incomingName, incomingCount, incoming.Length);
                if (incomingCount == incoming.Length)
                    incoming = null;
                Log("OUT", r, what);
            }
        }

        // ---- to the program ----

        // True when a report was copied into buffer; false when there is nothing to send yet.
        internal static bool NextReport(byte[] buffer, string how)
        {
            lock (gate)
            {
                if (toSend.Count == 0)
                    return false;
                KeyValuePair<byte[], string> r = toSend.Dequeue();
                CopyOut(r.Key, buffer);
                Log("IN", buffer, r.Value + " (" + how + ")");
                return true;
            }
        }

        internal static bool TakeReply(byte[] buffer)
        {
            lock (gate)
            {
                if (reply == null)
                {
                    Log("--", null, "read of the command answer: nothing to read");
                    return false;
                }
                CopyOut(reply, buffer);
                Log("IN", buffer, string.Format("answer to cmd 0x{0:X2} (echo)", reply[1]));
                reply = null;
                return true;
            }
        }

        internal static void Log(string direction, byte[] bytes, string meaning)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + direction
                + (bytes == null ? "" : " " + BitConverter.ToString(bytes).Replace('-', ' ') + " |")
                + " " + meaning + Environment.NewLine;
            lock (gate)
            {
                try { File.AppendAllText("keyboard.log", line); }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            }
        }

        // ---- helpers ----

        static byte[] Report(byte[] data)
        {
            byte[] r = new byte[ReportLength];   // r[0] = report id 0
            Array.Copy(data, 0, r, 1, ReportLength - 1);
            return r;
        }

        static void CopyOut(byte[] from, byte[] to)
        {
            int n = Math.Min(from.Length, to.Length);
            Array.Copy(from, to, n);
            Array.Clear(to, n, to.Length - n);
        }

        static byte[][] NewReports(int count)
        {
            byte[][] r = new byte[count][];
            for (int i = 0; i < count; i++)
                r[i] = new byte[ReportLength - 1];
            return r;
        }

        static byte[][][] NewGroups(int groups, int count)
        {
            byte[][][] g = new byte[groups][][];
            for (int i = 0; i < groups; i++)
                g[i] = NewReports(count);
            return g;
        }
    }
}
