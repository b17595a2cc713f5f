/*
 * Handles the main form's colour swatch buttons. Clicking a swatch outlines it, copies its
 * background colour into the shared fields ValueA, ValueB and ValueC, and stores its step number
 * in CurrentStep; step and colour then go to SendCommandSequence. The picker-opening handlers and
 * the multicolour handler only change CurrentStep, so the next intensity change sends that step
 * with whatever colour the last swatch click left. OnIntensityChanged recomputes channelIndex from
 * the trackbar and resends through the same call. SendColorCommand fills the shared
 * Operations.HeaderBytes buffer and writes it to the device twice.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Management;
using AutoUpdaterDotNET;

using Nordeza.Controls;
using Syncfusion.Windows.Forms;

namespace Nordeza
{
    public partial class frmMain : Form
    {
        #region
        //---------------
        // Click Actions
        //---------------
        private void SelectSwatch1(object sender, EventArgs e)
        {
            ((ButtonAdv)sender).FlatAppearance.BorderSize = 2;
            ((ButtonAdv)sender).FlatAppearance.BorderColor = Color.Black;

            // Every swatch button except ButtonOne, whose colour is read below, goes back to a
            // thin border. The sender's border is set before these resets, so a sender that
            // appears in this list would end with size 1.
            ButtonEight.FlatAppearance.BorderSize = 1;
            ButtonSeven.FlatAppearance.BorderSize = 1;
            ButtonSix.FlatAppearance.BorderSize = 1;
            ButtonFive.FlatAppearance.BorderSize = 1;
            ButtonFour.FlatAppearance.BorderSize = 1;
            ButtonThree.FlatAppearance.BorderSize = 1;
            ButtonTwo.FlatAppearance.BorderSize = 1;
            // Steps count from 1. The value is sent to the device as is, and minus one it becomes
            // the key index below.
            CurrentStep = 1;

            // Each Color component is 0 to 255, so the (byte) casts in the send call leave these
            // values intact; a swatch of RGB(255, 128, 0) sends 255, 128, 0.
            ValueA = ButtonOne.BackColor.R;
            ValueB = ButtonOne.BackColor.G;
            ValueC = ButtonOne.BackColor.B;

            // Both branches pass 0 as the first argument; only SelectSwatch8 and
            // OnIntensityChanged pass 2.
            if (lightingMode == 0)
            {
                SendCommandSequence(0, (byte)(CurrentStep), (byte)ValueA, (byte)ValueB, (byte)ValueC);
            }
            else
            {
                SendCommandSequence(0, (byte)(CurrentStep), (byte)ValueA, (byte)ValueB, (byte)ValueC);
            }
            // SetKeyColor takes a zero-based index: step 1 gives 0 and step 7 gives 6.
            SetKeyColor((byte)(CurrentStep - 1));

        }

        /// <summary>
        /// Shows the colour picker and makes step 2 current without sending anything. ValueA to
        /// ValueC keep the last swatch's colour, so an intensity change before another swatch click
        /// sends step 2 with that colour.
        /// </summary>
        private void OpenColorPicker2(object sender, EventArgs e)
        {
            colorPicker.Visible = true;
            CurrentStep = 2;

        }

        /// <summary>
        /// Same as OpenColorPicker2, for step 3.
        /// </summary>
        private void OpenColorPicker3(object sender, EventArgs e)
        {
            colorPicker.Visible = true;
            CurrentStep = 3;
        }

        /// <summary>
        /// Same as OpenColorPicker2, for step 4.
        /// </summary>
        private void OpenColorPicker4(object sender, EventArgs e)
        {
            colorPicker.Visible = true;
            CurrentStep = 4;
        }

        /// <summary>
        /// Same as OpenColorPicker2, for step 5.
        /// </summary>
        private void OpenColorPicker5(object sender, EventArgs e)
        {
            colorPicker.Visible = true;
            CurrentStep = 5;
        }

        /// <summary>
        /// Same as OpenColorPicker2, for step 6.
        /// </summary>
        private void OpenColorPicker6(object sender, EventArgs e)
        {
            colorPicker.Visible = true;
            CurrentStep = 6;

        }

        /// <summary>
        /// Same as OpenColorPicker2, for step 7; no picker handler here sets step 1 or 8.
        /// </summary>
        private void OpenColorPicker7(object sender, EventArgs e)
        {
            colorPicker.Visible = true;
            CurrentStep = 7;
        }

        /// <summary>
        /// Only selects step 8; no outline change, colour read or device write happens here.
        /// </summary>
        private void SelectMulticolourStep(object sender, EventArgs e)
        {
            CurrentStep = 8;
        }

        /// <summary>
        /// From here on the step number and the button that supplies the colour run in opposite
        /// directions: step 2 reads ButtonEight, step 3 ButtonSeven, down to step 8 reading
        /// ButtonTwo.
        /// </summary>
        private void SelectSwatch2(object sender, EventArgs e)
        {
            ((ButtonAdv)sender).FlatAppearance.BorderColor = Color.Black;
            ((ButtonAdv)sender).FlatAppearance.BorderSize = 2;

            // ButtonEight, whose colour this step reads, is the one button left out of the reset.
            ButtonOne.FlatAppearance.BorderSize = 1;
            ButtonSeven.FlatAppearance.BorderSize = 1;
            ButtonSix.FlatAppearance.BorderSize = 1;
            ButtonFive.FlatAppearance.BorderSize = 1;
            ButtonFour.FlatAppearance.BorderSize = 1;
            ButtonThree.FlatAppearance.BorderSize = 1;
            ButtonTwo.FlatAppearance.BorderSize = 1;
            CurrentStep = 2;

            // Step 2 takes its colour from ButtonEight, not ButtonTwo.
            ValueA = ButtonEight.BackColor.R;
            ValueB = ButtonEight.BackColor.G;
            ValueC = ButtonEight.BackColor.B;

            if (lightingMode == 0)
            {
                SendCommandSequence(0, (byte)(CurrentStep), (byte)ValueA, (byte)ValueB, (byte)ValueC);
            }
            else
            {
                SendCommandSequence(0, (byte)(CurrentStep), (byte)ValueA, (byte)ValueB, (byte)ValueC);
            }
            // Step 2 gives key index 1.
            SetKeyColor((byte)(CurrentStep - 1));
        }

        private void SelectSwatch3(object sender, EventArgs e)
        {
            ((ButtonAdv)sender).FlatAppearance.BorderColor = Color.Black;
            ((ButtonAdv)sender).FlatAppearance.BorderSize = 2;

            // ButtonSeven is skipped here because it supplies the colour for step 3.
            ButtonEight.FlatAppearance.BorderSize = 1;
            ButtonOne.FlatAppearance.BorderSize = 1;
            ButtonSix.FlatAppearance.BorderSize = 1;
            ButtonFive.FlatAppearance.BorderSize = 1;
            ButtonFour.FlatAppearance.BorderSize = 1;
            ButtonThree.FlatAppearance.BorderSize = 1;
            ButtonTwo.FlatAppearance.BorderSize = 1;

            CurrentStep = 3;

            ValueA = ButtonSeven.BackColor.R;
            ValueB = ButtonSeven.BackColor.G;
            ValueC = ButtonSeven.BackColor.B;

            if (lightingMode == 0)
            {
                SendCommandSequence(0, (byte)(CurrentStep), (byte)ValueA, (byte)ValueB, (byte)ValueC);
            }
            else
            {
                SendCommandSequence(0, (byte)(CurrentStep), (byte)ValueA, (byte)ValueB, (byte)ValueC);
            }
            // Step 3 gives key index 2.
            SetKeyColor((byte)(CurrentStep - 1));
        }

        private void SelectSwatch4(object sender, EventArgs e)
        {
            ((ButtonAdv)sender).FlatAppearance.BorderColor = Color.Black;
            ((ButtonAdv)sender).FlatAppearance.BorderSize = 2;

            // ButtonSix is left out of the reset because it supplies step 4's colour.
            ButtonEight.FlatAppearance.BorderSize = 1;
            ButtonSeven.FlatAppearance.BorderSize = 1;
            ButtonOne.FlatAppearance.BorderSize = 1;
            ButtonFive.FlatAppearance.BorderSize = 1;
            ButtonFour.FlatAppearance.BorderSize = 1;
            ButtonThree.FlatAppearance.BorderSize = 1;
            ButtonTwo.FlatAppearance.BorderSize = 1;
            CurrentStep = 4;

            ValueA = ButtonSix.BackColor.R;
            ValueB = ButtonSix.BackColor.G;
            ValueC = ButtonSix.BackColor.B;

            if (lightingMode == 0)
            {
                SendCommandSequence(0, (byte)(CurrentStep), (byte)ValueA, (byte)ValueB, (byte)ValueC);
            }
            else
            {
                SendCommandSequence(0, (byte)(CurrentStep), (byte)ValueA, (byte)ValueB, (byte)ValueC);
            }
            // Step 4 gives key index 3.
            SetKeyColor((byte)(CurrentStep - 1));
        }

        private void SelectSwatch5(object sender, EventArgs e)
        {
            ((ButtonAdv)sender).FlatAppearance.BorderColor = Color.Black;
            ((ButtonAdv)sender).FlatAppearance.BorderSize = 2;
            // ButtonFive is left out of the reset because it supplies step 5's colour; this is the
            // only step whose number matches its button's name apart from step 1.
            ButtonEight.FlatAppearance.BorderSize = 1;
            ButtonSeven.FlatAppearance.BorderSize = 1;
            ButtonSix.FlatAppearance.BorderSize = 1;
            ButtonOne.FlatAppearance.BorderSize = 1;
            ButtonFour.FlatAppearance.BorderSize = 1;
            ButtonThree.FlatAppearance.BorderSize = 1;
            ButtonTwo.FlatAppearance.BorderSize = 1;
            CurrentStep = 5;

            ValueA = ButtonFive.BackColor.R;
            ValueB = ButtonFive.BackColor.G;
            ValueC = ButtonFive.BackColor.B;

            if (lightingMode == 0)
            {
                SendCommandSequence(0, (byte)(CurrentStep), (byte)ValueA, (byte)ValueB, (byte)ValueC);
            }
            else
            {
                SendCommandSequence(0, (byte)(CurrentStep), (byte)ValueA, (byte)ValueB, (byte)ValueC);
            }
            SetKeyColor((byte)(CurrentStep - 1));
        }

        private void SelectSwatch6(object sender, EventArgs e)
        {
            ((ButtonAdv)sender).FlatAppearance.BorderColor = Color.Black;
            ((ButtonAdv)sender).FlatAppearance.BorderSize = 2;

            // ButtonFour is left out of the reset because it supplies step 6's colour.
            ButtonEight.FlatAppearance.BorderSize = 1;
            ButtonSeven.FlatAppearance.BorderSize = 1;
            ButtonSix.FlatAppearance.BorderSize = 1;
            ButtonFive.FlatAppearance.BorderSize = 1;
            ButtonOne.FlatAppearance.BorderSize = 1;
            ButtonThree.FlatAppearance.BorderSize = 1;
            ButtonTwo.FlatAppearance.BorderSize = 1;
            CurrentStep = 6;

            ValueA = ButtonFour.BackColor.R;
            ValueB = ButtonFour.BackColor.G;
            ValueC = ButtonFour.BackColor.B;

            if (lightingMode == 0)
            {
                SendCommandSequence(0, (byte)(CurrentStep), (byte)ValueA, (byte)ValueB, (byte)ValueC);
            }
            else
            {
                SendCommandSequence(0, (byte)(CurrentStep), (byte)ValueA, (byte)ValueB, (byte)ValueC);
            }
            SetKeyColor((byte)(CurrentStep - 1));
        }

        private void SelectSwatch7(object sender, EventArgs e)
        {
            ((ButtonAdv)sender).FlatAppearance.BorderColor = Color.Black;
            ((ButtonAdv)sender).FlatAppearance.BorderSize = 2;

            // ButtonThree is left out of the reset because it supplies step 7's colour.
            ButtonEight.FlatAppearance.BorderSize = 1;
            ButtonSeven.FlatAppearance.BorderSize = 1;
            ButtonSix.FlatAppearance.BorderSize = 1;
            ButtonFive.FlatAppearance.BorderSize = 1;
            ButtonFour.FlatAppearance.BorderSize = 1;
            ButtonOne.FlatAppearance.BorderSize = 1;
            ButtonTwo.FlatAppearance.BorderSize = 1;
            CurrentStep = 7;

            ValueA = ButtonThree.BackColor.R;
            ValueB = ButtonThree.BackColor.G;
            ValueC = ButtonThree.BackColor.B;

            if (lightingMode == 0)
            {
                SendCommandSequence(0, (byte)(CurrentStep), (byte)ValueA, (byte)ValueB, (byte)ValueC);
            }
            else
            {
                SendCommandSequence(0, (byte)(CurrentStep), (byte)ValueA, (byte)ValueB, (byte)ValueC);
            }
            SetKeyColor((byte)(CurrentStep - 1));
        }

        /// <summary>
        /// Unlike steps 1 to 7, this handler ignores lightingMode, passes 2 as the first argument
        /// and calls no SetKeyColor.
        /// </summary>
        private void SelectSwatch8(object sender, EventArgs e)
        {
            ((ButtonAdv)sender).FlatAppearance.BorderColor = Color.Black;
            ((ButtonAdv)sender).FlatAppearance.BorderSize = 2;

            ButtonEight.FlatAppearance.BorderSize = 1;
            ButtonSeven.FlatAppearance.BorderSize = 1;
            ButtonSix.FlatAppearance.BorderSize = 1;
            ButtonFive.FlatAppearance.BorderSize = 1;
            ButtonFour.FlatAppearance.BorderSize = 1;
            ButtonThree.FlatAppearance.BorderSize = 1;
            ButtonOne.FlatAppearance.BorderSize = 1;
            CurrentStep = 8;


            // Step 8 takes its colour from ButtonTwo.
            ValueA = ButtonTwo.BackColor.R;
            ValueB = ButtonTwo.BackColor.G;
            ValueC = ButtonTwo.BackColor.B;

            SendCommandSequence(2, (byte)(CurrentStep), (byte)ValueA, (byte)ValueB, (byte)ValueC);
        }

        private void OnIntensityChanged(object sender, EventArgs e)
        {
            // Inverts the trackbar: value 0 gives 11, value 3 gives 8 and value 11 gives 0. A
            // value above 11 would wrap through the byte cast, so 12 gives 255.
            channelIndex = (byte)(11 - intensityTrackBar.Value);
            // Resends the current step and colour, so moving the slider re-applies the last
            // selection. CurrentStep may have been set by a picker handler rather than by a swatch
            // click.
            SendCommandSequence(2, (byte)(CurrentStep), (byte)ValueA, (byte)ValueB, (byte)ValueC);
        }

        /// <summary>
        /// Writes one position/value pair as two consecutive packets through the shared
        /// Operations.HeaderBytes buffer. Slot 0 is never written here, so it keeps whatever it
        /// held before.
        /// </summary>
        private void SendColorCommand(byte position, byte value)
        {
            // First packet: slot 2 is 1, and slots 3 to 5 carry the form's lightingMode,
            // channelIndex and channelMode.
            Operations.HeaderBytes[1] = 8;
            Operations.HeaderBytes[2] = 1;
            Operations.HeaderBytes[3] = lightingMode;
            Operations.HeaderBytes[4] = channelIndex;
            Operations.HeaderBytes[5] = channelMode;
            Operations.HeaderBytes[6] = position;
            Operations.HeaderBytes[7] = value;
            // WriteCommand reads the buffer through Operations rather than as an argument, so this
            // write must happen before the next lines overwrite HeaderBytes.
            Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);

            // The second packet has 2 in slot 2 and puts the fixed values 4 and 50 in place of
            // channelIndex and channelMode. Position and value repeat unchanged.
            Operations.HeaderBytes[1] = 8;
            Operations.HeaderBytes[2] = 2;
            Operations.HeaderBytes[3] = lightingMode;
            Operations.HeaderBytes[4] = 4;
            Operations.HeaderBytes[5] = 50;
            Operations.HeaderBytes[6] = position;
            Operations.HeaderBytes[7] = value;
            // Same write call as the first packet, now sending the overwritten buffer contents.
            Operations.WriteCommand(Operations.Channel, Operations.DeviceStream, Operations.DeviceHandleObtained, Operations.HidHandle, Operations.Driver, 1);
        }
        #endregion

    }   

}
