using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using App.Resources;
using Nordeza.Controls;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Tools;

namespace Nordeza
{
    public partial class frmMain : Form
    {
        // The profile panel's New and Delete buttons.
        private ButtonAdv newProfileButton;
        private ButtonAdv deleteProfileButton;

        // Keyboard layout geometry (keyboardPanel): one key unit is KeyUnit pixels wide, a row KeyRowHeight high.
        private const int KeyUnit = 44;
        private const int KeyRowHeight = 34;
        private const int KeyGap = 4;
        private const int KeyboardLeft = 45;
        private const int KeyboardTop = 8;
        private const int FunctionRowGap = 10;
        private static readonly Font keyFont = new Font(FontFamily.GenericSansSerif, 7.5f);
        private static readonly Font iconKeyFont = new Font(FontFamily.GenericSansSerif, 6f);

        /// <summary>
        /// Creates the window: a header (menu, version, connected device, minimize/close), the keyboard layout
        /// (keyboardPanel), the lighting panel (lightingPanel), the key-assignment panel (assignmentPanel), the macro panel
        /// (macroPanel) and the profile panel (profilePanel); the tray icon and its menu; the status message panel.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ToolTip hints = new ToolTip(components);

            SuspendLayout();

            // ---------------------------------------------------------------- header (on the form: dragging it moves the window)
            Label menuLabel = DesignerLabel("menuLabel", "NORDEZA", 10, 8, 100, 24);
            menuLabel.Font = new Font(FontFamily.GenericSansSerif, 12f, FontStyle.Bold);
            menuLabel.ForeColor = Color.FromArgb(220, 30, 30);
            menuLabel.Cursor = Cursors.Hand;
            menuLabel.MouseEnter += new EventHandler(MouseEnterMenu);
            menuLabel.MouseLeave += new EventHandler(MouseLeaveMenu);

            programVersionLabel = DesignerLabel("programVersionLabel", "Version", 120, 13, 220, 18);
            programVersionLabel.ForeColor = Color.Silver;

            Label deviceLabel = DesignerLabel("deviceLabel", "Keyboard:", 600, 13, 70, 18);
            deviceLabel.TextAlign = ContentAlignment.MiddleRight;

            deviceList = new EditableList();
            deviceList.Name = "deviceList";
            deviceList.Location = new Point(674, 9);
            deviceList.Size = new Size(250, 24);
            deviceList.ListBox.BackColor = Color.FromArgb(30, 30, 30);
            deviceList.ListBox.ForeColor = Color.White;
            deviceList.ListBox.BorderStyle = BorderStyle.None;
            hints.SetToolTip(deviceList.ListBox, "The connected keyboard");

            deviceConnectedButton = DesignerButton("deviceConnectedButton", "", 930, 12, 18, 18);
            deviceConnectedButton.TabStop = false;
            deviceConnectedButton.AccessibleName = "Keyboard connected";
            hints.SetToolTip(deviceConnectedButton, "Red: the keyboard is connected");

            minimizeWindowButton = DesignerButton("minimizeWindowButton", "_", 1030, 6, 30, 24);
            minimizeWindowButton.TabStop = false;
            minimizeWindowButton.Click += delegate { WindowState = FormWindowState.Minimized; };
            hints.SetToolTip(minimizeWindowButton, "Minimize");

            exitButton = DesignerButton("exitButton", "X", 1064, 6, 30, 24);
            exitButton.TabStop = false;
            exitButton.Click += new EventHandler(HandleExitClick);
            hints.SetToolTip(exitButton, "Exit Nordeza");

            // Shown while the mouse is on the menu label.
            previewPanel = DesignerPanel("previewPanel", 10, 36, 330, 96);
            previewPanel.BorderStyle = BorderStyle.FixedSingle;
            previewPanel.BackColor = Color.FromArgb(50, 50, 54);
            previewPanel.Visible = false;
            Label previewLabel = DesignerLabel("previewLabel",
                "Nordeza keyboard configurator\r\n\r\nClick a key to assign it a macro, another key, a key combination, "
                + "an effect or a program; set the lighting, record macros and keep it all in profiles.", 6, 6, 316, 82);
            previewPanel.Controls.Add(previewLabel);

            // ---------------------------------------------------------------- keyboard layout
            keyboardPanel = DesignerPanel("keyboardPanel", 10, 40, 1080, 230);
            CreateKeyboardLayout();

            // ---------------------------------------------------------------- lighting panel
            lightingPanel = DesignerPanel("lightingPanel", 10, 278, 350, 352);
            lightingPanel.Controls.Add(DesignerCaption("lightingCaption", "LIGHTING"));

            ButtonAdv modeOffButton = DesignerModeButton("modeOffButton", "Off", 0, new EventHandler(SelectOffMode));
            ButtonAdv modeStaticButton = DesignerModeButton("modeStaticButton", "Static", 1, new EventHandler(SelectStaticMode));
            ButtonAdv modeSpectrumButton = DesignerModeButton("modeSpectrumButton", "Spectrum", 2, new EventHandler(SelectSpectrumMode));
            ButtonAdv modeBreatheButton = DesignerModeButton("modeBreatheButton", "Breathe", 3, new EventHandler(SelectBreatheMode));
            ButtonAdv modeRadarButton = DesignerModeButton("modeRadarButton", "Radar", 4, new EventHandler(SelectRadarMode));
            ButtonAdv modeRainButton = DesignerModeButton("modeRainButton", "Rain", 5, new EventHandler(SelectRainMode));
            ButtonAdv modeRippleButton = DesignerModeButton("modeRippleButton", "Ripple", 6, new EventHandler(SelectRippleMode));
            ButtonAdv modeWaveButton = DesignerModeButton("modeWaveButton", "Wave", 7, new EventHandler(SelectWaveMode));
            lightingPanel.Controls.AddRange(new Control[] { modeOffButton, modeStaticButton, modeSpectrumButton, modeBreatheButton, modeRadarButton, modeRainButton, modeRippleButton, modeWaveButton });

