/*
 * Tests OrderedSampleProvider with two in-memory constant clips. The tests cover entries played in
 * order with pauses between them, Length and Position, the end behaviors Stop, Silence and Repeat,
 * Volume, and PauseLength changed after SetOrder.
 */
namespace BadTts.Tests
{
    public class OrderedSampleProviderTests
    {
        // Clip 1: 100 samples of 0.5, clip 2: 50 samples of 0.25.
        private static OrderedSampleProvider Make(int[] order, long pauseLength)
        {
            // In an order 0 is a pause and clips count from 1, so 1 is the 0.5 clip and 2 is the
            // 0.25 clip.
            var provider = new OrderedSampleProvider(Array.Empty<int>(), Clips.InMemory(Clips.Constant(0.5F, 100)), Clips.InMemory(Clips.Constant(0.25F, 50)));
            provider.PauseLength = pauseLength;
            provider.SetOrder(order);
            return provider;
        }

        private static float[] Expected(params (float value, int count)[] runs)
        {
            return runs.SelectMany(r => Enumerable.Repeat(r.value, r.count)).ToArray();
        }

        [Fact]
        public void StopPlaysEveryEntryInFullAndInOrderThenEnds()
        {
            var provider = Make(new[] { 1, 0, 2 }, 40);
            // Length counts bytes of 4-byte floats: 100 + 50 samples make 600 bytes, and the
            // 40-byte pause adds 10 zero samples, 640 in all.
            Assert.Equal(640, provider.Length);
            Assert.Equal(Expected((0.5F, 100), (0, 10), (0.25F, 50)), Clips.ReadAll(provider, 64));
            Assert.Equal(640, provider.Position);
            // Under the default Stop behavior, reads past the end keep returning 0.
            Assert.Equal(0, provider.Read(new float[64], 0, 64));

            var single = Make(new[] { 2 }, 40);
            Assert.Equal(200, single.Length);
            Assert.Equal(Expected((0.25F, 50)), Clips.ReadAll(single, 64));
        }

        [Fact]
        public void SilenceGivesZerosAndRepeatAndRestartStartOver()
        {
            var silence = Make(new[] { 2 }, 40);
            silence.EndBehavior = ProviderEndBehavior.Silence;
            // Of the two reads, the first stops at the 50 clip samples and the second is a full
            // block of zeros.
            Assert.Equal(Expected((0.25F, 50), (0, 64)), Clips.ReadAll(silence, 64, 2));

            var repeat = Make(new[] { 1, 0, 2 }, 40);
            repeat.EndBehavior = ProviderEndBehavior.Repeat;
            // Six 64-sample reads yield two full 160-sample passes and 14 samples into a third.
            Assert.Equal(Expected((0.5F, 100), (0, 10), (0.25F, 50), (0.5F, 100), (0, 10), (0.25F, 50), (0.5F, 14)), Clips.ReadAll(repeat, 64, 6));

            // -1 plays as a pause for Length, but reading into it starts over from the first entry.
            var restart = Make(new[] { 2, -1, 1 }, 40);
            Assert.Equal(Expected((0.25F, 128)), Clips.ReadAll(restart, 64, 2));
        }

        [Fact]
        public void VolumeScalesTheSamples()
        {
            var provider = Make(new[] { 2, 0, 1 }, 40);
            provider.Volume = 0.5F;
            // Volume multiplies each sample, so 0.25 becomes 0.125 and 0.5 becomes 0.25, while
            // pauses stay 0.
            Assert.Equal(Expected((0.125F, 50), (0, 10), (0.25F, 100)), Clips.ReadAll(provider, 64));
        }

        [Fact]
        public void PauseLengthSetAfterSetOrderMovesTheEntries()
        {
            var longer = Make(new[] { 1, 0, 2, 0, 1 }, 40);
            longer.PauseLength = 80;
            // 250 clip samples are 1000 bytes, plus two 80-byte pauses of 20 zeros each, giving
            // 1160.
            Assert.Equal(1160, longer.Length);
            Assert.Equal(Expected((0.5F, 100), (0, 20), (0.25F, 50), (0, 20), (0.5F, 100)), Clips.ReadAll(longer, 64));

            var shorter = Make(new[] { 1, 0, 2, 0, 1 }, 80);
            shorter.PauseLength = 20;
            // A 20-byte pause shrinks to 5 zero samples.
            Assert.Equal(Expected((0.5F, 100), (0, 5), (0.25F, 50), (0, 5), (0.5F, 100)), Clips.ReadAll(shorter, 64));
        }
    }
}
