namespace Internal {
    /// <summary>
    /// How a SoundTouchSampleProvider uses SoundTouch: tempo (pitch kept) or rate, and whether the
    /// anti-alias filter is on.
    /// </summary>
    internal class SoundTouchProfile {
        public bool UseTempo { get; }
        public bool UseAntiAliasing { get; }

        public SoundTouchProfile(bool useTempo, bool useAntiAliasing)
        {
            UseTempo = useTempo;
            UseAntiAliasing = useAntiAliasing;
        }
    }
}