            lightingPanel.Controls.Add(DesignerLabel("coloursLabel", "Colours (right-click a colour to change it)", 8, 90, 330, 16));
            // Swatches in colour-step order 1..8 (CurrentStep): ButtonOne, ButtonEight ... ButtonThree, ButtonTwo (multicolour).
            ButtonOne = DesignerSwatch("ButtonOne", 0, Color.Red, new EventHandler(SelectSwatch1), new EventHandler(OpenColorPicker1));
            ButtonEight = DesignerSwatch("ButtonEight", 1, Color.FromArgb(255, 128, 0), new EventHandler(SelectSwatch2), new EventHandler(OpenColorPicker2));
            ButtonSeven = DesignerSwatch("ButtonSeven", 2, Color.Yellow, new EventHandler(SelectSwatch3), new EventHandler(OpenColorPicker3));
            ButtonSix = DesignerSwatch("ButtonSix", 3, Color.Lime, new EventHandler(SelectSwatch4), new EventHandler(OpenColorPicker4));
            ButtonFive = DesignerSwatch("ButtonFive", 4, Color.Aqua, new EventHandler(SelectSwatch5), new EventHandler(OpenColorPicker5));
            ButtonFour = DesignerSwatch("ButtonFour", 5, Color.Blue, new EventHandler(SelectSwatch6), new EventHandler(OpenColorPicker6));
            ButtonThree = DesignerSwatch("ButtonThree", 6, Color.Fuchsia, new EventHandler(SelectSwatch7), new EventHandler(OpenColorPicker7));
            ButtonTwo = DesignerSwatch("ButtonTwo", 7, Color.FromArgb(64, 64, 64), new EventHandler(SelectSwatch8), new EventHandler(SelectMulticolourStep));
            ButtonTwo.Text = "RGB";
            ButtonTwo.Font = new Font(FontFamily.GenericSansSerif, 7f, FontStyle.Bold);
            hints.SetToolTip(ButtonTwo, "Multicolour");
            foreach (ButtonAdv swatch in new ButtonAdv[] { ButtonOne, ButtonEight, ButtonSeven, ButtonSix, ButtonFive, ButtonFour, ButtonThree })
                hints.SetToolTip(swatch, "Click: use this colour. Right-click: change it.");
            lightingPanel.Controls.AddRange(new Control[] { ButtonOne, ButtonEight, ButtonSeven, ButtonSix, ButtonFive, ButtonFour, ButtonThree, ButtonTwo });

            // Red, green and blue of the chosen swatch.
            lightingPanel.Controls.Add(DesignerLabel("redLabel", "R", 8, 145, 14, 18));
            redNumeric = DesignerNumeric("redNumeric", 24, 142);
            lightingPanel.Controls.Add(DesignerLabel("greenLabel", "G", 90, 145, 14, 18));
            greenNumeric = DesignerNumeric("greenNumeric", 106, 142);
            lightingPanel.Controls.Add(DesignerLabel("blueLabel", "B", 172, 145, 14, 18));
            blueNumeric = DesignerNumeric("blueNumeric", 188, 142);
            lightingPanel.Controls.AddRange(new Control[] { redNumeric, greenNumeric, blueNumeric });
            redNumeric.ValueChanged += new EventHandler(OnKeyColorChanged);
            greenNumeric.ValueChanged += new EventHandler(OnKeyColorChanged);
            blueNumeric.ValueChanged += new EventHandler(OnKeyColorChanged);

            ButtonAdv presetButton = DesignerButton22("presetButton", "Preset", 262, 141, 80);
            presetButton.Click += new EventHandler(ApplyColorPreset);
            hints.SetToolTip(presetButton, "Send the preset colour");
            lightingPanel.Controls.Add(presetButton);

            lightingPanel.Controls.Add(DesignerLabel("speedTitleLabel", "Speed", 8, 178, 60, 18));
            speedTrackBar = new TrackBarEx();
            speedTrackBar.Name = "speedTrackBar";
            speedTrackBar.AutoSize = false;
            speedTrackBar.Location = new Point(70, 172);
            speedTrackBar.Size = new Size(270, 30);
            speedTrackBar.Minimum = 0;
            speedTrackBar.Maximum = 100;
            speedTrackBar.TickFrequency = 10;
            speedTrackBar.LargeChange = 10;
            speedTrackBar.Value = 50;
            speedTrackBar.ValueChanged += new EventHandler(OnSpeedChanged);
            lightingPanel.Controls.Add(speedTrackBar);

            lightingPanel.Controls.Add(DesignerLabel("intensityTitleLabel", "Intensity", 8, 210, 60, 18));
            intensityTrackBar = new TrackBarEx();
            intensityTrackBar.Name = "intensityTrackBar";
            intensityTrackBar.AutoSize = false;
            intensityTrackBar.Location = new Point(70, 204);
            intensityTrackBar.Size = new Size(270, 30);
            intensityTrackBar.Minimum = 1;
            intensityTrackBar.Maximum = 10;
            intensityTrackBar.Value = 7;
            intensityTrackBar.ValueChanged += new EventHandler(OnIntensityChanged);
            lightingPanel.Controls.Add(intensityTrackBar);

            // Direction of the wave (shown by SelectWaveMode).
            directionLabel = DesignerLabel("directionLabel", "Direction", 8, 242, 66, 18);
            directionLabel.Visible = false;
            directionLeftButton = DesignerDirectionButton("directionLeftButton", "Left", 80);
            directionUpButton = DesignerDirectionButton("directionUpButton", "Up", 112);
            directionDownButton = DesignerDirectionButton("directionDownButton", "Down", 144);
            directionRightButton = DesignerDirectionButton("directionRightButton", "Right", 176);
            lightingPanel.Controls.AddRange(new Control[] { directionLabel, directionLeftButton, directionUpButton, directionDownButton, directionRightButton });

