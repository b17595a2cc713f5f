/*
 * Sends macros and default key settings to a device by filling the shared Operations.HeaderBytes
 * array, calling WriteCommand, and then passing a list of reports to SendReports. RunAllMacros
 * loads the current profile's macros and writes each one through WriteMacroAsync. It sets
 * hasPendingRequest only before the last write, so the device state is refreshed once after the
 * batch. With no stored macros and no resize in progress, it sends the default key blocks instead.
 * The form's flags and the static Operations buffers are shared by every method here, so each
 * header must be written before its WriteCommand call.
 */
namespace Nordeza
{
    using Shared;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    public partial class frmMain : Form
    {
        private async Task<bool> WriteMacroAsync(rioMacroList macro)
        {
            // Synchronously waits 200 ms before any command, which spaces consecutive macro writes
            // in RunAllMacros at least that far apart.
            Task.Delay(200).Wait();
            bool result = false;
            // The preliminary header is sent only when neither isConnected nor isConfirmDelete is
            // set; SendDefaultKeyBlocksAsync sends the same seven values first too.
            if (!this.isConnected && !this.isConfirmDelete)
            {
                // Only indices 1 to 7 are written and index 0 keeps its value; WriteCommand reads
                // this shared array, so the assignments must precede the call.
                Operations.HeaderBytes[1] = 0x08;
                Operations.HeaderBytes[2] = 0x01;
                Operations.HeaderBytes[3] = 0x03;
                Operations.HeaderBytes[4] = 0x05;
                Operations.HeaderBytes[5] = 0x00;
                Operations.HeaderBytes[6] = 0x08;
                Operations.HeaderBytes[7] = 0x01;
                Operations.WriteCommand(
                    Operations.Channel,
                    Operations.DeviceStream,
                    Operations.DeviceHandleObtained,
                    Operations.HidHandle,
                    Operations.Driver,
                    1);
            }
            Operations.HeaderBytes[1] = 0x11;
            Operations.HeaderBytes[2] = 0x00;
            // The slot index is cast to byte, so an index above 255 wraps, for example 257 becomes
            // 1.
            Operations.HeaderBytes[3] = (byte)macro.macroIndex;
            Operations.HeaderBytes[4] = 0x03;
            Operations.HeaderBytes[5] = 0x00;
            Operations.HeaderBytes[6] = 0x00;
            Operations.HeaderBytes[7] = 0x00;
            Operations.WriteCommand(
                Operations.Channel,
                Operations.DeviceStream,
                Operations.DeviceHandleObtained,
                Operations.HidHandle,
                Operations.Driver,
                1);
            // An empty macro replaces entries 0 to 2 in place with zero-filled 65-byte reports,
            // which requires FeatureReports to exist and already hold at least three entries.
            if (macro.macroData.Count == 0)
            {
                Operations.FeatureReports[0] = new byte[65];
                Operations.FeatureReports[1] = new byte[65];
                Operations.FeatureReports[2] = new byte[65];
            }
            else
            {
                // Otherwise the list is created or cleared and refilled with the first three
                // macroData blocks; macroData needs at least three, and any beyond the third are
                // not sent.
                if (Operations.FeatureReports == null)
                {
                    Operations.FeatureReports = new List<byte[]>();
                }
                else
                {
                    Operations.FeatureReports.Clear();
                }
                Operations.FeatureReports.Add(macro.macroData[0]);
                Operations.FeatureReports.Add(macro.macroData[1]);
                Operations.FeatureReports.Add(macro.macroData[2]);
            }

            await this.SendReports(Operations.FeatureReports, 3, 2);
            // The flag is cleared before the refresh, so a later single write does not refresh
            // again unless the flag is set anew; no refresh happens while isResizing is set.
            if (this.isConnected && this.hasPendingRequest)
            {
                this.hasPendingRequest = false;
                if (!this.isResizing)
                {
                    await this.RefreshDeviceStateAsync();
                }
            }

            return result;
        }

        private async void RunAllMacros()
        {
            this.isPlaying = false;
            // When no keys are pressed, the profile is deleted by serial before its macros are
            // loaded.
            if (this.PressedKeys.Count == 0)
            { 
                this.DeleteProfileById(this.currentProfile.serial);
            }
            List<rioMacroList> list = this.LoadMacros(this.currentProfile.serial);
            if (list.Count > 0) 
            {
                // Counting from 1 makes i equal list.Count only on the last element; with three
                // macros, only the third write runs with hasPendingRequest set.
                int i = 1;
                using (List<rioMacroList>.Enumerator enumerator = list.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        rioMacroList list2 = enumerator.Current;
                        if (i == list.Count)
                        {
                            this.hasPendingRequest = true;
                        }
                        await this.WriteMacroAsync(list2);
                        i++;
                    }
                }
                // After the batch, the flag command is sent twice, 200 ms and then 100 ms apart,
                // before isTransferring is cleared.
                if (this.isTransferring)
                {
                    await Task.Delay(200);
                    this.SendFlagCommand(true);
                    await Task.Delay(100);
                    this.SendFlagCommand(true);
                    this.isTransferring = false;
                }
            }
            else if (!this.isResizing)
            {
                // Task.WaitAll blocks the calling thread until the default blocks are sent, and
                // the returned bool is discarded.
                Task.WaitAll(Task.Run<bool>(this.SendDefaultKeyBlocksAsync));
            }
            else
            {
                this.isBusy = false;
                this.isHidden = false;
                this.isNewProfile = false;
            }
        }

