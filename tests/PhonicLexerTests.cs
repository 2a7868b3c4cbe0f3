/*
 * Tests PhonicLexer. StandardizeString's clean-up of text is checked directly. TokenizeString runs
 * over samples ordered by SortSamples and its tokens are checked through a helper that maps them
 * back to literals, with ':' marking a long phonic and '_' a rest.
 */
using static BadTts.PhonicsParser;

namespace BadTts.Tests
{
    public class PhonicLexerTests
    {
        private static PhonicSample Plain(string literal)
        {
            // A default phonic (short, unvoiced, flat) whose sample name is its literal.
            return new PhonicSample(new Phonic(literal, PhonicLength.Short, PhonicVoice.Unvoiced, PhonicIntonation.Flat), literal);
        }

        /// <summary>
        /// Tokens back to literals, "_" for a rest, as SpeechSampleProvider.SetTokens scans them.
        /// </summary>
        private static string Speak(string text, PhonicSample[] sorted)
        {
            var tokens = PhonicLexer.TokenizeString(text, 0, Math.Min(3, text.Length - 1), 3, sorted);
            // Token 0 is a rest and token t names sorted[t - 1], so tokens index the sorted array
            // from 1.
            return string.Join(",", tokens.Select(t => t == 0 ? "_" : sorted[t - 1].phonic.literal + (sorted[t - 1].phonic.length == PhonicLength.Long ? ":" : "")));
        }

        [Fact]
        public void StandardizeStringDropsApostrophesAndSpellsNumbers()
        {
            Assert.Equal("dont", PhonicLexer.StandardizeString("don't"));
            Assert.Equal("fourtytwoo", PhonicLexer.StandardizeString("42"));
            // 42 comes out as one run of letters, while 17 and 3 come out with a space on each
            // side.
            Assert.Equal("age  seventeen ", PhonicLexer.StandardizeString("age 17"));
            Assert.Equal(" three ", PhonicLexer.StandardizeString("3"));
            // Null passes through as null.
            Assert.Null(PhonicLexer.StandardizeString(null));
        }

        [Fact]
        public void TokenizeStringFollowsTheLexerRules()
        {
            var samples = "s h i p b e l m a k".Split(' ').Select(Plain).Append(Plain("sh")).ToList();
            samples.Add(new PhonicSample(new Phonic("a", PhonicLength.Long, PhonicVoice.Unvoiced, PhonicIntonation.Falling), "a long"));
            var sorted = PhonicLexer.SortSamples(samples.ToArray());

            // The two-letter literal sorts first, which lets the tokenizer match sh before it
            // tries s or h.
            Assert.Equal("sh", sorted[0].phonic.literal);
            // "sh" before s and h, a rest for each space, one l of two, long a before k-e, final e dropped.
            Assert.Equal("sh,i,p,_,b,e,l,_,m,a:,k", Speak("ship bell make", sorted));
        }

        [Fact]
        public void TokenizeStringDropsALetterWithoutAClipAndGoesOn()
        {
            var sorted = PhonicLexer.SortSamples("abcdefghijklmnopqrstuvwyz".Select(c => Plain(c.ToString())).Append(Plain("sh")).Append(Plain("th")).ToArray());

            // The alphabet has no x, so fox loses its x and the rest is still spoken.
            Assert.Equal("f,o,_,j,u,m,p,s", Speak("fox jumps", sorted));
        }
    }
}
