/*
 * Turns MP3 bytes into a Unity AudioClip with NAudio: the MP3 is decoded to PCM, written into an
 * in-memory WAV file, read back through WAV and copied into a new clip.
 */
using System;
using System.IO;
using NAudio.Wave;
using UnityEngine;

public static class NAudioPlayer
{
    public static AudioClip FromMp3Data(byte[] data)
    {
        MemoryStream mp3Stream = new MemoryStream(data);
        using Mp3FileReader mp3Audio = new Mp3FileReader(mp3Stream);
        using WaveStream waveStream = WaveFormatConversionStream.CreatePcmStream(mp3Audio);
        WAV wav = new WAV(AudioMemStream(waveStream).ToArray());
        Debug.Log(wav);
        // The clip is created as mono and not streamed, and only LeftChannel is copied into it.
        AudioClip audioClip = AudioClip.Create("testSound", wav.SampleCount, 1, wav.Frequency, false);
        audioClip.SetData(wav.LeftChannel, 0);
        return audioClip;
    }

    /// <summary>
    /// Returns a stream holding a WAV header followed by the PCM from waveStream; FromMp3Data takes
    /// its bytes with ToArray, which works whether or not the writer closed the stream.
    /// </summary>
    private static MemoryStream AudioMemStream(WaveStream waveStream)
    {
        MemoryStream outputStream = new MemoryStream();
        using (WaveFileWriter waveFileWriter = new WaveFileWriter(outputStream, waveStream.WaveFormat))
        {
            byte[] bytes = new byte[waveStream.Length];
            waveStream.Position = 0;
            // Reads the whole PCM stream in one call; Length is an estimate, so only the bytes
            // read are written. Convert.ToInt32 throws OverflowException above int.MaxValue bytes.
            int read = waveStream.Read(bytes, 0, Convert.ToInt32(waveStream.Length));
            waveFileWriter.Write(bytes, 0, read);
            waveFileWriter.Flush();
        }
        return outputStream;
    }
}