            // The five per-key colour slots and their send button.
            lightingPanel.Controls.Add(DesignerLabel("slotsLabel", "Per-key colours", 8, 274, 200, 16));
            slot1Label = DesignerSlotLabel("slot1Label", "1", 0, new EventHandler(OnSlot1Click), new EventHandler(HighlightLabelOnEnter), new EventHandler(ResetLabelOnLeave));
            slot2Label = DesignerSlotLabel("slot2Label", "2", 1, new EventHandler(OnSlot2Click), new EventHandler(HighlightLabelOnEnter2), new EventHandler(ResetLabelOnLeave2));
            slot3Label = DesignerSlotLabel("slot3Label", "3", 2, new EventHandler(OnSlot3Click), new EventHandler(HighlightLabelOnEnter3), new EventHandler(ResetLabelOnLeave3));
            slot4Label = DesignerSlotLabel("slot4Label", "4", 3, new EventHandler(OnSlot4Click), new EventHandler(HighlightLabelOnEnter4), new EventHandler(ResetLabelOnLeave4));
            slot5Label = DesignerSlotLabel("slot5Label", "5", 4, new EventHandler(OnSlot5Click), new EventHandler(HighlightLabelOnEnter5), new EventHandler(ResetLabelOnLeave5));
            foreach (Label slot in new Label[] { slot1Label, slot2Label, slot3Label, slot4Label, slot5Label })
                hints.SetToolTip(slot, "Per-key colour slot " + slot.Text + ": click it, then click keys to colour them");
            sendSlotButton = DesignerButton22("sendSlotButton", "Send", 262, 294, 80);
            sendSlotButton.Visible = false;
            sendSlotButton.Click += new EventHandler(OnSendSlotClick);
            hints.SetToolTip(sendSlotButton, "Send the key colours of this slot to the keyboard");
            lightingPanel.Controls.AddRange(new Control[] { slot1Label, slot2Label, slot3Label, slot4Label, slot5Label, sendSlotButton });

            // The palette, over the lower part of the panel until a colour is chosen.
            colorPicker = new ColorPickerControl();
            colorPicker.Name = "colorPicker";
            colorPicker.Location = new Point(30, 138);
            colorPicker.Size = new Size(290, 128);
            colorPicker.BorderStyle = BorderStyle.FixedSingle;
            colorPicker.Visible = false;
            colorPicker.ColorSelected += new EventHandler(HandleColorSelected);
            lightingPanel.Controls.Add(colorPicker);
            colorPicker.BringToFront();

            // ---------------------------------------------------------------- key-assignment panel
            assignmentPanel = DesignerPanel("assignmentPanel", 368, 278, 364, 352);
            assignmentPanel.Controls.Add(DesignerCaption("assignmentCaption", "KEY ASSIGNMENT"));

            chosenKeyLabel = DesignerLabel("chosenKeyLabel", StringTable.Get(31727), 8, 28, 348, 20);
            chosenKeyLabel.Font = new Font(FontFamily.GenericSansSerif, 9f, FontStyle.Bold);
            assignmentPanel.Controls.Add(chosenKeyLabel);

            assignmentTabControl = new TabControlAdv();
            assignmentTabControl.Name = "assignmentTabControl";
            assignmentTabControl.Location = new Point(8, 52);
            assignmentTabControl.Size = new Size(348, 192);

            // 0: a macro.
            TabPageAdv macroPage = DesignerTabPage("macroPage", "Macro");
            macroPage.Controls.Add(DesignerLabel("macroAssignLabel", "Macro the key plays:", 6, 12, 300, 18));
            assignMacroComboBox = DesignerComboBox("assignMacroComboBox", 6, 34, 250);
            assignMacroComboBox.SelectedIndexChanged += new EventHandler(ComboIndexChanged);
            assignMacroComboBox.DropDown += new EventHandler(OnAssignMacroDropDown);
            macroPage.Controls.Add(assignMacroComboBox);

            // 1: another single key.
            TabPageAdv singlePage = DesignerTabPage("singlePage", "Single");
            singlePage.Controls.Add(DesignerLabel("singleAssignLabel", "Press Record, then the key it should send:", 6, 12, 320, 18));
            singleKeyTextBox = DesignerTextBox("singleKeyTextBox", 6, 34, 220);
            singleKeyTextBox.ReadOnly = true;
            ButtonAdv singleRecordButton = DesignerButton22("singleRecordButton", "Record", 232, 33, 96);
            singleRecordButton.Click += new EventHandler(StartSingleRemap);
            singlePage.Controls.AddRange(new Control[] { singleKeyTextBox, singleRecordButton });

            // 2: a key combination.
            TabPageAdv combinationPage = DesignerTabPage("combinationPage", "Combination");
            combinationPage.Controls.Add(DesignerLabel("combinationAssignLabel", "Press Record, then up to three keys:", 6, 12, 320, 18));
            combinationTextBox = DesignerTextBox("combinationTextBox", 6, 34, 220);
            combinationTextBox.ReadOnly = true;
            ButtonAdv combinationRecordButton = DesignerButton22("combinationRecordButton", "Record", 232, 33, 96);
            combinationRecordButton.Click += new EventHandler(StartCombinationRemap);
            combinationPage.Controls.AddRange(new Control[] { combinationTextBox, combinationRecordButton });

            // 3: an effect (media key, shortcut ...).
            TabPageAdv effectPage = DesignerTabPage("effectPage", "Effect");
            effectPage.Controls.Add(DesignerLabel("effectAssignLabel", "Effect the key triggers:", 6, 12, 300, 18));
            effectComboBox = DesignerComboBox("effectComboBox", 6, 34, 250);
            effectComboBox.DropDown += new EventHandler(OnEffectDropDown);
            effectPage.Controls.Add(effectComboBox);

            // 4: advanced, launch a sound, a program, a file or a folder.
            TabPageAdv advancedPage = DesignerTabPage("advancedPage", "Advanced");
            soundCheckBox = DesignerLaunchCheckBox("soundCheckBox", "Play a sound", 0, new EventHandler(ToggleSoundLaunch));
            soundTextBox = DesignerLaunchTextBox("soundTextBox", 0);
            browseSoundButton = DesignerLaunchButton("browseSoundButton", 0, new EventHandler(BrowseSoundFile));
            programCheckBox = DesignerLaunchCheckBox("programCheckBox", "Run a program", 1, new EventHandler(ToggleProgramLaunch));
            programTextBox = DesignerLaunchTextBox("programTextBox", 1);
            browseProgramButton = DesignerLaunchButton("browseProgramButton", 1, new EventHandler(BrowseProgramFile));
            fileCheckBox = DesignerLaunchCheckBox("fileCheckBox", "Open a file", 2, new EventHandler(ToggleFileLaunch));
            fileTextBox = DesignerLaunchTextBox("fileTextBox", 2);
            browseDataFileButton = DesignerLaunchButton("browseDataFileButton", 2, new EventHandler(BrowseDataFile));
            folderCheckBox = DesignerLaunchCheckBox("folderCheckBox", "Open a folder", 3, new EventHandler(ToggleFolderLaunch));
            folderTextBox = DesignerLaunchTextBox("folderTextBox", 3);
            browseFolderButton = DesignerLaunchButton("browseFolderButton", 3, new EventHandler(BrowseFolder));
            advancedPage.Controls.AddRange(new Control[] {
                soundCheckBox, soundTextBox, browseSoundButton,
                programCheckBox, programTextBox, browseProgramButton,
                fileCheckBox, fileTextBox, browseDataFileButton,
                folderCheckBox, folderTextBox, browseFolderButton });

