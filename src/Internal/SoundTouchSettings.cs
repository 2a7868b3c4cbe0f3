/*
 * Identifies SoundTouch settings by int value, zero through five, in declaration order.
 */
namespace Internal {
    internal enum SoundTouchSettings : int {
        UseAaFilter,
        AaFilterLength,
        UseQuickSeek,
        SequenceMs,
        SeekWindowMs,
        OverlapMs
    }
}
