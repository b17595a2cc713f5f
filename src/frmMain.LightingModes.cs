/*
 * Click handlers for the main form's lighting-mode buttons, plus a few on/off toggles and two
 * reset routines. Each mode handler marks the clicked ButtonAdv as the one active button by
 * swapping background images and stores a mode number in lightingMode. It then enables, disables,
 * shows or hides the shared ButtonOne–ButtonEight and direction controls, and ends by calling
 * SendCommandSequence with a step and ValueA–ValueC narrowed to bytes. Controls that a handler
 * leaves alone keep whatever the previous mode set, so what appears on screen depends on the order
 * of clicks. The reset routines clear static state on Operations as well as this form's key
 * buffers and text boxes.
 */
namespace Nordeza
{
    using App.Resources;
    using AutoUpdaterDotNET;
    using Shared;
    using Syncfusion.Windows.Forms;
    using System;
    using System.Data.SQLite;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class frmMain : Form
    {
        /// <summary>
        /// Wave is the only mode here that shows the four direction buttons and their label. The
        /// Radar, Rain, Spectrum and Ripple handlers hide them again.
        /// </summary>
        private void SelectWaveMode(object sender, EventArgs e)
        {
            // The cast throws InvalidCastException if this handler is wired to a control that is
            // not a ButtonAdv.
            ButtonAdv button = (ButtonAdv) sender;
            // The image swap only runs when a different button is clicked. Clicking the active
            // button again skips it but still resends the command below.
            if (this.activeButton != button)
            {
                button.BackgroundImage =
                    ImageResources.buttonRedGradient26;
                // activeButton is null before any mode has been chosen, so on the first click
                // there is no previous button to darken.
                if (this.activeButton != null)
                {
                    this.activeButton.BackgroundImage =
                        ImageResources.buttonBlackGradient26;
                }
                // activeButton is the one marker that every Select*Mode handler reads and writes,
                // which keeps at most one mode button red.
                this.activeButton = button;
            }
            this.lightingMode = 13;
            this.ButtonOne.Enabled = true;
            this.ButtonEight.Enabled = true;
            this.ButtonSeven.Enabled = true;
            this.ButtonSix.Enabled = true;
            this.ButtonFive.Enabled = true;
            this.ButtonFour.Enabled = true;
            this.ButtonThree.Enabled = true;
            this.ButtonTwo.Enabled = true;
            this.ButtonTwo.Visible = true;
            this.directionLeftButton.Visible = true;
            this.directionUpButton.Visible = true;
            this.directionDownButton.Visible = true;
            this.directionRightButton.Visible = true;
            this.directionLabel.Visible = true;
            this.ResetButtonColors();
            // In an unchecked context each (byte) cast keeps only the low 8 bits, so a value of
            // 300 is sent as 44. CurrentStep and ValueA–ValueC need to stay within 0–255.
            this.SendCommandSequence(0, (byte) this.CurrentStep,
                (byte) this.ValueA, (byte) this.ValueB,
                (byte) this.ValueC);
        }

        private void SelectRadarMode(object sender, EventArgs e)
        {
            ButtonAdv button = (ButtonAdv) sender;
            if (this.activeButton != button)
            {
                button.BackgroundImage =
                    ImageResources.buttonRedGradient26;
                if (this.activeButton != null)
                {
                    this.activeButton.BackgroundImage =
                        ImageResources.buttonBlackGradient26;
                }
                this.activeButton = button;
            }
            this.lightingMode = 10;
            // This overwrites the shared CurrentStep before it is sent. After Radar, the Wave,
            // Spectrum, Ripple, Static and Breathe handlers also send 8 until something else
            // changes CurrentStep.
            this.CurrentStep = 8;
            this.ButtonOne.Enabled = true;
            this.ButtonEight.Enabled = true;
            this.ButtonSeven.Enabled = true;
            this.ButtonSix.Enabled = true;
            this.ButtonFive.Enabled = true;
            this.ButtonFour.Enabled = true;
            this.ButtonThree.Enabled = true;
            this.ButtonTwo.Enabled = true;
            this.ButtonTwo.Visible = true;
            // Radar, Rain, Spectrum and Ripple each hide the direction controls that Wave shows.
            this.directionLeftButton.Visible = false;
            this.directionUpButton.Visible = false;
            this.directionDownButton.Visible = false;
            this.directionRightButton.Visible = false;
            this.directionLabel.Visible = false;
            this.ResetButtonColors();
            this.SendCommandSequence(0, (byte) this.CurrentStep,
                (byte) this.ValueA, (byte) this.ValueB,
                (byte) this.ValueC);
        }

        private void SelectRainMode(object sender, EventArgs e)
        {
            ButtonAdv button = (ButtonAdv) sender;
            if (this.activeButton != button)
            {
                button.BackgroundImage =
                    ImageResources.buttonRedGradient26;
                if (this.activeButton != null)
                {
                    this.activeButton.BackgroundImage =
                        ImageResources.buttonBlackGradient26;
                }
                this.activeButton = button;
            }
            this.lightingMode = 11;
            this.ButtonOne.Enabled = true;
            this.ButtonEight.Enabled = true;
            this.ButtonSeven.Enabled = true;
            this.ButtonSix.Enabled = true;
            this.ButtonFive.Enabled = true;
            this.ButtonFour.Enabled = true;
            this.ButtonThree.Enabled = true;
            this.ButtonTwo.Enabled = true;
            this.ButtonTwo.Visible = true;
            this.directionLeftButton.Visible = false;
            this.directionUpButton.Visible = false;
            this.directionDownButton.Visible = false;
            this.directionRightButton.Visible = false;
            this.directionLabel.Visible = false;
            this.ResetButtonColors();
            // Rain sends a fixed step of 7 without storing it, so CurrentStep keeps its earlier
            // value for the next mode that sends it.
            this.SendCommandSequence(0, 7, (byte) this.ValueA,
                (byte) this.ValueB, (byte) this.ValueC);
        }

        private void SelectOffMode(object sender, EventArgs e)
        {
            ButtonAdv button = (ButtonAdv) sender;
            if (this.activeButton != button)
            {
                button.BackgroundImage =
                    ImageResources.buttonRedGradient26;
                if (this.activeButton != null)
                {
                    this.activeButton.BackgroundImage =
                        ImageResources.buttonBlackGradient26;
                }
                this.activeButton = button;
            }
            this.lightingMode = 1;
            // Off disables all eight buttons but leaves their Visible flags and the direction
            // controls as the last mode set them.
            this.ButtonOne.Enabled = false;
            this.ButtonEight.Enabled = false;
            this.ButtonSeven.Enabled = false;
            this.ButtonSix.Enabled = false;
            this.ButtonFive.Enabled = false;
            this.ButtonFour.Enabled = false;
            this.ButtonThree.Enabled = false;
            this.ButtonTwo.Enabled = false;
            this.ResetButtonColors();
            // Zero is sent for the step and all three values, whatever ValueA–ValueC hold. Those
            // fields are left unchanged, so the next mode resends them.
            this.SendCommandSequence(0, 0, 0, 0, 0);
        }

        private void SelectSpectrumMode(object sender, EventArgs e)
        {
            ButtonAdv button = (ButtonAdv) sender;
            if (this.activeButton != button)
            {
                button.BackgroundImage =
                    ImageResources.buttonRedGradient26;
                if (this.activeButton != null)
                {
                    this.activeButton.BackgroundImage =
                        ImageResources.buttonBlackGradient26;
                }
                this.activeButton = button;
            }
            this.lightingMode = 8;
            // Spectrum leaves only ButtonTwo usable.
            this.ButtonOne.Enabled = false;
            this.ButtonEight.Enabled = false;
            this.ButtonSeven.Enabled = false;
            this.ButtonSix.Enabled = false;
            this.ButtonFive.Enabled = false;
            this.ButtonFour.Enabled = false;
            this.ButtonThree.Enabled = false;
            this.ButtonTwo.Enabled = true;
            this.ButtonTwo.Visible = true;
            this.directionLeftButton.Visible = false;
            this.directionUpButton.Visible = false;
            this.directionDownButton.Visible = false;
            this.directionRightButton.Visible = false;
            this.directionLabel.Visible = false;
            this.ResetButtonColors();
            this.SendCommandSequence(0, (byte) this.CurrentStep,
                (byte) this.ValueA, (byte) this.ValueB,
                (byte) this.ValueC);
        }

        private void SelectRippleMode(object sender, EventArgs e)
        {
            ButtonAdv button = (ButtonAdv) sender;
            if (this.activeButton != button)
            {
                button.BackgroundImage =
                    ImageResources.buttonRedGradient26;
                if (this.activeButton != null)
                {
                    this.activeButton.BackgroundImage =
                        ImageResources.buttonBlackGradient26;
                }
                this.activeButton = button;
            }
            this.lightingMode = 12;
            this.ButtonOne.Enabled = true;
            this.ButtonEight.Enabled = true;
            this.ButtonSeven.Enabled = true;
            this.ButtonSix.Enabled = true;
            this.ButtonFive.Enabled = true;
            this.ButtonFour.Enabled = true;
            this.ButtonThree.Enabled = true;
            this.ButtonTwo.Enabled = true;
            this.ButtonTwo.Visible = true;
            this.directionLeftButton.Visible = false;
            this.directionUpButton.Visible = false;
            this.directionDownButton.Visible = false;
            this.directionRightButton.Visible = false;
            this.directionLabel.Visible = false;
            // The command is sent with no ResetButtonColors call, so the eight buttons keep the
            // colours they had before this mode was picked.
            this.SendCommandSequence(0, (byte) this.CurrentStep,
                (byte) this.ValueA, (byte) this.ValueB,
                (byte) this.ValueC);
        }

        private void SelectStaticMode(object sender, EventArgs e)
        {
            ButtonAdv button = (ButtonAdv) sender;
            if (this.activeButton != button)
            {
                button.BackgroundImage =
                    ImageResources.buttonRedGradient26;
                if (this.activeButton != null)
                {
                    this.activeButton.BackgroundImage =
                        ImageResources.buttonBlackGradient26;
                }
                this.activeButton = button;
            }
            this.lightingMode = 7;
            // Static and Breathe do not touch the direction controls, so they stay visible when
            // Wave was the previous mode.
            this.ButtonOne.Enabled = true;
            this.ButtonEight.Enabled = true;
            this.ButtonSeven.Enabled = true;
            this.ButtonSix.Enabled = true;
            this.ButtonFive.Enabled = true;
            this.ButtonFour.Enabled = true;
            this.ButtonThree.Enabled = true;
            this.ButtonTwo.Enabled = true;
            this.ButtonTwo.Visible = true;
            // Static also sends without calling ResetButtonColors first, so earlier button colours
            // stay.
            this.SendCommandSequence(0, (byte) this.CurrentStep,
                (byte) this.ValueA, (byte) this.ValueB,
                (byte) this.ValueC);
        }

        private void SelectBreatheMode(object sender, EventArgs e)
        {
            ButtonAdv button = (ButtonAdv) sender;
            if (this.activeButton != button)
            {
                button.BackgroundImage =
                    ImageResources.buttonRedGradient26;
                if (this.activeButton != null)
                {
                    this.activeButton.BackgroundImage =
                        ImageResources.buttonBlackGradient26;
                }
                this.activeButton = button;
            }
            this.lightingMode = 9;
            this.ButtonOne.Enabled = true;
            this.ButtonEight.Enabled = true;
            this.ButtonSeven.Enabled = true;
            this.ButtonSix.Enabled = true;
            this.ButtonFive.Enabled = true;
            this.ButtonFour.Enabled = true;
            this.ButtonThree.Enabled = true;
            this.ButtonTwo.Enabled = true;
            this.ButtonTwo.Visible = true;
            // Breathe resets the button colours before sending, as Wave, Radar, Rain, Off and
            // Spectrum do.
            this.ResetButtonColors();
            this.SendCommandSequence(0, (byte) this.CurrentStep,
                (byte) this.ValueA, (byte) this.ValueB,
                (byte) this.ValueC);
        }

        private void BringFormToFront(object sender, EventArgs e)
        {
            this.BringToFront();
        }

        private void IdleHandler(object sender, EventArgs e)
        {
        }

        private void OnGameModeOnClick(object sender, EventArgs e)
        {
            // The flag is sent before the restyle. Only the clicked button changes its look; other
            // toggle buttons keep theirs.
            this.SendFlagCommand(true);
            this.ApplyButtonStyle((ButtonAdv) sender, true);
        }

        /// <summary>
        /// There are two fixed looks. Highlighted uses HighlightColor with white text. Otherwise
        /// the button takes DefaultButtonColor with a fixed, fully opaque text colour (alpha 0xff).
        /// </summary>
        private void ApplyButtonStyle(ButtonAdv button, bool highlighted)
        {
            if (highlighted)
            {
                button.BackColor = this.HighlightColor;
                button.ForeColor = Color.White;
            }
            else
            {
                button.BackColor = this.DefaultButtonColor;
                button.ForeColor = Color.FromArgb(
                    0xff, 0x8b, 0x2e, 0x3b);
            }
        }

        private void OnSwitchOnClick(object sender, EventArgs e)
        {
            // Mode command 1 is sent, then the clicked button is highlighted. The Off handlers
            // send the counterpart, 0.
            this.SendModeCommand(1);
            this.ApplyButtonStyle((ButtonAdv) sender, true);
        }

        private void OnAllOffClick(object sender, EventArgs e)
        {
            // All-off sends both commands: first the flag as false, then mode 0. One click
            // therefore undoes what the Game-mode and Switch-on handlers sent, but only the
            // clicked button is restyled.
            this.SendFlagCommand(false);
            this.SendModeCommand(0);
            this.ApplyButtonStyle((ButtonAdv) sender, false);
        }

        private void OnSwitchOffClick(object sender, EventArgs e)
        {
            // Unlike All-off, this sends only mode 0 and leaves the flag command alone.
            this.SendModeCommand(0);
            this.ApplyButtonStyle((ButtonAdv) sender, false);
        }

        private void IgnoreClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Clears the key-capture state held in static Operations fields and on this form. It sends
        /// nothing and does not touch macros; ResetSession repeats these steps and adds the rest.
        /// </summary>
        private void ResetInputState()
        {
            // Operations.CurrentTable and PressKeys are static, so clearing them affects every
            // user of Operations, not just this form.
            Operations.CurrentTable = null;
            this.RecordedKeys.Clear();
            // PressKeys may be null, hence the guard. RecordedKeys is used without one and must
            // already exist.
            if (Operations.PressKeys != null)
            {
                Operations.PressKeys.Clear();
            }
            this.combinationTextBox.Text = "";
            this.singleKeyTextBox.Text = "";
            this.CurrentCode = "";
            // The selected swatch is cleared last, after every key buffer and text box is empty.
            this.ClearSelectedSwatch();
        }

        private void IgnoreLoad(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// This is the full reset. It does the same clearing as ResetInputState, then refreshes
        /// reports, sends key blocks, resets button colours and inputs, deletes every macro listed
        /// for the current profile, and finally clears PressedKeys.
        /// </summary>
        private void ResetSession()
        {
            Operations.CurrentTable = null;
            this.RecordedKeys.Clear();
            if (Operations.PressKeys != null)
            {
                Operations.PressKeys.Clear();
            }
            this.combinationTextBox.Text = "";
            this.singleKeyTextBox.Text = "";
            this.CurrentCode = "";
            // RefreshReports runs after the key buffers are emptied, so it sees the cleared state
            // before SendKeyBlocks is called.
            Operations.RefreshReports();
            this.SendKeyBlocks(6, true, true);
            this.ClearSelectedSwatch();
            this.ResetButtonColors();
            this.ClearAllInputs();
            // currentProfile must be non-null here, or this throws NullReferenceException and
            // PressedKeys is never cleared. Macros are looked up by the profile's serial, so only
            // that profile's macros are deleted.
            foreach (macroAdvanced advanced in this.GetMacrosByProfile(this.currentProfile.serial))
            {
                this.DeleteMacro(advanced);
            }
            // PressedKeys is cleared only after the macro loop finishes. An exception from
            // DeleteMacro leaves it as it was.
            this.PressedKeys.Clear();
        }

        private void OnResetClicked(object sender, EventArgs e)
        {
            // The Reset button runs the full ResetSession, including the device send and macro
            // deletion, not the lighter ResetInputState.
            this.ResetSession();
        }

        private void ClearPendingCount(bool value)
        {
            this.PendingCount = 0;
        }
    }
}
