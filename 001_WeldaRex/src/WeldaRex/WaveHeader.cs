using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace WeldaRex
{
    /// <summary>
    /// RIFF/WAVE header: the "fmt " chunk fields and the size of the "data" chunk.
    /// read leaves the reader at the first data byte.
    /// </summary>
    public class WaveHeader
    {
        public UInt32 ChunkSize;
        public UInt16 AudioFormat;
        public UInt16 NumChannels;
        public UInt32 SampleRate;
        public UInt32 ByteRate;
        public UInt16 BlockAlign;
        public UInt16 BitsPerSample;
        public UInt32 Subchunk2Size;

        public double _totalSecond;
        public List<int> _listVal;

        public static WaveHeader read(BinaryReader br)
        {
            var ret = new WaveHeader();
            if (Encoding.ASCII.GetString(br.ReadBytes(4)) != "RIFF")
            {
                throw new Exception("not a RIFF file");
            }
            ret.ChunkSize = br.ReadUInt32();
            if (Encoding.ASCII.GetString(br.ReadBytes(4)) != "WAVE")
            {
                throw new Exception("not a WAVE file");
            }
            while (true)
            {
                string id = Encoding.ASCII.GetString(br.ReadBytes(4));
                UInt32 size = br.ReadUInt32();
                if (id == "fmt ")
                {
                    ret.AudioFormat = br.ReadUInt16();
                    ret.NumChannels = br.ReadUInt16();
                    ret.SampleRate = br.ReadUInt32();
                    ret.ByteRate = br.ReadUInt32();
                    ret.BlockAlign = br.ReadUInt16();
                    ret.BitsPerSample = br.ReadUInt16();
                    br.ReadBytes((int)size - 16 + (int)(size & 1));
                }
                else if (id == "data")
                {
                    ret.Subchunk2Size = size;
                    return ret;
                }
                else
                {
                    br.ReadBytes((int)size + (int)(size & 1));
                }
            }
        }

        /// <summary>The data chunk's bytes (PCM samples without the header).</summary>
        public static byte[] readPCM(BinaryReader br)
        {
            WaveHeader wh = read(br);
            return br.ReadBytes((int)wh.Subchunk2Size);
        }

        /// <summary>Writes a 44-byte header for totalSampleCount frames of channelCount channels.</summary>
        public static void WriteWavHeader(Stream stream, bool isFloatingPoint, ushort channelCount, ushort bitDepth, int sampleRate, int totalSampleCount)
        {
            int dataSize = totalSampleCount * channelCount * (bitDepth / 8);
            var bw = new BinaryWriter(stream);
            bw.Write(Encoding.ASCII.GetBytes("RIFF"));
            bw.Write(36 + dataSize);
            bw.Write(Encoding.ASCII.GetBytes("WAVE"));
            bw.Write(Encoding.ASCII.GetBytes("fmt "));
            bw.Write(16);
            bw.Write((ushort)(isFloatingPoint ? 3 : 1));
            bw.Write(channelCount);
            bw.Write(sampleRate);
            bw.Write(sampleRate * channelCount * (bitDepth / 8));
            bw.Write((ushort)(channelCount * (bitDepth / 8)));
            bw.Write(bitDepth);
            bw.Write(Encoding.ASCII.GetBytes("data"));
            bw.Write(dataSize);
            bw.Flush();
        }
    }
}
