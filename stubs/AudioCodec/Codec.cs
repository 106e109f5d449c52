// Stand-in for the voice-prompt codec programs the library starts from its AP folder
// (AudioUtil: AP\encoder.exe, AP\decoder.exe, AP\ToneGenDecoder.exe). The real programs are not
// available. This one program does their work in a plain form, picked by its own file name:
//   encoder <pcm in> <bin out> <bit rate>   16-bit mono PCM to mu-law bytes without G.711's bit
//                                          inversion (a zero byte, as AudioUtil's cleared flag byte,
//                                          is silence), padded with silence to whole 6-byte groups
//                                          (the image format's unit)
//   decoder <bin in> <pcm out>              mu-law bytes back to 16-bit PCM
//   ToneGenDecoder <tone bin> <pcm out>     12-byte tone records to 16 kHz 16-bit PCM: per record a
//                                          sine of Duration ms at the record's
//                                          musical-scale index (TONE_4_A = 10 is 440 Hz), silence
//                                          for index 0
using System;
using System.Collections.Generic;
using System.IO;

static class Codec
{
    static int Main(string[] args)
    {
        string name = Path.GetFileNameWithoutExtension(Environment.GetCommandLineArgs()[0]).ToLower();
        if (name == "encoder") File.WriteAllBytes(args[1], Encode(File.ReadAllBytes(args[0])));
        else if (name == "decoder") File.WriteAllBytes(args[1], Decode(File.ReadAllBytes(args[0])));
        else if (name == "tonegendecoder") File.WriteAllBytes(args[1], Tones(File.ReadAllBytes(args[0])));
        else { Console.Error.WriteLine("unknown codec program: " + name); return 2; }
        return 0;
    }

    static byte MuLaw(short s)
    {
        int sign = (s >> 8) & 0x80;
        int v = Math.Min(Math.Abs((int)s), 32635) + 0x84;
        int exp = 7;
        for (int mask = 0x4000; (v & mask) == 0 && exp > 0; mask >>= 1) exp--;
        int mant = (v >> (exp + 3)) & 0x0F;
        return (byte)(sign | (exp << 4) | mant);
    }

    static short Linear(byte u)
    {
        int t = (((u & 0x0F) << 3) + 0x84) << ((u & 0x70) >> 4);
        return (short)((u & 0x80) != 0 ? 0x84 - t : t - 0x84);
    }

    static byte[] Encode(byte[] pcm)
    {
        var list = new List<byte>();
        for (int i = 0; i + 1 < pcm.Length; i += 2) list.Add(MuLaw(BitConverter.ToInt16(pcm, i)));
        while (list.Count % 6 != 0) list.Add(0x00);
        return list.ToArray();
    }

    static byte[] Decode(byte[] bin)
    {
        var ms = new MemoryStream();
        foreach (byte b in bin) ms.Write(BitConverter.GetBytes(Linear(b)), 0, 2);
        return ms.ToArray();
    }

    static byte[] Tones(byte[] bin)
    {
        var ms = new MemoryStream();
        for (int r = 0; r + 12 <= bin.Length; r += 12)
        {
            int durationMs = BitConverter.ToUInt16(bin, r);
            int tone = bin[r + 5];
            double hz = tone == 0 ? 0 : 440.0 * Math.Pow(2, (tone - 10) / 12.0);
            int samples = durationMs * 16;
            for (int i = 0; i < samples; i++)
            {
                short s = (short)(hz == 0 ? 0 : 8000 * Math.Sin(2 * Math.PI * hz * i / 16000.0));
                ms.Write(BitConverter.GetBytes(s), 0, 2);
            }
        }
        return ms.ToArray();
    }
}
