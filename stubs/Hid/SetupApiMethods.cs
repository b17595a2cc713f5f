// Stands in for: SetupApiMethods, the SetupDi* enumeration of device interfaces, because the keyboard is a device
// that is not here. It lists the stand-in keyboard's HID interfaces while it is plugged in (see StandInKeyboard.cs).
using System;

namespace Nordeza
{
    public class SetupApiMethods
    {
        // Fills devicePathNames with the paths of the present devices of the interface class; false when there are none.
        public bool FindDeviceFromGuid(Guid interfaceClassGuid, ref string[] devicePathNames)
        {
            if (interfaceClassGuid != HidDevice.HidGuid || !StandInKeyboard.PluggedIn)
            {
                if (interfaceClassGuid == HidDevice.HidGuid)
                    StandInKeyboard.Log("--", null, "looked for: keyboard unplugged, not found");
                devicePathNames = new string[0];
                return false;
            }
            devicePathNames = HidDevice.DevicePaths();
            foreach (string path in devicePathNames)
                StandInKeyboard.Log("--", null, "found " + path);
            return true;
        }
    }
}
