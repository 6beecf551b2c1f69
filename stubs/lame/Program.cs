// Stand-in of the LAME encoder's command line (outside program): only the form AthanSip runs,
// "lame --decode in.mp3 out.wav", which it hands to the NLayer MP3 decoder and writes as
// 16-bit PCM WAV.
using System;
using System.IO;
using NLayer;
using SIPVoipSDK;

namespace Lame
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3 || args[0] != "--decode")
            {
                Console.Error.WriteLine("usage: lame --decode in.mp3 out.wav");
                return 1;
            }
            MpegFile mp3 = new MpegFile(args[1]);
            MemoryStream pcm = new MemoryStream();
            float[] samples = new float[4096];
            int read;
            while ((read = mp3.ReadSamples(samples, 0, samples.Length)) > 0)
            {
                for (int i = 0; i < read; i++)
                {
                    short s = (short)(Math.Max(-1f, Math.Min(1f, samples[i])) * short.MaxValue);
                    pcm.WriteByte((byte)s);
                    pcm.WriteByte((byte)(s >> 8));
                }
            }
            using (BinaryWriter w = new BinaryWriter(File.Create(args[2])))
            {
                WavFile.WriteHeader(w, mp3.SampleRate, mp3.Channels, (int)pcm.Length);
                pcm.WriteTo(w.BaseStream);
            }
            return 0;
        }
    }
}
