using System;
using System.Windows.Forms;

namespace Nordeza
{
    /// <summary>
    /// Application-wide keyboard hook: a message filter that raises KeyDown/KeyUp for every key message of the program.
    /// </summary>
    public static class GlobalKeyHook
    {
        private const int WM_KEYDOWN = 0x100;
        private const int WM_KEYUP = 0x101;
        private const int WM_SYSKEYDOWN = 0x104;
        private const int WM_SYSKEYUP = 0x105;

        private static readonly KeyMessageFilter filter = new KeyMessageFilter();

        public static event KeyEventHandler KeyDown;
        public static event KeyEventHandler KeyUp;

        public static bool IsHooked { get; private set; }

        public static void Hook()
        {
            Application.AddMessageFilter(filter);
            IsHooked = true;
        }

        public static void Unhook()
        {
            Application.RemoveMessageFilter(filter);
            IsHooked = false;
        }

        private class KeyMessageFilter : IMessageFilter
        {
            public bool PreFilterMessage(ref Message m)
            {
                KeyEventHandler handler;
                if (m.Msg == WM_KEYDOWN || m.Msg == WM_SYSKEYDOWN)
                    handler = KeyDown;
                else if (m.Msg == WM_KEYUP || m.Msg == WM_SYSKEYUP)
                    handler = KeyUp;
                else
                    return false;
                if (handler == null)
                    return false;
                KeyEventArgs e = new KeyEventArgs((Keys)(m.WParam.ToInt64() & 0xFFFF) | Control.ModifierKeys);
                handler(null, e);
                return e.Handled;
            }
        }
    }
}
