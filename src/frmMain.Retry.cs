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

        // async retry communications
        private async Task<bool> retry(int DelayMs, int RetryCount)
        {
            if (!Operations.DeviceHandleObtained)
            {
                Operations.TryOpenDevice(Operations.Channel, ref Operations.Driver, ref Operations.HidHandle, ref Operations.DeviceStream, ref Operations.DeviceHandleObtained, StringTable.Get(30360), StringTable.Get(30369), StringTable.Get(30378));
            }

            Operations.IsCommunicating = true;

            CancellationTokenSource source = new CancellationTokenSource();

            Action method = new Action(CloseForSend);

            source.CancelAfter(10000);
            var token = source.Token;
            var registration = token.Register(method);

            bool success = false;

            Operations.IsCommunicating = true;

            switch (DelayMs)
            {
                case 1:
                    success = await Operations.Driver.SendReportAsync(Operations.DeviceStream, Operations.HidHandle, Operations.GetBuffer, source);

                    if (RetryCount == 0)
                    {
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
                    switch (RetryCount)
                    {
                        case 0:
                            success = await Operations.Driver.SendReportAsync(Operations.DeviceStream, Operations.HidHandle, Operations.FillKeyBlock(Operations.GetBuffer, selectedIndex - 1, false, true), source);
                            break;

                        case 1:
                            success = await Operations.Driver.SendReportAsync(Operations.DeviceStream, Operations.HidHandle, Operations.InputReports[selectedIndex - 1], source);
                            break;

                        case 2:
                            success = await Operations.Driver.SendReportAsync(Operations.DeviceStream, Operations.HidHandle, Operations.InputReports[selectedIndex - 1], source);
                            break;

                        case 3:
                            success = await Operations.Driver.SendReportAsync(Operations.DeviceStream, Operations.HidHandle, Operations.LoadBlock(Operations.GetBuffer, selectedIndex - 1, false, false), source);
                            break;

                        case 4:
                            success = await Operations.Driver.SendReportAsync(Operations.DeviceStream, Operations.HidHandle, Operations.KeyBlockGroups[(int)hotKeyCode][selectedIndex - 1], source);
                            break;

                        case 5:
                            success = await Operations.Driver.SendReportAsync(Operations.DeviceStream, Operations.HidHandle, Operations.Blocks[selectedIndex - 1], source);
                            break;
                    }
                    #endregion
                    if (success)
                    {
                        selectedIndex = selectedIndex + 1;
                    }

                    if (success && selectedIndex > 0 && selectedIndex <= slotCount)
                    {
                        success = await retry(DelayMs, RetryCount);
                    }
                    else
                    {
                        selectedIndex = 0;

                        #region select
                        switch (RetryCount)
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
                                    int timvar = hotKeyCode + 1;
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

            if (!success)
            {
                Operations.CloseCommunications(ref Operations.HidHandle, ref Operations.DeviceStream, ref Operations.DeviceHandleObtained);
            }

            return success;
        }
     }
}