            assignmentTabControl.Controls.Add(macroPage);
            assignmentTabControl.Controls.Add(singlePage);
            assignmentTabControl.Controls.Add(combinationPage);
            assignmentTabControl.Controls.Add(effectPage);
            assignmentTabControl.Controls.Add(advancedPage);
            assignmentTabControl.SelectedIndex = 0;
            assignmentPanel.Controls.Add(assignmentTabControl);

            applyButton = DesignerButton22("applyButton", "Apply", 8, 252, 170);
            applyButton.Enabled = false;
            applyButton.Click += new EventHandler(OnApplyClick);
            hints.SetToolTip(applyButton, "Assign the chosen key what the open tab sets");
            resetKeyButton = DesignerButton22("resetKeyButton", "Reset key", 186, 252, 170);
            resetKeyButton.Click += new EventHandler(ResetSelectedKey);
            hints.SetToolTip(resetKeyButton, "Give the chosen key back its own function");
            ButtonAdv resetAllButton = DesignerButton22("resetAllButton", "Reset all keys", 8, 282, 170);
            resetAllButton.Click += new EventHandler(OnResetClicked);
            hints.SetToolTip(resetAllButton, "Give every key back its own function");
            ButtonAdv readKeysButton = DesignerButton22("readKeysButton", "Read keys", 186, 282, 170);
            readKeysButton.Click += new EventHandler(OnReadKeysClick);
            hints.SetToolTip(readKeysButton, "Read the key assignments back from the keyboard");
            assignmentPanel.Controls.AddRange(new Control[] { applyButton, resetKeyButton, resetAllButton, readKeysButton });

            // ---------------------------------------------------------------- macro panel
            macroPanel = DesignerPanel("macroPanel", 740, 278, 350, 352);
            macroPanel.Controls.Add(DesignerCaption("macroCaption", "MACROS"));

            macroPanel.Controls.Add(DesignerLabel("macroListLabel", "Macro:", 8, 32, 50, 18));
            macroListComboBox = DesignerComboBox("macroListComboBox", 60, 28, 282);
            macroListComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            macroListComboBox.SelectedIndexChanged += new EventHandler(OnMacroSelected);
            macroPanel.Controls.Add(macroListComboBox);

            macroPanel.Controls.Add(DesignerLabel("macroNameTitleLabel", "Name:", 8, 60, 50, 18));
            macroNameTextBox = DesignerTextBox("macroNameTextBox", 60, 56, 282);
            macroNameTextBox.Text = StringTable.Get(32171);
            macroNameTextBox.Enter += new EventHandler(ClearPlaceholderText);
            macroPanel.Controls.Add(macroNameTextBox);

            ButtonAdv newMacroButton = DesignerButton19("newMacroButton", "New", 8, 86, 80);
            newMacroButton.Click += new EventHandler(CreateNewMacro);
            recordMacroButton = DesignerButton("recordMacroButton", "Record", 92, 86, 80, 22);
            SetGradient(recordMacroButton, ImageResources.buttonBlackGradient19);
            recordMacroButton.Enabled = false;
            recordMacroButton.Click += new EventHandler(ToggleRecording);
            recordMacroButton.MouseEnter += new EventHandler(ApplyRedGradient19IfUnlocked);
            recordMacroButton.MouseLeave += new EventHandler(ApplyBlackGradient19IfUnlocked);
            hints.SetToolTip(recordMacroButton, "Start or stop recording keys into the macro");
            saveMacroButton = DesignerButton19("saveMacroButton", "Save", 176, 86, 80);
            saveMacroButton.Enabled = false;
            saveMacroButton.Click += new EventHandler(SaveCurrentMacro);
            deleteMacroButton = DesignerButton19("deleteMacroButton", "Delete", 260, 86, 82);
            deleteMacroButton.Enabled = false;
            deleteMacroButton.Click += new EventHandler(DeleteSelectedMacro);
            macroPanel.Controls.AddRange(new Control[] { newMacroButton, recordMacroButton, saveMacroButton, deleteMacroButton });

            eventGrid = new GridControl();
            eventGrid.Name = "eventGrid";
            eventGrid.Location = new Point(8, 114);
            eventGrid.Size = new Size(334, 150);
            eventGrid.ColCount = 3;
            eventGrid.RowCount = 0;
            eventGrid[0, 1].Text = "#";
            eventGrid[0, 2].Text = "Key";
            eventGrid[0, 3].Text = "Action";
            eventGrid.BackColor = Color.FromArgb(30, 30, 30);
            eventGrid.ForeColor = Color.White;
            eventGrid.CellClick += new GridCellClickEventHandler(OnGridCellClick);
            macroPanel.Controls.Add(eventGrid);

            deleteRowsButton = DesignerButton19("deleteRowsButton", "Delete rows", 8, 270, 106);
            deleteRowsButton.Enabled = false;
            deleteRowsButton.Click += new EventHandler(DeleteSelectedRows);
            hints.SetToolTip(deleteRowsButton, "Delete the chosen row of the macro");
            ButtonAdv clearMacroButton = DesignerButton19("clearMacroButton", "Clear", 118, 270, 106);
            clearMacroButton.Click += new EventHandler(ResetMacroEditor);
            sendMacroButton = DesignerButton19("sendMacroButton", "Send to keyboard", 228, 270, 114);
            sendMacroButton.Enabled = false;
            sendMacroButton.Click += new EventHandler(OnSendMacroClick);
            macroPanel.Controls.AddRange(new Control[] { deleteRowsButton, clearMacroButton, sendMacroButton });

