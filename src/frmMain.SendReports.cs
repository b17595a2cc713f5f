/*
 * Sends prepared 65-byte HID reports to the device and runs the form's follow-up action for each
 * phase and step of a transfer. SendReports snapshots the reports it is given, opens the device if
 * no handle is held, and sends under a 10-second timeout. It keeps the shared
 * Operations.IsCommunicating flag set while sending, and closes communications when a send fails.
 * SendKeyBlocks writes two command headers, then blocks until SendReports or SendReportsInTurn
 * finishes, and then saves. The other members are thin wrappers over Operations, state-machine or
 * context objects, and async helpers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using App.Resources;
using AutoUpdaterDotNET;
using Newtonsoft.Json;
using Syncfusion;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms.Grid;

namespace Nordeza
{
	public partial class frmMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// Returns true only when the last send attempted in the chosen phase and step succeeds.
		/// Any Phase other than 1 or 3 leaves the result false, and the device is closed.
		/// </summary>
		private async Task<bool> SendReports(List<byte[]> Chunks, int Phase, int Step)
		{
			// Each report is copied into a new 65-byte array, so later edits to the caller's
			// arrays do not change what is sent.
			List<byte[]> pendingChunks = new List<byte[]>();
			pendingChunks.Clear();

			byte[] trValue;

			trValue = new byte[65];
			Array.Copy(Chunks[0], trValue, 65);
			pendingChunks.Add(trValue);
			trValue = new byte[65];
			Array.Copy(Chunks[1], trValue, 65);
			pendingChunks.Add(trValue);
			trValue = new byte[65];
			Array.Copy(Chunks[2], trValue, 65);
			pendingChunks.Add(trValue);
			// Any count above three reads indexes 3 to 7, so such a list must hold at least eight
			// arrays, or Chunks[n] throws ArgumentOutOfRangeException.
			if (Chunks.Count > 3)
			{
				trValue = new byte[65];
				Array.Copy(Chunks[3], trValue, 65);
				pendingChunks.Add(trValue);
				trValue = new byte[65];
				Array.Copy(Chunks[4], trValue, 65);
				pendingChunks.Add(trValue);
				trValue = new byte[65];
				Array.Copy(Chunks[5], trValue, 65);
				pendingChunks.Add(trValue);
				trValue = new byte[65];
				Array.Copy(Chunks[6], trValue, 65);
				pendingChunks.Add(trValue);
				trValue = new byte[65];
				Array.Copy(Chunks[7], trValue, 65);
				pendingChunks.Add(trValue);
			}

			bool finished = false;


			try
			{
				// A device handle is only opened when none is held yet. The three messages passed
				// to TryOpenDevice come from StringTable ids.
				if (!Operations.DeviceHandleObtained)
					Operations.TryOpenDevice(Operations.Channel, ref Operations.Driver, ref Operations.HidHandle, ref Operations.DeviceStream, ref Operations.DeviceHandleObtained, StringTable.GetString(30360), StringTable.GetString(30369), StringTable.GetString(30378));

				Operations.IsCommunicating = true;
				var cancelSource = new CancellationTokenSource();
				using (cancelSource)
				{
					// If the sends have not finished within 10000 ms, the registered callback
					// closes the device through CloseForSend.
					cancelSource.CancelAfter(10000);
					var timeoutToken = cancelSource.Token;
					var timeoutRegistration = timeoutToken.Register(() =>
					{
						CloseForSend();
					});

					bool _isOk = false;
					Operations.IsCommunicating = true;


					switch (Phase)
					{
						case 1:

							// Phase 1 sends GetBuffer. Only step 0 then writes the header command,
							// and that write does not affect _isOk.
							_isOk = await Operations.Driver.SendReportAsync(Operations.DeviceStream, Operations.HidHandle, Operations.GetBuffer, cancelSource);
							if (Step == 0)
							{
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

						case 3:

							// This first switch does the transfer, and the second reacts to it.
							// reportIndex - 1 turns the 1-based field into an index, so
							// reportIndex 1, as set by SendKeyBlocks, selects InputReports[0].
							switch (Step)
							{
								case 0:
									_isOk = await Operations.Driver.SendReportAsync(Operations.DeviceStream, Operations.HidHandle, Operations.FillKeyBlock(Operations.GetBuffer, reportIndex - 1, false, false), cancelSource);
									break;
								case 1:
									_isOk = await Operations.Driver.SendReportAsync(Operations.DeviceStream, Operations.HidHandle, Operations.InputReports[reportIndex - 1], cancelSource);
									break;
								case 2:
									// The first report is always sent, and each later one only if
									// the previous send succeeded. For example, a failure at i = 1
									// stops the loop before i = 2, and the method returns false.
									for (int i = 0; i < 3 && (i == 0 || _isOk); i++)
										_isOk = await Operations.Driver.SendReportAsync(Operations.DeviceStream, Operations.HidHandle, pendingChunks[i], cancelSource);
									break;
								case 3:
									_isOk = await Operations.Driver.SendReportAsync(Operations.DeviceStream, Operations.HidHandle, Operations.LoadBlock(Operations.GetBuffer, reportIndex - 1, false, false), cancelSource);
									break;
								case 4:
									for (int i = 0; i < 8 && (i == 0 || _isOk); i++)
										_isOk = await Operations.Driver.SendReportAsync(Operations.DeviceStream, Operations.HidHandle, pendingChunks[i], cancelSource);
									break;
								case 5:
									for (int i = 0; i < 8 && (i == 0 || _isOk); i++)
										_isOk = await Operations.Driver.SendReportAsync(Operations.DeviceStream, Operations.HidHandle, Operations.Blocks[i], cancelSource);
									break;
								case 6:
									for (int i = 0; i < 8 && (i == 0 || _isOk); i++)
										_isOk = await Operations.Driver.SendReportAsync(Operations.DeviceStream, Operations.HidHandle, Operations.ConfigReports[i], cancelSource);
									break;
							}

							// These follow-ups run whether or not the send succeeded. Steps 1 and
							// 4 are not given the result.
							switch (Step)
							{
								case 0:
									SendStateChange(_isOk);
									break;
								case 1:
									ApplyStartupSequence();
									break;
								case 2:
									ShowSetupPrompt(_isOk);
									break;
								case 3:
									SendStateChange(_isOk);
									break;
								case 4:
									if (isTopmostEnabled)
									{
										// The slot is shifted by one, so colourSlot 0 selects mode
										// 1.
										int index = colourSlot + 1;
										SetModeFromIndex(index);
									}
									else
									{
										ApplyStartupSequence();
									}
									break;
								case 5:
									SendStateChange(_isOk);
									break;
								case 6:
									SendStateChange(_isOk);
									break;
							}
							break;
					}

					// Clearing the flag ends the busy state. On failure the device is closed, so a
					// broken connection is not reused.
					Operations.IsCommunicating = false;
					finished = _isOk;
					cancelSource.Dispose();
					if (!_isOk)
						Operations.CloseCommunications(ref Operations.HidHandle, ref Operations.DeviceStream, ref Operations.DeviceHandleObtained);
				}
				cancelSource = null;
			}
			catch (Exception)
			{
					// The flag is cleared before the rethrow so it is not left set. A bare throw
					// keeps the original stack trace.
					Operations.IsCommunicating = false;
					throw;
			}


			return finished;
		}

		#region Device transfers

		// Sends the eight key blocks after the command header that announces them.
		private bool SendKeyBlocks(int step, bool wait, bool reset)
		{
			// reportIndex starts at 1 because SendReports reads reportIndex - 1 as the first
			// index.
			isAltDown = false;
			reportCount = 8;
			reportIndex = 1;
			Operations.HeaderBytes[1] = 0x08;
			Operations.HeaderBytes[2] = 0x01;
			Operations.HeaderBytes[3] = 0x03;
			Operations.HeaderBytes[4] = 0x05;
			Operations.HeaderBytes[5] = 0x00;
			Operations.HeaderBytes[6] = 0x08;
			Operations.HeaderBytes[7] = 0x01;
			// Both 7-byte headers are written, in this order, before any report is sent.
			Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
			Operations.HeaderBytes[1] = 13;
			Operations.HeaderBytes[2] = 0;
			Operations.HeaderBytes[3] = 0;
			Operations.HeaderBytes[4] = 8;
			Operations.HeaderBytes[5] = 0;
			Operations.HeaderBytes[6] = 0;
			Operations.HeaderBytes[7] = 0;
			Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
			if (step == 6)
			{
				// Task.Run moves the async work off the calling context, and WaitAll blocks until
				// it finishes. Its exceptions arrive wrapped in AggregateException. The transfer's
				// bool result is discarded, and SaveKeys decides the return value.
				Task.WaitAll(Task.Run(() => SendReports(Operations.ConfigReports, 3, step)));
			}
			else
			{
				Task.WaitAll(Task.Run(() => SendReportsInTurn(3, step)));
			}
			return SaveKeys();
		}

		private Task<bool> SendColourSlotAsync(byte modifier, byte keyCode, List<byte[]> pendingFrames)
		{
			// State -1 marks the machine as not started. builder.Start runs it synchronously up to
			// its first incomplete await, and the returned task completes when the machine sets a
			// result.
			SendLoopStateMachine stateMachine = new SendLoopStateMachine();
			stateMachine.owner = this;
			stateMachine.modifier = modifier;
			stateMachine.keyCode = keyCode;
			stateMachine.pendingFrames = pendingFrames;
			stateMachine.builder = AsyncTaskMethodBuilder<bool>.Create();
			stateMachine.state = -1;
			stateMachine.builder.Start(ref stateMachine);
			return stateMachine.builder.Task;
		}

		private Task<bool> ProcessKeyAsync(byte keyCode)
		{
			// The key code and this form are handed to a fresh KeyContext, which does the work.
			return new KeyContext { owner = this, keyCode = keyCode }.ProcessKeyAsync();
		}

		private void CloseForSend()
		{
			// IsCommunicating and transferDirection are passed by ref so Operations can reset them
			// while closing.
			Operations.CloseForSend(Operations.HidHandle, Operations.DeviceStream, ref Operations.IsCommunicating, ref transferDirection, Operations.DeviceHandleObtained);
		}

		private void RefreshConnection()
		{
			// isConnected is cleared before SendStateChange(true) runs.
			isConnected = false;
			SendStateChange(true);
		}

		private Task<bool> RefreshDeviceStateAsync()
		{
			// The task from SendOperationsAsync is returned as is, without awaiting.
			return SendOperationsAsync();
		}

		#endregion
	}
}
