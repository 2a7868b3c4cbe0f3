/*
 * Wraps a sample provider so its audio passes through one SoundTouch instance. The constructor
 * creates the native handle and configures it from the source's format and the profile.
 * PlaybackRate sets either tempo or rate on that handle. Read pulls processed frames, refills
 * SoundTouch from the source in fixed blocks, and flushes once the source runs dry.
 */
using NAudio.Wave;

namespace Internal {
    /// <summary>
    /// Plays a sample provider through SoundTouch, faster or slower by PlaybackRate.
    /// </summary>
    internal class SoundTouchSampleProvider : ISampleProvider {
        private readonly ISampleProvider source;
        private readonly SoundTouchProfile profile;
        private readonly IntPtr handle;
        private readonly float[] sourceBuffer;
        private float playbackRate = 1;
        /// <summary>
        /// Set after Flush while no source data has come since, so that a second empty source read
        /// ends Read instead of flushing again.
        /// </summary>
        private bool flushed;

        public SoundTouchSampleProvider(ISampleProvider source, int readDurationMilliseconds, SoundTouchProfile profile)
        {
            this.source = source;
            this.profile = profile;
            // Floats per refill block, multiplied before dividing: 44100 Hz, 100 ms and 2 channels
            // give 44100 * 100 / 1000 * 2 = 8820.
            sourceBuffer = new float[source.WaveFormat.SampleRate * readDurationMilliseconds / 1000 * source.WaveFormat.Channels];

            handle = SoundTouchInterop.CreateInstance();
            SoundTouchInterop.SetSampleRate(handle, (uint)source.WaveFormat.SampleRate);
            SoundTouchInterop.SetChannels(handle, (uint)source.WaveFormat.Channels);
            SoundTouchInterop.SetSetting(handle, SoundTouchSettings.UseAaFilter, profile.UseAntiAliasing ? 1 : 0);
        }

        public WaveFormat WaveFormat => source.WaveFormat;

        /// <summary>
        /// Sets SoundTouch's tempo when the profile uses tempo (pitch kept), else its rate.
        /// </summary>
        public float PlaybackRate
        {
            get => playbackRate;
            set
            {
                playbackRate = value;
                if (profile.UseTempo)
                {
                    SoundTouchInterop.SetTempo(handle, value);
                }
                else
                {
                    SoundTouchInterop.SetRate(handle, value);
                }
            }
        }

        public int Read(float[] buffer, int offset, int count)
        {
            int channels = WaveFormat.Channels;
            int read = 0;
            while (read < count)
            {
                // Frames are requested as (count - read) / channels and the result is turned back
                // into floats. For stereo with count 4410 and read 0 it asks for 2205 frames, and
                // 1000 returned frames make read 2000.
                read += (int)SoundTouchInterop.ReceiveSamples(handle, ref buffer[offset + read], (uint)((count - read) / channels)) * channels;
                if (read >= count)
                {
                    break;
                }

                // Each refill reads a whole block, so SoundTouch may hold more than this call
                // needs, and the next Read hands that out first through ReceiveSamples.
                int sourceRead = source.Read(sourceBuffer, 0, sourceBuffer.Length);
                if (sourceRead > 0)
                {
                    // Fresh data clears the flag, so a source that runs dry again later gets
                    // flushed again.
                    flushed = false;
                    SoundTouchInterop.PutSamples(handle, sourceBuffer, (uint)(sourceRead / channels));
                }
                else if (flushed)
                {
                    // The source is used up and what SoundTouch held is handed out.
                    break;
                }
                else
                {
                    // After the flush the loop calls ReceiveSamples once more for what SoundTouch
                    // held, and the next empty source read then ends the loop.
                    SoundTouchInterop.Flush(handle);
                    flushed = true;
                }
            }

            return read;
        }
    }
}
