/*
 * Sends one step of a device exchange and reports whether the device accepted it. The first three,
 * or eight, 65-byte chunks are copied into a local list, and the device is opened if needed.
 * Position and Length then choose what to write through Operations.Driver.SendData and which form
 * method runs afterwards. Every send shares one token source that calls CloseForSend after ten
 * seconds. Operations.IsCommunicating is set while sending and reset on both normal exit and
 * exception, and a false result closes communications.
 */
using App.Resources;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Management;
using System.Text;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Threading;

namespace Nordeza
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// sends the buffered data blocks to the device
        /// </summary>
        private async Task<bool> SendChunksAsync(List<byte[]> Chunks, int Position, int Length)
        {
            // declare local fields
            bool blnSuccess = false;
            List<byte[]> lstBuffer = new List<byte[]>();

            // clear list
            lstBuffer.Clear();

            // add blocks to buffer list
            byte[] device0 = new byte[65];
            // Chunks must hold at least three entries of at least 65 bytes each; otherwise the
            // indexer or Array.Copy throws before the device is touched.
            System.Array.Copy(Chunks[0], device0, 65);
            lstBuffer.Add(device0);

            byte[] device1 = new byte[65];
            System.Array.Copy(Chunks[1], device1, 65);
            lstBuffer.Add(device1);

            byte[] device2 = new byte[65];
            System.Array.Copy(Chunks[2], device2, 65);
            lstBuffer.Add(device2);

            // Any count above three is treated as a full set of eight. A list of four to seven
            // entries throws when Chunks[3] through Chunks[7] are read.
            if (Chunks.Count > 3)
            {
                byte[] device3 = new byte[65];
                System.Array.Copy(Chunks[3], device3, 65);
                lstBuffer.Add(device3);

                byte[] device4 = new byte[65];
                System.Array.Copy(Chunks[4], device4, 65);
                lstBuffer.Add(device4);

                byte[] device5 = new byte[65];
                System.Array.Copy(Chunks[5], device5, 65);
                lstBuffer.Add(device5);

                byte[] device6 = new byte[65];
                System.Array.Copy(Chunks[6], device6, 65);
                lstBuffer.Add(device6);

                byte[] device7 = new byte[65];
                System.Array.Copy(Chunks[7], device7, 65);
                lstBuffer.Add(device7);
            }

            try
            {
                // open communications
                if (!Operations.DeviceHandleObtained) Operations.TryOpenDevice(Operations.Channel, ref Operations.Driver, ref Operations.HidHandle, ref Operations.DeviceStream, ref Operations.DeviceHandleObtained, StringTable.GetString(30360), StringTable.GetString(30369), StringTable.GetString(30378));

                // set operation in progress
                Operations.IsCommunicating = true;

                // After 10000 ms the source cancels, and the registration then runs CloseForSend.
                // The same source is passed to every SendData call below.
                var cts = new CancellationTokenSource();
                using (cts)
                {
                    // instantiate new cancellation delegate
                    var cancellationDelegate = new Action(CloseForSend);

                    // declare time-out threshold (milliseconds)
                    cts.CancelAfter(10000);
                    // instantiate new cancellation token
                    var cancellationToken = cts.Token;
                    // instantiate new cancellation token registration
                    var cancellationTokenRegistration = cancellationToken.Register(cancellationDelegate);
                    // device response
                    var blnResponse = false;

                    // set operation in progress
                    Operations.IsCommunicating = true;

                    // Only Position 1 and 3 write anything. Any other value leaves blnResponse
                    // false, so the method returns false and closes communications.
                    switch (Position)
                    {
                        case 1:
                            blnResponse = await Operations.Driver.SendData(Operations.DeviceStream, Operations.HidHandle, Operations.GetBuffer, cts);
                            // The command is written whether or not SendData succeeded, and the
                            // result of WriteCommand does not change the return value.
                            if (Length == 0)
                            {
                                // prepare command header
                                Operations.HeaderBytes[1] = 8;
                                Operations.HeaderBytes[2] = 2;
                                Operations.HeaderBytes[3] = 51;
                                Operations.HeaderBytes[4] = 4;
                                Operations.HeaderBytes[5] = 50;
                                Operations.HeaderBytes[6] = 0;
                                Operations.HeaderBytes[7] = 3;
                                Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
                            }
                            break;
                        // Position 3 switches on Length twice: first to choose what to send, then
                        // to choose the follow-up. A Length outside 0 to 5 sends nothing and
                        // returns false.
                        case 3:
                            // send data for the selected operation
                            switch (Length)
                            {
                                case 0:
                                    // Lengths 0 and 3 build one block from GetBuffer at
                                    // reportIndex minus one, through FillKeyBlock or LoadBlock.
                                    // Length 1 sends the stored input report at that index.
                                    blnResponse = await Operations.Driver.SendData(Operations.DeviceStream, Operations.HidHandle, Operations.FillKeyBlock(Operations.GetBuffer, reportIndex - 1, false, false), cts);
                                    break;
                                case 1:
                                    blnResponse = await Operations.Driver.SendData(Operations.DeviceStream, Operations.HidHandle, Operations.InputReports[reportIndex - 1], cts);
                                    break;
                                case 2:
                                    // Each multi-block loop always sends the first block and
                                    // continues only while the previous send returned true. For
                                    // example, if the second of three blocks fails, the third is
                                    // skipped and blnResponse stays false.
                                    for (int intIndex = 0; intIndex < 3 && (intIndex == 0 || blnResponse); intIndex++)
                                    {
                                        blnResponse = await Operations.Driver.SendData(Operations.DeviceStream, Operations.HidHandle, lstBuffer[intIndex], cts);
                                    }
                                    break;
                                case 3:
                                    blnResponse = await Operations.Driver.SendData(Operations.DeviceStream, Operations.HidHandle, Operations.LoadBlock(Operations.GetBuffer, reportIndex - 1, false, false), cts);
                                    break;
                                case 4:
                                    // This loop needs eight buffered blocks, which exist only when
                                    // Chunks had more than three entries.
                                    for (int intIndex = 0; intIndex < 8 && (intIndex == 0 || blnResponse); intIndex++)
                                    {
                                        blnResponse = await Operations.Driver.SendData(Operations.DeviceStream, Operations.HidHandle, lstBuffer[intIndex], cts);
                                    }
                                    break;
                                case 5:
                                    for (int intIndex = 0; intIndex < 8 && (intIndex == 0 || blnResponse); intIndex++)
                                    {
                                        // This loop sends Operations.Blocks rather than the copied
                                        // chunks.
                                        blnResponse = await Operations.Driver.SendData(Operations.DeviceStream, Operations.HidHandle, Operations.Blocks[intIndex], cts);
                                    }
                                    break;
                            }

                            // finish the selected operation
                            switch (Length)
                            {
                                // Lengths 0, 3 and 5 hand the send result to SendStateChange, and
                                // Length 2 hands it to ShowSetupPrompt. Length 1 calls
                                // ApplyStartupSequence whatever the result.
                                case 0:
                                    SendStateChange(blnResponse);
                                    break;
                                case 1:
                                    ApplyStartupSequence();
                                    break;
                                case 2:
                                    ShowSetupPrompt(blnResponse);
                                    break;
                                case 3:
                                    SendStateChange(blnResponse);
                                    break;
                                case 4:
                                    // With isTopmostEnabled set, the mode after colourSlot is
                                    // applied, so colourSlot 2 gives SetModeFromIndex(3).
                                    // Otherwise the startup sequence runs. Neither branch checks
                                    // blnResponse.
                                    if (isTopmostEnabled)
                                    {
                                        // get next mode index
                                        int intModeIndex = colourSlot + 1;
                                        // apply mode
                                        SetModeFromIndex(intModeIndex);
                                    }
                                    else
                                    {
                                        // finalize
                                        ApplyStartupSequence();
                                    }
                                    break;
                                case 5:
                                    SendStateChange(blnResponse);
                                    break;
                            }
                            break;
                    }

                    // set operation in progress
                    Operations.IsCommunicating = false;
                    // The result is the last SendData response, so after a loop it reflects the
                    // block that ended the loop.
                    blnSuccess = blnResponse;

                    // dispose token
                    cts.Dispose();

                    // check
                    if (blnResponse == false)
                    {
                        // close communications
                        Operations.CloseCommunications(ref Operations.HidHandle, ref Operations.DeviceStream, ref Operations.DeviceHandleObtained);
                    }
                }

                // clear
                cts = null;
            }
            catch (Exception ex)
            {
                // operation no longer in progress
                Operations.IsCommunicating = false;
                // The exception is rethrown unchanged. Only the in-progress flag is reset, and
                // communications are not closed on this path.
                throw;
            }

            // return result
            return blnSuccess;
        }
    }
}
