/*
 * Turns a RIFF WAVE byte array into its format and its left-channel samples as floats. The
 * constructor walks the chunks, reading channels, rate and bit depth from "fmt " and the start and
 * length of "data", then converts the first sample of each frame. It throws on a bad header, a
 * non-PCM or non-16-bit format, or a missing chunk.
 */
using System;
using System.Text;

/// <summary>
/// A 16-bit PCM WAV file read from its bytes: its rate, channels and left-channel samples.
/// </summary>
public class WAV
{
    /// <summary>Samples of the left (or only) channel, in -1..1.</summary>
    public float[] LeftChannel { get; private set; }
    public int ChannelCount { get; private set; }
    /// <summary>Samples per channel.</summary>
    public int SampleCount { get; private set; }
    /// <summary>Sample rate in Hz.</summary>
    public int Frequency { get; private set; }

    public WAV(byte[] wav)
    {
        if (wav == null || wav.Length < 12 || ChunkId(wav, 0) != "RIFF" || ChunkId(wav, 8) != "WAVE")
            throw new ArgumentException("Not a RIFF WAVE file.", nameof(wav));
        int bitsPerSample = 0;
        int dataStart = -1;
        int dataLength = 0;
        // Walks the chunks after the RIFF header: id, little-endian size, body padded to an even length.
        int pos = 12;
        while (pos + 8 <= wav.Length)
        {
            string id = ChunkId(wav, pos);
            int size = BitConverter.ToInt32(wav, pos + 4);
            int body = pos + 8;
            // A negative size or one past the end is cut to the bytes left, so a truncated file
            // still reads.
            if (size < 0 || size > wav.Length - body)
                size = wav.Length - body;
            if (id == "fmt " && size >= 16)
            {
                if (BitConverter.ToUInt16(wav, body) != 1)
                    throw new NotSupportedException("Only PCM WAV files are supported.");
                ChannelCount = BitConverter.ToUInt16(wav, body + 2);
                Frequency = BitConverter.ToInt32(wav, body + 4);
                // Offset 14 skips format, channels, rate, byte rate and block align.
                bitsPerSample = BitConverter.ToUInt16(wav, body + 14);
            }
            else if (id == "data")
            {
                dataStart = body;
                dataLength = size;
            }
            // An odd size skips one pad byte: a 9-byte chunk at 12 moves pos to 12+8+9+1 = 30.
            pos = body + size + (size & 1);
        }
        if (ChannelCount == 0 || dataStart < 0)
            throw new ArgumentException("WAV file without a fmt or data chunk.", nameof(wav));
        if (bitsPerSample != 16)
            throw new NotSupportedException("Only 16-bit WAV files are supported.");

        int frameSize = 2 * ChannelCount;
        // Stereo frames are 4 bytes, so 1002 data bytes give 250 samples; a partial last frame is
        // dropped.
        SampleCount = dataLength / frameSize;
        LeftChannel = new float[SampleCount];
        for (int i = 0; i < SampleCount; i++)
            LeftChannel[i] = BitConverter.ToInt16(wav, dataStart + i * frameSize) / 32768f;
    }

    private static string ChunkId(byte[] bytes, int offset)
    {
        return Encoding.ASCII.GetString(bytes, offset, 4);
    }

    public override string ToString()
    {
        return string.Format("[WAV: LeftChannel={0}, ChannelCount={1}, SampleCount={2}, Frequency={3}]",
            LeftChannel.Length, ChannelCount, SampleCount, Frequency);
    }
}
