using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Nordeza.Shared;
using Xunit;

namespace Nordeza.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartCreatesTheDatabaseLoadsTheDefaultProfileAndOpensTheKeyboard()
        {
            using (var app = new App())
            {
                var tables = app.Query("SELECT name FROM sqlite_master WHERE type='table'").Select(r => (string)r[0]).ToList();
                Assert.Subset(tables.ToHashSet(), new[] { "PROFILE", "MACRO_ADVANCED", "KEY", "profiles", "keyboard", "rioMacroList" }.ToHashSet());
                Assert.Equal("Default", (string)app.Query("SELECT PROFILE_NAME FROM PROFILE").Single()[0]);
                Assert.Equal("Default", app.Get<profile>("currentProfile").name);
                Assert.True(Operations.DeviceHandleObtained);
                Assert.Contains("-- opened", app.Log);
                Assert.Contains("cmd 20 set colour slot 0 r=255 g=0 b=0", app.Log);
            }
        }

        [Fact]
        public void EachSendTellsItsOutcomeAndEachExchangeOrTimeOutLeavesTheKeyboardFree()
        {
            using (var app = new App())
            {
                var reports = Enumerable.Range(0, 8).Select(i => new byte[65]).ToList();
                Assert.True(((Task<bool>)app.Call("SendReports", reports, 1, 1)).Result);
                Assert.True(((Task<bool>)app.Call("SendChunksAsync", reports, 1, 1)).Result);

                var direction = SendOrGet.Send;
                bool communicating = true;
                Operations.ExecuteExchange(Operations.Channel, Operations.Driver, Operations.HidHandle, Operations.DeviceStream, Operations.DeviceHandleObtained, ref direction, ref communicating);
                Assert.Equal(SendOrGet.Get, direction);
                Operations.ExecuteExchange(Operations.Channel, Operations.Driver, Operations.HidHandle, Operations.DeviceStream, Operations.DeviceHandleObtained, ref direction, ref communicating);
                Assert.Equal(SendOrGet.Send, direction);
                Assert.False(communicating);

                Operations.IsCommunicating = true;
                app.Call("CloseForSend");
                Assert.False(Operations.IsCommunicating);
            }
        }

        [Fact]
        public void SecondStartOpensTheStoredDatabaseWithoutRecreatingIt()
        {
            string dir;
            using (var first = new App())
            {
                dir = first.Dir;
                first.Query("UPDATE PROFILE SET DESCRIPTION = 'kept'");
            }
            using (var second = new App(dir: dir))
            {
                Assert.Equal("kept", (string)second.Query("SELECT DESCRIPTION FROM PROFILE").Single()[0]);
                Assert.Single(second.Get<System.Collections.Generic.List<profile>>("profiles"));
            }
        }

        [Fact]
        public void WithTheKeyboardUnpluggedTheNotConnectedDialogIsShownAndTheWindowStaysUsable()
        {
            Environment.SetEnvironmentVariable("NORDEZA_KEYBOARD", "unplugged");
            try
            {
                App app = null;
                var dialogs = Dialogs.Answer(DialogResult.OK, () => app = new App());
                using (app)
                {
                    Assert.Contains(dialogs, d => d.Contains("keyboard"));
                    Assert.True(app.Form.Visible);
                    Assert.Equal("Default", app.Get<profile>("currentProfile").name);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("NORDEZA_KEYBOARD", null);
            }
        }
    }
}
