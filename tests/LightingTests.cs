using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using App.Resources;
using Nordeza.Controls;
using Nordeza.Shared;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using Xunit;

namespace Nordeza.Tests
{
    public class LightingTests
    {
        static void Type(NumericUpDownExt numeric, int value)
        {
            numeric.Text = value.ToString();
            numeric.Value = value;
        }

        [Fact]
        public void AModeButtonIsMarkedEnablesItsSwatchesAndSendsTheMode()
        {
            using (var app = new App())
            {
                app.Find<ButtonAdv>("modeWaveButton").PerformClick();
                Assert.Same(app.Find<ButtonAdv>("modeWaveButton"), app.Get<ButtonAdv>("activeButton"));
                Assert.True(app.Get<ButtonAdv>("ButtonOne").Enabled);
                Assert.True(app.Get<ButtonAdv>("directionLeftButton").Visible);
                Assert.Contains("cmd 8 open write for mode/slot 13", app.Log);
                app.Find<ButtonAdv>("modeOffButton").PerformClick();
                Assert.False(app.Get<ButtonAdv>("ButtonOne").Enabled);
                Assert.Contains("cmd 8 close write, apply mode/slot 1 ", app.Log);
                foreach (string mode in new[] { "modeStaticButton", "modeWaveButton", "modeBreatheButton", "modeRainButton" })
                    app.Find<ButtonAdv>(mode).PerformClick();
                Color red = ((Bitmap)ImageResources.buttonRedGradient26).GetPixel(0, 0);
                Assert.Equal(new[] { "modeRainButton" }, app.Get<Panel>("lightingPanel").Controls.OfType<ButtonAdv>()
                    .Where(b => b.Name.StartsWith("mode") && ((Bitmap)b.BackgroundImage).GetPixel(0, 0) == red).Select(b => b.Name));
            }
        }

        [Fact]
        public void SwatchColoursFromThePaletteOrTypedAreShownSentAndComeBackWithTheProfile()
        {
            using (var app = new App())
            {
                ProfileTests.NewProfile(app, "Work");
                app.Call("OpenColorPicker2", null, null);
                app.Get<ColorPickerControl>("colorPicker").PickColor(Color.FromArgb(255, 0, 0));
                Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), app.Get<ButtonAdv>("ButtonEight").BackColor.ToArgb());
                Assert.Contains("cmd 20 set colour slot 1 r=255 g=0 b=0", app.Log);
                app.Get<ButtonAdv>("ButtonSeven").PerformClick();
                Type(app.Get<NumericUpDownExt>("redNumeric"), 0);
                Type(app.Get<NumericUpDownExt>("greenNumeric"), 128);
                Assert.Contains("cmd 20 set colour slot 2 r=0 g=128 b=255", app.Log);
                Assert.Equal(new object[] { 255L, 0L, 0L, 0L, 128L, 255L }, app.Query("SELECT r1, g1, b1, r2, g2, b2 FROM keyboard WHERE fwId = 2").Single());
                ProfileTests.Choose(app, "Default");
                Assert.Equal(Color.FromArgb(255, 128, 0).ToArgb(), app.Get<ButtonAdv>("ButtonEight").BackColor.ToArgb());
                ProfileTests.Choose(app, "Work");
                Assert.Equal(Color.FromArgb(0, 128, 255).ToArgb(), app.Get<ButtonAdv>("ButtonSeven").BackColor.ToArgb());
            }
        }

        [Fact]
        public void TheTrackBarsSendSpeedAndIntensity()
        {
            using (var app = new App())
            {
                app.Get<TrackBarEx>("speedTrackBar").Value = 80;
                Assert.Contains("OUT 00 08 02 00 04 50", app.Log);
                app.Get<TrackBarEx>("intensityTrackBar").Value = 9;
                Assert.Contains("OUT 00 08 02 00 02 50", app.Log);
            }
        }

        [Fact]
        public void PerKeyColoursArePaintedSentAndComeBackWithTheProfile()
        {
            using (var app = new App())
            {
                ProfileTests.NewProfile(app, "Work");
                app.Call("OnSlot2Click", app.Get<Label>("slot2Label"), null);
                app.Get<ColorDialog>("colorDialog").Color = Color.FromArgb(0, 0, 255);
                Dialogs.Answer(DialogResult.OK, () => app.Key(8).PerformClick());
                Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), app.Key(8).BackColor.ToArgb());
                app.ClearLog();
                app.Get<ButtonAdv>("sendSlotButton").PerformClick();
                Assert.Contains("cmd 18 announce colour slot 1", app.Log);
                Assert.Contains("OUT 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 FF", app.Log);
                ProfileTests.Choose(app, "Default");
                ProfileTests.Choose(app, "Work");
                app.Call("OnSlot2Click", app.Get<Label>("slot2Label"), null);
                Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), app.Key(8).BackColor.ToArgb());
            }
        }

        [Fact]
        public void FirstActivationReadsTheFiveSlotsBackFromTheKeyboard()
        {
            using (var app = new App())
            {
                app.Call("initializeDevice");
                for (int i = 0; i < 20 && Operations.KeyBlockGroups.Count < 5; i++)
                    App.Pump();
                Assert.Equal(5, Operations.KeyBlockGroups.Count);
                Assert.Contains("cmd 0x92 read colour slot 4", app.Log);
            }
        }

        [Fact]
        public void AKeysColourIsPlacedInItsFrameAndReadBackAtItsPlace()
        {
            using (var app = new App())
            {
                var keys = new[] { 0, 15, 16, 127 }.Select(p => new pressKey { RIOKey = Operations.FindTableById(p), Red = 1, Green = 2, Blue = p }).Where(k => k.RIOKey != null).ToList();
                Assert.True(Operations.WriteKeyBlock(4, keys));
                var read = new List<pressKey>();
                for (int frame = 0; frame < 8; frame++)
                    app.Call("ParseKeyColors", Operations.KeyBlockGroups[4][frame], read, frame);
                Assert.Equal(keys.Select(k => k.RIOKey.keyBlockPos + ":" + k.Blue), read.Select(k => k.RIOKey.keyBlockPos + ":" + k.Blue));
                Assert.Equal(new byte[] { 0, 0, 1, 2, 0 }, Operations.KeyBlockGroups[4][0].Take(5));
            }
        }
    }
}
