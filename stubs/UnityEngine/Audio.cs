// Stand-in for the Unity engine's audio: a played sound is written to the console, and the
// spectrum of a playing clip is computed with FftSharp.
using System;
using System.Linq;
using FftSharp;

namespace UnityEngine
{
    public enum FFTWindow
    {
        Blackman
    }

    public class AudioClip : Object
    {
        internal float[] m_Samples;
        internal int m_Channels, m_Frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, m_Samples = new float[lengthSamples * channels], m_Channels = channels, m_Frequency = frequency };

        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, m_Samples, offsetSamples * m_Channels, Math.Min(data.Length, m_Samples.Length - offsetSamples * m_Channels));
            return true;
        }
    }

    public class AudioSource : Component
    {
        private float m_PlayedAt = float.NaN;

        public AudioClip clip;
        public bool loop;

        public void Play() => m_PlayedAt = Time.s_Realtime;

        public void PlayOneShot(AudioClip clip, float volumeScale) => Debug.Log($"sound {clip.name} 2D volume {volumeScale}");

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) =>
            Debug.Log($"sound {clip.name} at {position} volume {volume}");

        // The magnitudes of the window of 2 * samples.Length samples at the play position; zeros when
        // nothing plays.
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            // The length goes unchecked here; Unity wants a power of two from 64 to 8192, which
            // MusicManager's 256 meets.
            Array.Clear(samples);
            if (!clip || float.IsNaN(m_PlayedAt))
            {
                return;
            }
            int frames = clip.m_Samples.Length / clip.m_Channels;
            int start = (int)((Time.s_Realtime - m_PlayedAt) * clip.m_Frequency);
            if (!loop && start + samples.Length * 2 > frames)
            {
                return;
            }
            double[] block = Enumerable.Range(start, samples.Length * 2)
                .Select(i => (double)clip.m_Samples[i % frames * clip.m_Channels + channel]).ToArray();
            new FftSharp.Windows.Blackman().ApplyInPlace(block);
            double[] magnitude = FFT.Magnitude(FFT.Forward(block));
            for (int i = 0; i < samples.Length; i++)
            {
                samples[i] = (float)magnitude[i];
            }
        }
    }
}
