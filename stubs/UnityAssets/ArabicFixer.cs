// Stand-in for the outside ArabicSupport asset. Unity draws text left to right and without Arabic
// shaping, so Fix gives each letter its joined form (isolated, final, initial or medial, with the
// lam-alef ligatures) and lays each line out right to left, keeping runs of other scripts, digits
// and URLs in their own order.
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
    public static class ArabicFixer
    {
        // letter -> isolated presentation form; the final form follows it, and for letters that
        // join on both sides the initial and medial forms follow that.
        private static readonly Dictionary<char, int> isolatedForms = new Dictionary<char, int>
        {
            { '\u0621', 0xFE80 }, { '\u0622', 0xFE81 }, { '\u0623', 0xFE83 }, { '\u0624', 0xFE85 }, { '\u0625', 0xFE87 },
            { '\u0626', 0xFE89 }, { '\u0627', 0xFE8D }, { '\u0628', 0xFE8F }, { '\u0629', 0xFE93 }, { '\u062A', 0xFE95 },
            { '\u062B', 0xFE99 }, { '\u062C', 0xFE9D }, { '\u062D', 0xFEA1 }, { '\u062E', 0xFEA5 }, { '\u062F', 0xFEA9 },
            { '\u0630', 0xFEAB }, { '\u0631', 0xFEAD }, { '\u0632', 0xFEAF }, { '\u0633', 0xFEB1 }, { '\u0634', 0xFEB5 },
            { '\u0635', 0xFEB9 }, { '\u0636', 0xFEBD }, { '\u0637', 0xFEC1 }, { '\u0638', 0xFEC5 }, { '\u0639', 0xFEC9 },
            { '\u063A', 0xFECD }, { '\u0641', 0xFED1 }, { '\u0642', 0xFED5 }, { '\u0643', 0xFED9 }, { '\u0644', 0xFEDD },
            { '\u0645', 0xFEE1 }, { '\u0646', 0xFEE5 }, { '\u0647', 0xFEE9 }, { '\u0648', 0xFEED }, { '\u0649', 0xFEEF },
            { '\u064A', 0xFEF1 },
        };

        // Letters that join only to the letter before them (hamza joins to neither side).
        private const string rightJoiningOnly = "\u0621\u0622\u0623\u0624\u0625\u0627\u0629\u062F\u0630\u0631\u0632\u0648\u0649";

        private const char tatweel = '\u0640';

        // alef -> isolated lam-alef ligature; the final form follows it.
        private static readonly Dictionary<char, int> lamAlef = new Dictionary<char, int>
        {
            { '\u0622', 0xFEF5 }, { '\u0623', 0xFEF7 }, { '\u0625', 0xFEF9 }, { '\u0627', 0xFEFB },
        };

        public static string Fix(string str, bool showTashkeel, bool useHinduNumbers)
        {
            var lines = str.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                lines[i] = RightToLeft(Shape(lines[i], showTashkeel, useHinduNumbers));
            }
            return string.Join("\n", lines);
        }

        private static bool IsTashkeel(char c)
        {
            return (c >= '\u064B' && c <= '\u0652') || c == '\u0670';
        }

        private static bool JoinsNext(char c)
        {
            return c == tatweel || (isolatedForms.ContainsKey(c) && rightJoiningOnly.IndexOf(c) < 0);
        }

        private static bool JoinsPrevious(char c)
        {
            return c == tatweel || (isolatedForms.ContainsKey(c) && c != '\u0621');
        }

        private static string Shape(string line, bool showTashkeel, bool useHinduNumbers)
        {
            var letters = new List<char>();
            foreach (char c in line)
            {
                if (IsTashkeel(c) && !showTashkeel)
                {
                    continue;
                }
                letters.Add(useHinduNumbers && c >= '0' && c <= '9' ? (char)('\u0660' + (c - '0')) : c);
            }

            var result = new StringBuilder();
            for (int i = 0; i < letters.Count; i++)
            {
                char c = letters[i];
                if (!isolatedForms.ContainsKey(c))
                {
                    result.Append(c);
                    continue;
                }

                int previous = Neighbour(letters, i, -1);
                int next = Neighbour(letters, i, 1);
                bool joinedBefore = previous >= 0 && JoinsNext(letters[previous]);

                if (c == '\u0644' && next >= 0 && lamAlef.ContainsKey(letters[next]))
                {
                    result.Append((char)(lamAlef[letters[next]] + (joinedBefore ? 1 : 0)));
                    // Marks kept between lam and alef follow the ligature.
                    for (int k = i + 1; k < next; k++)
                    {
                        result.Append(letters[k]);
                    }
                    i = next;
                    continue;
                }

                bool joinedAfter = JoinsNext(c) && next >= 0 && JoinsPrevious(letters[next]);
                int form = isolatedForms[c];
                if (joinedBefore && joinedAfter)
                {
                    form += 3;
                }
                else if (joinedAfter)
                {
                    form += 2;
                }
                else if (joinedBefore)
                {
                    form += 1;
                }
                result.Append((char)form);
            }
            return result.ToString();
        }

        // The index of the nearest letter in the given direction, past any marks; -1 if none.
        private static int Neighbour(List<char> letters, int index, int step)
        {
            for (int k = index + step; k >= 0 && k < letters.Count; k += step)
            {
                if (!IsTashkeel(letters[k]))
                {
                    return k;
                }
            }
            return -1;
        }

        // Runs of other scripts (no spaces, below the Hebrew block) and of digits keep their order
        // inside; all the rest, and the order of the runs, is reversed.
        private static string RightToLeft(string line)
        {
            var runs = new List<string>();
            int start = 0;
            for (int i = 1; i <= line.Length; i++)
            {
                if (i == line.Length || IsLeftToRight(line[i]) != IsLeftToRight(line[start]))
                {
                    string run = line.Substring(start, i - start);
                    if (!IsLeftToRight(line[start]))
                    {
                        var chars = run.ToCharArray();
                        System.Array.Reverse(chars);
                        run = new string(chars);
                    }
                    runs.Add(run);
                    start = i;
                }
            }
            runs.Reverse();
            return string.Concat(runs.ToArray());
        }

        private static bool IsLeftToRight(char c)
        {
            return (c < '\u0590' && !char.IsWhiteSpace(c)) || (c >= '\u0660' && c <= '\u0669');
        }
    }
}
