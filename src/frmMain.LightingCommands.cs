/*
 * Builds short runs of device frames and writes them through the shared Operations.HeaderBytes
 * buffer, filling bytes 1 to 7 and then calling Operations.WriteCommand for each frame. The buffer
 * keeps its contents between writes, so every frame sets all seven bytes again and the order of
 * the writes is the order the device receives them. Byte 0 of the buffer is never set here.
 * SendCommandSequence draws on the form's lightingMode, channelIndex and channelMode fields and
 * updates its busy and profile flags. The other three methods each send one byte value, with 51
 * and 4 in bytes 3 and 4 of the surrounding frames.
 */
using System.Windows.Forms;

namespace Nordeza
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Sends the frames chosen by step, and for some steps finishes the form's pending work.
        /// Steps 0, 1 and 2 have their own sequences, and any other value, negatives included,
        /// takes the default branch. firstValue, secondValue and thirdValue are written only by
        /// step 0 and the default branch. Steps 1 and 2 ignore them.
        /// </summary>
        private void SendCommandSequence(int step, 
            byte position, byte firstValue, byte secondValue, byte thirdValue)
        {
            // Each case ends with return, except where a pending request is handed to RunCycle.
            // There, break leaves the switch, the method ends, and the flag resets after it are
            // skipped.
            switch (step)
            {
                // Sends three frames: one with 8 and 1 in bytes 1 and 2, then the value frame,
                // then one with 8 and 2. In the last frame, bytes 4 and 5 are fixed at 4 and 50
                // instead of channelIndex and channelMode.
                case 0:
                    Operations.HeaderBytes[1] = 8;
                    Operations.HeaderBytes[2] = 1;
                    Operations.HeaderBytes[3] = lightingMode;
                    Operations.HeaderBytes[4] = channelIndex;
                    Operations.HeaderBytes[5] = channelMode;
                    Operations.HeaderBytes[6] = position;
                    Operations.HeaderBytes[7] = 3;
                    Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, 
                        Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
                    // Value frame with 20 in byte 1, one position below the given position, and
                    // the three values in bytes 4 to 6.
                    Operations.HeaderBytes[1] = 20;
                    Operations.HeaderBytes[2] = 0;
                    // position - 1 is an int, so a position of 3 gives 2. A position of 0 gives
                    // -1, which the byte cast turns into 255 under the default unchecked context.
                    Operations.HeaderBytes[3] = (byte)(position - 1);
                    Operations.HeaderBytes[4] = firstValue;
                    Operations.HeaderBytes[5] = secondValue;
                    Operations.HeaderBytes[6] = thirdValue;
                    Operations.HeaderBytes[7] = 0;
                    Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, 
                        Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
                    Operations.HeaderBytes[1] = 8;
                    Operations.HeaderBytes[2] = 2;
                    Operations.HeaderBytes[3] = lightingMode;
                    Operations.HeaderBytes[4] = 4;
                    Operations.HeaderBytes[5] = 50;
                    Operations.HeaderBytes[6] = position;
                    Operations.HeaderBytes[7] = 3;
                    Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, 
                        Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
                    // Only when the form is connected and has a request waiting does this step
                    // start another cycle. The flag is cleared before RunCycle runs, so a request
                    // raised during that cycle is kept rather than wiped.
                    if (isConnected && hasPendingRequest)
                    {
                        hasPendingRequest = false;
                        this.RunCycle();
                        // Leaves the switch with isHidden, isNewProfile and isBusy unchanged. The
                        // cycle started by RunCycle is left to handle them.
                        break;
                    }
                    // With no cycle to chain, step 0 clears these three flags, including isBusy.
                    this.isHidden = false;
                    this.isNewProfile = false;
                    this.isBusy = false;
                    return;
                // Sends two frames with the same channel fields, first with 8 and 1 in bytes 1 and
                // 2, then with 8 and 2. No value frame goes between them, and no pending-request
                // check follows.
                case 1:
                    Operations.HeaderBytes[1] = 8;
                    Operations.HeaderBytes[2] = 1;
                    Operations.HeaderBytes[3] = lightingMode;
                    Operations.HeaderBytes[4] = channelIndex;
                    Operations.HeaderBytes[5] = channelMode;
                    Operations.HeaderBytes[6] = position;
                    Operations.HeaderBytes[7] = 3;
                    Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, 
                        Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
                    Operations.HeaderBytes[1] = 8;
                    Operations.HeaderBytes[2] = 2;
                    Operations.HeaderBytes[3] = lightingMode;
                    Operations.HeaderBytes[4] = channelIndex;
                    Operations.HeaderBytes[5] = channelMode;
                    Operations.HeaderBytes[6] = position;
                    Operations.HeaderBytes[7] = 3;
                    Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, 
                        Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
                    // Step 1 is the only branch that sets isAcknowledged, and it leaves every
                    // other flag alone.
                    this.isAcknowledged = true;
                    return;
                // Works like step 1, except that the first frame carries 0 in byte 5 instead of
                // channelMode, and it ends with the same pending-request handling as step 0.
                case 2:
                    Operations.HeaderBytes[1] = 8;
                    Operations.HeaderBytes[2] = 1;
                    Operations.HeaderBytes[3] = lightingMode;
                    Operations.HeaderBytes[4] = channelIndex;
                    Operations.HeaderBytes[5] = 0;
                    Operations.HeaderBytes[6] = position;
                    Operations.HeaderBytes[7] = 3;
                    Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, 
                        Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
                    Operations.HeaderBytes[1] = 8;
                    Operations.HeaderBytes[2] = 2;
                    Operations.HeaderBytes[3] = lightingMode;
                    Operations.HeaderBytes[4] = channelIndex;
                    Operations.HeaderBytes[5] = channelMode;
                    Operations.HeaderBytes[6] = position;
                    Operations.HeaderBytes[7] = 3;
                    Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, 
                        Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
                    // Same chaining rule as step 0. The flag is cleared before RunCycle, and break
                    // skips the resets below.
                    if (isConnected && hasPendingRequest)
                    {
                        hasPendingRequest = false;
                        this.RunCycle();
                        break;
                    }
                    // Unlike step 0, this branch does not clear isBusy.
                    this.isHidden = false;
                    this.isNewProfile = false;
                    return;
                // Any step other than 0, 1 or 2 sends the value frame and then a frame with 8 and
                // 2 carrying the channel fields. No frame with 8 and 1 is sent before it.
                default:
                    Operations.HeaderBytes[1] = 20;
                    Operations.HeaderBytes[2] = 0;
                    Operations.HeaderBytes[3] = (byte)(position - 1);
                    Operations.HeaderBytes[4] = firstValue;
                    Operations.HeaderBytes[5] = secondValue;
                    Operations.HeaderBytes[6] = thirdValue;
                    Operations.HeaderBytes[7] = 0;
                    Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, 
                        Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
                    // This frame repeats the last frame of step 1 byte for byte, so the device
                    // sees the same trailing frame in both paths.
                    Operations.HeaderBytes[1] = 8;
                    Operations.HeaderBytes[2] = 2;
                    Operations.HeaderBytes[3] = lightingMode;
                    Operations.HeaderBytes[4] = channelIndex;
                    Operations.HeaderBytes[5] = channelMode;
                    Operations.HeaderBytes[6] = position;
                    Operations.HeaderBytes[7] = 3;
                    Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, 
                        Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
                    return;
            }
        }

        /// <summary>
        /// Sends a frame with 8, 1, 51, 4, then a frame with 4 in byte 1 and the level in byte 2,
        /// then a frame with 8, 2, 51, 4, 50. Nothing is read back, and no form flags change.
        /// </summary>
        private void SendLevelCommand(int level)
        {
            Operations.HeaderBytes[1] = 8;
            Operations.HeaderBytes[2] = 1;
            Operations.HeaderBytes[3] = 51;
            Operations.HeaderBytes[4] = 4;
            Operations.HeaderBytes[5] = 0;
            Operations.HeaderBytes[6] = 0;
            Operations.HeaderBytes[7] = 3;
            Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, 
                Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
            // The cast keeps only the low eight bits. A level of 300 is sent as 44, 256 as 0, and
            // -1 as 255.
            byte levelValue = (byte)level;
            Operations.HeaderBytes[1] = 4;
            Operations.HeaderBytes[2] = levelValue;
            Operations.HeaderBytes[3] = 0;
            Operations.HeaderBytes[4] = 0;
            Operations.HeaderBytes[5] = 0;
            Operations.HeaderBytes[6] = 0;
            Operations.HeaderBytes[7] = 0;
            Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, 
                Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
            Operations.HeaderBytes[1] = 8;
            Operations.HeaderBytes[2] = 2;
            Operations.HeaderBytes[3] = 51;
            Operations.HeaderBytes[4] = 4;
            Operations.HeaderBytes[5] = 50;
            Operations.HeaderBytes[6] = 0;
            Operations.HeaderBytes[7] = 3;
            Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, 
                Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
        }

        /// <summary>
        /// Sends the same three-frame group three times in a row: a frame with 8, 1, 51, 4, then a
        /// frame with 9 in byte 1 and the flag in byte 2, then a frame with 8, 2, 51, 4, 50. That
        /// makes nine writes per call.
        /// </summary>
        private void SendFlagCommand(bool enabled)
        {
            byte flagValue = 0;
            Operations.HeaderBytes[1] = 8;
            Operations.HeaderBytes[2] = 1;
            Operations.HeaderBytes[3] = 51;
            Operations.HeaderBytes[4] = 4;
            Operations.HeaderBytes[5] = 0;
            Operations.HeaderBytes[6] = 0;
            Operations.HeaderBytes[7] = 3;
            Operations.WriteCommand(Operations.Channel, Operations.DeviceStream,
                Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
            // flagValue starts at 0 and only ever becomes 1. Since enabled cannot change during
            // the call, all three groups carry the same value.
            if (enabled)
            {
                flagValue = 1;
            }
            Operations.HeaderBytes[1] = 9;
            Operations.HeaderBytes[2] = flagValue;
            Operations.HeaderBytes[3] = 0;
            Operations.HeaderBytes[4] = 0;
            Operations.HeaderBytes[5] = 0;
            Operations.HeaderBytes[6] = 0;
            Operations.HeaderBytes[7] = 0;
            Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, 
                Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
            Operations.HeaderBytes[1] = 8;
            Operations.HeaderBytes[2] = 2;
            Operations.HeaderBytes[3] = 51;
            Operations.HeaderBytes[4] = 4;
            Operations.HeaderBytes[5] = 50;
            Operations.HeaderBytes[6] = 0;
            Operations.HeaderBytes[7] = 3;
            Operations.WriteCommand(Operations.Channel, Operations.DeviceStream,
                Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
            // Second group, byte for byte the same as the first. Bytes 5 to 7 have to be written
            // again because the previous frame left 50, 0 and 3 in them.
            Operations.HeaderBytes[1] = 8;
            Operations.HeaderBytes[2] = 1;
            Operations.HeaderBytes[3] = 51;
            Operations.HeaderBytes[4] = 4;
            Operations.HeaderBytes[5] = 0;
            Operations.HeaderBytes[6] = 0;
            Operations.HeaderBytes[7] = 3;
            Operations.WriteCommand(Operations.Channel, Operations.DeviceStream,
                Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
            if (enabled)
            {
                flagValue = 1;
            }
            Operations.HeaderBytes[1] = 9;
            Operations.HeaderBytes[2] = flagValue;
            Operations.HeaderBytes[3] = 0;
            Operations.HeaderBytes[4] = 0;
            Operations.HeaderBytes[5] = 0;
            Operations.HeaderBytes[6] = 0;
            Operations.HeaderBytes[7] = 0;
            Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, 
                Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
            Operations.HeaderBytes[1] = 8;
            Operations.HeaderBytes[2] = 2;
            Operations.HeaderBytes[3] = 51;
            Operations.HeaderBytes[4] = 4;
            Operations.HeaderBytes[5] = 50;
            Operations.HeaderBytes[6] = 0;
            Operations.HeaderBytes[7] = 3;
            Operations.WriteCommand(Operations.Channel, Operations.DeviceStream,
                Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
            // Third group, again the same as the first.
            Operations.HeaderBytes[1] = 8;
            Operations.HeaderBytes[2] = 1;
            Operations.HeaderBytes[3] = 51;
            Operations.HeaderBytes[4] = 4;
            Operations.HeaderBytes[5] = 0;
            Operations.HeaderBytes[6] = 0;
            Operations.HeaderBytes[7] = 3;
            Operations.WriteCommand(Operations.Channel, Operations.DeviceStream,
                Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
            if (enabled)
            {
                flagValue = 1;
            }
            Operations.HeaderBytes[1] = 9;
            Operations.HeaderBytes[2] = flagValue;
            Operations.HeaderBytes[3] = 0;
            Operations.HeaderBytes[4] = 0;
            Operations.HeaderBytes[5] = 0;
            Operations.HeaderBytes[6] = 0;
            Operations.HeaderBytes[7] = 0;
            Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, 
                Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
            Operations.HeaderBytes[1] = 8;
            Operations.HeaderBytes[2] = 2;
            Operations.HeaderBytes[3] = 51;
            Operations.HeaderBytes[4] = 4;
            Operations.HeaderBytes[5] = 50;
            Operations.HeaderBytes[6] = 0;
            Operations.HeaderBytes[7] = 3;
            Operations.WriteCommand(Operations.Channel, Operations.DeviceStream,
                Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
        }
        /// <summary>
        /// Same three-frame shape as SendLevelCommand, but the middle frame carries 1 in byte 1 and
        /// the mode in byte 2.
        /// </summary>
        private void SendModeCommand(int mode)
        {
            // Only the low eight bits of mode are kept. A mode of 258 is sent as 2.
            byte modeValue = (byte)mode;
            Operations.HeaderBytes[1] = 8;
            Operations.HeaderBytes[2] = 1;
            Operations.HeaderBytes[3] = 51;
            Operations.HeaderBytes[4] = 4;
            Operations.HeaderBytes[5] = 0;
            Operations.HeaderBytes[6] = 0;
            Operations.HeaderBytes[7] = 3;
            Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, 
                Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
            // Bytes 3 to 7 are zeroed so that 51, 4 and 3 from the frame just written do not carry
            // into this one.
            Operations.HeaderBytes[1] = 1;
            Operations.HeaderBytes[2] = modeValue;
            Operations.HeaderBytes[3] = 0;
            Operations.HeaderBytes[4] = 0;
            Operations.HeaderBytes[5] = 0;
            Operations.HeaderBytes[6] = 0;
            Operations.HeaderBytes[7] = 0;
            Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, 
                Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
            Operations.HeaderBytes[1] = 8;
            Operations.HeaderBytes[2] = 2;
            Operations.HeaderBytes[3] = 51;
            Operations.HeaderBytes[4] = 4;
            Operations.HeaderBytes[5] = 50;
            Operations.HeaderBytes[6] = 0;
            Operations.HeaderBytes[7] = 3;
            Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, 
                Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
        }
    }
}