            macroLoopCheckBox = DesignerCheckBox("macroLoopCheckBox", "Loop", 8, 300, 64);
            macroLoopCheckBox.CheckedChanged += new EventHandler(OnMacroLoopToggled);
            loopCountLabel = DesignerLabel("loopCountLabel", "Times:", 80, 303, 48, 18);
            loopCountLabel.Visible = false;
            loopCountTextBox = DesignerTextBox("loopCountTextBox", 130, 300, 60);
            loopCountTextBox.Visible = false;
            loopCountTextBox.KeyPress += new KeyPressEventHandler(OnDecimalKeyPress);
            autoDelayCheckBox = DesignerCheckBox("autoDelayCheckBox", "Auto delay", 8, 326, 120);
            autoDelayCheckBox.CheckedChanged += new EventHandler(OnAutoModeChecked);
            manualDelayCheckBox = DesignerCheckBox("manualDelayCheckBox", "Manual delay", 140, 326, 130);
            manualDelayCheckBox.CheckedChanged += new EventHandler(OnManualModeChecked);
            ButtonAdv readMacrosButton = DesignerButton19("readMacrosButton", "Read from keyboard", 200, 298, 142);
            readMacrosButton.Click += delegate { ReadMacrosFromKeyboard(); };
            hints.SetToolTip(readMacrosButton, "Read the macros back from the keyboard's 35 slots");
            macroPanel.Controls.AddRange(new Control[] { macroLoopCheckBox, loopCountLabel, loopCountTextBox, autoDelayCheckBox, manualDelayCheckBox, readMacrosButton });

            // ---------------------------------------------------------------- profile panel
            profilePanel = DesignerPanel("profilePanel", 10, 638, 1080, 74);

            profilePanel.Controls.Add(DesignerLabel("profileListLabel", "Profile:", 8, 11, 50, 18));
            profileListComboBox = DesignerComboBox("profileListComboBox", 60, 8, 170);
            profileListComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            profileListComboBox.SelectionChangeCommitted += new EventHandler(profileListComboBox_SelectionChangeCommitted);
            profileListComboBox.DropDownClosed += new EventHandler(profileListComboBox_DropDownClosed);
            profilePanel.Controls.Add(DesignerLabel("profileNameLabel", "Name:", 238, 11, 42, 18));
            profileNameTextBox = DesignerTextBox("profileNameTextBox", 282, 8, 170);
            profilePanel.Controls.AddRange(new Control[] { profileListComboBox, profileNameTextBox });

            newProfileButton = DesignerButton22("newProfileButton", "New", 460, 7, 70);
            newProfileButton.Click += new EventHandler(OnNewProfileClicked);
            saveProfileButton = DesignerButton22("saveProfileButton", "Save", 534, 7, 70);
            saveProfileButton.Click += new EventHandler(OnSaveClicked);
            deleteProfileButton = DesignerButton22("deleteProfileButton", "Delete", 608, 7, 70);
            deleteProfileButton.Click += new EventHandler(OnDeleteProfileClicked);
            profilePanel.Controls.AddRange(new Control[] { newProfileButton, saveProfileButton, deleteProfileButton });

            // Keyboard-wide switches: plain buttons, so that the on/off colours of ApplyButtonStyle show.
            ButtonAdv switchGameModeOnButton = DesignerButton("switchGameModeOnButton", "Game ON", 764, 7, 75, 22);
            switchGameModeOnButton.Click += new EventHandler(OnGameModeOnClick);
            ButtonAdv switchOnButton = DesignerButton("switchOnButton", "Switch ON", 843, 7, 75, 22);
            switchOnButton.Click += new EventHandler(OnSwitchOnClick);
            ButtonAdv switchAllOffButton = DesignerButton("switchAllOffButton", "All OFF", 922, 7, 75, 22);
            switchAllOffButton.Click += new EventHandler(OnAllOffClick);
            ButtonAdv switchOffButton = DesignerButton("switchOffButton", "Switch OFF", 1001, 7, 75, 22);
            switchOffButton.Click += new EventHandler(OnSwitchOffClick);
            profilePanel.Controls.AddRange(new Control[] { switchGameModeOnButton, switchOnButton, switchAllOffButton, switchOffButton });

            linkedProgramCheckBox = DesignerCheckBox("linkedProgramCheckBox", "Linked to a program:", 8, 42, 140);
            linkedProgramCheckBox.CheckedChanged += new EventHandler(linkedProgramCheckBox_CheckedChanged);
            linkedProgramTextBox = DesignerTextBox("linkedProgramTextBox", 150, 42, 232);
            linkedProgramTextBox.Enabled = false;
            browseLinkedProgramButton = DesignerButton22("browseLinkedProgramButton", "Browse...", 388, 41, 72);
            browseLinkedProgramButton.Enabled = false;
            browseLinkedProgramButton.Click += new EventHandler(BrowseLinkedProgram);
            gameModeCheckBox = DesignerCheckBox("gameModeCheckBox", "Game mode", 480, 42, 100);
            gameModeCheckBox.CheckedChanged += new EventHandler(gameModeCheckBox_CheckedChanged);
            startMenuKeyCheckBox = DesignerCheckBox("startMenuKeyCheckBox", "Start-menu key", 590, 42, 130);
            profilePanel.Controls.AddRange(new Control[] { linkedProgramCheckBox, linkedProgramTextBox, browseLinkedProgramButton, gameModeCheckBox, startMenuKeyCheckBox });

            // ---------------------------------------------------------------- status message (showGraphic)
            statusMessagePanel = DesignerPanel("statusMessagePanel", 330, 300, 440, 100);
            statusMessagePanel.BorderStyle = BorderStyle.FixedSingle;
            statusMessagePanel.BackColor = Color.FromArgb(162, 0, 0);
            statusMessagePanel.Visible = false;
            statusMessageLabel = DesignerLabel("statusMessageLabel", "", 0, 0, 438, 98);
            statusMessageLabel.Dock = DockStyle.Fill;
            statusMessageLabel.TextAlign = ContentAlignment.MiddleCenter;
            statusMessageLabel.Font = new Font(FontFamily.GenericSansSerif, 10f, FontStyle.Bold);
            statusMessagePanel.Controls.Add(statusMessageLabel);

            // ---------------------------------------------------------------- dialogs, worker, tray
            colorDialog = new ColorDialog();
            colorDialog.FullOpen = true;
            openFileDialog = new OpenFileDialog();
            openFileDialog.RestoreDirectory = true;
            initWorker = new BackgroundWorker();

