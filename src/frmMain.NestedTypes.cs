using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.Management;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using Nordeza.Shared;
using App.Resources;
using AutoUpdaterDotNET;

namespace Nordeza
{
    public partial class frmMain : System.Windows.Forms.Form
    {
        private sealed class FetchContext
        {
            public frmMain owner;

            public int pageNumber;

            internal async Task<bool> ProbePagesAsync()
            {
                return await owner.SendReports(Operations.Blocks, 3, pageNumber);
            }

            internal async Task<bool> VerifyPagesAsync()
            {
                return await owner.SendReportsInTurn(3, pageNumber);
            }
        }

        private sealed class MacroMatchFilter
        {
            public Shared.pressKey key;

            internal bool MatchesAction(Shared.macroEffect effect)
            {
                return effect.name == key.macroAction.name;
            }
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct SendLoopStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine
        {
            public int state;

            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder<System.Boolean> builder;

            public frmMain owner;

            public byte keyCode;

            public System.Collections.Generic.List<byte[]> pendingFrames;

            public byte modifier;
            private System.Runtime.CompilerServices.TaskAwaiter<System.Boolean> awaiter;

            [DebuggerHidden]
            void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
            {
                builder.SetStateMachine(stateMachine);
            }

            void IAsyncStateMachine.MoveNext()
            {
                int num = this.state;

                frmMain frmMain = this.owner;

                bool result = false;
                try
                {
                    TaskAwaiter<bool> sendAwaiter = default(TaskAwaiter<bool>);
                    bool sent = false;
                    if (num != 0)
                    {
                        Task.Delay(100).Wait();

                        if (frmMain.debugLogging)
                        {
                            Console.WriteLine(StringTable.GetString(51312) + this.keyCode.ToString());
                        }

                        bool flag = false;

                        if (this.pendingFrames.Count > 0)
                        {
                            flag = true;
                        }
                        else if (frmMain.slotKeyColours.Count > 0 && Operations.WriteKeyBlock(frmMain.colourSlot, frmMain.slotKeyColours))
                        {
                            int num2 = 0;

                            if (frmMain.MacroExists(frmMain.currentProfile.serial, frmMain.colourSlot))
                            {
                                num2 = 1;
                            }

                            frmMain.SaveColourSlotFrames(num2, frmMain.currentProfile.serial, this.keyCode, 65, Operations.KeyBlockGroups[this.keyCode]);

                            flag = true;
                        }

                        if (flag)
                        {
                            Operations.HeaderBytes[1] = 8;

                            Operations.HeaderBytes[2] = 1;

                            Operations.HeaderBytes[3] = this.modifier;

                            Operations.HeaderBytes[4] = 4;

                            Operations.HeaderBytes[5] = 0;

                            Operations.HeaderBytes[6] = 0;

                            Operations.HeaderBytes[7] = 3;

                            Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);

                            Operations.HeaderBytes[1] = 18;

                            Operations.HeaderBytes[2] = 0;

                            Operations.HeaderBytes[3] = this.keyCode;

                            Operations.HeaderBytes[4] = 8;

                            Operations.HeaderBytes[5] = 0;

                            Operations.HeaderBytes[6] = 0;

                            Operations.HeaderBytes[7] = 0;

                            Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);

                            sendAwaiter = frmMain.SendReports(Operations.KeyBlockGroups[this.keyCode], 3, 4).GetAwaiter();

                            if (!sendAwaiter.IsCompleted)
                            {
                                this.state = 0;
                                this.awaiter = sendAwaiter;
                                this.builder.AwaitUnsafeOnCompleted<TaskAwaiter<bool>, SendLoopStateMachine>(ref sendAwaiter, ref this);
                                return;
                            }

                            sent = true;
                        }
                    }
                    else
                    {
                        sendAwaiter = this.awaiter;

                        this.awaiter = default(TaskAwaiter<bool>);

                        this.state = -1;

                        sent = true;
                    }

                    if (sent)
                    {
                        result = sendAwaiter.GetResult();

                        if (frmMain.debugLogging)
                        {
                            Console.WriteLine(StringTable.GetString(51337) + this.keyCode.ToString());
                        }
                    }
                }
                catch (Exception exception)
                {
                    this.state = -2;

                    this.builder.SetException(exception);

                    return;
                }

                this.state = -2;

                this.builder.SetResult(result);
            }
        }

        private sealed class KeyContext
        {
            public frmMain owner;

            public byte keyCode;

            internal async Task<bool> ProcessKeyAsync()
            {
                return await owner.SendReports(Operations.KeyBlockGroups[keyCode], 3, 4);
            }
        }

        #region Filters

        private sealed class ProcessNameFilter
        {
            public string ProcessName;

            internal bool MatchesProcessName(Process process)
            {
                return process.ProcessName == ProcessName;
            }
        }

        private sealed class KeyBlockFilter
        {
            public int BlockPosition;

            internal bool MatchesKeyBlockPosition(pressKey key)
            {
                return key.RIOKey != null && key.RIOKey.keyBlockPos == BlockPosition;
            }
        }

        private sealed class KeyNameFilter
        {
            public string WinKeyName;

            internal bool MatchesWinKeyName(pressKey key)
            {
                return key.RIOKey != null && key.RIOKey.winKeyName == WinKeyName;
            }
        }

        private sealed class StatusTimerContext
        {
            public frmMain Owner;
            public string Message;
            public System.Timers.Timer DelayTimer;

            internal void OnTimerElapsed(object sender, ElapsedEventArgs e)
            {
                DelayTimer.Stop();
                if (Owner.isLocked)
                    Owner.showGraphic(false, Message);
            }
        }

        #endregion
    }
}
