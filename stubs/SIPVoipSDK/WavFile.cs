// Part of the stand-ins (see README): the RIFF/WAV header that the SIP engine stand-in and the
// lame stand-in write, 16-bit PCM.
using System.IO;

namespace SIPVoipSDK
{
    public static class WavFile
    {
        public static void WriteHeader(BinaryWriter w, int sampleRate, int channels, int dataBytes)
        {
            w.Write(new[] { 'R', 'I', 'F', 'F' });
            w.Write(36 + dataBytes);
            w.Write(new[] { 'W', 'A', 'V', 'E', 'f', 'm', 't', ' ' });
            w.Write(16);
            w.Write((short)1);
            w.Write((short)channels);
            w.Write(sampleRate);
            w.Write(sampleRate * channels * 2);
            w.Write((short)(channels * 2));
            w.Write((short)16);
            w.Write(new[] { 'd', 'a', 't', 'a' });
            w.Write(dataBytes);
        }
    }
}
