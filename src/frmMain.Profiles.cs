/*
 * Edits the seven lighting swatches of the form and manages the create, save, select and delete
 * flows for profiles. Swatch colours are read from the red, green and blue numeric boxes and shown
 * on the matching button. They are passed to SendCommandSequence, kept in the shared
 * keyboardColors list and written to SQLite through writeKeyboardColors. The profile handlers
 * share currentProfile, isNewProfile, the in-memory profiles list and Operations.Blocks, and they
 * clear this state before a new profile is saved or an existing one is loaded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nordeza.Shared;

namespace Nordeza
{

    public partial class frmMain : Form
    {
        #region Lighting Controls
        /// <summary>
        /// CurrentStep 1 to 7 chooses the swatch button; the order runs ButtonOne, then ButtonEight
        /// down to ButtonThree. For example, with CurrentStep 3 and boxes 10, 20 and 30,
        /// ButtonSeven turns that colour, SendCommandSequence(0, 3, 10, 20, 30) is sent, and
        /// keyboardColors[2] is updated. Convert.ToInt32 throws on non-numeric text, and
        /// Color.FromArgb throws outside 0 to 255. Because the button is coloured before the send,
        /// an out-of-range value stops the handler before anything is sent or stored.
        /// </summary>
        private void OnKeyColorChanged(object sender, EventArgs e)
        {
            switch (CurrentStep)
            {
                default:
                    break;
                case 1:
                    {
                        ValueA = Convert.ToInt32(redNumeric.Text);
                        ValueB = Convert.ToInt32(greenNumeric.Text);
                        ValueC = Convert.ToInt32(blueNumeric.Text);

                        ButtonOne.BackColor = Color.FromArgb(255, ValueA, ValueB, ValueC);
                        SendCommandSequence(0, (byte)CurrentStep, (byte)ValueA, (byte)ValueB, (byte)ValueC);

                        break;
                    }
                case 2:
                    {
                        ValueA = Convert.ToInt32(redNumeric.Text);
                        ValueB = Convert.ToInt32(greenNumeric.Text);
                        ValueC = Convert.ToInt32(blueNumeric.Text);

                        ButtonEight.BackColor = Color.FromArgb(255, ValueA, ValueB, ValueC);
                        SendCommandSequence(0, (byte)CurrentStep, (byte)ValueA, (byte)ValueB, (byte)ValueC);

                        break;
                    }
                case 3:
                    {
                        ValueA = Convert.ToInt32(redNumeric.Text);
                        ValueB = Convert.ToInt32(greenNumeric.Text);
                        ValueC = Convert.ToInt32(blueNumeric.Text);

                        ButtonSeven.BackColor = Color.FromArgb(255, ValueA, ValueB, ValueC);
                        SendCommandSequence(0, (byte)CurrentStep, (byte)ValueA, (byte)ValueB, (byte)ValueC);

                        break;
                    }
                case 4:
                    {
                        ValueA = Convert.ToInt32(redNumeric.Text);
                        ValueB = Convert.ToInt32(greenNumeric.Text);
                        ValueC = Convert.ToInt32(blueNumeric.Text);

                        ButtonSix.BackColor = Color.FromArgb(255, ValueA, ValueB, ValueC);
                        SendCommandSequence(0, (byte)CurrentStep, (byte)ValueA, (byte)ValueB, (byte)ValueC);

                        break;
                    }
                case 5:
                    {
                        ValueA = Convert.ToInt32(redNumeric.Text);
                        ValueB = Convert.ToInt32(greenNumeric.Text);
                        ValueC = Convert.ToInt32(blueNumeric.Text);

                        ButtonFive.BackColor = Color.FromArgb(255, ValueA, ValueB, ValueC);
                        SendCommandSequence(0, (byte)CurrentStep, (byte)ValueA, (byte)ValueB, (byte)ValueC);

                        break;
                    }
                case 6:
                    {
                        ValueA = Convert.ToInt32(redNumeric.Text);
                        ValueB = Convert.ToInt32(greenNumeric.Text);
                        ValueC = Convert.ToInt32(blueNumeric.Text);

                        ButtonFour.BackColor = Color.FromArgb(255, ValueA, ValueB, ValueC);
                        SendCommandSequence(0, (byte)CurrentStep, (byte)ValueA, (byte)ValueB, (byte)ValueC);

                        break;
                    }
                case 7:
                    {
                        ValueA = Convert.ToInt32(redNumeric.Text);
                        ValueB = Convert.ToInt32(greenNumeric.Text);
                        ValueC = Convert.ToInt32(blueNumeric.Text);

                        ButtonThree.BackColor = Color.FromArgb(255, ValueA, ValueB, ValueC);
                        SendCommandSequence(0, (byte)CurrentStep, (byte)ValueA, (byte)ValueB, (byte)ValueC);

                        break;
                    }
            }
            // Any other step falls through the default case, so nothing is changed or stored. Step
            // n maps to list index n - 1.
            if (CurrentStep >= 1 && CurrentStep <= 7)
                SetKeyColor(CurrentStep - 1);
        }
        #endregion

        #region Profiles & Flags
        /// <summary>
        /// The local isNew records whether this call took the new-profile branch. That value later
        /// decides whether isTransferring is set and game mode is switched on.
        /// </summary>
        private void SaveProfile()
        {
            Boolean isNew = false;
            if (profileNameTextBox.Text == "")
            {
                System.Windows.Forms.MessageBox.Show("Please enter a name for your profile!", "Nordeza", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            Shared.profile thisProfile = new Shared.profile();
            thisProfile.name = profileNameTextBox.Text;
            // The checkboxes are stored as 1 or 0 because the profile fields are integers.
            thisProfile.isLinked = linkedProgramCheckBox.Checked == true ? 1 : 0;
            thisProfile.linkedProgram = linkedProgramTextBox.Text;
            thisProfile.gameModeEnabled = gameModeCheckBox.Checked == true ? 1 : 0;
            thisProfile.startMenuEnabled = startMenuKeyCheckBox.Checked == true ? 1 : 0;

            // An existing profile keeps its serial, so the save below acts on that record instead
            // of creating another.
            if (currentProfile != null)
            {
                thisProfile.serial = currentProfile.serial;
            }

            // The overload returns the stored serial. For a new profile, a value of 0 or less
            // means no record was created, and the setup branch below is skipped.
            long thisSerial = SaveProfile(isNewProfile, thisProfile);

            // A new profile becomes current and is added to the list. Its macro and assignment
            // panels are re-enabled, and the key blocks, pressed keys, macro lists and button
            // colours are cleared so that the profile starts empty.
            if (isNewProfile == true && thisSerial > 0)
            {
                thisProfile.serial = (int)thisSerial;
                thisProfile.status = "unread";
                currentProfile = thisProfile;
                profiles.Add(thisProfile);
                macroPanel.Enabled = true;
                assignmentPanel.Enabled = true;
                profileChangePending = false;
                RefreshProfileList(currentProfile.name);
                isBusy = false;
                Operations.Blocks.Clear();
                RunCycle();
                PressedKeys.Clear();
                rioMacroLists.Clear();
                ResetButtonColors();
                ResetProfileFields();
                isAutoSaveEnabled = false;
                isNew = true;
            }

            // Update current profile..
            currentProfile.isLinked = thisProfile.isLinked;
            // Only the linked fields are copied back into the current profile and its list entry.
            // The game-mode and start-menu flags reach only the save call above.
            currentProfile.linkedProgram = thisProfile.linkedProgram;

            // Update local dataset
            Shared.profile thisLocalProfileInSet = profiles.Where(IsSameProfile).FirstOrDefault();
            if (thisLocalProfileInSet != null)
            {
                thisLocalProfileInSet.isLinked = thisProfile.isLinked;
                thisLocalProfileInSet.linkedProgram = thisProfile.linkedProgram;
            }

            System.Windows.Forms.MessageBox.Show("Your profile data has been saved!", "Nordeza", MessageBoxButtons.OK, MessageBoxIcon.Information);

            isDragging = true;
            InitializeKeys();
            // Checking the game-mode box here can raise its CheckedChanged handler, just as a
            // click by the user would.
            if (isNew == true)
            {
                isTransferring = true;
                gameModeCheckBox.Checked = true;
            }
            else
            {
                isTransferring = false;
            }
        }
        #endregion

        #region Save profile
        private void OnSaveClicked(object sender, EventArgs e)
        {
            // The name check in SaveProfile can abort the save, but the New Profile button is
            // re-enabled either way.
            isHidden = true;
            SaveProfile();
            newProfileButton.Enabled = true;
        }
        #endregion

        #region New Profile
        /// <summary>
        /// Clearing currentProfile and setting isNewProfile routes the next SaveProfile call into
        /// the insert branch without a serial. The panels and the Send Macro button stay disabled
        /// until that save succeeds.
        /// </summary>
        private void OnNewProfileClicked(object sender, EventArgs e)
        {
            System.Windows.Forms.MessageBox.Show("Please create a new profile using the above editor.", "Nordeza", MessageBoxButtons.OK, MessageBoxIcon.Information);
            profileNameTextBox.Enabled = true;
            profileNameTextBox.Text = "Enter profile name here!";
            profileNameTextBox.Focus();
            currentProfile = null;
            isNewProfile = true;
            saveProfileButton.Enabled = true;
            linkedProgramCheckBox.Checked = false;
            linkedProgramTextBox.Text = "";
            PressedKeys.Clear();
            rioMacroLists.Clear();
            ResetButtonColors();
            ResetProfileFields();
            ClearAllInputs();
            isAutoSaveEnabled = false;
            Operations.Blocks.Clear();
            Operations.KeyBlockGroups.Clear();
            Operations.InitializeReports();
            // Clearing the list lets readKeyboardColors refill it with the seven default colours.
            keyboardColors.Clear();
            readKeyboardColors();
            macroPanel.Enabled = false;
            assignmentPanel.Enabled = false;
            newProfileButton.Enabled = false;
            sendMacroButton.Enabled = false;
        }

        private void OnFormNoOp(object sender, EventArgs e)
        {
        }
        #endregion

        #region Profile List
        /// <summary>
        /// A profileIndex of 0 or less takes the profile from the combo box selection, and any
        /// positive value is looked up as a serial. ProfileDataLoaded passes -1. The name box is
        /// always filled from the combo item, even when a serial is passed.
        /// </summary>
        private void OnProfileSelected(int profileIndex)
        {
            WriteLineToDebugConsole(true, "In LoadFromProfileList..");
            if (profileListComboBox.SelectedItem != null)
            {
                linkedProgramCheckBox.Checked = false;
                browseLinkedProgramButton.Enabled = false;
                linkedProgramTextBox.Enabled = false;
                linkedProgramTextBox.Text = "";

                if (profileIndex <= 0)
                {
                    currentProfile = GetProfileById(((Shared.profile)this.profileListComboBox.SelectedItem).serial);
                }
                else
                {
                    currentProfile = GetProfileById(profileIndex);
                }


                // A serial of 0 marks a profile with no stored record, so only the button colours
                // are reset.
                if (currentProfile.serial != 0)
                {
                    if (debugLogging)
                    {
                        Console.WriteLine("Profile serial: " + currentProfile.name);
                    }
                    profileNameTextBox.Enabled = true;
                    profileNameTextBox.Text = ((Shared.profile)this.profileListComboBox.SelectedItem).name;
                    linkedProgramCheckBox.Checked = currentProfile.isLinked == 1 ? true : false;
                    linkedProgramTextBox.Text = currentProfile.linkedProgram;
                    startMenuKeyCheckBox.Checked = currentProfile.startMenuEnabled == 1 ? true : false;

                    if (currentProfile.gameModeEnabled == 1)
                    {
                        gameModeCheckBox.Checked = true;
                    }
                    else
                    {
                        gameModeCheckBox.Checked = false;
                    }

                    if (linkedProgramCheckBox.Checked)
                    {
                        browseLinkedProgramButton.Enabled = true;
                        linkedProgramTextBox.Enabled = true;
                    }
                    // Macro, key-block and colour state is cleared before LoadProfile so that
                    // nothing from the previous profile survives a load that fails.
                    activeSlotLabel = null;
                    ResetAllPanelColors();
                    isProfileLoaded = false;
                    PressedKeys.Clear();
                    rioMacroLists.Clear();
                    ResetButtonColors();
                    ResetProfileFields();
                    ClearAllInputs();
                    isAutoSaveEnabled = false;
                    Operations.Blocks.Clear();


                    // Lighting is pushed only after a load succeeds, and it is held back while
                    // isBusy is set.
                    if (LoadProfile(currentProfile.serial))
                    {
                        isDragging = true;
                        isConnected = true;
                        if (!isBusy)
                        {
                            send_Profile_Lighting_To_Driver();
                        }
                    }

                    saveProfileButton.Enabled = true;
                }
                else
                {
                    ResetButtonColors();
                }
            }
        }

        private void OnProfileListNoOp(object sender, EventArgs e)
        {
        }
        #endregion

        #region Delete profile function
        private void OnDeleteProfileClicked(object sender, EventArgs e)
        {
            if (profileListComboBox.SelectedItem != null)
            {
                if (System.Windows.Forms.MessageBox.Show("Are you sure you would like to permanently delete the profile named '" + ((Shared.profile)this.profileListComboBox.SelectedItem).name + "'?", "Nordeza", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    int profileSerial = ((Shared.profile)this.profileListComboBox.SelectedItem).serial;


                    // The entry is removed from the in-memory list only after DeleteProfile
                    // reports success. The refresh with an empty name leaves no profile
                    // preselected.
                    if (DeleteProfile(profileSerial))
                    {
                        Shared.profile rem = profiles.Find(profile => profile.serial.Equals(profileSerial));
                        if (rem != null)
                        {
                            profiles.Remove(rem);
                            RefreshProfileList("");
                        }

                        profileNameTextBox.Text = "";
                        ResetButtonColors();
                        rioMacroLists.Clear();
                        ResetProfileFields();
                        System.Windows.Forms.MessageBox.Show("The selected profile has been deleted.", "Nordeza", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Please select a profile!", "Nordeza", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region Reset profile fields
        private void ResetProfileFields()
        {
            resetFocusButtonColor();
            macroNameTextBox.Text = "";
            // Setting RowCount to 0 drops every row of the event grid.
            eventGrid.RowCount = 0;
        }
        #endregion

        #region Key colors
        /// <summary>
        /// The first eight input reports are copied over Blocks by index, so Blocks must already
        /// accept indexes 0 to 7. The send runs only when Blocks holds exactly eight entries
        /// afterwards.
        /// </summary>
        private void CopyDefaultOperations()
        {
            for (int i = 0; i < 8; i++)
            {
                Operations.Blocks[i] = Operations.InputReports[i];
            }

            if (Operations.Blocks.Count == 8)
            {
                SendKeyBlocks(5, true, false);
            }
        }

        /// <summary>
        /// A negative index is clamped to 0. An empty list is seeded with eight blank entries,
        /// while the defaults hold seven, so an index outside the list still throws. The colour
        /// comes from ValueA, ValueB and ValueC as they were last set by OnKeyColorChanged. It is
        /// stored in the database only when a profile is current.
        /// </summary>
        private void SetKeyColor(int keyIndex)
        {
            if (keyIndex < 0)
            {
                keyIndex = 0;
            }

            if (keyboardColors.Count == 0)
            {
                for (int i = 0; i < 8; i++)
                {
                    Shared.keyboardColor color = new Shared.keyboardColor();
                    keyboardColors.Add(color);
                }
            }

            keyboardColors[keyIndex].red = ValueA;
            keyboardColors[keyIndex].green = ValueB;
            keyboardColors[keyIndex].blue = ValueC;
            if (currentProfile != null)
                SaveKeyboardColors();
        }

        /// <summary>
        /// The database check picks the mode: 1 updates an existing colour row for the serial and 0
        /// inserts one. An empty list is filled with defaults first, because the write reads seven
        /// entries.
        /// </summary>
        private bool SaveKeyboardColors()
        {
            bool result = false;
            int hasColors = 0;

            if (HasKeyboardColors(currentProfile.serial))
            {
                hasColors = 1;
            }

            if (keyboardColors.Count == 0)
            {
                initializeKeyboardColors();
            }

            writeKeyboardColors(hasColors, currentProfile.serial, keyboardColors);
            return result;
        }

        /// <summary>
        /// Buttons are coloured only when the list holds exactly seven entries, so a list seeded
        /// with eight blanks by SetKeyColor is left unapplied. Index i maps to the same button as
        /// CurrentStep i + 1 in OnKeyColorChanged.
        /// </summary>
        private bool ApplyKeyColors()
        {
            bool applied = false;
            readKeyboardColors();

            if (keyboardColors.Count == 7)
            {
                ButtonOne.BackColor = Color.FromArgb(255, keyboardColors[0].red, keyboardColors[0].green, keyboardColors[0].blue);
                ButtonEight.BackColor = Color.FromArgb(255, keyboardColors[1].red, keyboardColors[1].green, keyboardColors[1].blue);
                ButtonSeven.BackColor = Color.FromArgb(255, keyboardColors[2].red, keyboardColors[2].green, keyboardColors[2].blue);
                ButtonSix.BackColor = Color.FromArgb(255, keyboardColors[3].red, keyboardColors[3].green, keyboardColors[3].blue);
                ButtonFive.BackColor = Color.FromArgb(255, keyboardColors[4].red, keyboardColors[4].green, keyboardColors[4].blue);
                ButtonFour.BackColor = Color.FromArgb(255, keyboardColors[5].red, keyboardColors[5].green, keyboardColors[5].blue);
                ButtonThree.BackColor = Color.FromArgb(255, keyboardColors[6].red, keyboardColors[6].green, keyboardColors[6].blue);
                applied = true;
            }

            return applied;
        }
        #endregion

        #region Profiles

        /// <summary>
        /// The default profile is inserted first so that its returned serial can key an insert of
        /// the default colours. It is then added to the list and selected through
        /// ProfileDataLoaded.
        /// </summary>
        private void CreateDatabaseData()
        {
            profile defaultProfile = new profile();
            defaultProfile.name = StringTable.Get(33048);
            defaultProfile.serial = (int)SaveProfile(true, defaultProfile);
            initializeKeyboardColors();
            writeKeyboardColors(0, defaultProfile.serial, keyboardColors);
            profiles.Add(defaultProfile);
            ProfileDataLoaded(defaultProfile.name);
        }

        private void ProfileDataLoaded(string profileName)
        {
            RefreshProfileList(profileName);
            // The refresh selects the named profile in the combo box, and -1 tells
            // OnProfileSelected to load that selection.
            OnProfileSelected(-1);
        }

        private void LoadProfileByName(string profileName)
        {
            // isProfileLoaded is cleared before the load starts.
            isProfileLoaded = false;
            LoadProfile(GetProfileByName(profileName).serial);
        }

        // Sends the profile's swatch colours, then (RunCycle) its key blocks.
        private void send_Profile_Lighting_To_Driver()
        {
            // Slot numbers are i + 1, the same 1 to 7 numbering that OnKeyColorChanged sends, so
            // list index 0 goes out as slot 1.
            for (int i = 0; i < keyboardColors.Count; i++)
            {
                SendCommandSequence(0, (byte)(i + 1), (byte)keyboardColors[i].red, (byte)keyboardColors[i].green, (byte)keyboardColors[i].blue);
            }
            RunCycle();
        }

        private void updateForGames()
        {
            // The flag is true only when gameModeEnabled is exactly 1, and it requires
            // currentProfile to be set.
            SendFlagCommand(currentProfile.gameModeEnabled == 1);
        }

        #endregion

        #region Keyboard colours

        /// <summary>
        /// Fills the list with defaults only when it is empty; a list that already has entries is
        /// left unchanged.
        /// </summary>
        private void readKeyboardColors()
        {
            if (keyboardColors.Count == 0)
            {
                initializeKeyboardColors();
            }
        }

        /// <summary>
        /// The list is rebuilt as seven colours in a fixed order, and each entry takes its
        /// position, 0 to 6, as its index.
        /// </summary>
        private bool initializeKeyboardColors()
        {
            keyboardColors.Clear();
            foreach (Color color in new Color[] { redColor, orangeColor, yellowColor, limeColor, aquaColor, blueColor, fuchsiaColor })
            {
                keyboardColors.Add(new keyboardColor { index = keyboardColors.Count, red = color.R, green = color.G, blue = color.B });
            }
            return true;
        }

        private int writeKeyboardColors(int mode, int fwId, List<keyboardColor> colors)
        {
            // The shared connection is opened on demand and left open after the write.
            if (database.State == ConnectionState.Closed) database.Open();
            SQLiteCommand sqlite_cmd = new SQLiteCommand { Connection = database };
            sqlite_cmd.CommandText = mode == 0 ? sqliteSchemaAgent.sqlInsertKeyboardColors : sqliteSchemaAgent.sqlUpdateKeyboardColors;
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@fwId", fwId));
            for (int i = 0; i < 7; i++)
            {
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@r" + i, colors[i].red));
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@g" + i, colors[i].green));
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@b" + i, colors[i].blue));
            }
            return sqlite_cmd.ExecuteNonQuery();
        }

        #endregion
    }
}