            trayMenu = new ContextMenuStrip(components);
            trayMenu.Name = "trayMenu";
            ToolStripMenuItem trayShowItem = new ToolStripMenuItem("Show Nordeza");
            trayShowItem.Name = "trayShowItem";
            trayShowItem.Click += new EventHandler(ShowWindowClick);
            autoSwitchMenuItem = new ToolStripMenuItem("Switch profiles automatically");
            autoSwitchMenuItem.Name = "autoSwitchMenuItem";
            autoSwitchMenuItem.CheckOnClick = true;
            autoSwitchMenuItem.Checked = true;
            autoSwitchMenuItem.CheckedChanged += new EventHandler(autoSwitchMenuItem_CheckedChanged);
            ToolStripMenuItem trayQuitItem = new ToolStripMenuItem("Exit");
            trayQuitItem.Name = "trayQuitItem";
            trayQuitItem.Click += new EventHandler(HandleExitClick);
            trayMenu.Items.AddRange(new ToolStripItem[] { trayShowItem, autoSwitchMenuItem, new ToolStripSeparator(), trayQuitItem });

            trayIcon = new NotifyIcon(components);
            components.Add(trayIcon); // Mono's NotifyIcon(IContainer) leaves it out: disposed with the window, not at exit by its finalizer
            trayIcon.Icon = SystemIcons.Application;
            trayIcon.Text = "Nordeza";
            trayIcon.MouseClick += new MouseEventHandler(notifyIcon_MouseClick);
            trayIcon.DoubleClick += new EventHandler(ShowWindowClick);
            trayIcon.Visible = true;

            // ---------------------------------------------------------------- the form
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.FromArgb(24, 24, 24);
            ForeColor = Color.White;
            Font = new Font(FontFamily.GenericSansSerif, 8.25f);
            ClientSize = new Size(1100, 720);
            FormBorderStyle = FormBorderStyle.None;
            KeyPreview = true;
            Name = "frmMain";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Nordeza";
            Controls.AddRange(new Control[] {
                menuLabel, programVersionLabel, deviceLabel, deviceList, deviceConnectedButton, minimizeWindowButton, exitButton,
                keyboardPanel, lightingPanel, assignmentPanel, macroPanel, profilePanel, previewPanel, statusMessagePanel });
            previewPanel.BringToFront();
            statusMessagePanel.BringToFront();

            Load += new EventHandler(HandleFormLoad);
            Activated += new EventHandler(firstActivation);
            FormClosing += new FormClosingEventHandler(HandleFormClosing);
            FormClosing += new FormClosingEventHandler(CloseDatabaseOnExit);

            ResumeLayout(false);
        }

        /// <summary>
        /// The keyboard: one ButtonAdv per key that has a place in the key blocks, Tag = its keyBlockPos, as direct
        /// children of keyboardPanel (HighlightButtonsByTag, ResetButtonColors and FindButtonByTag look for them there).
        /// Columns and widths are in key units, rows 0 (Esc, F-keys) to 5 (Ctrl, Win, Alt, space ...).
        /// </summary>
        private void CreateKeyboardLayout()
        {
            // Row 0: Esc, F1-F12, Print Screen, Scroll Lock, Pause.
            AddKey("Esc", 5, 0, 0);
            AddKey("F1", 17, 2, 0);
            AddKey("F2", 23, 3, 0);
            AddKey("F3", 29, 4, 0);
            AddKey("F4", 35, 5, 0);
            AddKey("F5", 41, 6.5, 0);
            AddKey("F6", 47, 7.5, 0);
            AddKey("F7", 53, 8.5, 0);
            AddKey("F8", 59, 9.5, 0);
            AddKey("F9", 65, 11, 0);
            AddKey("F10", 71, 12, 0);
            AddKey("F11", 77, 13, 0);
            AddKey("F12", 83, 14, 0);
            AddKey("PrtSc", 89, 15.25, 0);
            AddKey("ScrLk", 95, 16.25, 0);
            AddKey("Pause", 101, 17.25, 0);

            // Row 1: ` 1 ... 0 - = Backspace, Insert Home PageUp, Num Lock / * -.
            AddKey("`", 4, 0, 1);
            AddKey("1", 10, 1, 1);
            AddKey("2", 16, 2, 1);
            AddKey("3", 22, 3, 1);
            AddKey("4", 28, 4, 1);
            AddKey("5", 34, 5, 1);
            AddKey("6", 40, 6, 1);
            AddKey("7", 46, 7, 1);
            AddKey("8", 52, 8, 1);
            AddKey("9", 58, 9, 1);
            AddKey("0", 64, 10, 1);
            AddKey("-", 70, 11, 1);
            AddKey("=", 76, 12, 1);
            AddKey("Backspace", 82, 13, 1, 2);
            AddKey("Ins", 88, 15.25, 1);
            AddKey("Home", 94, 16.25, 1);
            AddKey("PgUp", 100, 17.25, 1);
            AddKey("Num Lock", 106, 18.5, 1).Font = iconKeyFont;
            AddKey("Num /", 112, 19.5, 1);
            AddKey("Num *", 118, 20.5, 1);
            AddKey("Num -", 124, 21.5, 1);

            // Row 2: Tab Q ... P [ ] \, Delete End PageDown, Num 7 8 9 +.
            AddKey("Tab", 3, 0, 2, 1.5);
            AddKey("Q", 9, 1.5, 2);
            AddKey("W", 15, 2.5, 2);
            AddKey("E", 21, 3.5, 2);
            AddKey("R", 27, 4.5, 2);
            AddKey("T", 33, 5.5, 2);
            AddKey("Y", 39, 6.5, 2);
            AddKey("U", 45, 7.5, 2);
            AddKey("I", 51, 8.5, 2);
            AddKey("O", 57, 9.5, 2);
            AddKey("P", 63, 10.5, 2);
            AddKey("[", 69, 11.5, 2);
            AddKey("]", 75, 12.5, 2);
            AddKey("\\", 81, 13.5, 2, 1.5);
            AddKey("Del", 87, 15.25, 2);
            AddKey("End", 93, 16.25, 2);
            AddKey("PgDn", 99, 17.25, 2);
            AddKey("Num 7", 105, 18.5, 2);
            AddKey("Num 8", 111, 19.5, 2);
            AddKey("Num 9", 117, 20.5, 2);
            AddKey("Num +", 122, 21.5, 2, 1, 2);

            // Row 3: Caps Lock A ... L ; ' Enter, Num 4 5 6.
            AddKey("Caps Lock", 2, 0, 3, 1.75);
            AddKey("A", 8, 1.75, 3);
            AddKey("S", 14, 2.75, 3);
            AddKey("D", 20, 3.75, 3);
            AddKey("F", 26, 4.75, 3);
            AddKey("G", 32, 5.75, 3);
            AddKey("H", 38, 6.75, 3);
            AddKey("J", 44, 7.75, 3);
            AddKey("K", 50, 8.75, 3);
            AddKey("L", 56, 9.75, 3);
            AddKey(";", 62, 10.75, 3);
            AddKey("'", 68, 11.75, 3);
            AddKey("Enter", 80, 12.75, 3, 2.25);
            AddKey("Num 4", 104, 18.5, 3);
            AddKey("Num 5", 110, 19.5, 3);
            AddKey("Num 6", 116, 20.5, 3);

            // Row 4: Shift Z ... / Shift, Up, Num 1 2 3 Enter.
            AddKey("Shift", 1, 0, 4, 2.25);
            AddKey("Z", 7, 2.25, 4);
            AddKey("X", 13, 3.25, 4);
            AddKey("C", 19, 4.25, 4);
            AddKey("V", 25, 5.25, 4);
            AddKey("B", 31, 6.25, 4);
            AddKey("N", 37, 7.25, 4);
            AddKey("M", 43, 8.25, 4);
            AddKey(",", 49, 9.25, 4);
            AddKey(".", 55, 10.25, 4);
            AddKey("/", 61, 11.25, 4);
            AddKey("R Shift", 67, 12.25, 4, 2.75);
            upArrowKeyButton = AddIconKey("upArrowKeyButton", "Up", 91, 16.25, 4, 1);
            AddKey("Num 1", 103, 18.5, 4);
            AddKey("Num 2", 109, 19.5, 4);
            AddKey("Num 3", 115, 20.5, 4);
            AddKey("Num Enter", 120, 21.5, 4, 1, 2);

            // Row 5: Ctrl Win Alt Space Alt Mute Menu Ctrl, Left Down Right, Num 0 .
            AddKey("Ctrl", 0, 0, 5, 1.25);
            windowsKeyButton = AddIconKey("windowsKeyButton", "Win", 6, 1.25, 5, 1.25);
            AddKey("Alt", 12, 2.5, 5, 1.25);
            AddKey("Space", 30, 3.75, 5, 6.25);
            AddKey("R Alt", 54, 10, 5, 1.25);
            AddKey("Mute", 125, 11.25, 5, 1.25);
            menuKeyButton = AddIconKey("menuKeyButton", "Menu", 66, 12.5, 5, 1.25);
            AddKey("R Ctrl", 78, 13.75, 5, 1.25);
            leftArrowKeyButton = AddIconKey("leftArrowKeyButton", "Left", 84, 15.25, 5, 1);
            downArrowKeyButton = AddIconKey("downArrowKeyButton", "Down", 90, 16.25, 5, 1);
            rightArrowKeyButton = AddIconKey("rightArrowKeyButton", "Right", 96, 17.25, 5, 1);
            AddKey("Num 0", 102, 18.5, 5, 2);
            AddKey("Num .", 114, 20.5, 5);
        }

