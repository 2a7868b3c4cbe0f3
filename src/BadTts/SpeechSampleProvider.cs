/*
 * Loads the clip library, tokenizes text with PhonicLexer and plays the clips in token order
 * through a SoundTouch stage at playback rate 1.5. FromPhonicLibrary keeps the sorted samples and
 * the opened readers in the same order, which the token values depend on. Position, length, volume
 * and end behavior belong to the inner ordered provider, while WaveFormat and Read use the
 * SoundTouch stage wrapped around it.
 */
using Internal;
using NAudio.Wave;
using System.Collections.Generic;

namespace BadTts
{
    public enum ProviderEndBehavior
    {
        Stop,
        Silence,
        Repeat
    }

    public class SpeechSampleProvider : ISampleProvider
    {
        private OrderedSampleProvider provider;
        private SoundTouchSampleProvider soundTouchProvider;

        private readonly PhonicsParser.PhonicSample[] samples;
        private readonly int lexerStep;

        public static SpeechSampleProvider FromPhonicLibrary(DirectoryInfo path)
        {
            return FromPhonicLibrary(path.FullName);
        }

        public static SpeechSampleProvider FromPhonicLibrary(string path)
        {
            // The tokenizer's indices refer to this sorted array, and waveSegments is filled in
            // the same order.
            var samples = PhonicLexer.SortSamples(PhonicsParser.Parse(path));

            List<WaveFileReader> waveSegments = new List<WaveFileReader>();
            int len = 0;
            for (int i = 0; i < samples.Length; i++)
            {
                try
                {
                    waveSegments.Add(new WaveFileReader(samples[i].sample));
                }
                catch
                {
                    // A clip that fails to open releases the readers opened before it.
                    waveSegments.ForEach(v => v.Dispose());
                    throw;
                }

                // The longest literal becomes lexerStep, so each tokenizer window can hold the
                // longest literal.
                if (samples[i].phonic.literal.Length > len)
                {
                    len = samples[i].phonic.literal.Length;
                }
            }

            return new SpeechSampleProvider(samples, len, waveSegments.ToArray<WaveStream>());
        }

        public SpeechSampleProvider(PhonicsParser.PhonicSample[] samples, int lexerStep, WaveStream[] segments)
        {
            this.samples = samples;
            this.lexerStep = lexerStep;

            // Starts with an empty order until SetTokens supplies one.
            this.provider = new OrderedSampleProvider(Array.Empty<int>(), segments);

            soundTouchProvider = new SoundTouchSampleProvider(provider, 100, new SoundTouchProfile(true, true));
            soundTouchProvider.PlaybackRate = 1.5F;
        }

        public WaveFormat WaveFormat => soundTouchProvider.WaveFormat;

        /// <summary>
        /// Length and Position describe the inner provider, not the SoundTouch output.
        /// </summary>
        public long Length => provider.Length;

        public long Position
        {
            get => provider.Position;
            set => provider.Position = value;
        }

        public float Volume
        {
            get => provider.Volume;
            set => provider.Volume = value;
        }

        public long PauseLength
        {
            get => provider.PauseLength;
            set => provider.PauseLength = value;
        }

        public ProviderEndBehavior EndBehavior
        {
            get => provider.EndBehavior;
            set => provider.EndBehavior = value;
        }

        public void SetTokens(int[] tokens)
        {
            provider.SetOrder(tokens);
        }

        public void SetTokens(string text)
        {
            this.SetTokens(text, true);
        }

        public void SetTokens(string text, bool standardize)
        {
            if (standardize)
            {
                text = PhonicLexer.StandardizeString(text);
            }

            // Null text, whether passed in or returned by StandardizeString, leaves the current
            // tokens unchanged.
            if (text is null)
            {
                return;
            }

            // The first window spans lexerStep + 2 characters and later ones lexerStep + 1.
            SetTokens(PhonicLexer.TokenizeString(text, 0, Math.Min(lexerStep + 1, text.Length - 1), lexerStep + 1, samples));
        }

        public int Read(float[] buffer, int offset, int count)
        {
            var read = soundTouchProvider.Read(buffer, offset, count);
            // Once the inner provider is used up, a block holding any exact zero sample is
            // reported as empty, which ends the stream. If nothing was read, read is already 0.
            if (provider.Position >= provider.Length)
            {
                var absMin = float.MaxValue;
                for (int i = 0; i < read; i++)
                {
                    if (absMin > Math.Abs(buffer[offset + i]))
                    {
                        absMin = Math.Abs(buffer[offset + i]);
                    }
                }

                if (absMin == 0)
                {
                    return 0;
                }
            }

            return read;
        }
    }
}
