/*
 * Adds a voice group, or renames an existing one, and sets whether it is random. With an index
 * inside the caller's group list, the group at that index is edited in place; otherwise a new
 * group is created and appended. Nothing is saved when the name is empty or when Contains reports
 * a match.
 */
using System;
using System.Windows;

namespace AthanSip
{
    /// <summary>
    /// Interaction logic for modalAddGroupWnd.xaml
    /// </summary>
    public partial class modalAddGroupWnd : Window
    {
        private int                     mSelItemIdx;
        private LocalSettings.VoiceGroupsData     mVoiceGroups;

        public modalAddGroupWnd(Window owner, LocalSettings.VoiceGroupsData voiceGroups, LocalSettings.VoiceFilesData t = null, int selItemIdx = -1)
        {
            InitializeComponent();
            Owner           = owner;
            mVoiceGroups = voiceGroups;
            mSelItemIdx     = selItemIdx;
            if (t != null)
            {
                textBoxGroupName.Text = t.Name;
                cbGroupIsRandom.IsChecked = t.IsRandom;
            }
        }

        private void btnAddGroupHideModalClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void btnAddGroupClick(object sender, RoutedEventArgs e)
        {
            // An empty name does nothing and shows no message.
            if (textBoxGroupName.Text.Length == 0) return;
 
            int selItemIdx = mSelItemIdx;
            if (selItemIdx >= mVoiceGroups.GetCollection().Count) selItemIdx = -1;
            LocalSettings.VoiceFilesData t = (selItemIdx == -1) ? new LocalSettings.VoiceFilesData() : mVoiceGroups.GetCollection()[selItemIdx];
            string saveOldName = t.Name;
            // The new name is set before Contains, so the group is tested under that name; on a
            // match the old name is put back and the dialog stays open.
            t.Name = textBoxGroupName.Text;
            if (mVoiceGroups.Contains(t))
            {
                t.Name = saveOldName;
                return;
            }
            t.IsRandom = cbGroupIsRandom.IsChecked.Value;
            // An existing group is already in the list, so only a new one is appended.
            if (selItemIdx == -1) mVoiceGroups.GetCollection().Add(t);

            DialogResult = true;
            Close();
        }
    }
}
