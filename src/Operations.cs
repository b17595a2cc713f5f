/*
 * Holds the process-wide device and report state as static fields, together with the routines that
 * build, reset and move that state. InitializeReports must run first. It creates eight 65-byte
 * buffers each for InputReports, Blocks and ConfigReports, fills the configuration buffers through
 * FillKeyBlock, and loads the macro effect list; the later clear and refresh methods dereference
 * those lists. TryOpenDevice finds the HID device by path, vendor and product id through Channel
 * and Driver, reopens it for asynchronous access and wraps it in DeviceStream. CloseCommunications
 * and the CloseFor helpers release HidHandle and DeviceStream again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using System.Linq;
using Nordeza.Shared;
using Newtonsoft.Json;
using System.Management;
using System.Timers;
using System.Linq.Expressions;
using Newtonsoft.Json.Linq;
using System.Resources;
using System.Drawing;
using System.Data.SQLite;
using AutoUpdaterDotNET;
using App.Resources;

namespace Nordeza
{
    public static partial class Operations
    {
        internal static string DevicePath;
        internal static string DeviceProductId;
        internal static string DeviceVendorId;
        /// <summary>
        /// The number of entries decides how WriteKeys and WriteKeysAtEnd encode a slot: one key,
        /// several keys, or none, in which case CurrentEffect is used.
        /// </summary>
        internal static List<pressKey> PressKeys;
        /// <summary>
        /// Its keyBlock and keyBlockPos give the block and the four-byte slot that the encoding
        /// methods patch.
        /// </summary>
        internal static keyCodeTable CurrentTable;
        internal static macroEffect CurrentEffect;
        internal static List<macroEffect> MacroEffects;
        internal static List<byte[]> InputReports;
        /// <summary>
        /// Eight 65-byte configuration blocks: index 0, then 64 bytes that form sixteen four-byte
        /// key slots.
        /// </summary>
        internal static List<byte[]> Blocks;
        internal static List<byte[]> FeatureReports;
        internal static List<List<byte[]>> ReportGroups;
        internal static List<byte[]> ConfigReports;
        /// <summary>
        /// Wraps HidHandle once TryOpenDevice succeeds and the device has input reports;
        /// CloseCommunications closes it.
        /// </summary>
        internal static FileStream DeviceStream;
        internal static SafeFileHandle HidHandle;
        /// <summary>
        /// Set to true only after TryOpenDevice has matched both vendor and product and reopened
        /// the handle; reset by CloseCommunications.
        /// </summary>
        internal static bool DeviceHandleObtained;
        internal static bool IsCommunicating;
        /// <summary>
        /// Set by WriteKeys after any write and cleared by LoadBlock once it has copied the block
        /// back into Blocks. WriteKeysAtEnd never touches it.
        /// </summary>
        static bool blockDirty;
        internal static byte[] HeaderBytes = new byte[9] { 0, 0x08, 2, 0x01, 0x04, 50, 0x01, 0x03, 186 };
        /// <summary>
        /// Sized like every other report buffer here, at 65 bytes.
        /// </summary>
        internal static byte[] GetBuffer = new byte[65];
        internal static List<keyCodeTable> AllTables = new List<keyCodeTable>();
        /// <summary>
        /// Starts at -1, below any valid slot index.
        /// </summary>
        internal static int ActiveSlot = -1;
        /// <summary>
        /// Holds one list of eight 65-byte buffers per slot. ClearReportSlot grows it on demand and
        /// ResetReportSlots cuts it back to one slot.
        /// </summary>
        internal static List<List<byte[]>> KeyBlockGroups = new List<List<byte[]>>();
        internal static readonly SetupApiMethods Channel = new SetupApiMethods();
        internal static HidDevice Driver = new HidDevice();
        /// <summary>
        /// Used only once: the encoding methods write the table's own bytes and then reset this to
        /// false.
        /// </summary>
        internal static bool IsSuspended = false;
        /// <summary>
        /// Cleared by WriteKeys when it encodes a single key.
        /// </summary>
        internal static bool IsRunning = true;
        internal static List<winkeyMap> WinKeyMaps = new List<winkeyMap>()
        {
            new winkeyMap("", "", true),
            new winkeyMap("", "", true),
            new winkeyMap("", "", true),
            new winkeyMap("", "", true),
            new winkeyMap("", "", true)
        };
        /// <summary>
        /// Replaces each list instead of clearing it, so arrays handed out earlier stop aliasing
        /// the new ones. Every buffer is 65 bytes, matching one full report.
        /// </summary>
        internal static void InitializeReports()
        {
            InputReports = new List<byte[]>();
            for (int i = 0; i < 8; i++)
            {
                byte[] buffer = new byte[65];
                InputReports.Add(buffer);
            }
            Blocks = new List<byte[]>();
            for (int i = 0; i < 8; i++)
            {
                byte[] buffer = new byte[65];
                Blocks.Add(buffer);
            }
            ConfigReports = new List<byte[]>();
            byte[] dummy;

            dummy = new byte[65];
            // One buffer per block index, 0 to 7 in order, so ConfigReports[i] is filled for block
            // i.
            FillKeyBlock(dummy, 0, true, false);
            ConfigReports.Add(dummy);

            dummy = new byte[65];
            FillKeyBlock(dummy, 1, true, false);
            ConfigReports.Add(dummy);

            dummy = new byte[65];
            FillKeyBlock(dummy, 2, true, false);
            ConfigReports.Add(dummy);

            dummy = new byte[65];
            FillKeyBlock(dummy, 3, true, false);
            ConfigReports.Add(dummy);

            dummy = new byte[65];
            FillKeyBlock(dummy, 4, true, false);
            ConfigReports.Add(dummy);

            dummy = new byte[65];
            FillKeyBlock(dummy, 5, true, false);
            ConfigReports.Add(dummy);

            dummy = new byte[65];
            FillKeyBlock(dummy, 6, true, false);
            ConfigReports.Add(dummy);

            dummy = new byte[65];
            FillKeyBlock(dummy, 7, true, false);
            ConfigReports.Add(dummy);

            ReportGroups = new List<List<byte[]>>();
            // CurrentEffect is set before the effect list is built, so the fallback in WriteKeys
            // has an effect to read before one is chosen from MacroEffects.
            CurrentEffect = new macroEffect(false, "", 0, 0x0, 0, 0, true);
            InitializeMacroEffects();
        }
        /// <summary>
        /// Rebuilds the eight blocks if Blocks was emptied, then refills every block through
        /// FillKeyBlock. The same arrays are reused, so references held elsewhere see the new
        /// contents.
        /// </summary>
        internal static bool RefreshReports()
        {
            bool refreshed;
            refreshed = false;
            if (Blocks.Count == 0)
            {
                for (int i = 0; i < 8; i++)
                {
                    byte[] buffer = new byte[65];
                    Blocks.Add(buffer);
                }
            }

            for (int i = 0; i < 8; i++)
            {
                FillKeyBlock(Blocks[i], i, false, false);
            }

            return refreshed;
        }
        static void InitializeMacroEffects()
        {
            // Rebuilds the list on each call and discards earlier entries. Entries keep the order
            // below, so any index into MacroEffects depends on it.
            MacroEffects = new List<macroEffect>();
            MacroEffects.Add(new macroEffect(true, "Win+F", 0, 227, 9, 0, true));
            MacroEffects.Add(new macroEffect(true, "Win+R", 0, 227, 21, 0, true));
            MacroEffects.Add(new macroEffect(true, "Media player", 3, 0, 131, 1, true));
            MacroEffects.Add(new macroEffect(true, "Next track", 3, 0, 181, 0, true));
            MacroEffects.Add(new macroEffect(true, "Previous track", 3, 0, 182, 0, true));
            MacroEffects.Add(new macroEffect(true, "Stop", 3, 0, 183, 0, true));
            MacroEffects.Add(new macroEffect(true, "Volume up", 3, 0, 233, 0, true));
            MacroEffects.Add(new macroEffect(true, "Volume down", 3, 0, 234, 0, true));
            MacroEffects.Add(new macroEffect(true, "Mute", 3, 0, 226, 0, true));
            MacroEffects.Add(new macroEffect(true, "Play/Pause", 3, 0, 205, 0, false));
            MacroEffects.Add(new macroEffect(true, "Ctrl+N", 0, 224, 17, 0, true));
            MacroEffects.Add(new macroEffect(true, "Ctrl+X", 0, 224, 27, 0, true));
            MacroEffects.Add(new macroEffect(true, "Ctrl+C", 0, 224, 6, 0, true));
            MacroEffects.Add(new macroEffect(true, "Ctrl+V", 0, 224, 25, 0, true));
            MacroEffects.Add(new macroEffect(true, "Ctrl+S", 0, 224, 22, 0, true));
            MacroEffects.Add(new macroEffect(true, "Ctrl+P", 0, 224, 19, 0, true));
            MacroEffects.Add(new macroEffect(true, "Maximize window", 0, 226, 44, 27, true));
            MacroEffects.Add(new macroEffect(true, "Minimize window", 0, 226, 44, 17, true));
            MacroEffects.Add(new macroEffect(true, "My computer", 3, 0, 148, 1, true));
            MacroEffects.Add(new macroEffect(true, "Ctrl+Alt+Del", 0, 224, 226, 76, true));
            MacroEffects.Add(new macroEffect(true, "Web home", 3, 0, 35, 2, true));
            MacroEffects.Add(new macroEffect(true, "Alt+F4", 0, 226, 61, 0, true));
            MacroEffects.Add(new macroEffect(false, "Launch", 10, 0, 90, 0, true));
        }
        /// <summary>
        /// Zeroes the buffers in place, so any code holding these arrays sees cleared data; null
        /// entries are skipped. InputReports must already exist.
        /// </summary>
        internal static void ClearInputReports()
        {
            if (InputReports.Count() > 0)
                foreach (var x in InputReports)
                    if (x != null)
                        ZeroBuffer(x);
        }
        /// <summary>
        /// Unlike ClearInputReports, this swaps in new arrays, so an array LoadBlock returned
        /// earlier no longer points into Blocks.
        /// </summary>
        internal static void ResetOutputReports()
        {
            Blocks.Clear();
            for (int i = 0; i < 8; i++)
                Blocks.Add(new byte[65]);
        }
        /// <summary>
        /// Creates the list on first use. Either way it ends with exactly eight new 65-byte
        /// buffers.
        /// </summary>
        internal static void ResetFeatureReports()
        {
            if (FeatureReports != null)
                FeatureReports.Clear();
            else
                FeatureReports = new List<byte[]>();

            for (int i = 0; i < 8; i++)
                FeatureReports.Add(new byte[65]);
        }
        /// <summary>
        /// Grows KeyBlockGroups until index slot exists, then zeroes that slot's buffers in place.
        /// With one group and slot 3, groups 1, 2 and 3 are added, giving four groups.
        /// </summary>
        internal static void ClearReportSlot(int slot)
        {
            if (KeyBlockGroups.Count() < slot + 1)
                for (int i = KeyBlockGroups.Count(); i <= slot; i++)
                {
                    List<byte[]> newList = new List<byte[]>();
                    for (int j = 0; j < 8; j++)
                    {
                        byte[] mem = new byte[65];
                        newList.Add(mem);
                    }
                    KeyBlockGroups.Add(newList);
                }

            if (KeyBlockGroups[slot].Count() > 0)
                foreach (var x in KeyBlockGroups[slot])
                    if (x != null)
                        ZeroBuffer(x);
        }
        /// <summary>
        /// Leaves exactly one group of eight zeroed buffers, so only slot 0 is valid until
        /// ClearReportSlot grows the list again.
        /// </summary>
        internal static void ResetReportSlots()
        {
            KeyBlockGroups.Clear();
            // Empty out list and replace with the first memory index
            List<byte[]> newList = new List<byte[]>();
            for (int j = 0; j < 8; j++)
            {
                byte[] mem = new byte[65];
                newList.Add(mem);
            }
            KeyBlockGroups.Add(newList);
        }
        internal static void ZeroBuffer(byte[] buffer)
        {
            for (int i = 0; i < buffer.Length; i++)
                buffer[i] = 0;
        }
        /// <summary>
        /// Closes the shared Operations handle and stream, not the hidHandle and deviceStream
        /// passed in, then records that communication has ended and that the next step is a send.
        /// Returns null; any error is logged and rethrown.
        /// </summary>
        internal static Action CloseForSend(SafeFileHandle hidHandle, FileStream deviceStream, ref bool isCommunicating, ref SendOrGet sendOrGet, bool deviceHandleObtained)
        {
            try
            {
                CloseCommunications(ref Operations.HidHandle, ref Operations.DeviceStream, ref Operations.DeviceHandleObtained);
                isCommunicating = false;
                sendOrGet = SendOrGet.Send;
                return null;
            }
            catch (Exception e)
            {
                LogError("", e);
                throw;
            }
        }
        /// <summary>
        /// Behaves like CloseForSend, except that the mode is set to Get.
        /// </summary>
        internal static Action CloseForGet(SafeFileHandle hidHandle, FileStream deviceStream, ref bool isCommunicating, ref SendOrGet sendOrGet, bool deviceHandleObtained)
        {
            try
            {
                bool boolResult0 = CloseCommunications(ref Operations.HidHandle, ref Operations.DeviceStream, ref Operations.DeviceHandleObtained);
                isCommunicating = false;

                sendOrGet = SendOrGet.Get;
                return null;
            }
            catch (Exception e)
            {
                LogError("", e);
                throw;
            }
        }
        internal static void DoNothing()
        {
        }
        /// <summary>
        /// Closes each resource only if it is present, the stream before the handle, and skips an
        /// invalid handle. The obtained flag is reset in every case and true is returned.
        /// </summary>
        public static bool CloseCommunications(ref SafeFileHandle hidHandle, ref System.IO.FileStream deviceData, ref bool deviceHandleObtained)
        {
            if (deviceData != null)
                deviceData.Close();

            if (hidHandle != null)
                if (!hidHandle.IsInvalid)
                    hidHandle.Close();

            deviceHandleObtained = false;

            return true;
        }
        internal static void LogReport(byte[] buffer, ReportTypes reportType, ReportReadOrWritten readOrWritten)
        {
            try
            {
                // Formats each byte from index 1 onward as two hex digits, skipping byte 0.
                for (int i = 1; i <= buffer.Length - 1; i++)
                {
                    string s = string.Format("{0:X2}", buffer[i]);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }
        /// <summary>
        /// Has the ElapsedEventHandler signature, so it can be attached to a System.Timers.Timer.
        /// </summary>
        internal static void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
        }
        public static bool FindDeviceUsingWmi(string vendorId, string productId)
        {
            try
            {
                // Builds a VID_/PID_ fragment; for example, vendor ABCD and product 1234 give
                // VID_ABCD&PID_1234. The method returns true if the Dependent reference of any
                // Win32_USBControllerDevice association contains it. The match is case-sensitive,
                // and the scan keeps going after a hit.
                string collectionString = @"VID_" + vendorId + @"&PID_" + productId;
                bool deviceConnected = false;
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root/cimv2", @"select * from Win32_USBControllerDevice"))
                using (ManagementObjectCollection devices = searcher.Get())
                {
                    foreach (ManagementObject obj in devices)
                    {
                        if (obj["Dependent"].ToString().Contains(collectionString))
                        {
                            deviceConnected = true;
                        }
                    }
                }
                return deviceConnected;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Find USB device connected to the computer based on criteria that matches the hardware emmitted by device.  This application's current approach uses the 
        /// vendorId and productId.
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="driver"></param>
        /// <param name="hidHandle"></param>
        /// <param name="deviceData"></param>
        /// <param name="deviceHandleObtained"></param>
        /// <param name="vendorId"></param>
        /// <param name="productId"></param>
        /// <param name="devicePath"></param>
        /// <returns></returns>
        internal static bool TryOpenDevice(SetupApiMethods channel, ref HidDevice driver, ref SafeFileHandle hidHandle, ref FileStream deviceData, ref bool deviceHandleObtained, string vendorId, string productId, string devicePath)
        {
            // Receives the HID interface paths filled in by FindDeviceFromGuid, at most 128 of
            // them.
            string[] devicePaths = new string[128];
            try
            {
                // The shared handles are closed first, so a reconnect starts from a released
                // device.
                CloseCommunications(ref Operations.HidHandle, ref Operations.DeviceStream, ref Operations.DeviceHandleObtained);
                Guid hidGuid = driver.GetHidGuid();

                if (channel.FindDeviceFromGuid(hidGuid, ref devicePaths))
                {
                    int n = 0;

                    do
                    {
                        // devicePath is matched as a substring, so any interface path that
                        // contains it becomes a candidate.
                        if (devicePaths[n].Contains(devicePath))
                        {
                            hidHandle = driver.GetDeviceHandle(devicePaths[n], false);

                            // if the handler was obtained
                            if (!hidHandle.IsInvalid)
                            {
                                // Set the Size property of DeviceAttributes to the number of bytes in the structure.
                                driver.DeviceAttributes.Size = Marshal.SizeOf(driver.DeviceAttributes);
                                if (driver.GetAttributes(hidHandle, ref driver.DeviceAttributes))
                                {
                                    // The ids are compared as unpadded lowercase hex substrings:
                                    // VendorID 0x0ABC becomes abc, which a vendorId of 0ABC
                                    // contains.
                                    if (vendorId.ToLower().Contains(Convert.ToString(driver.DeviceAttributes.VendorID, 16)))
                                    {
                                        if (productId.ToLower().Contains(Convert.ToString(driver.DeviceAttributes.ProductID, 16)))
                                        {
                                            deviceHandleObtained = true;
                                            // The full matched path replaces devicePath, so the
                                            // asynchronous reopen below uses it.
                                            devicePath = devicePaths[n];
                                            break;
                                        }
                                    }

                                    // A candidate that fails either id check has its handle closed
                                    // before the next path is tried, and so does one whose
                                    // attribute read fails.
                                    deviceHandleObtained = false;
                                    hidHandle.Close();
                                }
                                else
                                {
                                    deviceHandleObtained = false;
                                    hidHandle.Close();
                                }
                            }
                        }
                        n++;
                    } while (deviceHandleObtained != true && n != devicePaths.Length);
                }

                if (deviceHandleObtained)
                {
                    // Capabilities are read from the synchronous handle before it is closed,
                    // because the input report length sizes the stream below.
                    driver.Capabilities = driver.GetDeviceCapabilities(hidHandle);
                    driver.GetHidUsage(driver.Capabilities);
                    ReadDeviceId(driver, hidHandle);

                    hidHandle.Close();
                    //open file handle as async
                    hidHandle = driver.GetDeviceHandle(devicePath, true);
                    if (!hidHandle.IsInvalid)
                    {
                        // The stream is created only when the device has input reports; otherwise
                        // deviceData is not assigned here.
                        if (driver.Capabilities.InputReportByteLength > 0)
                        {
                            byte[] User_In_Report_Buffer = new byte[driver.Capabilities.InputReportByteLength];
                            // The FileStream buffer size equals one input report.
                            deviceData = new FileStream(hidHandle, FileAccess.ReadWrite, User_In_Report_Buffer.Length, false);
                        }

                        driver.FlushQueue(hidHandle);
                    }
                    else
                    {
                        // If the reopen fails, the device is reported as not obtained even though
                        // it was found and matched.
                        deviceHandleObtained = false;
                    }
                }

                return deviceHandleObtained;
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Returns the id from GetDeviceId as a decimal string, or "0" if the call leaves the value
        /// unchanged.
        /// </summary>
        internal static string ReadDeviceId(HidDevice driver, Microsoft.Win32.SafeHandles.SafeFileHandle hidHandle)
        {
            try
            {
                int result = 0;
                bool result2 = driver.GetDeviceId(hidHandle, ref result);
                return Convert.ToString(result);
            }
            catch (Exception)
            {
                throw;
            }
        }


    }
}
