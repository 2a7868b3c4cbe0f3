/*
 * Turns text into an array of sample tokens for playback. StandardizeString first removes
 * apostrophes and spells digits out as words. TokenizeString then scans the text, matching letter
 * windows against sample literals and scoring each candidate by how well its length, voice and
 * intonation fit the surrounding letters. Tokens are positions in the array from SortSamples plus
 * one, so that same sorted array must be used to tokenize and to resolve tokens.
 */
namespace BadTts
{
    public class PhonicLexer {
        /// <summary>
        /// DIGITS[i] is the word written for the number i, 0 to 15; it also supplies the ones word
        /// after a tens word and the stem before "teen".
        /// </summary>
        private static readonly string[] DIGITS = { "zearo", "won", "twoo", "three", "four", "five", "six", "seven", "ate", "nine", "ten", "eleven", "twelve", "thirteen", "fourteen", "fifteen" };
        /// <summary>
        /// TENS[d - 2] is the tens word for digit d, from 2 (twenty) to 9.
        /// </summary>
        private static readonly string[] TENS = { "twenty", "thirty", "fourty", "fifty", "sixty", "seventy", "atey", "ninety" };

        /// <summary>
        /// Sorts by literal length, longest first. The sort is stable, so samples that share a
        /// literal keep their parse order, and the first of them wins a score tie.
        /// </summary>
        public static PhonicsParser.PhonicSample[] SortSamples(PhonicsParser.PhonicSample[] samples)
        {
            return samples.OrderByDescending(v => v.phonic.literal.Length).ToArray();
        }

