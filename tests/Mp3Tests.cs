using System;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class Mp3Tests
    {
        [Fact]
        public void Mp3BytesBecomeAnAudioClip()
        {
            // tone.mp3: 0.3 s of 440 Hz, 44100 Hz mono, 64 kbit/s from lame. NAudio counts its
            // 13 audio frames of 1152 samples, encoder delay and padding included.
            AudioClip clip = NAudioPlayer.FromMp3Data(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Data", "tone.mp3")));
            Assert.Equal(44100, clip.frequency);
            Assert.Equal(13 * 1152, clip.samples);
            float[] data = new float[clip.samples];
            Assert.True(clip.GetData(data, 0));
            Assert.True(Array.FindAll(data, s => Math.Abs(s) > 0.1f).Length > clip.samples / 2);

            Assert.ThrowsAny<Exception>(() => NAudioPlayer.FromMp3Data(Encoding.ASCII.GetBytes("This is not an MP3 file.")));
        }
    }
}
