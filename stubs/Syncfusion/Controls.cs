// Stand-in for Syncfusion Essential Studio for WinForms (Syncfusion.Shared.Base / Syncfusion.Tools.Windows):
// ButtonAdv, CheckBoxAdv, TextBoxExt, ComboBoxAdv (ComboBoxBaseDataBound), TabControlAdv/TabPageAdv,
// NumericUpDownExt, TrackBarEx, EditableList. Not served here; paid licence. Each control is the closest
// WinForms control plus only the members the program calls.
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms
{
    /// <summary>A Button, flat so that FlatAppearance (the border the program sets on the chosen swatch) shows.</summary>
    public class ButtonAdv : Button
    {
        public ButtonAdv()
        {
            FlatStyle = FlatStyle.Flat;
        }
    }
}

namespace Syncfusion.Windows.Forms.Tools
{
    public class CheckBoxAdv : CheckBox
    {
    }

    public class TextBoxExt : TextBox
    {
    }

    public class NumericUpDownExt : NumericUpDown
    {
    }

    public class TrackBarEx : TrackBar
    {
    }

    public class TabControlAdv : TabControl
    {
    }

    public class TabPageAdv : TabPage
    {
    }

    public class ComboBoxBaseDataBound : ComboBox
    {
    }

    /// <summary>A ComboBox whose TextBox is its edit text (setting TextBox.Text sets the combo's Text).</summary>
    public class ComboBoxAdv : ComboBoxBaseDataBound
    {
        private readonly EditPart textBox;

        public ComboBoxAdv()
        {
            textBox = new EditPart(this);
        }

        public TextBox TextBox
        {
            get { return textBox; }
        }

        private sealed class EditPart : TextBox
        {
            private readonly ComboBox owner;

            public EditPart(ComboBox owner)
            {
                this.owner = owner;
            }

            public override string Text
            {
                get { return owner.Text; }
                set { owner.Text = value; }
            }
        }
    }

    /// <summary>A list the program fills through its ListBox.</summary>
    public class EditableList : UserControl
    {
        private readonly ListBox listBox;

        public EditableList()
        {
            listBox = new ListBox();
            listBox.Dock = DockStyle.Fill;
            listBox.IntegralHeight = false;
            Controls.Add(listBox);
        }

        public ListBox ListBox
        {
            get { return listBox; }
        }
    }
}