        /// <summary>
        /// Case-sensitive linear scan; the tokenizer calls it for every sample it tests, alongside
        /// HasVoice and HasIntonation.
        /// </summary>
        public static bool HasLength(string literal, PhonicsParser.PhonicLength length, PhonicsParser.PhonicSample[] samples)
        {
            foreach (var sample in samples)
            {
                if (sample.phonic.literal == literal && sample.phonic.length == length)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool HasVoice(string literal, PhonicsParser.PhonicVoice voice, PhonicsParser.PhonicSample[] samples)
        {
            foreach (var sample in samples)
            {
                if (sample.phonic.literal == literal && sample.phonic.voice == voice)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool HasIntonation(string literal, PhonicsParser.PhonicIntonation intonation, PhonicsParser.PhonicSample[] samples)
        {
            foreach (var sample in samples)
            {
                if (sample.phonic.literal == literal && sample.phonic.intonation == intonation)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsRest(char c)
        {
            return !char.IsLetter(c);
        }

        /// <summary>
        /// Only a one-character string can be a rest; empty or longer strings give false.
        /// </summary>
        public static bool IsRest(string c)
        {
            return c.Length == 1 && IsRest(c[0]);
        }

        public static bool IsVowel(char c)
        {
            return IsVowel(c.ToString());
        }

        /// <summary>
        /// Case-insensitive, and y is not a vowel, so IsConsonant counts y as a consonant.
        /// </summary>
        public static bool IsVowel(string c)
        {
            return c.Equals("a", StringComparison.InvariantCultureIgnoreCase) ||
                   c.Equals("e", StringComparison.InvariantCultureIgnoreCase) ||
                   c.Equals("i", StringComparison.InvariantCultureIgnoreCase) ||
                   c.Equals("o", StringComparison.InvariantCultureIgnoreCase) ||
                   c.Equals("u", StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool IsLongModifier(string c)
        {
            return c.Equals("e", StringComparison.InvariantCultureIgnoreCase) ||
                   c.Equals("y", StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool IsConsonant(char c)
        {
            return IsConsonant(c.ToString());
        }

        /// <summary>
        /// Reads c[0], so an empty string throws IndexOutOfRangeException.
        /// </summary>
        public static bool IsConsonant(string c)
        {
            return !IsVowel(c) && char.IsLetter(c[0]);
        }

        /// <summary>
        /// Tests only the end of input[start..end] inclusive: IsDigraph("bathe", 0, 3) is true
        /// because "bath" ends in "th".
        /// </summary>
        public static bool IsDigraph(string input, int start, int end)
        {
            var testableString = input[start..(end + 1)];

            return testableString.EndsWith("sh", StringComparison.InvariantCultureIgnoreCase) ||
                   testableString.EndsWith("th", StringComparison.InvariantCultureIgnoreCase) ||
                   testableString.EndsWith("ch", StringComparison.InvariantCultureIgnoreCase) ||
                   testableString.EndsWith("ar", StringComparison.InvariantCultureIgnoreCase) ||
                   testableString.EndsWith("aw", StringComparison.InvariantCultureIgnoreCase);
        }

        public static string? StandardizeString(string? input)
        {
            if (input == null)
            {
                return null;
            }

            input = input.Replace("'", "");
            input = input.Replace("’", "");

            // 20 to 99 are spelled first, with no spaces, so later passes never see those digits:
            // "42" becomes "fourtytwoo" and "40" becomes "fourty".
            for (int d = 2; d <= 9; d++)
            {
                for (int i = 0; i < DIGITS.Length; i++)
                {
                    input = input.Replace(d.ToString() + i.ToString(), TENS[d - 2] + (i > 0 ? DIGITS[i] : ""));
                }
            }

            // 16 to 19 must go before single digits: "17" becomes " seventeen ".
            for (int d = 6; d <= 9; d++)
            {
                input = input.Replace("1" + d.ToString(), " " + DIGITS[d] + "teen ");
            }

            // Counting down lets "15" become fifteen before "1" or "5" can match alone; "7"
            // becomes " seven ".
            for (int i = DIGITS.Length - 1; i >= 0; i--)
            {
                input = input.Replace(i.ToString(), " " + DIGITS[i] + " ");
            }

            return input;
        }

        /// <summary>
        /// Greedy longest-match scan. The window [start, end] shrinks from the right until a token
        /// matches, then moves past it. Index 0 stands for a rest; any other token is a sample
        /// index plus one. A window with no match shrinks; a single letter with no match is moved
        /// past, so a letter that has no sample is dropped and the scan goes on.
        /// </summary>
        public static int[] TokenizeString(string input, int start, int end, int step, PhonicsParser.PhonicSample[] sortedSamples)
        {
            List<int> tokens = new List<int>();

            // For empty text SetTokens passes -1, and the start check below then exits with no
            // tokens.
            end = Math.Min(end, input.Length - 1);
            do
            {
                if (start >= input.Length)
                {
                    break;
                }

                var testableString = input[start..(end + 1)];
                // iter sets end to start + step; the loop's --end then pulls it back, so later
                // windows hold step characters, or fewer at the end of the text.
                void iter()
                {
                    start = end + 1;
                    end = Math.Min(start + step, input.Length);
                }

                void addToken(int v)
                {
                    tokens.Add(v);
                    iter();
                }

                // The first test keeps input[end + 1] in range when the window reaches the last
                // character.
                bool endsWord = end >= input.Length - 1 || IsRest(input[end + 1]);

                if (IsRest(testableString))
                {
                    addToken(0);
                    continue;
                }
                else if (IsConsonant(testableString) && end < input.Length - 1 && input[end + 1].ToString().Equals(testableString, StringComparison.InvariantCultureIgnoreCase))
                {
                    // skip doubles
                    iter();
                    // Only the second of two equal consonants gets a token, so "bell" yields one
                    // l.
                    continue;
                }
                else if (testableString.Equals("e", StringComparison.InvariantCultureIgnoreCase) && end >= 2 && 
                        IsConsonant(input[end - 1]) && endsWord && !IsRest(input[end - 2]) && !IsDigraph(input, 0, end - 1))
                {
                    // drop trailing e
                    iter();
                    // In "make" the e is skipped; in "bathe" "bath" ends in a digraph, so the e
                    // goes on to the checks below.
                    continue;
                }

                var targetLength = PhonicsParser.PhonicLength.Short;
                var targetVoice = PhonicsParser.PhonicVoice.Unvoiced;
                var targetIntonation = PhonicsParser.PhonicIntonation.Flat;

                if (IsVowel(testableString) && endsWord)
                {
                    targetLength = PhonicsParser.PhonicLength.Long;
                }

                // A consonant followed by e gets Soft; followed by another vowel, as the c in
                // "cat", it gets Voiced.
                if (IsConsonant(testableString) && end < input.Length - 1 && input[end + 1].ToString().Equals("e", StringComparison.InvariantCultureIgnoreCase))
                {
                    targetVoice = PhonicsParser.PhonicVoice.Soft;
                }
                else if (IsConsonant(testableString) && end < input.Length - 1 && IsVowel(input[end + 1]))
                {
                    targetVoice = PhonicsParser.PhonicVoice.Voiced;
                }

                // The a in "make" becomes Long; if a doubled consonant comes just before the
                // vowel, the intonation becomes Falling and the length stays Short.
                if (IsVowel(testableString) && end < input.Length - 2 && IsConsonant(input[end + 1]) && IsLongModifier(input[end + 2].ToString()))
                {
                    if (start >= 2 && IsConsonant(input[start - 1]) && input[start - 2] == input[start - 1])
                    {
                        targetIntonation = PhonicsParser.PhonicIntonation.Falling;
                    }
                    else
                    {
                        targetLength = PhonicsParser.PhonicLength.Long;
                    }
                }

                // An e between a consonant and a later letter is dropped unless it closes a second
                // vowel-consonant-e: in "pavement" the e at index 3 is skipped (end < 4) and the e
                // at index 5 is kept.
                if (testableString.Equals("e", StringComparison.InvariantCultureIgnoreCase) && end >= 2 && IsConsonant(input[end - 1]) && !IsDigraph(input, 0, end - 1) && IsVowel(input[end - 2]))
                {
                    if (end < 4)
                    {
                        iter();
                        continue;
                    }

                    if (!IsLongModifier(input[end - 2].ToString()) || !IsConsonant(input[end - 3]) || IsDigraph(input, 0, end - 3) || !IsVowel(input[end - 4]))
                    {
                        iter();
                        continue;
                    }
                }

                if (IsVowel(testableString) && end < input.Length - 1 && input[end + 1].ToString().Equals("y", StringComparison.InvariantCultureIgnoreCase))
                {
                    targetLength = PhonicsParser.PhonicLength.Long;
                }

                var matchingTokens = new List<int>();
                // A sample qualifies when its literal equals the window and it either shares a
                // target attribute or its literal has no sample with one of the targets, so a
                // literal with only one sample always qualifies.
                for (int idx = 0; idx < sortedSamples.Length; idx++)
                {
                    if ((sortedSamples[idx].phonic.length == targetLength ||
                        sortedSamples[idx].phonic.voice == targetVoice ||
                        sortedSamples[idx].phonic.intonation == targetIntonation ||
                        !HasLength(sortedSamples[idx].phonic.literal, targetLength, sortedSamples) ||
                        !HasVoice(sortedSamples[idx].phonic.literal, targetVoice, sortedSamples) ||
                        !HasIntonation(sortedSamples[idx].phonic.literal, targetIntonation, sortedSamples)) &&
                        testableString.Equals(sortedSamples[idx].phonic.literal, StringComparison.InvariantCultureIgnoreCase))
                    {
                        matchingTokens.Add(idx);
                    }
                }

                if (matchingTokens.Count > 0)
                {
                    // For "a" targeting Long, Unvoiced, Flat, a Long/Unvoiced/Falling sample
                    // scores 4 and beats Short/Unvoiced/Flat at 3. The +1 keeps 0 free for rests.
                    addToken(matchingTokens.OrderByDescending(token =>
                    {
                        var sample = sortedSamples[token];
                        int score = 0;
                        if (sample.phonic.length == targetLength) score += 2;
                        if (sample.phonic.voice == targetVoice) score += 2;
                        if (sample.phonic.intonation == targetIntonation) score++;
                        return score;
                    }).First() + 1);
                }
                else if (end == start)
                {
                    // A longer window with no match falls through to --end and shrinks by one.
                    iter();
                }
            } while (--end >= start);

            return tokens.ToArray();
        }
    }
}
