using NAudio.Utils;
using NAudio.Wave;

namespace BadTts.Tests
{
    /// <summary>
    /// Writes the 44.1 kHz mono float clips the tests play.
    /// </summary>
    internal static class Clips
    {
        public static readonly WaveFormat Format = WaveFormat.CreateIeeeFloatWaveFormat(44100, 1);

        public static float[] Constant(float value, int count)
        {
            return Enumerable.Repeat(value, count).ToArray();
        }

        /// <summary>
        /// A 441 Hz tone that never touches exactly 0, so only pauses are silent.
        /// </summary>
        public static float[] Tone(int count)
        {
            return Enumerable.Range(0, count).Select(i => 0.5F * (float)Math.Cos(2 * Math.PI * 441 * i / 44100 + 0.1)).ToArray();
        }

        public static void Write(string path, float[] samples)
        {
            using var writer = new WaveFileWriter(path, Format);
            writer.WriteSamples(samples, 0, samples.Length);
        }

        public static WaveStream InMemory(float[] samples)
        {
            var stream = new MemoryStream();
            using (var writer = new WaveFileWriter(new IgnoreDisposeStream(stream), Format))
            {
                writer.WriteSamples(samples, 0, samples.Length);
            }
            stream.Position = 0;
            return new WaveFileReader(stream);
        }

        /// <summary>
        /// A new folder with one tone clip of the given length for each file name.
        /// </summary>
        public static string Library(int samplesPerClip, params string[] names)
        {
            var dir = Directory.CreateTempSubdirectory("badtts").FullName;
            foreach (var name in names)
            {
                Write(Path.Combine(dir, name), Tone(samplesPerClip));
            }
            return dir;
        }

        /// <summary>
        /// Reads blocks of blockSize until Read returns 0, or until maxBlocks blocks are read.
        /// </summary>
        public static List<float> ReadAll(ISampleProvider provider, int blockSize, int maxBlocks = 1000)
        {
            var all = new List<float>();
            var buffer = new float[blockSize];
            int read;
            for (int i = 0; i < maxBlocks && (read = provider.Read(buffer, 0, blockSize)) > 0; i++)
            {
                all.AddRange(buffer.Take(read));
            }
            return all;
        }
    }
}
