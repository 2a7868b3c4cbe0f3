/*
 * Concatenates silent gaps and NAudio wave streams into one 44.1 kHz mono float stream, following
 * an order array where 0 or -1 picks a pause and k picks Sources[k-1]. The constructor and
 * SetOrder turn that array into a byte start offset for each entry. Read finds the entry holding
 * Position, seeks that provider to the matching offset, and carries a short read over into the
 * following entry. Position and Length count bytes at 4 bytes per float sample.
 */
using System;
using System.Linq;
using NAudio.Wave;

namespace BadTts;

/// <summary>
/// Produces zeros for a fixed number of bytes and tracks its own Position, so a caller can seek
/// into a gap and read what remains of it.
/// </summary>
class EmptySampleProvider : ISampleProvider
{
    public long Length;
    public long Position;
    public WaveFormat WaveFormat => WaveFormat.CreateIeeeFloatWaveFormat(44100, 1);

    public EmptySampleProvider(long length)
    {
        Length = length;
        Position = 0;
    }

    public int Read(float[] buffer, int offset, int count)
    {
        // full 4 bytes per sample
        long desiredLength = (long)count * WaveFormat.BitsPerSample / 8;

        long frameLength = Length - Position;

        // The gap has room for the whole request, so all of it is zeros; for example, count 256
        // advances Position by 1024 bytes.
        if (desiredLength <= frameLength)
        {
            Position += desiredLength;
            Array.Fill(buffer, 0, offset, count);
            return count;
        }
        else // overflow
        {
            // Only the bytes left in the gap are served, at 4 bytes per float: 10 bytes left gives
            // 2 floats, and the odd remainder is dropped.
            Position = Length;

            // count is in floats, but not neccesarily padded to 4 bytes
            int reducedCount = (int)(frameLength / (WaveFormat.BitsPerSample / 8));
            Array.Fill(buffer, 0, offset, reducedCount);
            return reducedCount;
        }
    }
}

class OrderedSampleProvider : ISampleProvider
{
    public readonly WaveStream[] Sources;
    public readonly ISampleProvider[] SourceProviders;
    public int[] Order { get; private set; }
    public long[] Positions;
    private EmptySampleProvider pauseProvider;
    public long PauseLength {
        get => pauseLength;
        // The gap provider gets the new size too, and SetOrder rebuilds Positions and Length with it.
        set
        {
            pauseLength = pauseProvider.Length = value;
            SetOrder(Order);
        }
    }
    public long Position;

    public long Length;

    public ProviderEndBehavior EndBehavior;

    /// <summary>
    /// -1 marks a restart point in Order; for lengths and reads it plays as a pause.
    /// </summary>
    int SafeOrder(int order)
    {
        if (order == -1) return 0;
        return order;
    }

    /// <summary>
    /// The field initializer runs before the constructor body, so the gap provider starts at 10000
    /// bytes.
    /// </summary>
    private long pauseLength = 10000;

    public float Volume = 1;

    public OrderedSampleProvider(int[] order, params WaveStream[] sources)
    {
        pauseProvider = new EmptySampleProvider(PauseLength);
        Order = order;
        Sources = sources;
        SourceProviders = sources.Select(v => v.ToSampleProvider()).ToArray();
        Positions = new long[order.Length];
        if (Positions.Length > 0)
            Positions[0] = 0;
        Length = 0;

        // sets up Positions and Length
        for (var i = 1; i <= Positions.Length; i++)
        {
            // Each entry starts where the one before it ends. For example, order {1,0,2} with
            // sources of 88200 bytes and a 10000-byte pause gives Positions {0, 88200, 98200} and
            // Length 186400; checked throws on overflow.
            var source = SafeOrder(Order[i - 1]);
            var length = source == 0 ? pauseProvider.Length : Sources[source - 1].Length;
            Length = checked(Length + length);
            if (i < Positions.Length)
                Positions[i] = Positions[i - 1] + length;
        }
    }