        /// <summary>Adds a key button to keyboardPanel: its caption, Tag = keyBlockPos, Click = OnKeyButtonClick.</summary>
        private ButtonAdv AddKey(string text, int keyBlockPos, double column, int row, double width = 1, int rows = 1)
        {
            ButtonAdv key = new ButtonAdv();
            key.Name = "key" + keyBlockPos + "Button";
            key.Text = text;
            key.Tag = keyBlockPos.ToString();
            int top = KeyboardTop + row * KeyRowHeight + (row > 0 ? FunctionRowGap : 0);
            key.Location = new Point(KeyboardLeft + (int)Math.Round(column * KeyUnit), top);
            key.Size = new Size((int)Math.Round(width * KeyUnit) - KeyGap, rows * KeyRowHeight - KeyGap);
            key.Font = keyFont;
            key.BackColor = Color.FromArgb(64, 64, 64);
            key.ForeColor = Color.White;
            key.FlatAppearance.BorderColor = Color.FromArgb(100, 100, 100);
            key.UseVisualStyleBackColor = false;
            key.TabStop = false;
            key.Click += new EventHandler(OnKeyButtonClick);
            keyboardPanel.Controls.Add(key);
            return key;
        }

        /// <summary>A key that shows an icon (ApplyButtonIcons) above a small caption; the caption names the key.</summary>
        private ButtonAdv AddIconKey(string name, string text, int keyBlockPos, double column, int row, double width)
        {
            ButtonAdv key = AddKey(text, keyBlockPos, column, row, width);
            key.Name = name;
            key.Font = iconKeyFont;
            key.TextImageRelation = TextImageRelation.ImageAboveText;
            key.Padding = Padding.Empty;
            return key;
        }

        private static Label DesignerLabel(string name, string text, int x, int y, int width, int height)
        {
            Label label = new Label();
            label.Name = name;
            label.Text = text;
            label.Location = new Point(x, y);
            label.Size = new Size(width, height);
            label.BackColor = Color.Transparent;
            return label;
        }

        private static Label DesignerCaption(string name, string text)
        {
            Label caption = DesignerLabel(name, text, 8, 6, 300, 18);
            caption.Font = new Font(FontFamily.GenericSansSerif, 9f, FontStyle.Bold);
            caption.ForeColor = Color.FromArgb(220, 30, 30);
            return caption;
        }

        private static Panel DesignerPanel(string name, int x, int y, int width, int height)
        {
            Panel panel = new Panel();
            panel.Name = name;
            panel.Location = new Point(x, y);
            panel.Size = new Size(width, height);
            panel.BackColor = Color.FromArgb(37, 40, 44);
            return panel;
        }

        private static ButtonAdv DesignerButton(string name, string text, int x, int y, int width, int height)
        {
            ButtonAdv button = new ButtonAdv();
            button.Name = name;
            button.Text = text;
            button.Location = new Point(x, y);
            button.Size = new Size(width, height);
            button.BackColor = Color.FromArgb(64, 64, 64);
            button.ForeColor = Color.White;
            button.FlatAppearance.BorderColor = Color.FromArgb(100, 100, 100);
            button.UseVisualStyleBackColor = false;
            return button;
        }

