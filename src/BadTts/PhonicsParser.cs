/*
 * Builds the sample library from a folder of WAV clips, reading each clip's phonic from its file
 * name only. Parse keeps names of two patterns, pairs each resulting Phonic with the clip's full
 * path in a PhonicSample, and skips any other file. A Phonic carries the literal text the
 * tokenizer matches, plus the length, voice and intonation it scores.
 */
namespace BadTts
{
    public class PhonicsParser {
        public struct Phonic {
            public string literal;
            public PhonicLength length;
            public PhonicVoice voice;
            public PhonicIntonation intonation;

            public Phonic(string literal, PhonicLength length, PhonicVoice voice, PhonicIntonation intonation)
            {
                this.literal = literal;
                this.length = length;
                this.voice = voice;
                this.intonation = intonation;
            }

            /// <summary>
            /// Prints, for example, "a [Long, Unvoiced, Falling]".
            /// </summary>
            public override string ToString()
            {
                return $"{literal} [{length}, {voice}, {intonation}]";
            }
        }

        public class PhonicSample {
            public Phonic phonic;
            /// <summary>
            /// Full path of the WAV clip, which SpeechSampleProvider opens with a WaveFileReader.
            /// </summary>
            public string sample;

            public PhonicSample(Phonic phonic, string sample)
            {
                this.phonic = phonic;
                this.sample = sample;
            }
        }

        public enum PhonicLength
        {
            Short,
            Long
        }

        public enum PhonicVoice {
            Soft,
            Unvoiced,
            Voiced
        }

        public enum PhonicIntonation {
            Rising, Falling, Flat
        }

        public static PhonicSample[] Parse(string dir)
        {
            var path = new DirectoryInfo(dir);
            // Only the top folder is searched, and the file order is unspecified; SortSamples
            // orders the result afterwards.
            var files = path.GetFiles("*.wav");

            var samples = new List<PhonicSample>();
            foreach (var file in files)
            {
                var name = Path.GetFileNameWithoutExtension(file.Name);

                // A name made of one character followed by two underscores gives that single
                // character as the literal, with short, unvoiced and flat attributes.
                if (name.Length == 3 && name[1] == '_' && name[2] == '_')
                {
                    samples.Add(new PhonicSample(new Phonic(name[0].ToString(), PhonicsParser.PhonicLength.Short, PhonicsParser.PhonicVoice.Unvoiced, PhonicsParser.PhonicIntonation.Flat), file.FullName));
                }
                else if (name.StartsWith("ph_"))
                {
                    // Empty pieces are dropped, so "ph__a" still gives literal "a"; a bare "ph_"
                    // leaves one piece and is skipped.
                    var pieces = name.Split('_', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                    if (pieces.Length > 1)
                    {
                        var literal = pieces[1];
                        // Suffixes are tested on the whole name, in this order. "unvoiced" must
                        // come before "voiced", because every name ending in "unvoiced" also ends
                        // in "voiced". "ph_th_voiced" gives literal "th", short, voiced, falling,
                        // and a long sample also gets Falling.
                        if (name.EndsWith("long"))
                        {
                            samples.Add(new PhonicSample(new Phonic(literal, PhonicsParser.PhonicLength.Long, PhonicsParser.PhonicVoice.Unvoiced, PhonicsParser.PhonicIntonation.Falling), file.FullName));
                        }
                        else if (name.EndsWith("unvoiced"))
                        {
                            samples.Add(new PhonicSample(new Phonic(literal, PhonicsParser.PhonicLength.Short, PhonicsParser.PhonicVoice.Unvoiced, PhonicsParser.PhonicIntonation.Flat), file.FullName));
                        }
                        else if (name.EndsWith("voiced"))
                        {
                            samples.Add(new PhonicSample(new Phonic(literal, PhonicsParser.PhonicLength.Short, PhonicsParser.PhonicVoice.Voiced, PhonicsParser.PhonicIntonation.Falling), file.FullName));
                        }
                        else if (name.EndsWith("soft"))
                        {
                            samples.Add(new PhonicSample(new Phonic(literal, PhonicsParser.PhonicLength.Short, PhonicsParser.PhonicVoice.Soft, PhonicsParser.PhonicIntonation.Flat), file.FullName));
                        }
                        else if (name.EndsWith("falling"))
                        {
                            samples.Add(new PhonicSample(new Phonic(literal, PhonicsParser.PhonicLength.Short, PhonicsParser.PhonicVoice.Unvoiced, PhonicsParser.PhonicIntonation.Falling), file.FullName));
                        }
                        else
                        {
                            // A name without a known suffix, such as "ph_a", falls back to short,
                            // unvoiced, flat.
                            samples.Add(new PhonicSample(new Phonic(literal, PhonicsParser.PhonicLength.Short, PhonicsParser.PhonicVoice.Unvoiced, PhonicsParser.PhonicIntonation.Flat), file.FullName));
                        }
                    }
                }
            }

            return samples.ToArray();
        }
    }
}
