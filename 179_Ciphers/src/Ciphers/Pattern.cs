/*
 * Wraps .NET regular expressions in a two-class find-and-replace API. Pattern turns integer flags
 * into RegexOptions and stores the pattern text, and Match builds a Matcher over the match
 * collection for an input. Matcher walks that collection with a cursor, tracking where the current
 * match starts, where the previous one ended and where unmatched text resumes. Substitute rebuilds
 * the input from these pieces, putting the replacement at each match.
 */
namespace Ciphers
{
    using System;
    using System.Text.RegularExpressions;

    internal sealed class Pattern
    {
        private RegexOptions options = RegexOptions.None;
        private FileTimeStream.NameHolder patternHolder = new FileTimeStream.NameHolder();

        public Pattern(string pattern)
            : this(pattern, 0)
        {
        }

        /// <summary>
        /// Bit 1 selects Singleline, and only without it does bit 2 select Multiline, so flags 3
        /// gives Singleline alone. Bit 4 adds IgnoreCase, and CultureInvariant is always added.
        /// </summary>
        public Pattern(string pattern, int flags)
        {
            options = RegexOptions.None;
            if ((flags & 1) == 1)
            {
                options |= RegexOptions.Singleline;
            }
            else if ((flags & 2) == 2)
            {
                options |= RegexOptions.Multiline;
            }

            if ((flags & 4) == 4)
            {
                options |= RegexOptions.IgnoreCase;
            }

            options |= RegexOptions.CultureInvariant;
            patternHolder.Name = pattern;
        }

        public Matcher Match(string input)
        {
            return new Matcher(input, OutputFilter.MatchAll<string, string>(input, patternHolder.Name, options, 619, 599));
        }

        /// <summary>
        /// When the pattern finds nothing, the same input string is returned without building a new
        /// one.
        /// </summary>
        public static string Replace(string input, string pattern, string replacement)
        {
            var matcher = new Pattern(pattern).Match(input);
            if (!matcher.HasMatch())
            {
                return input;
            }

            return matcher.Substitute(replacement);
        }
    }

    /// <summary>
    /// The cursor fields move together in FindNext and are reset together in Restart, so code that
    /// changes one must keep the others in step.
    /// </summary>
    internal sealed class Matcher
    {
        private MatchCollection matches;
        private int matchIndex = 0;
        private Match currentMatch;
        private int matchEnd = 0;
        private int segmentStart = 0;
        private string input;
        /// <summary>
        /// state.Index holds the current match's start and state.IsActive holds whether the last
        /// Restart found a first match.
        /// </summary>
        private TeaDecryptor.StateHolder state = new TeaDecryptor.StateHolder();

        /// <summary>
        /// Restart at the end positions the cursor on the first match, so HasMatch is already
        /// meaningful once construction finishes.
        /// </summary>
        public Matcher(string input, MatchCollection matches)
        {
            this.matches = null;
            matchIndex = 0;
            currentMatch = null;
            int index = 0;
            this.state.Index = index;
            matchEnd = 0;
            segmentStart = 0;
            bool active = false;
            this.state.IsActive = active;
            this.input = input;
            this.matches = matches;
            Restart();
        }

        /// <summary>
        /// Reports only the outcome of the last Restart, not of later FindNext calls.
        /// </summary>
        public bool HasMatch()
        {
            return state.IsActive;
        }

        /// <summary>
        /// With a null collection this returns false and leaves currentMatch as it was. When a
        /// match is found, segmentStart takes the previous matchEnd, so the next segment starts
        /// where the last match stopped.
        /// </summary>
        public bool FindNext()
        {
            bool found = false;
            if (matches != null)
            {
                found = matchIndex < ResourceDecryptor.CountMatches<MatchCollection>(matches, 712, 'ʪ');
                if (found)
                {
                    currentMatch = BlockDecryptor.GetMatch<MatchCollection>(matches, matchIndex++, 392, 445);
                    segmentStart = matchEnd;
                    var index = CertificateStoreBase.CodecBlob<Capture>(currentMatch, 379, 333);
                    state.Index = index;
                    // matchEnd is the start plus a second value read from the match, and it
                    // becomes the next segmentStart.
                    matchEnd = state.Index + PayloadTransfer.CountCaptures<Capture>(currentMatch, 737, 762);
                }
                else
                {
                    currentMatch = null;
                }
            }

            return found;
        }

        public string GetGroup(int groupIndex)
        {
            return CertificateHelper.GetGroup<GroupCollection>(SegmentDecoder.GetGroups<Match>(currentMatch, 561, 'ɣ'), groupIndex, 417, 395).Value;
        }

        public void Restart()
        {
            matchIndex = 0;
            currentMatch = null;
            int index = 0;
            this.state.Index = index;
            matchEnd = 0;
            segmentStart = 0;
            bool found = FindNext();
            this.state.IsActive = found;
        }

        /// <summary>
        /// For the first match segmentStart is 0, so the text before that match is included.
        /// </summary>
        public string GetSegment()
        {
            return MelmeTro.core.j2cs.Converter.GetSubstring(input, segmentStart, state.Index);
        }

        public void AppendMatch(MelmeTro.core.j2cs.ByteBuffer builder, string replacement)
        {
            builder.Append(CertificateStore.ApplyMatch<Match, string>(currentMatch, replacement, 957, 'ϰ'));
        }

        public string GetRemainder()
        {
            var remainder = MelmeTro.core.j2cs.Converter.GetSubstring(input, matchEnd);
            return remainder;
        }

        /// <summary>
        /// Restart first, so earlier FindNext calls do not shift the output. Then each unmatched
        /// segment and its match's replacement are appended in order, and the text after the last
        /// match comes last. The final Restart returns the cursor to the first match so the matcher
        /// can be used again.
        /// </summary>
        public void AppendReplacement(MelmeTro.core.j2cs.ByteBuffer builder, string replacement)
        {
            bool found;
            Restart();
            while (true)
            {
                builder.Append(GetSegment());
                AppendMatch(builder, replacement);
                found = FindNext();
                if (!found)
                {
                    break;
                }
            }

            builder.Append(GetRemainder());
            Restart();
        }

        public string Substitute(string replacement)
        {
            var builder = new MelmeTro.core.j2cs.ByteBuffer();
            AppendReplacement(builder, replacement);
            return ResourceBlob.ConvertToString<object>(builder, '¨', 215);
        }

        /// <summary>
        /// Runs once, before the class is first used, so the resolver is registered before any
        /// Matcher member runs.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        
        static Matcher()
        {
            ResourceProvider.RegisterResourceResolver();
        }
        
        /// <summary>
        /// The tag and marker arguments are ignored; only the count bytes from offset are written.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static void WriteBlock<TStream>(TStream stream, byte[] buffer, int offset, int count, int tag, char marker) where TStream : System.IO.Stream
        {
            stream.Write(buffer, offset, count);
        }
        
        /// <summary>
        /// Both arguments are cast to string, so a non-string argument throws InvalidCastException.
        /// EndsWith(string) compares using the current culture.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static bool EndsWithText<TSuffix, TText>(TText text, TSuffix suffix, char marker, int tag) where TSuffix : class where TText : class
        {
            return ((string)(object)text).EndsWith((string)(object)suffix);
        }
        
        /// <summary>
        /// Replaces the installer's whole dependency list with the given array.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static void SetServiceDependencies<TInstaller>(TInstaller installer, string[] dependencies, char marker, int tag) where TInstaller : System.ServiceProcess.ServiceInstaller
        {
            installer.ServicesDependedOn = dependencies;
        }
    }
}