        private static void SetGradient(ButtonAdv button, Image gradient)
        {
            button.BackgroundImage = gradient;
            button.BackgroundImageLayout = ImageLayout.Stretch;
        }

        /// <summary>A 22-pixel button: red gradient, black while the mouse is on it (ButtonEnter/ButtonLeave).</summary>
        private ButtonAdv DesignerButton22(string name, string text, int x, int y, int width)
        {
            ButtonAdv button = DesignerButton(name, text, x, y, width, 22);
            SetGradient(button, ImageResources.buttonRedGradient22);
            button.MouseEnter += new EventHandler(ButtonEnter);
            button.MouseLeave += new EventHandler(ButtonLeave);
            return button;
        }

        /// <summary>A macro-panel button: black gradient, red while the mouse is on it.</summary>
        private ButtonAdv DesignerButton19(string name, string text, int x, int y, int width)
        {
            ButtonAdv button = DesignerButton(name, text, x, y, width, 22);
            SetGradient(button, ImageResources.buttonBlackGradient19);
            button.MouseEnter += new EventHandler(ApplyRedGradient19);
            button.MouseLeave += new EventHandler(ApplyBlackGradient19);
            return button;
        }

        /// <summary>A lighting-mode button (index 0..7, two rows of four): black gradient, red when chosen or under the mouse.</summary>
        private ButtonAdv DesignerModeButton(string name, string text, int index, EventHandler select)
        {
            ButtonAdv button = DesignerButton(name, text, 8 + (index % 4) * 84, 28 + (index / 4) * 30, 80, 26);
            SetGradient(button, ImageResources.buttonBlackGradient26);
            button.Click += select;
            button.MouseEnter += new EventHandler(ApplyRedGradient26);
            button.MouseLeave += new EventHandler(ApplyBlackGradient26IfInactive);
            return button;
        }

        /// <summary>A colour swatch (index 0..7): Click selects it; right-click (or a double click) runs <paramref name="edit"/>.</summary>
        private static ButtonAdv DesignerSwatch(string name, int index, Color color, EventHandler select, EventHandler edit)
        {
            ButtonAdv swatch = DesignerButton(name, "", 8 + index * 42, 108, 36, 26);
            swatch.BackColor = color;
            swatch.FlatAppearance.BorderColor = Color.Red;
            swatch.FlatAppearance.BorderSize = 1;
            swatch.FlatAppearance.MouseOverBackColor = color;
            swatch.Click += select;
            swatch.DoubleClick += edit;
            swatch.MouseUp += delegate(object sender, MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Right)
                    edit(sender, e);
            };
            return swatch;
        }

        private static NumericUpDownExt DesignerNumeric(string name, int x, int y)
        {
            NumericUpDownExt numeric = new NumericUpDownExt();
            numeric.Name = name;
            numeric.Location = new Point(x, y);
            numeric.Size = new Size(58, 20);
            numeric.Minimum = 0;
            numeric.Maximum = 255;
            numeric.Value = 255;
            numeric.BackColor = Color.Black;
            numeric.ForeColor = Color.White;
            return numeric;
        }

        private ButtonAdv DesignerDirectionButton(string name, string direction, int x)
        {
            ButtonAdv button = DesignerButton(name, "", x, 238, 28, 26);
            button.AccessibleName = direction;
            button.Visible = false;
            return button;
        }

        /// <summary>A per-key colour slot label (index 0..4).</summary>
        private static Label DesignerSlotLabel(string name, string text, int index, EventHandler click, EventHandler enter, EventHandler leave)
        {
            Label slot = DesignerLabel(name, text, 8 + index * 50, 294, 44, 26);
            slot.BackColor = Color.FromArgb(64, 79, 85);
            slot.TextAlign = ContentAlignment.MiddleCenter;
            slot.Cursor = Cursors.Hand;
            slot.Click += click;
            slot.MouseEnter += enter;
            slot.MouseLeave += leave;
            return slot;
        }

        private static TabPageAdv DesignerTabPage(string name, string text)
        {
            TabPageAdv page = new TabPageAdv();
            page.Name = name;
            page.Text = text;
            page.BackColor = Color.FromArgb(37, 40, 44);
            page.ForeColor = Color.White;
            page.UseVisualStyleBackColor = false;
            return page;
        }

        private static TextBoxExt DesignerTextBox(string name, int x, int y, int width)
        {
            TextBoxExt textBox = new TextBoxExt();
            textBox.Name = name;
            textBox.Location = new Point(x, y);
            textBox.Size = new Size(width, 20);
            textBox.BackColor = Color.Black;
            textBox.ForeColor = Color.White;
            return textBox;
        }

        private static ComboBoxAdv DesignerComboBox(string name, int x, int y, int width)
        {
            ComboBoxAdv comboBox = new ComboBoxAdv();
            comboBox.Name = name;
            comboBox.Location = new Point(x, y);
            comboBox.Size = new Size(width, 21);
            comboBox.BackColor = Color.Black;
            comboBox.ForeColor = Color.White;
            return comboBox;
        }

        private static CheckBoxAdv DesignerCheckBox(string name, string text, int x, int y, int width)
        {
            CheckBoxAdv checkBox = new CheckBoxAdv();
            checkBox.Name = name;
            checkBox.Text = text;
            checkBox.Location = new Point(x, y);
            checkBox.Size = new Size(width, 20);
            checkBox.BackColor = Color.Transparent;
            return checkBox;
        }

        /// <summary>A launch option of the advanced tab (row 0..3): the handler sets Checked itself, so no AutoCheck.</summary>
        private static CheckBoxAdv DesignerLaunchCheckBox(string name, string text, int row, EventHandler toggle)
        {
            CheckBoxAdv checkBox = DesignerCheckBox(name, text, 6, 12 + row * 34, 118);
            checkBox.AutoCheck = false;
            checkBox.Click += toggle;
            return checkBox;
        }

        private static TextBoxExt DesignerLaunchTextBox(string name, int row)
        {
            TextBoxExt textBox = DesignerTextBox(name, 126, 12 + row * 34, 160);
            textBox.Enabled = false;
            return textBox;
        }

        private ButtonAdv DesignerLaunchButton(string name, int row, EventHandler browse)
        {
            ButtonAdv button = DesignerButton22(name, "...", 292, 11 + row * 34, 40);
            button.Enabled = false;
            button.Click += browse;
            return button;
        }
    }
}
