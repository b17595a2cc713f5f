using App.Resources;
using AutoUpdaterDotNET;
using Newtonsoft.Json;
using Nordeza.Shared;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Management;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;

namespace Nordeza
{
  public partial class frmMain : Form
  {
    private async Task<bool> CheckProfileAsync()
    {
      await this.SendReportsInTurn(1, 0).ConfigureAwait(true);
      return true;
    }

    private void ShowBlockForm(object state)
    {
      if (this.isKeyboardFound)
        return;
      if (this.blockForm == null)
        this.blockForm = new frmBlock();
      this.deviceList.ListBox.Items.Clear();
      this.blockForm.Visible = false;
      if (this.isBlockingSuppressed)
        return;
      this.blockDialogOpen = true;
      this.blockForm.ShowDialog();
    }

    private void OnProfileTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
      if (!this.autoSwitchEnabled)
        return;
      IntPtr foregroundWindow = frmMain.GetForegroundWindow();
      uint lpdwProcessId = 0;
      uint threadId = frmMain.GetWindowThreadProcessId(foregroundWindow, out lpdwProcessId);
      string linkedProgram = this.GetWmiProperty((int) lpdwProcessId);
      profile profile = this.profiles.Where<profile>(p => p.isLinked == 1 && p.linkedProgram == linkedProgram).FirstOrDefault<profile>();
      bool flag = false;
      if (this.currentProfile == null && profile != null)
        flag = true;
      else if (profile != null && this.currentProfile != null && profile.serial != this.currentProfile.serial)
        flag = true;
      if (!flag)
        return;
      this.currentProfile = profile;
      if (this.debugLogging)
        Console.WriteLine(StringTable.GetString(44900) + this.currentProfile.name);
      if (this.isLocked)
        return;
      this.profileChangePending = true;
      this.profileNameTextBox.Text = this.profileListComboBox.Text = this.currentProfile.name;
      this.OnProfileSelected(-1);
    }

    private async Task WaitForInterruptAsync()
    {
      this.transferType = Shared.TransferTypes.Interrupt;
      await this.SendReportsInTurn(1, 0).ConfigureAwait(true);
    }

    private async Task ApplyTransferAsync()
    {
      this.transferType = Shared.TransferTypes.Interrupt;
      await this.SendReportsInTurn(1, 0).ConfigureAwait(true);
    }

    private async Task RefreshMacroListAsync()
    {
      this.transferType = Shared.TransferTypes.Interrupt;
      await this.SendReportsInTurn(1, 0).ConfigureAwait(true);
    }

    private async Task<bool> ValidateProfileAsync()
    {
      this.transferType = Shared.TransferTypes.Interrupt;
      return await this.SendReportsInTurn(1, 0).ConfigureAwait(true);
    }

    private async Task<bool> ConfirmBlockAsync()
    {
      this.transferType = Shared.TransferTypes.Interrupt;
      return await this.SendReportsInTurn(1, 0).ConfigureAwait(true);
    }

    private async Task<bool> SaveMacrosAsync()
    {
      CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
      List<Task> taskList = new List<Task>();
      for (int count1 = 0; count1 < 12; ++count1)
      {
        for (int count2 = 0; count2 < 6; ++count2)
          await this.SendReportsInTurn(1, 0).ConfigureAwait(true);
      }
      while (taskList.Count > 0)
      {
        Task task = await Task.WhenAny((IEnumerable<Task>) taskList);
        taskList.Remove(task);
      }
      return true;
    }

    private bool IsSameProfile(profile p)
    {
      return p.serial == this.currentProfile.serial;
    }

    private bool MatchesKeyEvent(pressKey key)
    {
      return key.RIOKey.winKeyName == this.currentAdvancedMacro.keyEvent;
    }

    public class solToolTip : ToolTip
    {
      private Font tipFont = new Font(StringTable.GetString(51279), 8.25f, FontStyle.Bold);

      public solToolTip()
      {
        this.OwnerDraw = true;
        this.Draw += new DrawToolTipEventHandler(this.OnDrawTip);
        this.Popup += new PopupEventHandler(this.OnPopupMeasure);
      }

