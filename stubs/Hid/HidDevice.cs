// Stands in for: the keyboard's HID driver class HidDevice (HidD_* / file I/O on a HID device handle), because the
// device is not here. It talks to the memory-backed keyboard in StandInKeyboard.cs. Only the members the program calls.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32.SafeHandles;

namespace Nordeza
{
    public class HidDevice
    {
        // The stand-in keyboard's identity. These MUST match what the program looks for: StringTable ids
        // 30360 (vendor id, hex), 30369 (product id, hex) and 30378 (the part of the device path to pick).
        internal const ushort VendorId = 0x0C45;
        internal const ushort ProductId = 0x652F;
        internal const string PathPart = "mi_01";            // the vendor-command interface; mi_00 is the typing one

        internal static readonly Guid HidGuid = new Guid("4d1e55b2-f16f-11cf-88cb-001111000030");

        public struct HiddAttributes
        {
            public int Size;
            public ushort VendorID;
            public ushort ProductID;
        }

        public struct HidCaps
        {
            public short InputReportByteLength;
            internal ushort UsagePage;
            internal ushort Usage;
        }

        public sealed class DeviceRow
        {
            // Bytes of the keyboard's answer to the last command that wait to be read (0 or 9).
            public int globalDeviceBytes { get { return StandInKeyboard.ReplyLength; } }
        }

        public HiddAttributes DeviceAttributes;
        public HidCaps Capabilities;
        public readonly DeviceRow row = new DeviceRow();

        public Guid GetHidGuid()
        {
            return HidGuid;
        }

        internal static string[] DevicePaths()
        {
            string[] interfaces = { "mi_00", PathPart };
            string[] paths = new string[interfaces.Length];
            for (int i = 0; i < interfaces.Length; i++)
                paths[i] = string.Format(@"\\?\hid#vid_{0:x4}&pid_{1:x4}&{2}#7&2f1e6c3a&0&000{3}#{{{4}}}",
                    VendorId, ProductId, interfaces[i], i, HidGuid);
            return paths;
        }

        public SafeFileHandle GetDeviceHandle(string devicePath, bool useAsync)
        {
            SafeFileHandle invalid = new SafeFileHandle(new IntPtr(-1), true);
            if (!StandInKeyboard.PluggedIn)
            {
                StandInKeyboard.Log("--", null, "open " + devicePath + " failed: keyboard unplugged");
                return invalid;
            }
            if (Array.IndexOf(DevicePaths(), devicePath) < 0)
            {
                StandInKeyboard.Log("--", null, "open " + devicePath + " failed: no such device");
                return invalid;
            }
            if (!devicePath.Contains(PathPart))
            {
                // As on Windows, the system keeps the typing interface of a keyboard for itself.
                StandInKeyboard.Log("--", null, "open " + devicePath + " refused: the system holds the typing interface");
                return invalid;
            }
            return StandInKeyboard.Open(devicePath + (useAsync ? " (overlapped)" : ""));
        }

        public bool GetAttributes(SafeFileHandle hidHandle, ref HiddAttributes attributes)
        {
            if (!StandInKeyboard.Usable(hidHandle, "GetAttributes"))
                return false;
            attributes.VendorID = VendorId;
            attributes.ProductID = ProductId;
            return true;
        }

        public HidCaps GetDeviceCapabilities(SafeFileHandle hidHandle)
        {
            HidCaps caps = new HidCaps();
            if (StandInKeyboard.Usable(hidHandle, "GetDeviceCapabilities"))
            {
                caps.InputReportByteLength = StandInKeyboard.ReportLength;
                caps.UsagePage = 0xFF00;
                caps.Usage = 0x0001;
            }
            return caps;
        }

        public string GetHidUsage(HidCaps caps)
        {
            string usage = string.Format("usage page {0:X4}, usage {1:X4}", caps.UsagePage, caps.Usage);
            if (caps.UsagePage == 0x01 && caps.Usage == 0x06)
                return usage + " (keyboard)";
            if (caps.UsagePage >= 0xFF00)
                return usage + " (vendor-defined)";
            return usage;
        }

        // HidD_GetNumInputBuffers.
        public bool GetDeviceId(SafeFileHandle hidHandle, ref int numberOfInputBuffers)
        {
            if (!StandInKeyboard.Usable(hidHandle, "GetNumInputBuffers"))
                return false;
            numberOfInputBuffers = StandInKeyboard.InputBuffers;
            return true;
        }

