/*
 * Lets the user pick or record a voice file and append it, with its duration and a note, to the
 * voice file list passed in by the caller. The path box is shared: Browse fills it, the record
 * button records into the path it holds, and OK reads it back. While recording, the path box,
 * Browse, OK and Cancel are disabled. OK measures the duration, for mp3 through a temporary
 * converted copy, and checks for a duplicate. Only then does it add the entry and close with
 * DialogResult true.
 */
using System;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Controls;

namespace AthanSip
{
    public partial class modalAddAudioFileWnd : Window
    {
        /// <summary>
        /// Supplies the home path used as the starting folder and removed from saved paths.
        /// </summary>
        private LocalSettings           mLocSettings;
        /// <summary>
        /// The caller's list, changed in place; the dialog only appends to it at the end of a
        /// successful OK.
        /// </summary>
        private LocalSettings.VoiceFilesData    mVoiceFiles;
        /// <summary>
        /// True from a successful StartRecording until the next click of the record button; early
        /// returns leave it unchanged.
        /// </summary>
        private bool                    mVoiceMsgRecStarted;

        public modalAddAudioFileWnd(Window owner, LocalSettings locSettings, LocalSettings.VoiceFilesData voiceFiles)
        {
            InitializeComponent();
            Owner           = owner;
            mLocSettings    = locSettings;
            mVoiceFiles     = voiceFiles;
            textBoxVoiceMsgPath.Text = mLocSettings.homePath();
            audioFileErrMsg.Text = "";
            modalAddAudioFile.Visibility = Visibility.Visible;
        }

        private void btnAudioFile_Browse(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofDialog = new OpenFileDialog();
            ofDialog.Multiselect = false;
            ofDialog.CheckFileExists = true;
            ofDialog.Filter = "Voice files (*.wav, *.mp3)|*.wav; *.mp3";
            ofDialog.InitialDirectory = mLocSettings.homePath();
            // Cancelling the file dialog leaves the current path text as it was.
            if (ofDialog.ShowDialog() != true) return;
            textBoxVoiceMsgPath.Text = ofDialog.FileName;
        }

        private void btnAudioFile_StartRecording(object sender, RoutedEventArgs e)
        {
            // The same button starts and stops recording; the flag flip and UI update below run
            // after either branch.
            if (mVoiceMsgRecStarted)
            {
                App.Current.AbtoPhone.StopRecording();
            }
            else
            {
                string path = textBoxVoiceMsgPath.Text;
                // Rejects folder paths and paths without a drive, e.g. "C:\msgs\" and
                // "msgs\a.wav", because recording needs a full file name.
                if (path.EndsWith(@"\") || !path.Contains(@":\"))
                {
                    audioFileErrMsg.Text = "Enter full path to file, before start recording";
                    return;
                }
                // Recording writes wav, so "C:\msgs\hello" becomes "C:\msgs\hello.wav" and the box
                // shows that final name.
                if (!path.EndsWith(".wav"))
                {
                    path += ".wav";
                    textBoxVoiceMsgPath.Text = path;
                }

                //
                // we can't recording, when phone is busy
                // phone can be busy, while sounding running autopaging
                //
                if (App.Current.AbtoPhone.IsLineOccupied(App.Current.SwitchedPhoneLine) != 0)
                {
                    audioFileErrMsg.Text = "Can't start recording, phone is busy. Check is started auto paging.";
                    return;
                }
                App.Current.AbtoPhone.StartRecording(path);
            }

            // Reached only after a stop or a successful start, so the flag follows the real
            // recording state.
            mVoiceMsgRecStarted = !mVoiceMsgRecStarted;
            // While recording, the path cannot be edited, the dialog buttons are blocked and the
            // indeterminate bar shows activity.
            textBoxVoiceMsgPath.IsEnabled = !mVoiceMsgRecStarted;
            btnVoiceMsgBrowse.IsEnabled = !mVoiceMsgRecStarted;
            btnAudioFile_ModalOK.IsEnabled = !mVoiceMsgRecStarted;
            btnAudioFile_ModalCancel.IsEnabled = !mVoiceMsgRecStarted;
            recVoiceMsgProgressbar.IsIndeterminate = mVoiceMsgRecStarted;
            recVoiceMsgProgressbar.Visibility = mVoiceMsgRecStarted ? Visibility.Visible : Visibility.Hidden;
                btnVoiceMsgRec.Content = mVoiceMsgRecStarted ? "StopRec" : "Record";
        }

        /// <summary>
        /// Both closing handlers call this first, so a recording is stopped before the dialog ends.
        /// </summary>
        private void StopRecVoiceMsg()
        {
            if (mVoiceMsgRecStarted)
            {
                App.Current.AbtoPhone.StopRecording();
            }
        }

        private void btnAudioFile_ModalCancel_Click(object sender, RoutedEventArgs e)
        {
            StopRecVoiceMsg();
            DialogResult = false;
            Close();
        }

        private void btnAudioFile_ModalOK_Click(object sender, RoutedEventArgs e)
        {
            StopRecVoiceMsg();
            string path = textBoxVoiceMsgPath.Text;
            // An empty box does nothing and shows no message.
            if (path.Length == 0) return;
            if (!File.Exists(path))
            {
                audioFileErrMsg.Text = "File with selected path doesn't exist.";
                return;
            }

            int dur = 0;
            // Matches ".mp3" anywhere in the path, in any case. Such files are converted to a
            // temporary file, whose duration is measured before it is deleted.
            if (path.ToLowerInvariant().Contains(".mp3"))
            {
                string tmp_full_path = Path.GetTempFileName();
                LocalSettings.VoiceFilesData.convertMp3(path, tmp_full_path);
                dur = App.Current.AbtoPhone.CalcAudioFileDuration(tmp_full_path);
                LocalSettings.VoiceFilesData.deleteTmpFile(ref tmp_full_path);
            }
            else
            {
                dur = App.Current.AbtoPhone.CalcAudioFileDuration(path);
            }
            // The duration is treated as milliseconds, e.g. 1500 becomes 15,000,000 ticks, which
            // is 1.5 seconds.
            TimeSpan td = new TimeSpan(dur * TimeSpan.TicksPerMillisecond);

            // The duplicate check and the stored item both use the path as rewritten by
            // removeHomePath, not the text shown in the box.
            mLocSettings.removeHomePath(ref path);
            if (mVoiceFiles.Contains(path))
            {
                audioFileErrMsg.Text = "File was alredy added.";
                return;
            }
            // Reached only when every check passed; each earlier return leaves the list unchanged
            // and the dialog open.
            mVoiceFiles.AddItem(path, null, textBoxVoiceMsgNote.Text, td);

            modalAddAudioFile.Visibility = Visibility.Hidden;
            DialogResult = true;
            Close();
        }
    }
}
