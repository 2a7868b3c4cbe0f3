/*
 * Checks that PhonicsParser.Parse scans a folder of clips, turns each accepted file name into a
 * Phonic paired with its sample path, and skips names that do not fit.
 */
using static BadTts.PhonicsParser;

namespace BadTts.Tests
{
    public class PhonicsParserTests
    {
        [Fact]
        public void ParseReadsLettersAndVariantsAndIgnoresOtherNames()
        {
            // Ten files are written, and the test expects ab.wav, readme.wav and b__.txt to be the
            // three that are skipped.
            var dir = Clips.Library(10, "a__.wav", "ph_a_long.wav", "ph_g_voiced.wav", "ph_sh_unvoiced.wav",
                "ph_c_soft.wav", "ph_o_falling.wav", "ph_th_x.wav", "ab.wav", "readme.wav", "b__.txt");

            var found = Parse(dir).ToDictionary(s => Path.GetFileName(s.sample), s => s.phonic);

            Assert.Equal(7, found.Count);
            // A bare letter name yields the defaults: short, unvoiced, flat.
            Assert.Equal(new Phonic("a", PhonicLength.Short, PhonicVoice.Unvoiced, PhonicIntonation.Flat), found["a__.wav"]);
            Assert.Equal(new Phonic("a", PhonicLength.Long, PhonicVoice.Unvoiced, PhonicIntonation.Falling), found["ph_a_long.wav"]);
            // The voiced variant is expected to come with falling intonation too, as the long a
            // does.
            Assert.Equal(new Phonic("g", PhonicLength.Short, PhonicVoice.Voiced, PhonicIntonation.Falling), found["ph_g_voiced.wav"]);
            Assert.Equal(new Phonic("sh", PhonicLength.Short, PhonicVoice.Unvoiced, PhonicIntonation.Flat), found["ph_sh_unvoiced.wav"]);
            Assert.Equal(new Phonic("c", PhonicLength.Short, PhonicVoice.Soft, PhonicIntonation.Flat), found["ph_c_soft.wav"]);
            Assert.Equal(new Phonic("o", PhonicLength.Short, PhonicVoice.Unvoiced, PhonicIntonation.Falling), found["ph_o_falling.wav"]);
            // An unknown suffix such as x still parses, with the default values.
            Assert.Equal(new Phonic("th", PhonicLength.Short, PhonicVoice.Unvoiced, PhonicIntonation.Flat), found["ph_th_x.wav"]);
        }
    }
}
