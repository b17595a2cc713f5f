/*
 * Runs request and response exchanges with a HID device, opening the connection on demand with
 * TryOpenDevice before any read or write. ExecuteExchange alternates between sending the shared
 * header packet through WriteCommand and reading an 8-byte reply through ReceiveData, using the
 * caller's ref SendOrGet value to remember which step comes next. Checksums are one's-complement
 * byte sums. A failed read or write closes the shared handle and stream fields.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using Nordeza.Shared;
using App.Resources;

namespace Nordeza
{
    public static partial class Operations
    {
        internal static byte[] ReceiveData(SetupApiMethods channel, bool deviceHandleObtained, HidDevice driver, SafeFileHandle hidHandle, FileStream deviceStream, ref bool isCommunicating, int readSize)
        {
            // The buffer is allocated before anything is attempted, so if the device cannot be
            // opened or reports zero global bytes, the caller still gets readSize zero bytes
            // rather than null.
            byte[] recvBuf = new byte[readSize];
            try
            {
                if (!deviceHandleObtained)
                {                       // If not communicating with Device
                    deviceHandleObtained = TryOpenDevice(channel, ref driver, ref hidHandle, ref deviceStream, ref deviceHandleObtained, "VIC.SYSTEM.COMMSMANAGER.M217", "File I/O to USB device failed.", "Successful connection to " + "Eta Compute Programmer");
                }
                if (deviceHandleObtained && driver.row.globalDeviceBytes > 0)
                {
                    HeaderBytes[8] = calculateChecksum(HeaderBytes);     // Calculate Checksum
                    if (!driver.AsyncReadDataFromDevice(hidHandle, ref recvBuf))
                    {
                        CloseCommunications(ref HidHandle, ref DeviceStream, ref DeviceHandleObtained);
                    }
                }
                // Cleared on every path that does not throw, including when no read took place.
                isCommunicating = false;
                return recvBuf;            // Return Dynamic Size Receive Buffer
            }
            catch (Exception)
            {
                // A bare throw rethrows with the original stack trace intact.
                throw;
            }

        }

        #region Build USB Messages

        //Sum all bytes in Buffer
        public static byte calculateChecksum(byte[]checkBuffer)
        {
            byte checksum = 0;
            byte FF = 255;
            // The loop stops one short of the end, so the final byte, the checksum slot, never
            // counts toward its own value.
            for (int i = 0; i < checkBuffer.Length - 1; i++)
            {
                // The byte cast wraps the sum modulo 256, for example 200 + 100 gives 44.
                checksum = (byte)(checksum + checkBuffer[i]);
            }
            // For a byte, 255 minus the sum equals its bitwise NOT, for example a sum of 6 gives
            // 249.
            return (byte)(FF - checksum);      // One's complement
        }

        internal static void WriteCommand(SetupApiMethods channel, FileStream deviceStream, bool deviceHandleObtained, SafeFileHandle hidHandle, HidDevice driver, int sendCmd)
        {
            bool result = false;
            try
            {
                if (!deviceHandleObtained)
                {                       // If Not Communicating with Device
                    deviceHandleObtained = TryOpenDevice(channel, ref driver, ref hidHandle, ref deviceStream, ref deviceHandleObtained, DeviceVendorId, DeviceProductId, DevicePath);
                }
                if (deviceHandleObtained)
                {                       // If Communicating with Device
                    // Command 1 sends the header and command 2 sends GetBuffer. Any other value
                    // leaves result false, so it falls through to the close below.
                    switch (sendCmd)
                    {                   // Which command to send to device
                        case 1:         // Command = 1 Send General Packet Info
                            // The checksum is recomputed on each send because the header contents
                            // may have changed since the last one.
                            HeaderBytes[8] = calculateChecksum(HeaderBytes);     // Calculate Checksum
                            result = driver.AsyncWriteDataToDevice(hidHandle, HeaderBytes);          // Send Packet to Device
                            break;
                        case 2:
                            result = driver.AsyncWriteDataToDevice(hidHandle, GetBuffer);
                            break;
                    }
                    if (!result)
                    {         // Did Packet Information Send to Device Fail?
                        CloseCommunications(ref HidHandle, ref DeviceStream, ref DeviceHandleObtained);         // Attempt Close Communications
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        internal static byte[] ExecuteExchange(SetupApiMethods channel, HidDevice driver, SafeFileHandle hidHandle, FileStream deviceStream, bool deviceHandleObtained, ref SendOrGet properGetSend, ref bool isCommunicating)
        {
            byte[] response = null;
            try
            {
                if (!deviceHandleObtained)
                {                       // If Not Communicating with Device
                    deviceHandleObtained = TryOpenDevice(channel, ref driver, ref hidHandle, ref deviceStream, ref deviceHandleObtained, DeviceVendorId, DeviceProductId, DevicePath);
                }
                if (deviceHandleObtained)
                {
                    // Each call performs one half of the exchange, so a full round trip takes two
                    // calls sharing the same properGetSend variable: Send, then Get, then Send
                    // again.
                    switch (properGetSend)
                    {                   // Determine when Send or Get is triggered
                        case SendOrGet.Send:
                            WriteCommand(channel, deviceStream, deviceHandleObtained, hidHandle, driver, 1);          // Send Packet Info Command = 1
                            // After a send the call returns null, and the reply is only fetched on
                            // the next call.
                            properGetSend = SendOrGet.Get;          // Now a Get
                            break;
                        case SendOrGet.Get:
                            // Replies are read as fixed 8-byte buffers.
                            response = ReceiveData(channel, deviceHandleObtained, driver, hidHandle, deviceStream, ref isCommunicating, 8);          // Receive Response
                            properGetSend = SendOrGet.Send;            // Now a Send
                            break;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return response;
        }

        /// <summary>
        /// Acts only when no exchange is in progress. It sets the driver's input buffer count to
        /// bufferCount and then reads the device ID.
        /// </summary>
        internal static void FinishOperation(bool isCommunicating, SafeFileHandle hidHandle, HidDevice driver, int bufferCount)
        {
            try
            {
                if (!isCommunicating)
                {
                    driver.SetNumberOfInputBuffers(hidHandle, bufferCount);
                    ReadDeviceId(driver, hidHandle);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        internal static void LogError(string source, Exception ex)
        {
            // Puts the caller's source, the exception text and the name of the throwing method
            // into one message.
            string exceptionMessage = "Event triggered by COMMSMANAGER.  \r" + ex.Message + Environment.NewLine + "Called from: " + source + Environment.NewLine + "Method: " + ex.TargetSite.Name;
            // Reads the last Win32 error code recorded by the preceding native call.
            int lastError = Marshal.GetLastWin32Error();
        }
    }
}
