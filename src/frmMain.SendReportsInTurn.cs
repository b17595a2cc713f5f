/*
 * Sends a run of HID reports to an attached device, one report per call, for a given phase and
 * step. Phase 3 walks the shared reportIndex through reportCount reports by calling itself after
 * each successful send, then resets the index and runs a follow-up action chosen by the step.
 * Phase 1 sends a single buffer, and for step 0 follows it with a header command. Every call sets
 * the shared Operations.IsCommunicating flag, guards its send with a ten-second cancellation that
 * runs CloseForSend, and closes the device connection when it ends without success.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.IO.Ports;
using System.Management;
using System.Threading.Tasks;
using System.Data.SQLite;
using System.Diagnostics.Eventing.Reader;

using System.Security.Cryptography;
using System.Net.Mail;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using AutoUpdaterDotNET;

using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms.Grid;

using App.Resources;

namespace Nordeza
{
    public partial class frmMain : Form
    {
        //**************************** PROCEDURAL SUB ROUTINES *********************************//

        // async communications: sends the reports of a step one at a time, each after the last succeeded
        private async Task<bool> SendReportsInTurn(int Phase, int Step)
        {
            // Opens the device lazily, so the first call of a run may also do the opening; the
            // three strings are passed as the messages TryOpenDevice receives.
            if (!Operations.DeviceHandleObtained)
            {
                Operations.TryOpenDevice(Operations.Channel, ref Operations.Driver, ref Operations.HidHandle, ref Operations.DeviceStream, ref Operations.DeviceHandleObtained, StringTable.Get(30360), StringTable.Get(30369), StringTable.Get(30378));
            }

            Operations.IsCommunicating = true;

            CancellationTokenSource source = new CancellationTokenSource();

            Action method = new Action(CloseForSend);

            // 10000 ms, so CloseForSend runs if this call has not disposed its source within ten
            // seconds; in phase 3 an outer call's source is only disposed after its recursive call
            // returns, so its timer spans the rest of the chain.
            source.CancelAfter(10000);
            var token = source.Token;
            var registration = token.Register(method);

            bool success = false;

            try
            {
                Operations.IsCommunicating = true;

                switch (Phase)
                {
                    case 1:
                        // In phase 1 the result of this send is what the method returns; the
                        // header command below is written whatever that result was.
                        success = await Operations.Driver.SendReportAsync(Operations.DeviceStream, Operations.HidHandle, Operations.GetBuffer, source);

                        if (Step == 0)
                        {
                            // Header bytes 1 to 7 are filled before WriteCommand so that the
                            // command it writes carries them; byte 0 is left as it is.
                            Operations.HeaderBytes[1] = 8;
                            Operations.HeaderBytes[2] = 2;
                            Operations.HeaderBytes[3] = 51;
                            Operations.HeaderBytes[4] = 4;
                            Operations.HeaderBytes[5] = 50;
                            Operations.HeaderBytes[6] = 1;
                            Operations.HeaderBytes[7] = 3;
                            Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
                        }
                        break;

                    case 3:
                        #region case 1
                        // Each step reads its report at reportIndex - 1, so the caller must set
                        // reportIndex to 1 or more before the first call, or the index is -1.
                        switch (Step)
                        {
                            case 0:
                                success = await Operations.Driver.SendReportAsync(Operations.DeviceStream, Operations.HidHandle, Operations.FillKeyBlock(Operations.GetBuffer, reportIndex - 1, false, true), source);
                                break;

                            case 1:
                                success = await Operations.Driver.SendReportAsync(Operations.DeviceStream, Operations.HidHandle, Operations.InputReports[reportIndex - 1], source);
                                break;

                            case 2:
                                success = await Operations.Driver.SendReportAsync(Operations.DeviceStream, Operations.HidHandle, Operations.InputReports[reportIndex - 1], source);
                                break;

                            case 3:
                                success = await Operations.Driver.SendReportAsync(Operations.DeviceStream, Operations.HidHandle, Operations.LoadBlock(Operations.GetBuffer, reportIndex - 1, false, false), source);
                                break;

                            case 4:
                                success = await Operations.Driver.SendReportAsync(Operations.DeviceStream, Operations.HidHandle, Operations.KeyBlockGroups[colourSlot][reportIndex - 1], source);
                                break;

                            case 5:
                                success = await Operations.Driver.SendReportAsync(Operations.DeviceStream, Operations.HidHandle, Operations.Blocks[reportIndex - 1], source);
                                break;
                        }
                        #endregion
                        // A failed send leaves reportIndex unchanged, so the else branch below
                        // then runs with success false.
                        if (success)
                        {
                            reportIndex = reportIndex + 1;
                        }

                        // Example with reportCount 3 starting at index 1: elements 0, 1 and 2 are
                        // sent, the index reaches 4, recursion stops and the follow-up runs once;
                        // the innermost result is passed back as success by every outer call.
                        if (success && reportIndex > 0 && reportIndex <= reportCount)
                        {
                            success = await SendReportsInTurn(Phase, Step);
                        }
                        else
                        {
                            // Resetting to 0 leaves the shared index clear for the next run,
                            // whether the run finished or failed.
                            reportIndex = 0;

                            #region select
                            switch (Step)
                            {
                                case 0:
                                    SendStateChange(success);
                                    break;
                                case 1:
                                    ApplyStartupSequence();
                                    break;
                                case 2:
                                    ShowSetupPrompt(success);
                                    break;
                                case 3:
                                    SendStateChange(success);
                                    break;
                                case 4:
                                    if (isTopmostEnabled)
                                    {
                                        // The mode index is one above the colour slot, so slot 0
                                        // selects mode 1.
                                        int timvar = colourSlot + 1;
                                        SetModeFromIndex(timvar);
                                    }
                                    else
                                    {
                                        ApplyStartupSequence();
                                    }
                                    break;
                                case 5:
                                    SendStateChange(success);
                                    break;
                            }
                            #endregion
                        }
                        break;
                }

                //end procedure

                Operations.IsCommunicating = false;

                source.Dispose();

                // This covers a failed send, and also any phase other than 1 or 3, where success
                // stays false; in phase 3 a failure is passed up, so each outer call also closes
                // communications.
                if (!success)
                {
                    Operations.CloseCommunications(ref Operations.HidHandle, ref Operations.DeviceStream, ref Operations.DeviceHandleObtained);
                }
            }
            catch (Exception)
            {
                // The source is disposed and the flag cleared before rethrowing, so a throwing
                // send neither leaves the flag set nor lets CloseForSend fire later.
                source.Dispose();
                Operations.IsCommunicating = false;
                throw;
            }

            return success;
        }
     }
}
