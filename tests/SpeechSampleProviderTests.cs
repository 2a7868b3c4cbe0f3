/*
 * Tests SpeechSampleProvider on a four-clip tone library. The tests cover SetTokens from text and
 * from a token array, Length in bytes, output about two-thirds of the joined length, pitch kept,
 * empty text, and changes to PauseLength.
 */
namespace BadTts.Tests
{
    public class SpeechSampleProviderTests
    {
        private const int ClipSamples = 4410;

        private static SpeechSampleProvider Library()
        {
            return SpeechSampleProvider.FromPhonicLibrary(new DirectoryInfo(Clips.Library(ClipSamples, "h__.wav", "i__.wav", "b__.wav", "o__.wav")));
        }

        [Fact]
        public void SetTokensSpeaksEveryClipFasterWithThePitchKept()
        {
            var speech = Library();
            speech.SetTokens("hi bob");

            // h, i, rest, b, o, b: five clips and the 10000-byte pause.
            long joined = 5 * ClipSamples + 2500;
            // Length counts bytes: 5 * 4410 + 2500 samples, where 2500 floats are the 10000-byte
            // pause, times 4 bytes each.
            Assert.Equal(joined * 4, speech.Length);

            var spoken = Clips.ReadAll(speech, 441);
            // The sped-up output must land within 10% of the joined count divided by 1.5.
            Assert.InRange(spoken.Count, joined / 1.5 * 0.9, joined / 1.5 * 1.1);
            Assert.True(spoken.Max(Math.Abs) > 0.3);

            // The 441 Hz tone crosses zero 882 times a second at the tempo it had.
            var first = spoken.Skip(200).Take(2000).ToArray();
            int crossings = Enumerable.Range(1, first.Length - 1).Count(i => Math.Sign(first[i]) != Math.Sign(first[i - 1]));
            // 2000 samples at 44100 Hz last about 45.4 ms, and 882 crossings a second over that
            // span give about 40, so the window is 36 to 44.
            Assert.InRange(crossings, 36, 44);
        }

        [Fact]
        public void EmptyTextGivesNoSamples()
        {
            var speech = Library();
            speech.SetTokens("");
            Assert.Empty(Clips.ReadAll(speech, 441));
        }

        [Fact]
        public void SetTokensPlaysAGivenOrderAndFollowsThePauseLength()
        {
            var speech = Library();
            speech.SetTokens(new[] { 1, 0, 2 });
            Assert.Equal((2 * ClipSamples + 2500) * 4, speech.Length);

            speech.PauseLength = 400;
            // A 400-byte pause is 100 samples, so Length follows the new PauseLength without
            // another SetTokens.
            Assert.Equal((2 * ClipSamples + 100) * 4, speech.Length);
            Assert.InRange(Clips.ReadAll(speech, 441).Count, (2 * ClipSamples + 100) / 1.5 * 0.9, (2 * ClipSamples + 100) / 1.5 * 1.1);
        }
    }
}
