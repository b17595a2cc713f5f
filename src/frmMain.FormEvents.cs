/*
 * Swaps the background gradient image of Syncfusion ButtonAdv controls in response to events,
 * skipping the swap for the button held in activeButton or while isRecordingMacro is set. It also
 * calls initializeDevice at most once while isCtrlDown stays true, and frees the form's components
 * on disposal.
 */
using App.Resources;
using Syncfusion.Windows.Forms;
using System;
using System.Windows.Forms;

namespace Nordeza
{
    public partial class frmMain : Form
    {
        #region Methods — Form Events

        private void ApplyBlackGradient26IfInactive(object sender, EventArgs e)
        {
            // The cast throws InvalidCastException if a handler is attached to anything other than
            // a ButtonAdv.
            ButtonAdv button = (ButtonAdv)sender;
            // The button stored in activeButton keeps whatever image it already has.
            if (activeButton != button)
            {
                button.BackgroundImage = ImageResources.buttonBlackGradient26;
            }
        }

        private void ApplyRedGradient26(object sender, EventArgs e)
        {
            ((ButtonAdv)sender).BackgroundImage = ImageResources.buttonRedGradient26;
        }

        private void ApplyBlackGradient19(object sender, EventArgs e)
        {
            ((ButtonAdv)sender).BackgroundImage = ImageResources.buttonBlackGradient19;
        }

        private void ApplyRedGradient19(object sender, EventArgs e)
        {
            ((ButtonAdv)sender).BackgroundImage = ImageResources.buttonRedGradient19;
        }

        private void ApplyRedGradient19IfUnlocked(object sender, EventArgs e)
        {
            // While isRecordingMacro is true the image is left unchanged.
            if (!isRecordingMacro)
            {
                ((ButtonAdv)sender).BackgroundImage = ImageResources.buttonRedGradient19;
            }
        }

        private void ApplyBlackGradient19IfUnlocked(object sender, EventArgs e)
        {
            if (!isRecordingMacro)
            {
                ((ButtonAdv)sender).BackgroundImage = ImageResources.buttonBlackGradient19;
            }
        }

        private void RunInitializationOnce(object sender, EventArgs e)
        {
            if (!isCtrlDown)
            {
                // The flag is set before initializeDevice runs, so later events skip the call even
                // if it throws.
                isCtrlDown = true;
                initializeDevice();
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // base.Dispose runs whether or not disposing is true.
            base.Dispose(disposing);
        }
    }
}