        /// <summary>
        /// Sets hasPendingRequest before the write, so a single macro write ends with a device
        /// state refresh when connected and not resizing.
        /// </summary>
        private async void ProcessMacro(rioMacroList macro)
        {
            this.hasPendingRequest = true;
            await this.WriteMacroAsync(macro);
        }

        /// <summary>
        /// Resets the reports, fills eight default key blocks, and sends two headers before
        /// ConfigReports. It returns isAltDown, which it clears at the start, so the result is
        /// false unless the flag is set again during SendReports.
        /// </summary>
        public async Task<bool> SendDefaultKeyBlocksAsync()
        {
            this.isAltDown = false;
            this.reportCount = 8;
            this.reportIndex = 1;
            Operations.InitializeReports();
            // FillKeyBlock is called for indices 0 to 7, so Blocks must hold at least eight
            // entries.
            for (int i = 0; i < 8; i++)
                Operations.FillKeyBlock(Operations.Blocks[i], i, true);
            Operations.HeaderBytes[1] = 0x08;
            Operations.HeaderBytes[2] = 0x01;
            Operations.HeaderBytes[3] = 0x03;
            Operations.HeaderBytes[4] = 0x05;
            Operations.HeaderBytes[5] = 0x00;
            Operations.HeaderBytes[6] = 0x08;
            Operations.HeaderBytes[7] = 0x01;
            Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
            Operations.HeaderBytes[1] = 13;
            Operations.HeaderBytes[2] = 0;
            Operations.HeaderBytes[3] = 0;
            Operations.HeaderBytes[4] = 8;
            Operations.HeaderBytes[5] = 0;
            Operations.HeaderBytes[6] = 0;
            Operations.HeaderBytes[7] = 0;
            Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
            await this.SendReports(Operations.ConfigReports, 3, 6);
            return this.isAltDown;
        }

        /// <summary>
        /// If KeyBlockGroups is empty, clears the busy, hidden and new-profile flags; otherwise it
        /// selects slot 1 and sends the first group through SendColourSlotAsync. It returns true on
        /// both paths.
        /// </summary>
        private async Task<bool> SendOperationsAsync()
        {
            this.isFilterEnabled = false;
            if (this.debugLogging)
            {
                Console.WriteLine("Option Records == " + Operations.KeyBlockGroups.Count);
            }
            if (Operations.KeyBlockGroups.Count == 0)
            {
                this.isBusy = false;
                this.isHidden = false;
                this.isNewProfile = false;
            }
            else if (Operations.KeyBlockGroups.Count > 0)
            {
                this.HighlightPanelByIndex(1);
                this.activeSlotLabel = this.slot1Label;
                List<byte[]> record = Operations.KeyBlockGroups.FirstOrDefault();
                byte keyName = 51;
                // isFilterEnabled is cleared at the start of the method and set to true only on
                // this path, before the colour slot send is awaited.
                this.isFilterEnabled = true;
                this.isBusy = false;
                await this.SendColourSlotAsync(keyName, 0, record);
            }
            // These resets run on both paths, after any send has completed.
            this.isBusy = false;
            this.isDragging = false;
            this.isConnected = false;
            return true;
        }
    }
}
