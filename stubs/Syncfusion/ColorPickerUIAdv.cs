// Stand-in for Syncfusion Essential Studio for WinForms (Syncfusion.Tools.Windows): ColorPickerUIAdv.
// Not served here; paid licence. The program only names its event arguments (frmMain.HandleColorPicked, whose
// body is empty); its palette is Nordeza.Controls.ColorPickerControl.
using System;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
    public class ColorPickerUIAdv : UserControl
    {
        public class ColorPickedEventArgs : EventArgs
        {
        }
    }
}