    public void SetOrder(int[] order)
    {
        Positions = new long[order.Length];
        Order = order;
        Length = 0;
        if (Positions.Length > 0)
            Positions[0] = 0;

        for (var i = 1; i <= Positions.Length; i++)
        {
            var source = SafeOrder(Order[i - 1]);
            var length = source == 0 ? pauseProvider.Length : Sources[source - 1].Length;
            Length = checked(Length + length);
            if (i < Positions.Length)
                Positions[i] = Positions[i - 1] + length;
        }
    }

    public WaveFormat WaveFormat => WaveFormat.CreateIeeeFloatWaveFormat(44100, 1);

    public int Read(float[] buffer, int offset, int count)
    {
        // Under Repeat neither branch returns, so reading goes on from Position.
        if (Position >= Length)
        {
            if (EndBehavior == ProviderEndBehavior.Stop)
            {
                return 0;
            }
            else if (EndBehavior == ProviderEndBehavior.Silence)
            {
                Array.Fill(buffer, 0, offset, count);
                return count;
            }
        }
        if (Positions.Length == 0 || Length == 0)
        {
            Array.Fill(buffer, 0, offset, count);
            return count;
        }

        // Linear scan for the entry whose span holds Position; the last entry has no upper bound,
        // and if nothing matches, entry 0 at offset 0 is used.
        long positionInStream = 0;
        int currentIndex = 0;
        for (var i = 0; i < Positions.Length; i++)
        {
            if (Position >= Positions[i])
            {
                if (i == Positions.Length - 1 || Position < Positions[i + 1])
                {
                    currentIndex = i;
                    positionInStream = Position - Positions[i];
                    break;
                }
            }
        }

        int readResult;

        {
            // Entries can reuse the same source, so the provider is seeked to the offset inside
            // this entry before every read.
            var order = SafeOrder(Order[currentIndex]);
            if (order == 0)
            {
                pauseProvider.Position = positionInStream;
                readResult = pauseProvider.Read(buffer, offset, count);
            }
            else
            {
                Sources[order - 1].Position = positionInStream;
                readResult = SourceProviders[order - 1].Read(buffer, offset, count);
            }
        }

        long advancedCount = readResult;

        // A short read means the entry ended, and the rest of the buffer comes from the next entry
        // only; it wraps to entry 0 only under Repeat.
        if (readResult != count)
        {
            int loopNextIndex = currentIndex + 1;
            if (loopNextIndex < Positions.Length || EndBehavior == ProviderEndBehavior.Repeat)
            {
                loopNextIndex %= Positions.Length;

                // A -1 entry restarts the sequence: Position and advancedCount are zeroed, so only
                // the samples read from entry 0 advance it.
                if (Order[loopNextIndex] == -1)
                {
                    Position = 0;
                    loopNextIndex = 0;
                    advancedCount = 0;
                }
                var nextOrder = SafeOrder(Order[loopNextIndex]);
                {
                    int nextReadResult;
                    if (nextOrder == 0)
                    {
                        pauseProvider.Position = 0;
                        nextReadResult = pauseProvider.Read(buffer, offset + readResult, count - readResult);
                    }
                    else
                    {
                        Sources[nextOrder - 1].Position = 0;
                        nextReadResult = SourceProviders[nextOrder - 1].Read(buffer, offset + readResult, count - readResult);
                    }
                    readResult += nextReadResult;
                    advancedCount += nextReadResult;
                }
            }
        }

        // Floats read times 4 gives bytes, so 300 floats move Position forward by 1200.
        Position = checked(Position + advancedCount * WaveFormat.BitsPerSample / 8);

        // Repeat wraps the overshoot back into the sequence; otherwise Position stays at Length,
        // so the next call takes the end branch.
        if (Position >= Length)
        {
            if (EndBehavior == ProviderEndBehavior.Repeat)
            {
                Position %= Length;
            }
            else
            {
                Position = Length;
            }
        }

        // Volume scales only the samples actually written, after both reads.
        for (var i = 0; i < readResult; i++)
        {
            buffer[offset + i] *= Volume;
        }

        return readResult;
    }
}
