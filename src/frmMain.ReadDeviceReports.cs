/*
 * Reads one or more input or feature reports from a HID device, chosen by a mode code, and stores
 * them in form fields or shared Operations collections. The device is opened first if no handle is
 * held, and Operations.IsCommunicating stays set while a read is in progress. A 36-second timer
 * calls CloseForSend if the read has not finished. Some modes send the next device request after
 * storing a result, so repeated calls walk through colour slots or macros one at a time. A read
 * that fails or throws closes the device channel.
 */
using App.Resources;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace Nordeza
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Because the method is async void, callers cannot await it. Their only signs of
        /// completion are IsCommunicating going back to false and the fields or lists it fills.
        /// </summary>
        private async void ReadDeviceReports(int bufferSize, int mode, int resultAction)
        {
            CancellationTokenSource timeoutSource = new CancellationTokenSource();
            try
            {
                if (!Operations.DeviceHandleObtained)
                {
                    // This only runs when no handle is held. If opening fails here, the reads
                    // below can throw, which sends control to the catch block.
                    Operations.TryOpenDevice(Operations.Channel, ref Operations.Driver, ref Operations.HidHandle, ref Operations.DeviceStream, ref Operations.DeviceHandleObtained, StringTable.Get(30360), StringTable.Get(30369), StringTable.Get(30378));
                }

                byte[] buffer = new byte[bufferSize];
                Operations.IsCommunicating = true;
                Action onTimeout = new Action(CloseForSend);
                // The token fires after 36000 ms, which is 36 seconds. The registered callback
                // then runs CloseForSend. The same token is passed to the async reads.
                timeoutSource.CancelAfter(36000);
                timeoutSource.Token.Register(onTimeout);
                bool succeeded = false;

                switch (mode)
                {
                    case 0:
                        // Only this mode takes success from the driver's result. A false return
                        // makes the code after the switch close communications.
                        succeeded = Operations.Driver.GetFeatureReport(Operations.HidHandle, ref buffer);
                        headerBuffer = buffer;
                        break;

                    case 1:
                        await Operations.Driver.ReadReportAsync(Operations.DeviceStream, buffer, timeoutSource);
                        serialBuffer = buffer;
                        succeeded = true;
                        break;

                    case 3:
                        for (int index = 0; index < 8; index++)
                        {
                            // A new buffer on each pass keeps the eight InputReports entries from
                            // sharing one array.
                            buffer = new byte[bufferSize];
                            await Operations.Driver.ReadReportAsync(Operations.DeviceStream, buffer, timeoutSource);
                            Operations.InputReports[index] = buffer;
                        }
                        succeeded = true;

                        switch (resultAction)
                        {
                            case 0:
                                ApplyKeyColorData(macroBuffer);
                                break;
                            case 1:
                                CopyDefaultOperations();
                                break;
                            case 2:
                                // Starting from zero, calls that see counts 0 to 4 each store a
                                // group and request slots 1 to 5. The sixth call sees 5 and
                                // finishes instead. Its eight reports stay only in InputReports.
                                if (colourSlotsRead < 5)
                                {
                                    // The eight reports are copied into a new list. This keeps the
                                    // stored group from changing when later mode-3 reads overwrite
                                    // InputReports.
                                    List<byte[]> group = new List<byte[]>();
                                    for (int index = 0; index < 8; index++)
                                    {
                                        group.Add(Operations.InputReports[index]);
                                    }
                                    Operations.KeyBlockGroups.Add(group);
                                    colourSlotsRead = colourSlotsRead + 1;
                                    RequestColourSlot((byte)colourSlotsRead);
                                }
                                else
                                {
                                    FinishKeyBlockRead();
                                }
                                break;
                        }
                        break;

                    case 4:
                        Operations.Driver.ReadReport(Operations.DeviceStream, buffer);
                        macroBuffer = buffer;
                        ApplyKeyColorData(macroBuffer);
                        succeeded = true;
                        break;

                    case 5:
                        // At 35 or more, no reports are read. The call only refreshes the macro
                        // list, but it still counts as success.
                        if (macrosRead < 35)
                        {
                            if (debugLogging)
                            {
                                Console.WriteLine(StringTable.Get(51404) + resultAction);
                            }
                            List<byte[]> chunks = new List<byte[]>();
                            for (int index = 0; index < 3; index++)
                            {
                                buffer = new byte[bufferSize];
                                await Operations.Driver.ReadReportAsync(Operations.DeviceStream, buffer, timeoutSource);
                                chunks.Add(buffer);
                            }
                            Operations.ReportGroups.Add(chunks);
                            macrosRead = macrosRead + 1;
                            // This requests the next macro by its new count, so the reply is read
                            // by the next mode-5 call.
                            RequestMacro((byte)macrosRead);
                        }
                        else
                        {
                            RefreshMacroList();
                        }
                        succeeded = true;
                        break;
                }

                // A mode not listed above leaves succeeded false, so it ends with the channel
                // closed.
                timeoutSource.Dispose();
                Operations.IsCommunicating = false;
                if (!succeeded)
                {
                    Operations.CloseCommunications(ref Operations.HidHandle, ref Operations.DeviceStream, ref Operations.DeviceHandleObtained);
                }
            }
            catch (Exception ex)
            {
                // Any exception gets the same cleanup: the timer is released, the busy flag is
                // cleared and the channel is closed.
                Operations.LogError(Name, ex);
                timeoutSource.Dispose();
                Operations.IsCommunicating = false;
                Operations.CloseCommunications(ref Operations.HidHandle, ref Operations.DeviceStream, ref Operations.DeviceHandleObtained);
            }
        }
    }
}
