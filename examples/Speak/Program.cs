using BadTts;
using NAudio.Wave;

namespace Speak
{
    /// <summary>
    /// Speaks a text with a phonic library into a WAV file:
    /// Speak &lt;phonic folder&gt; "&lt;text&gt;" &lt;out.wav&gt;
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: Speak <phonic folder> \"<text>\" <out.wav>");
                return 1;
            }

            var speech = SpeechSampleProvider.FromPhonicLibrary(args[0]);
            speech.SetTokens(args[1]);

            // Read in 100 ms blocks, as a player does, until the stream ends.
            var buffer = new float[speech.WaveFormat.SampleRate / 10 * speech.WaveFormat.Channels];
            using (var writer = new WaveFileWriter(args[2], speech.WaveFormat))
            {
                int read;
                while ((read = speech.Read(buffer, 0, buffer.Length)) > 0)
                {
                    writer.WriteSamples(buffer, 0, read);
                }
            }

            return 0;
        }
    }
}
