/*
 * Runs the Speak example end to end on a two-clip library. It checks that the written WAV has the
 * clip format and is about 8820 samples divided by 1.5, within 10%.
 */
using NAudio.Wave;

namespace BadTts.Tests
{
    public class SpeakExampleTests
    {
        [Fact]
        public void SpeakWritesTheSpokenTextToAWav()
        {
            var dir = Clips.Library(4410, "h__.wav", "i__.wav");
            var output = Path.Combine(dir, "out.wav");

            Assert.Equal(0, Speak.Program.Main(new[] { dir, "hi", output }));

            using var reader = new WaveFileReader(output);
            Assert.Equal(Clips.Format, reader.WaveFormat);
            Assert.InRange(reader.SampleCount, 8820 / 1.5 * 0.9, 8820 / 1.5 * 1.1);
        }
    }
}