      public solToolTip(IContainer Cont)
      {
        Cont.Add(this);
        this.OwnerDraw = true;
        this.Draw += new DrawToolTipEventHandler(this.OnDrawTip);
        this.Popup += new PopupEventHandler(this.OnPopupMeasure);
      }

      private void OnDrawTip(
        object sender,
        DrawToolTipEventArgs e)
      {
        DrawToolTipEventArgs toolTipEventArgs = new DrawToolTipEventArgs(e.Graphics, e.AssociatedWindow, e.AssociatedControl, e.Bounds, e.ToolTipText, this.BackColor, this.ForeColor, this.tipFont);
        toolTipEventArgs.DrawBackground();
        toolTipEventArgs.DrawBorder();
        toolTipEventArgs.DrawText(TextFormatFlags.TextBoxControl);
      }

      private void OnPopupMeasure(
        object sender,
        PopupEventArgs e)
      {
        if (this.IsBalloon)
          throw new Exception(StringTable.GetString(51170));
        SizeF sizeF = e.AssociatedControl.CreateGraphics().MeasureString(this.GetToolTip(e.AssociatedControl), this.tipFont);
        e.ToolTipSize = new Size(Convert.ToInt32(sizeF.Width), Convert.ToInt32(sizeF.Height));
      }
    }

    public class ImagewithTextCell : GridCellButton
    {
      public Image image = null;

      public ImagewithTextCell(GridCellRendererBase control)
        : base(control)
      {
      }

      public override void Draw(
        Graphics g,
        int rowIndex,
        int colIndex,
        bool bActive,
        GridStyleInfo style)
      {
        Rectangle rectangle1 = Rectangle.FromLTRB(this.Bounds.Left, this.Bounds.Top, this.Bounds.Right, this.Bounds.Bottom);
        int num = (int) g.MeasureString(style.Text, style.GdipFont).Width;
        Rectangle rectangle2 = this.Grid.RangeInfoToRectangle(GridRangeInfo.Cell(rowIndex, colIndex));
        if (num > rectangle2.Width - rectangle1.Width)
          g.DrawImage(this.image, rectangle1.X, rectangle1.Y);
        else
          g.DrawImage(this.image, rectangle2.X + num + 3, rectangle2.Y + 2);
      }
    }

    public class ImagewithCellModel : GridTextBoxCellModel
    {
      protected ImagewithCellModel(SerializationInfo info, StreamingContext context)
        : base(info, context)
      {
      }

      public ImagewithCellModel(GridModel grid)
        : base(grid)
      {
        this.AllowFloating = false;
        this.ButtonBarSize = new Size(20, 20);
      }

      public override GridCellRendererBase CreateRenderer(GridControlBase control)
      {
        return new frmMain.ImagewithTextCellRenderer(control, this);
      }

      public override Size CalculatePreferredCellSize(
        Graphics g,
        int rowIndex,
        int colIndex,
        GridStyleInfo style,
        GridQueryBounds queryBounds)
      {
        Size maxOfSizeWithButtonBar = GridMargins.AddMargins(this.OnQueryPrefferedClientSize(g, rowIndex, colIndex, style, queryBounds), this.Grid.StyleInfoBordersToMargins(style));
        ++maxOfSizeWithButtonBar.Height;
        int height = this.ButtonBarSize.Height;
        if (height > 0 && height < int.MaxValue)
          maxOfSizeWithButtonBar.Height = Math.Max(maxOfSizeWithButtonBar.Height, height);
        return maxOfSizeWithButtonBar;
      }
    }

    public class ImagewithTextCellRenderer : GridTextBoxCellRenderer
    {
      private frmMain.ImagewithTextCell cellButton;

      public ImagewithTextCellRenderer(
        GridControlBase grid,
        GridCellModelBase cellModel)
        : base(grid, cellModel)
      {
        this.cellButton = new frmMain.ImagewithTextCell(this);
        this.AddButton(this.cellButton);
      }

      public override void Draw(
        Graphics g,
        Rectangle cellRectangle,
        int rowIndex,
        int colIndex,
        GridStyleInfo style)
      {
        if (style.ImageList != null && style.ImageIndex >= 0)
        {
          this.cellButton.image = style.ImageList.Images[style.ImageIndex];
          style.ImageList = null;
        }
        base.Draw(g, cellRectangle, rowIndex, colIndex, style);
      }
    }
  }
}
