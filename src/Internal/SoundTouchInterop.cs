/*
 * Declares the P/Invoke bindings to SoundTouch's C functions that SoundTouchSampleProvider calls.
 * A caller creates a handle and sets its sample rate, channels, one setting, and tempo or rate on
 * it. It then pushes frames in, pulls processed frames out, and flushes at the end.
 */
using System.Runtime.InteropServices;

namespace Internal {
    /// <summary>
    /// The C entry points of SoundTouch's libSoundTouchDll (SoundTouchDLL.h), float samples.
    /// Sample counts are frames: one sample for every channel.
    /// </summary>
    internal static class SoundTouchInterop {
        /// <summary>
        /// The runtime resolves this name on the first call to an entry point, so a library that
        /// cannot be found fails there as DllNotFoundException.
        /// </summary>
        private const string Library = "SoundTouchDll";

        [DllImport(Library, EntryPoint = "soundtouch_createInstance")]
        public static extern IntPtr CreateInstance();

        [DllImport(Library, EntryPoint = "soundtouch_setRate")]
        public static extern void SetRate(IntPtr handle, float newRate);

        [DllImport(Library, EntryPoint = "soundtouch_setTempo")]
        public static extern void SetTempo(IntPtr handle, float newTempo);

        [DllImport(Library, EntryPoint = "soundtouch_setChannels")]
        public static extern int SetChannels(IntPtr handle, uint numChannels);

        [DllImport(Library, EntryPoint = "soundtouch_setSampleRate")]
        public static extern int SetSampleRate(IntPtr handle, uint sampleRate);

        [DllImport(Library, EntryPoint = "soundtouch_setSetting")]
        public static extern int SetSetting(IntPtr handle, SoundTouchSettings settingId, int value);

        [DllImport(Library, EntryPoint = "soundtouch_putSamples")]
        public static extern int PutSamples(IntPtr handle, float[] samples, uint numSamples);

        /// <summary>
        /// The ref float lets a caller pass one array element, and the native side writes from
        /// there up to maxSamples frames, which is maxSamples times channels floats.
        /// </summary>
        [DllImport(Library, EntryPoint = "soundtouch_receiveSamples")]
        public static extern uint ReceiveSamples(IntPtr handle, ref float outBuffer, uint maxSamples);

        [DllImport(Library, EntryPoint = "soundtouch_flush")]
        public static extern int Flush(IntPtr handle);
    }
}
