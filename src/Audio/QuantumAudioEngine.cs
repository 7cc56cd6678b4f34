using System;
using System.IO;
using System.Media;
using System.Threading.Tasks;

namespace PurpleMemoryCleaner.Audio
{
    /// <summary>
    /// Quantum-grade procedural audio synthesizer using direct WAV memory bytes.
    /// Generates high-definition quantum frequency tones and FM resonant harmonics programmatically.
    /// </summary>
    public static class QuantumAudioEngine
    {
        /// <summary>
        /// All durations and tone times are in samples at this rate; e.g. 12 ms gives 44100 × 0.012
        /// = 529 samples.
        /// </summary>
        private const int SampleRate = 44100;

        /// <summary>
        /// Checked before synthesis and again before playback; setting it does not stop a sound
        /// already playing.
        /// </summary>
        public static bool IsMuted { get; set; } = false;

        private static byte[] CreateWav(float[] samples)
        {
            int numSamples = samples.Length;
            // The data chunk size in bytes: two bytes per 16-bit mono sample.
            int dataSize = numSamples * 2;

            using var ms = new MemoryStream(44 + dataSize);
            using var writer = new BinaryWriter(ms);

            // Char arrays go through BinaryWriter's default UTF-8 encoding, so these ASCII tags
            // are written as one byte each.
            writer.Write(new[] { 'R', 'I', 'F', 'F' });
            // The RIFF size counts everything after its first 8 bytes: the 36 remaining header
            // bytes plus the sample data.
            writer.Write(36 + dataSize);
            writer.Write(new[] { 'W', 'A', 'V', 'E' });
            writer.Write(new[] { 'f', 'm', 't', ' ' });
            writer.Write(16);
            writer.Write((short)1); // PCM
            writer.Write((short)1); // Mono
            writer.Write(SampleRate);
            // Byte rate is sample rate times block align: 44100 × 2 = 88200.
            writer.Write(SampleRate * 2);
            writer.Write((short)2);
            writer.Write((short)16);

            writer.Write(new[] { 'd', 'a', 't', 'a' });
            writer.Write(dataSize);

            for (int i = 0; i < numSamples; i++)
            {
                // Clamping before the short cast keeps out-of-range sums from overflowing; scaling
                // by 32767 maps ±1 to ±32767.
                var val = (short)(Math.Clamp(samples[i], -1.0f, 1.0f) * 32767.0f);
                writer.Write(val);
            }

            return ms.ToArray();
        }

        private static void PlayBufferAsync(byte[] wavBytes)
        {
            if (IsMuted) return;

            // Playback runs on the thread pool, and any failure is swallowed so a missing audio
            // device never reaches the caller.
            Task.Run(() =>
            {
                try
                {
                    using var memStream = new MemoryStream(wavBytes);
                    using var player = new SoundPlayer(memStream);
                    player.Play();
                }
                catch
                {
                    // Ignore audio exceptions
                }
            });
        }

        /// <summary>
        /// Plays a sci-fi plasma mechanical hum: rising pitch (120Hz to 720Hz over 380ms) 
        /// with sine modulation and a second harmonic for crystalline shimmer.
        /// </summary>
        public static void PlayPurgeInitiate()
        {
            if (IsMuted) return;

            int durationMs = 380;
            int numSamples = (int)(SampleRate * (durationMs / 1000.0));
            var samples = new float[numSamples];
            float phase = 0f;

            for (int i = 0; i < numSamples; i++)
            {
                float t = (float)i / SampleRate;
                float progress = (float)i / numSamples;

                // Frequency rises from 120Hz to 720Hz with progress^2
                float baseFreq = 120f + 600f * (progress * progress);

                // Add low-frequency frequency modulation (FM tremolo) at 18 Hz
                float modulation = 12f * (MathF.Sin(18.0f * 2f * MathF.PI * t));
                float freq = baseFreq + modulation;

                // Envelope: smooth sine up and down
                float env = MathF.Sin(progress * MathF.PI);

                // Combine fundamental with a resonant harmonic at 2x frequency for crystalline shine
                float wave = 0.7f * MathF.Sin(phase) + 0.3f * MathF.Sin(2f * phase);
                // The phase integrates the changing frequency, so the heard pitch follows freq.
                phase += 2f * MathF.PI * freq / SampleRate;
                // The partials peak at 0.7 + 0.3 = 1.0, so the 0.75 factor keeps the output within
                // range.
                samples[i] = wave * env * 0.75f;
            }

            PlayBufferAsync(CreateWav(samples));
        }

