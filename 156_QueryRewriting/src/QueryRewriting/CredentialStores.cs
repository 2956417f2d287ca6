/*
 * Collects helper types for several separate jobs: two growable stacks that track nesting while
 * walking a document, a cursor that splits dotted or bracketed paths into segments, a credential
 * cache that parses binary key records and picks one by version, realm and type, a parser for
 * krb5.conf-style configuration, plain data holders for tickets and requests, and a socket channel
 * that puts a length header in front of outgoing data and reassembles incoming frames per peer.
 * Most types stand alone; CredentialCache builds CredentialEntry objects, and TicketState,
 * TicketSet and Krb5Config2 are made up of the plain holders. CredentialCache needs dataBuffer
 * filled and LoadEntries called before TryResolve. Krb5Config2.Load clears every earlier result
 * before parsing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

#pragma warning disable
namespace QueryRewriting {
    /// <summary>
    /// Growable int stack backed by an array that starts with 16 slots; Pop and Peek assume Count
    /// is above zero, so callers check it first.
    /// </summary>
    internal sealed class IntStack
    {
        /// <summary>
        /// Only size is reset: old values stay in the array until later pushes overwrite them, and
        /// the grown capacity is kept.
        /// </summary>
        public void Clear()
        {
            size = 0;
        }

        public void Push( int value )
        {
            // Writes first and grows afterward: when this push fills the last slot, capacity
            // doubles, so the next push always has room. With 16 slots, the 16th push grows the
            // array to 32.
            items[ size++ ] = value;
            if ( size == capacity )
            {
                capacity *= 2;
                int[] grown = new int[ capacity ];
                ArrayUtil.U( items, 0, grown, 0, size );
                items = grown;
            }
        }

        public int Pop()
        {
            return items[ --size ];
        }

        public int Peek()
        {
            return items[ size - 1 ];
        }

        public int Count()
        {
            return size;
        }

        private int[] items = new int[ 16 ];
        private int capacity = 16;
        private int size = 0;
    }

    /// <summary>
    /// Tracks the chain of element names from the root to the current level, plus a per-level
    /// integer tag and a per-level counter of how many children were pushed at that level since its
    /// parent was pushed; ToPath turns the chain into a slash path.
    /// </summary>
    internal sealed class PathStack
    {
        public void Push( string name )
        {
            // All three parallel arrays grow together, so index i in names, tags and counters
            // always describes the same level.
            if ( depth == capacity )
            {
                capacity *= 2;
                string[] grownNames = new string[ capacity ];
                ArrayUtil.U( names, 0, grownNames, 0, depth );
                names = grownNames;
                int[] grownTags = new int[ capacity ];
                ArrayUtil.U( tags, 0, grownTags, 0, depth );
                tags = grownTags;
                int[] grownCounters = new int[ capacity ];
                ArrayUtil.U( counters, 0, grownCounters, 0, depth );
                counters = grownCounters;
            }
            // The counter is bumped, not set, so it numbers siblings: pushing a second child under
            // the same parent leaves counters[depth] at 2.
            counters[ depth ]++;
            names[ depth ] = name;
            // Each new level starts with tag 0, whatever the previous sibling at that level held.
            tags[ depth ] = 0;
            depth++;
        }

        public void Pop()
        {
            // Clears the counter one level deeper than the element being removed, so the next
            // parent's children count again from 1; the check is needed because at depth ==
            // capacity there is no slot above the top. Example: push "a", push "", pop, pop gives
            // counters[1] = 0 again, and a new child there is numbered 1.
            if ( depth < capacity )
            {
                counters[ depth ] = 0;
            }
            depth--;
        }

        /// <summary>
        /// The mark is a standalone value; Push and Pop never change it.
        /// </summary>
        public void SetMark( int value )
        {
            mark = value;
        }

        public int GetMark()
        {
            return mark;
        }

        public string Top()
        {
            return names[ depth - 1 ];
        }

        public string ItemAt( int index )
        {
            return names[ index ];
        }

        /// <summary>
        /// SetTopTag and IncrementTopTag act only on the deepest level, which must exist.
        /// </summary>
        public void SetTopTag( int tag )
        {
            tags[ depth - 1 ] = tag;
        }

        public int TagAt( int index )
        {
            return tags[ index ];
        }

        public void IncrementTopTag()
        {
            tags[ depth - 1 ]++;
        }

        public int Depth()
        {
            return depth;
        }

        /// <summary>
        /// Named levels appear as "/name" and unnamed (empty) levels as "/[n]" with n taken from
        /// counters, so names "root" and "" with counter 2 give "/root/[2]"; an empty stack gives
        /// "".
        /// </summary>
        public string ToPath()
        {
            string path = "";
            for ( int index = 0; index < depth; index++ )
            {
                if ( names[ index ].Length > 0 )
                {
                    path = path + "/" + names[ index ];
                }
                else
                {
                    path = string.Concat( new object[] { path, "/[", counters[ index ], "]" } );
                }
            }
            return path;
        }

        private string[] names = new string[ 16 ];
        private int[] tags = new int[ 16 ];
        private int[] counters = new int[ 16 ];
        private int capacity = 16;
        private int depth = 0;
        private int mark = 0;
    }

    /// <summary>
    /// Splits a path once on Load and then hands out segments in order; before any Load, Next
    /// returns null and HasNext returns false.
    /// </summary>
    internal sealed class PathCursor
    {
        public void Load( string path )
        {
            // Replaces any earlier segments and rewinds to the first one.
            segments = Split( path );
            position = 0;
        }

        public string Next()
        {
            if ( segments == null || !HasNext() )
            {
                return null;
            }
            return segments[ position++ ];
        }

        public bool HasNext()
        {
            return segments != null && position < segments.Count;
        }

        /// <summary>
        /// Decides whether a path uses dotted or bracketed syntax: a leading '$' means yes, a
        /// leading '/' means no, a quoted bracket pair means yes, and otherwise a dot after the
        /// first character must be followed by something other than '.' or '/'. So "a.b" and
        /// "a['b']" are true, while "/a", ".a", "a..b" and "a./x" are false.
        /// </summary>
        public static bool IsStructuredPath( string path )
        {
            if ( StringHelper2.Ha( path ) )
            {
                return false;
            }
            if ( path[ 0 ] == '$' )
            {
                return true;
            }
            if ( path[ 0 ] == '/' )
            {
                return false;
            }
            if ( path.IndexOf( "['", StringComparison.Ordinal ) >= 0 && path.IndexOf( "']", StringComparison.Ordinal ) > 0 )
            {
                return true;
            }
            int dot = path.IndexOf( '.' );
            return dot > 0 && path.Length > dot + 1 && path[ dot + 1 ] != '.' && path[ dot + 1 ] != '/';
        }

        /// <summary>
        /// Scans the characters once, tracking where the pending segment starts and the previous
        /// character; the starting value '0' matches none of the characters it is compared with.
        /// </summary>
        private static List<string> Split( string path )
        {
            List<string> result = new List<string>();
            int start = 0;
            int length = path.Length;
            char previous = '0';
            if ( length <= 0 )
            {
                return result;
            }
            for ( int index = 0; index < length; index++ )
            {
                char current = path[ index ];
                switch ( current )
                {
                    // A dot ends the pending segment, and a second dot in a row emits the literal
                    // "..", so "a..b" yields the part before, "..", and the part from position 3;
                    // leading or repeated dots add no empty segment.
                    case '.':
                        if ( previous == '.' )
                        {
                            result.Add( ".." );
                        }
                        else if ( index - start > 0 )
                        {
                            result.Add( StringHelper2.Cg( path, start, index ) );
                        }
                        start = index + 1;
                        break;
                    // Unlike a dot, start stays on the '[' itself, so the bracket belongs to the
                    // next segment.
                    case '[':
                        if ( index - start > 0 )
                        {
                            result.Add( StringHelper2.Cg( path, start, index ) );
                        }
                        start = index;
                        break;
                    // For a quoted key like ['x'], start sits on '[' and index on ']', so start +
                    // 2 is just past the opening quote and index - 1 is the closing quote; an
                    // unquoted index like [0] is passed from start through index, brackets
                    // included.
                    case ']':
                        if ( previous == '\'' )
                        {
                            result.Add( StringHelper2.Cg( path, start + 2, index - 1 ) );
                        }
                        else
                        {
                            result.Add( StringHelper2.Cg( path, start, index + 1 ) );
                        }
                        start = index + 1;
                        break;
                    // Jumps index to the next quote so '.', '[' and ']' inside quotes are not
                    // treated as separators; previous still becomes the opening quote, which is
                    // why the following ']' takes the quoted branch. With no closing quote the
                    // scan simply continues.
                    case '\'':
                        for ( int quote = index + 1; quote < length; quote++ )
                        {
                            if ( path[ quote ] == '\'' )
                            {
                                index = quote;
                                break;
                            }
                        }
                        break;
                }
                previous = current;
            }
            // Whatever follows the last separator becomes the final segment.
            if ( start < length )
            {
                result.Add( StringHelper2.Gb( path, start ) );
            }
            return result;
        }

        private List<string> segments = null;
        private int position = 0;
    }

    /// <summary>
    /// One binary credential record; ReadFrom fills the fields in the order they occur in the
    /// stream, so its reads must not be reordered.
    /// </summary>
    internal sealed class CredentialEntry
    {
        public int recordLength;
        public int componentCount;
        public int nameType;
        public int flags;
        public int keyType;
        public int extraFlags;
        public int keyVersion;
        public TextBuilder2 realm = new TextBuilder2();
        public StringList3 componentNames = new StringList3();
        public ByteBuffer3 keyData = new ByteBuffer3();
        public CredentialEntry()
        {
            recordLength = 0;
            this.componentCount = 0;
            nameType = 0;
            flags = 0;
            keyType = 0;
            extraFlags = 0;
            keyVersion = 0;
        }

        public void ReadFrom( int format, BitBuffer reader )
        {
            recordLength = reader.V();
            // Taken after recordLength is read, so the final check measures only the body that the
            // length covers.
            int startPosition = reader.c();
            this.componentCount = reader.E();
            // Each string is read as a count from reader.E() followed by reader.CO() of that
            // count.
            this.realm.S( reader.CO( reader.E() ) );
            for ( int index = 0; index < this.componentCount; index++ )
            {
                this.componentNames.F( StringHelper2.Uz( reader.CO( reader.E() ) ) );
            }
            // Format 1 records have no nameType field, so it stays 0 for them.
            if ( format != 1 )
            {
                nameType = reader.V();
            }
            flags = reader.V();
            keyType = reader.O();
            keyVersion = reader.E();
            int keyLength = reader.E();
            this.keyData.l( reader.CO( keyLength ), keyLength );
            // The optional trailing extraFlags value is read only when at least four units of the
            // record remain after the fixed fields; TryResolve prefers it over keyType when it is
            // positive.
            if ( recordLength - reader.c() + startPosition >= 4 )
            {
                extraFlags = reader.V();
            }
        }
    }

    /// <summary>
    /// Holds raw data in dataBuffer, the entries parsed from it, and the key, realm and name of the
    /// entry last picked by TryResolve.
    /// </summary>
    internal sealed class CredentialCache
    {
        public int fileVersion;

        public int entryFormat;

        /// <summary>
        /// Entries are appended, so calling this twice without Reset duplicates them.
        /// </summary>
        public void LoadEntries()
        {
            byte[] data = KeyFormatter.kA( dataBuffer.b() );
            BitBuffer reader = new BitBuffer( data );
            // The two header values come before the entry loop, and entryFormat decides in each
            // ReadFrom whether nameType is present.
            fileVersion = reader.O();
            entryFormat = reader.O();
            while ( reader.F() > 0 )
            {
                CredentialEntry entry = new CredentialEntry();
                entry.ReadFrom( entryFormat, reader );
                entries.Add( entry );
            }
        }

        public bool TryResolve( int keyVersion, string realmName, int keyType )
        {
            if ( dataBuffer.S() <= 0 )
            {
                return false;
            }
            ObjectList2 matches = new ObjectList2();
            for ( int index = 0; index < entries.Count; index++ )
            {
                CredentialEntry entry = ( CredentialEntry )entries[ index ];
                if ( keyVersion == entry.keyVersion )
                {
                    matches.Add( index );
                }
            }
            // Each narrowing pass walks backward so RemoveAt does not shift indexes still to be
            // visited, and it stops once one candidate remains, so a pass never empties the list
            // and a lone leftover is kept even if it differs. Example: version matches at entries
            // 1, 4 and 6 with only entry 4 in the realm: 6 is removed, 4 kept, 1 removed, leaving
            // 4.
            if ( matches.Count > 1 && !StringHelper2.Ha( realmName ) )
            {
                for ( int index = matches.Count - 1; index >= 0 && matches.Count > 1; index-- )
                {
                    CredentialEntry entry = ( CredentialEntry )entries.t( ( int )matches[ index ] );
                    if ( !entry.realm.yU( realmName ) )
                    {
                        matches.RemoveAt( index );
                    }
                }
            }
            // A keyType of zero or less skips this pass. An entry's type is its extraFlags when
            // positive, otherwise keyType, and an entry with no positive type is dropped like a
            // mismatch.
            if ( matches.Count > 1 && keyType > 0 )
            {
                for ( int index = matches.Count - 1; index >= 0 && matches.Count > 1; index-- )
                {
                    CredentialEntry entry = ( CredentialEntry )entries.t( ( int )matches[ index ] );
                    int entryKeyType = entry.extraFlags > 0 ? entry.extraFlags : entry.keyType;
                    if ( entryKeyType <= 0 || entryKeyType != keyType )
                    {
                        matches.RemoveAt( index );
                    }
                }
            }
            // Empty only when no entry had the requested keyVersion, since the narrowing passes
            // keep at least one candidate.
            if ( matches.Count <= 0 )
            {
                return false;
            }
            // When several candidates survive, the earliest in the list wins.
            CredentialEntry selected = ( CredentialEntry )entries.t( ( int )matches[ 0 ] );
            keyBuffer.t( selected.keyData.c(), selected.keyData.J() );
            realmBuffer.ym( selected.realm );
            nameBuffer.c();
            // nameBuffer receives the components with "/" between each pair, so components "a" and
            // "b" arrive as "a", "/", "b".
            for ( int index = 0; index < selected.componentCount; index++ )
            {
                if ( index != 0 )
                {
                    nameBuffer.R( "/" );
                }
                nameBuffer.R( selected.componentNames.c( index ) );
            }
            return true;
        }

        /// <summary>
        /// Returns the cache to its constructed state so LoadEntries can run on fresh data.
        /// </summary>
        public void Reset()
        {
            fileVersion = 0;
            entryFormat = 0;
            entries.Clear();
            dataBuffer.c();
            keyBuffer.c();
            realmBuffer.c();
            nameBuffer.c();
        }

        public ObjectList2 entries = new ObjectList2();
        public TextBuilder2 dataBuffer = new TextBuilder2();
        public TextBuilder2 keyBuffer = new TextBuilder2();
        public TextBuilder2 realmBuffer = new TextBuilder2();
        public TextBuilder2 nameBuffer = new TextBuilder2();
    }

    internal sealed class AddressHolder
    {
        public ObjectList2 addresses = new ObjectList2();
    }

    internal sealed class KeyBlock2
    {
        public int keyType;
        public byte[] keyBytes;
        public byte[] salt;
    }

    /// <summary>
    /// Clone is shallow: the copy shares the lists, byte arrays and principal objects with the
    /// original, so changing their contents affects both.
    /// </summary>
    internal sealed class TicketState : Asn1Base
    {
        public override object Clone()
        {
            return this.MemberwiseClone();
        }

        public long authTime = 0L;
        public long startTime = 0L;
        public long endTime = 0L;
        public long renewTill = 0L;
        public ObjectList2 transited = new ObjectList2();
        public ObjectList2 authorization = new ObjectList2();
        public bool renewable = false;
        public int flags = 0;
        public byte[] ticketBytes = Argon2Constants.E;
        public byte[] encryptedPart = Argon2Constants.E;
        public PrincipalName clientPrincipal = new PrincipalName();
        public PrincipalName serverPrincipal = new PrincipalName();
        public NumberedBlock sessionKey = new NumberedBlock();
    }

    internal sealed class PrincipalName
    {
        public int nameType = -1;
        public string realm = "";
        public string[] nameComponents = new string[0];
    }

    internal sealed class TicketSet
    {
        public PrincipalName principal = new PrincipalName();
        public List<TicketState> tickets = new List<TicketState>();
    }

    internal sealed class RealmConfig
    {
        public string realmName = "";
        public string defaultDomain = "";
        public string adminServer = "";
        public List<string> kdcs = new List<string>();
    }

    internal sealed class CapathEntry
    {
        public string clientRealm = "";
        public List<string> sourceRealms = new List<string>();
        public List<string> targetRealms = new List<string>();
    }

    /// <summary>
    /// Parses a krb5.conf-style text file: libdefaults settings, per-realm blocks, domain-to-realm
    /// pairs and nested capaths blocks, each found by scanning the cleaned lines for its section
    /// header.
    /// </summary>
    internal sealed class Krb5Config2
    {

        public void Load( string path )
        {
            // State is cleared before the path check, so even the early return below leaves
            // nothing from an earlier load.
            ResetState();
            configPath = path;
            if ( StringHelper2.Ha( path ) )
            {
                return;
            }

            List<string> lines = ReadLines( path );
            List<string> defaults = this.GetSection( lines, "libdefaults" );
            for ( int index = 0; index < defaults.Count; index++ )
            {
                string[] pair = this.SplitKeyValue( defaults[ index ] );
                if ( StringHelper2.GM( pair[ 0 ], "default_realm" ) )
                {
                    this.defaultRealm = pair[ 1 ];
                }
                else if ( StringHelper2.GM( pair[ 0 ], "dns_lookup_kdc" ) )
                {
                    // Only the exact lowercase "true" enables it; any other text, including
                    // "TRUE", sets it false.
                    dnsLookupKdc = pair[ 1 ].Equals( "true" );
                }
            }

            List<string> realmLines = this.GetSection( lines, "realms" );
            RealmConfig realm = null;
            for ( int index = 0; index < realmLines.Count; index++ )
            {
                string line = realmLines[ index ];
                // A realm block opens on a line whose value is "{" and closes on a lone "}"; key
                // lines in between apply to the open realm, and each kdc line adds another server
                // in file order.
                if ( line.Equals( "}" ) )
                {
                    realm = null;
                }
                else
                {
                    string[] pair = this.SplitKeyValue( line );
                    if ( StringHelper2.GM( pair[ 1 ], "{" ) )
                    {
                        realm = new RealmConfig();
                        realm.realmName = pair[ 0 ];
                        realms.Add( realm );
                    }
                    else if ( StringHelper2.GM( pair[ 0 ], "default_domain" ) )
                    {
                        realm.defaultDomain = pair[ 1 ];
                    }
                    else if ( StringHelper2.GM( pair[ 0 ], "kdc" ) )
                    {
                        realm.kdcs.Add( pair[ 1 ] );
                    }
                    else if ( StringHelper2.GM( pair[ 0 ], "admin_server" ) )
                    {
                        realm.adminServer = pair[ 1 ];
                    }
                }
            }

            List<string> domainLines = this.GetSection( lines, "domain_realm" );
            for ( int index = 0; index < domainLines.Count; index++ )
            {
                string[] pair = this.SplitKeyValue( domainLines[ index ] );
                // Pairs are stored flat: each even position holds a left side and the following
                // odd position its right side, so "a = B" adds "a" then "B".
                domainRealmPairs.Add( pair[ 0 ] );
                domainRealmPairs.Add( pair[ 1 ] );
            }

            List<string> capathLines = this.GetSection( lines, "capaths" );
            CapathEntry capath = null;
            for ( int index = 0; index < capathLines.Count; index++ )
            {
                string line = capathLines[ index ];
                if ( line.Equals( "}" ) )
                {
                    capath = null;
                }
                else
                {
                    // Inside a capaths block each "X = Y" line adds X and Y at the same index of
                    // sourceRealms and targetRealms, keeping the two lists parallel.
                    string[] pair = this.SplitKeyValue( line );
                    if ( StringHelper2.GM( pair[ 1 ], "{" ) )
                    {
                        capath = new CapathEntry();
                        capath.clientRealm = pair[ 0 ];
                        capaths.Add( capath );
                    }
                    else
                    {
                        capath.sourceRealms.Add( pair[ 0 ] );
                        capath.targetRealms.Add( pair[ 1 ] );
                    }
                }
            }
        }

        /// <summary>
        /// Returns the stored list itself, so changes by the caller alter the configuration; the
        /// first realm with a matching name wins, and an unknown realm gets a new empty list.
        /// </summary>
        public List<string> GetKdcs( string realmName )
        {
            for ( int index = 0; index < realms.Count; index++ )
            {
                if ( StringHelper2.GM( realmName, realms[ index ].realmName ) )
                {
                    return realms[ index ].kdcs;
                }
            }
            return new List<string>();
        }

        /// <summary>
        /// Returns "" when no realm matches or the realm had no admin_server line.
        /// </summary>
        public string GetAdminServer( string realmName )
        {
            for ( int index = 0; index < realms.Count; index++ )
            {
                if ( StringHelper2.GM( realmName, realms[ index ].realmName ) )
                {
                    return realms[ index ].adminServer;
                }
            }
            return "";
        }

        public void ResetState()
        {
            configPath = "";
            this.defaultRealm = "";
            realms.Clear();
            domainRealmPairs.Clear();
            capaths.Clear();
        }

        /// <summary>
        /// Any failure while reading is rethrown as a PgpException wrapping the original. Line
        /// endings are unified to "\n" before splitting, and each line is trimmed; lines starting
        /// with ';' or '#' and blank lines are dropped, so later parsing never sees whole-line
        /// comments.
        /// </summary>
        private List<string> ReadLines( string path )
        {
            byte[] data = null;
            try
            {
                data = KeyFormatter.kA( path );
            }
            catch ( Exception ex )
            {
                throw new PgpException( ex );
            }
            string text = StringHelper2.aH( data ).Replace( "\r\n", "\n" ).Replace( "\r", "\n" );
            string[] rawLines = StringHelper2.I( text, "\n", true, false );
            List<string> lines = new List<string>();
            for ( int index = 0; index < rawLines.Length; index++ )
            {
                string line = rawLines[ index ].Trim();
                if ( !line.StartsWith( ";", StringComparison.Ordinal ) && !line.StartsWith( "#", StringComparison.Ordinal ) && line.Length != 0 )
                {
                    lines.Add( line );
                }
            }
            return lines;
        }

        /// <summary>
        /// Collects the lines after the first header equal to "[section]" up to the next line
        /// starting with "["; the header must match exactly, so "[ realms ]" is not found, and a
        /// missing section gives an empty list.
        /// </summary>
        private List<string> GetSection( List<string> lines, string section )
        {
            List<string> sectionLines = new List<string>();
            bool inSection = false;
            for ( int index = 0; index < lines.Count; index++ )
            {
                string line = lines[ index ];
                if ( line.StartsWith( "[", StringComparison.Ordinal ) )
                {
                    if ( inSection )
                    {
                        break;
                    }
                    inSection = line.Equals( "[" + section + "]" );
                    if ( inSection )
                    {
                        continue;
                    }
                }
                if ( inSection )
                {
                    sectionLines.Add( line );
                }
            }
            return sectionLines;
        }

        /// <summary>
        /// Splits at the first '=', passing each side with space and tab to StringHelper2.Ge; the
        /// value is then cut at its first '#' or ';' to drop an inline comment. A line with no '='
        /// throws PgpException 202, which is why "}" lines are handled before this is called.
        /// </summary>
        private string[] SplitKeyValue( string line )
        {
            char[] trimChars = new char[] {
                ' ',
                '\t'
            };
            int separator = line.IndexOf( "=", StringComparison.Ordinal );
            if ( separator < 0 )
            {
                throw new PgpException( 202, "Invalid Krb5 config file: " + line );
            }

            string[] pair = new string[] {
                StringHelper2.Ge( StringHelper2.Cg( line, 0, separator ), trimChars ),
                StringHelper2.Ge( StringHelper2.Gb( line, separator + 1 ), trimChars )
            };
            for ( int index = 0; index < pair[ 1 ].Length; index++ )
            {
                if ( pair[ 1 ][ index ] == '#' || pair[ 1 ][ index ] == ';' )
                {
                    pair[ 1 ] = StringHelper2.Ge( StringHelper2.Cg( pair[ 1 ], 0, index ), trimChars );
                    break;
                }
            }
            return pair;
        }

        public bool dnsLookupKdc = false;
        public string configPath = "";
        public string defaultRealm = "";
        public List<RealmConfig> realms = new List<RealmConfig>();
        public List<string> domainRealmPairs = new List<string>();
        public List<CapathEntry> capaths = new List<CapathEntry>();
    }

    internal sealed class ValueSet
    {
        public int count = 0;
        public string[] values = new string[0];
    }

    internal sealed class KerberosTicket
    {
        public string clientRealm = "";
        public ValueSet clientAddresses = new ValueSet();
        public byte[] ticketData = new byte[ 0 ];
        public int keyVersion = -1;
        public byte[] sessionKeyData = new byte[ 0 ];
        public string serviceName = "";
        public ValueSet serviceAddresses = new ValueSet();
        public byte[] checksumData = null;
        public string clientPrincipal = "";
        public string servicePrincipal = "";
        public string issuer = "";
        public string serviceRealm = "";
        public byte[] encryptedTicket = null;
        public byte[] authenticator = null;
    }

    internal sealed class ServiceRequest
    {
        public string service = "";
        public ValueSet options = new ValueSet();
        public byte[] requestBytes = CryptoSettings.a;
        public long lifetime = 0L;
        public string realm = "";
        public int nonceValue = 0;
        public byte[] nonce = CryptoSettings.a;
        public long startTime = 0L;
        public byte[] padata = CryptoSettings.a;
    }

    /// <summary>
    /// Keys and values are parallel lists searched linearly; with duplicate keys the first wins,
    /// and a missing key gives null.
    /// </summary>
    internal sealed class IntByteMap
    {
        public byte[] Lookup( int key )
        {
            for ( int index = 0; index < this.keys.Count; index++ )
            {
                if ( this.keys[ index ] == key )
                {
                    return values[ index ];
                }
            }
            return null;
        }

        public List<int> keys = new List<int>();
        public List<byte[]> values = new List<byte[]>();
    }

    internal sealed class PendingPacket
    {
        public int sequence = -1;
        public int ackSequence = -1;
        public TextBuilder2 payload = new TextBuilder2();
        public byte[] headerBytes = CryptoSettings.a;
        public PendingPacket()
        {
        }

        public PendingPacket( int sequence, byte[] data )
        {
            this.sequence = sequence;
            payload.S( data );
        }
    }

    internal sealed class NumberedBlock
    {
        public int blockNumber = -1;
        public byte[] blockData = CryptoSettings.a;
        public NumberedBlock()
        {
        }

        public NumberedBlock( int blockNumber, byte[] blockData )
        {
            this.blockNumber = blockNumber;
            this.blockData = blockData;
        }
    }

    internal sealed class BlockHolder
    {
        public NumberedBlock block = null;
    }

    internal class StreamContext
    {
        public int channelId = -1;
        public int channelLimit = -1;
        public TextBuilder2 outgoingBuffer = null;
        public CryptoEngine cipher = null;
        public TextBuilder2 incomingBuffer = new TextBuilder2();
        public StreamContext( int channelId, int channelLimit, TextBuilder2 outgoingBuffer )
        {
            this.channelId = channelId;
            this.channelLimit = channelLimit;
            this.outgoingBuffer = outgoingBuffer;
        }
    }

    internal sealed class ExtendedStreamContext : StreamContext
    {
        public CryptoEngine pendingCipher = null;
        public TextBuilder2 pendingData = new TextBuilder2();
        public TextBuilder2 pendingOutput = new TextBuilder2();
        public int pendingCount = 0;
        public ExtendedStreamContext( int channelId, int channelLimit, TextBuilder2 outgoingBuffer ) : base( channelId, channelLimit, outgoingBuffer ) { }
    }

    /// <summary>
    /// Sends length-prefixed frames to the host and port the session names, reconnecting when they
    /// change, and reassembles incoming frames per peer before handing them to the session.
    /// </summary>
    internal sealed class SecureChannel : SecureTcpClient
    {
        public SecureChannel ( object owner, object context, ISessionContext session ) : base( null, context )
        {
            this.session = session;
            if ( owner is ITagWriter )
            {
                tagWriter = ( ITagWriter )owner;
            }
        }

        private ISessionContext session = null;
        private ITagWriter tagWriter = null;
        private Hashtable buffers = new Hashtable();
        private bool active = false;
        private ByteBuffer2 pendingSend = new ByteBuffer2();

        public bool GetLogSslPackets()
        {
            return active;
        }

        /// <summary>
        /// Turning on an already active channel throws error 104. Any change discards the per-peer
        /// receive buffers, and turning it off also drops the connection.
        /// </summary>
        public void SetTransportOption( bool value )
        {
            if ( this.GetLogSslPackets() && value )
            {
                throw new PgpException( 104, "Control is already Active." );
            }

            active = value;
            this.buffers = new Hashtable();
            if ( !value )
            {
                ChangeConnectionState( false );
            }
        }

        public void WriteFrame( byte[] frame, int length )
        {
            if ( frame == null || length == 0 )
            {
                return;
            }

            // The length header goes in front of the frame and length grows by 4 to cover it, so a
            // 10-byte frame goes out as 14 bytes.
            byte[] header = StringHelper2.HQ( length );
            frame = StringHelper2.Gr( header, frame );
            length += 4;
            string host = this.session.MJ();
            int port = this.session.MH();
            WaitWithTimeout( 0 );
            if ( IsConnected() )
            {
                // An open connection to a different host or port is closed and reopened to the
                // session's current target; one to the same target is reused.
                if ( !( this.GetRemoteHost().Equals( host ) && this.GetRemotePort() == port ) )
                {
                    ChangeConnectionState( false );
                    SetRemoteHost( host );
                    SetRemotePort( port );
                    OpenConnection();
                }
            }
            else
            {
                // A fresh connection also takes its local host and port from the session.
                this.SetLocalHost( this.session.MU() );
                SetLocalPort( this.session.MY() );
                SetRemoteHost( host );
                SetRemotePort( port );
                OpenConnection();
            }

            // If the connection is not up yet, the framed bytes wait in pendingSend until
            // NotifyReadComplete sends them.
            if ( IsConnected() )
            {
                SendAll( frame, 0, length );
            }
            else
            {
                pendingSend.b( frame, 0, length );
            }
        }

        /// <summary>
        /// Uses a timeout of 60 while changing state, then restores the session's own timeout from
        /// session.ay().
        /// </summary>
        private void ChangeConnectionState( bool connected )
        {
            SetTimeout( 60 );
            SetConnectionState( connected );
            SetTimeout( this.session.ay() );
        }

        private void OpenConnection()
        {
            this.SetConnectTimeout( 0 );
            SetTimeout( 0 );
            SetConnectionState( true );
        }

        /// <summary>
        /// Received data is buffered per "host:port" key so data from different peers does not mix.
        /// The first four buffered bytes give frameLength; once buffer.O() reaches frameLength plus
        /// those four header bytes, buffer.vY(4) goes to session.ur and that span is passed to
        /// buffer.N.
        /// </summary>
        private void AccumulateData( byte[] data, string host, int port )
        {
            string key = string.Concat( host, ":", port );
            ByteBuffer2 buffer = null;
            if ( !this.buffers.ContainsKey( key ) )
            {
                buffer = new ByteBuffer2();
                DictionaryHelper.D( this.buffers, key, buffer );
            }
            else
            {
                buffer = ( ByteBuffer2 )DictionaryHelper.Y( this.buffers, key );
            }

            buffer.q( data );
            int frameLength = StringHelper2.A( buffer.b(), 0, 4 );
            if ( buffer.O() >= frameLength + 4 )
            {
                this.session.ur( buffer.vY( 4 ), host, port );
                buffer.N( 0, frameLength + 4 );
            }
        }

        /// <summary>
        /// Code 0 restores the session timeout; other codes change nothing here.
        /// </summary>
        public override void NotifyConnectionClosed( int code, string description )
        {
            if ( code == 0 )
            {
                SetTimeout( this.session.ay() );
            }
        }

        public override void NotifyDataReceived( byte[] data, bool endOfData )
        {
            this.AccumulateData( data, this.GetRemoteHost(), this.GetRemotePort() );
        }

        public override void NotifyError( int code, string description )
        {
            this.tagWriter.WriteTagCode( code, description );
        }

        /// <summary>
        /// Flushes frames that WriteFrame queued while disconnected, then calls pendingSend.l() on
        /// the queue.
        /// </summary>
        public override void NotifyReadComplete()
        {
            if ( pendingSend != null && pendingSend.O() > 0 )
            {
                this.SendIfNotEmpty( pendingSend.b() );
                pendingSend.l();
            }
        }

    }
}