        // HidD_SetNumInputBuffers: 2 ... 512, as Windows allows.
        public bool SetNumberOfInputBuffers(SafeFileHandle hidHandle, int numberBuffers)
        {
            if (!StandInKeyboard.Usable(hidHandle, "SetNumInputBuffers") || numberBuffers < 2 || numberBuffers > 512)
                return false;
            StandInKeyboard.InputBuffers = numberBuffers;
            return true;
        }

        public bool FlushQueue(SafeFileHandle hidHandle)
        {
            if (!StandInKeyboard.Usable(hidHandle, "FlushQueue"))
                return false;
            StandInKeyboard.Flush();
            return true;
        }

        // A 9-byte command packet (or a 65-byte report) to the keyboard.
        public bool AsyncWriteDataToDevice(SafeFileHandle hidHandle, byte[] outputReportBuffer)
        {
            if (!StandInKeyboard.Usable(hidHandle, "write"))
                return false;
            if (outputReportBuffer.Length == StandInKeyboard.CommandLength)
                StandInKeyboard.TakeCommand(outputReportBuffer);
            else if (outputReportBuffer.Length == StandInKeyboard.ReportLength)
                StandInKeyboard.TakeReport(outputReportBuffer);
            else
            {
                StandInKeyboard.Log("OUT", outputReportBuffer, "write of " + outputReportBuffer.Length + " bytes refused: not 9 or 65");
                return false;
            }
            return true;
        }

        // The keyboard's answer to the last command packet.
        public bool AsyncReadDataFromDevice(SafeFileHandle hidHandle, ref byte[] inputReportBuffer)
        {
            if (!StandInKeyboard.Usable(hidHandle, "read"))
                return false;
            return StandInKeyboard.TakeReply(inputReportBuffer);
        }

        public bool GetFeatureReport(SafeFileHandle hidHandle, ref byte[] inFeatureReportBuffer)
        {
            if (!StandInKeyboard.Usable(hidHandle, "GetFeature"))
                return false;
            if (StandInKeyboard.NextReport(inFeatureReportBuffer, "feature report"))
                return true;
            StandInKeyboard.Log("--", null, "GetFeature: nothing to send");
            return false;
        }

        // A 65-byte report to the keyboard.
        public Task<bool> SendReportAsync(FileStream deviceStream, SafeFileHandle hidHandle, byte[] report, CancellationTokenSource cancel)
        {
            bool ok = StandInKeyboard.Usable(deviceStream, true, "report write") && StandInKeyboard.Usable(hidHandle, "report write");
            if (ok && report.Length != StandInKeyboard.ReportLength)
            {
                StandInKeyboard.Log("OUT", report, "report of " + report.Length + " bytes refused: not 65");
                ok = false;
            }
            if (ok)
                StandInKeyboard.TakeReport(report);
            return Task.FromResult(ok);
        }

        public Task<bool> SendData(FileStream deviceStream, SafeFileHandle hidHandle, byte[] report, CancellationTokenSource cancel)
        {
            return SendReportAsync(deviceStream, hidHandle, report, cancel);
        }

        // The next report the keyboard sends; waits for one until the time-out cancels.
        public async Task<bool> ReadReportAsync(FileStream deviceStream, byte[] inputReportBuffer, CancellationTokenSource cancel)
        {
            CancellationToken token = CancellationToken.None;
            try { if (cancel != null) token = cancel.Token; }
            catch (ObjectDisposedException) { }
            while (StandInKeyboard.Usable(deviceStream, false, "report read"))
            {
                if (StandInKeyboard.NextReport(inputReportBuffer, "ReadReportAsync"))
                    return true;
                if (token.IsCancellationRequested)
                {
                    StandInKeyboard.Log("--", null, "report read timed out: nothing was sent");
                    return false;
                }
                try { await Task.Delay(10, token).ConfigureAwait(false); }
                catch (OperationCanceledException) { }
            }
            return false;
        }

        // The next report the keyboard sends, if one is waiting (does not block).
        public bool ReadReport(FileStream deviceStream, byte[] inputReportBuffer)
        {
            if (!StandInKeyboard.Usable(deviceStream, false, "report read"))
                return false;
            if (StandInKeyboard.NextReport(inputReportBuffer, "ReadReport"))
                return true;
            StandInKeyboard.Log("--", null, "report read: nothing to read");
            return false;
        }
    }
}