        /// <summary>
        /// Plays an ascending series A5 -> C#6 -> E6 -> G#6
        /// using crystalline sine waves with exponential decay.
        /// </summary>
        public static void PlayPurgeComplete()
        {
            if (IsMuted) return;

            int durationMs = 600;
            int numSamples = (int)(SampleRate * (durationMs / 1000.0));
            var samples = new float[numSamples];

            float[] freqs = new[] { 880.00f, 1108.73f, 1318.51f, 1661.22f };

            for (int i = 0; i < numSamples; i++)
            {
                float t = (float)i / SampleRate;
                float progress = (float)i / numSamples;

                // Overall exponential decay envelope
                float globalEnv = MathF.Exp(-4.5f * progress);

                float waveSum = 0f;
                for (int n = 0; n < freqs.Length; n++)
                {
                    // Notes enter at 0, 45, 90 and 135 ms.
                    float startDelay = n * 0.045f; // staggered entry
                    if (t >= startDelay)
                    {
                        float localT = t - startDelay;
                        // Each note decays over the full 600 ms, reaching e^-4 ≈ 0.018 that long
                        // after it enters.
                        float localEnv = MathF.Exp(-4.0f * (localT / (durationMs / 1000f)));
                        // The note gains are 0.25, 0.22, 0.19 and 0.16, summing to 0.82, so the
                        // peak stays below 0.82 × 0.85 ≈ 0.70.
                        waveSum += MathF.Sin(freqs[n] * 2f * MathF.PI * localT) * localEnv * (0.25f - (n * 0.03f));
                    }
                }
                samples[i] = waveSum * globalEnv * 0.85f;
            }

            PlayBufferAsync(CreateWav(samples));
        }

        /// <summary>
        /// Plays a negative cognitive dissonance quench: falling frequency (1350Hz to 260Hz over 95ms)
        /// with a smooth linear volume fade-out.
        /// </summary>
        public static void PlayTargetQuench()
        {
            if (IsMuted) return;

            int durationMs = 95;
            int numSamples = (int)(SampleRate * (durationMs / 1000.0));
            var samples = new float[numSamples];
            float phase = 0f;

            for (int i = 0; i < numSamples; i++)
            {
                float progress = (float)i / numSamples;

                // Glitch falling frequency from 1350Hz to 260Hz
                float freq = 1350f - (1090f * progress);

                // Linear fade out
                float volume = 1f - progress;

                samples[i] = MathF.Sin(phase) * volume * 0.6f;
                phase += 2f * MathF.PI * freq / SampleRate;
            }

            PlayBufferAsync(CreateWav(samples));
        }

        /// <summary>
        /// Plays a ultra-fast 12ms crystalline tick feedback sound.
        /// </summary>
        public static void PlayButtonClick()
        {
            if (IsMuted) return;

            int durationMs = 12;
            int numSamples = (int)(SampleRate * (durationMs / 1000.0));
            var samples = new float[numSamples];

            for (int i = 0; i < numSamples; i++)
            {
                float t = (float)i / SampleRate;
                float progress = (float)i / numSamples;

                // Very short high frequency tick (2400 Hz)
                float freq = 2400f;
                // Progress stops just below 1, so the last sample is near zero rather than exactly
                // silent.
                float volume = (1f - progress);

                samples[i] = MathF.Sin(2f * MathF.PI * freq * t) * volume * 0.35f;
            }

            PlayBufferAsync(CreateWav(samples));
        }
    }
}
