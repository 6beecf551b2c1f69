// Stand-in of the SIPVoipSDK phone engine (outside code: a SIP client bound to a SIP server and
// an audio device, neither of which can be had here). It holds only the members AthanSip calls
// and plays the engine's part in the call flow: it raises its events on the thread that
// initialized it, answers every call, "plays" a WAV file for the file's length and records
// silence for the recorded length. No network, no sound.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace SIPVoipSDK
{
    public delegate void MessageEventHandler(string Msg);
    public delegate void LineSwitchedEventHandler(int lineId);
    public delegate void PlayFinishedEventHandler(string Msg, int lineId);
    public delegate void EstablishedConnectionEventHandler(string addrFrom, string addrTo, int connectionId, int lineId);
    public delegate void ClearedCallEventHandler(string Msg, int status, int lineId);
    public delegate void ClearedConnectionEventHandler(int connectionId, int lineId);

    public class CConfig
    {
        public string ProxyDomain { get; set; }
        public string RegDomain { get; set; }
        public string RegUser { get; set; }
        public string RegPass { get; set; }
        public string RegAuthId { get; set; }
        public string CallerId { get; set; }
        public string ActivePlaybackDevice { get; set; }
    }

    public class CAbtoPhone
    {
        private const int RecordSampleRate = 8000;

        private SynchronizationContext mContext;
        private bool mInitialized;
        private int mLastConnId;
        private int mCurrentLine;
        private int mPlayingVolume = 100;
        private readonly Dictionary<int, int> mCallLines = new Dictionary<int, int>();
        private readonly Dictionary<int, Timer> mPlayers = new Dictionary<int, Timer>();
        private string mRecordPath;
        private DateTime mRecordStart;

        public event MessageEventHandler OnInitialized;
        public event MessageEventHandler OnRegistered;
        public event MessageEventHandler OnPhoneNotify;
        public event LineSwitchedEventHandler OnLineSwiched;
        public event PlayFinishedEventHandler OnPlayFinished2;
        public event EstablishedConnectionEventHandler OnEstablishedConnection;
        public event ClearedCallEventHandler OnClearedCall;
        public event ClearedConnectionEventHandler OnClearedConnection;

        public CAbtoPhone()
        {
            Config = new CConfig();
        }

        public CConfig Config { get; private set; }

        private void Raise(Action a)
        {
            mContext.Post(state => a(), null);
        }

        public void Initialize()
        {
            mContext = SynchronizationContext.Current ?? new SynchronizationContext();
            mInitialized = true;
            Raise(() => OnInitialized?.Invoke("Phone initialized"));
            Register();
        }

        public void ApplyConfig()
        {
            if (mInitialized)
            {
                Register();
            }
        }

        private void Register()
        {
            string msg = (string.IsNullOrEmpty(Config.RegDomain) || string.IsNullOrEmpty(Config.RegUser))
                ? "Registration failure: no domain or user"
                : string.Format("Registration success: {0}@{1}", Config.RegUser, Config.RegDomain);
            Raise(() => OnRegistered?.Invoke(msg));
        }

        public void SetCurrentLine(int lineId)
        {
            mCurrentLine = lineId;
            Raise(() => OnLineSwiched?.Invoke(lineId));
        }

        public int StartCallExLine(int lineId, string addrTo, string addrFrom)
        {
            int connId = ++mLastConnId;
            mCallLines[connId] = lineId;
            string from = string.Format("{0}@{1}", Config.RegUser, Config.RegDomain);
            Raise(() => OnPhoneNotify?.Invoke(string.Format("Calling '{0}' on Line {1}", addrTo, lineId)));
            Raise(() => OnEstablishedConnection?.Invoke(from, addrTo, connId, lineId));
            return connId;
        }

        public void HangUp(int connId)
        {
            int lineId;
            if (!mCallLines.TryGetValue(connId, out lineId))
            {
                return;
            }
            mCallLines.Remove(connId);
            StopPlaybackLine(lineId);
            Raise(() => OnClearedConnection?.Invoke(connId, lineId));
            Raise(() => OnClearedCall?.Invoke("Call cleared", 0, lineId));
        }

        public void HangUpCallLine(int lineId)
        {
            StopPlaybackLine(lineId);
            foreach (int connId in mCallLines.Where(c => c.Value == lineId).Select(c => c.Key).ToList())
            {
                HangUp(connId);
            }
        }

        /// <summary>
        /// Non-zero when playing started; OnPlayFinished2 follows once the file's length has passed.
        /// </summary>
        public int PlayFileLine(string path, int lineId)
        {
            if (!File.Exists(path))
            {
                return 0;
            }
            StopPlaybackLine(lineId);
            Timer player = null;
            player = new Timer(state => Raise(() =>
            {
                Timer current;
                if (mPlayers.TryGetValue(lineId, out current) && current == player)
                {
                    StopPlaybackLine(lineId);
                    OnPlayFinished2?.Invoke("Playing finished", lineId);
                }
            }));
            mPlayers[lineId] = player;
            player.Change(CalcAudioFileDuration(path), Timeout.Infinite);
            return 1;
        }

        public void StopPlaybackLine(int lineId)
        {
            Timer player;
            if (mPlayers.TryGetValue(lineId, out player))
            {
                mPlayers.Remove(lineId);
                player.Dispose();
            }
        }

        public int IsLineOccupied(int lineId)
        {
            bool busy = mCallLines.ContainsValue(lineId) || mPlayers.ContainsKey(lineId)
                     || (mRecordPath != null && mCurrentLine == lineId);
            return busy ? 1 : 0;
        }

        public void StartRecording(string path)
        {
            mRecordPath = path;
            mRecordStart = DateTime.Now;
        }

        public void StopRecording()
        {
            if (mRecordPath == null)
            {
                return;
            }
            int samples = (int)((DateTime.Now - mRecordStart).TotalSeconds * RecordSampleRate);
            using (BinaryWriter w = new BinaryWriter(File.Create(mRecordPath)))
            {
                WavFile.WriteHeader(w, RecordSampleRate, 1, samples * 2);
                w.Write(new byte[samples * 2]);
            }
            mRecordPath = null;
        }

        /// <summary>
        /// A WAV file's length in milliseconds from its header; 0 for what isn't a readable WAV.
        /// </summary>
        public int CalcAudioFileDuration(string path)
        {
            try
            {
                using (BinaryReader r = new BinaryReader(File.OpenRead(path)))
                {
                    r.ReadBytes(12);
                    int byteRate = 0;
                    while (r.BaseStream.Position + 8 <= r.BaseStream.Length)
                    {
                        string chunk = new string(r.ReadChars(4));
                        int size = r.ReadInt32();
                        if (chunk == "fmt ")
                        {
                            r.ReadBytes(8);
                            byteRate = r.ReadInt32();
                            r.ReadBytes(size - 12);
                        }
                        else if (chunk == "data")
                        {
                            return byteRate == 0 ? 0 : (int)(size * 1000L / byteRate);
                        }
                        else
                        {
                            r.ReadBytes(size);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return 0;
        }

        public void SetPlayingFileContribution(int volume)
        {
            mPlayingVolume = volume;
        }
    }
}
