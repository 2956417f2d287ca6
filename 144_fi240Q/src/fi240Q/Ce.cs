using System;
namespace fi240Q
{
    internal sealed class Ce
    {
        /// <summary>
        /// Returns the first cache file holding a ticket for the principal and realm, then any
        /// ticket for the realm. Returns null if there is none. A path to an existing plain file is
        /// returned unchecked.
        /// </summary>
        public static string B(string cachePath, string realm, string principal)
        {
            if (cachePath.bb("DIR::", true))
            {
                // "DIR::" is checked before "DIR:" so the longer prefix is stripped whole.
                cachePath = hdP.h(cachePath, 5);
            }
            else if (cachePath.bb("DIR:", true))
            {
                cachePath = hdP.h(cachePath, 4);
            }
            if (!cachePath.ty() && cachePath.s())
            {
                return cachePath;
            }
            string[] files = cachePath.oK("*");
            string match = null;
            if (!principal.oI())
            {
                foreach (var file in files)
                {
                    if (HasPrincipalTicket(realm, file, principal))
                    {
                        match = file;
                        break;
                    }
                }
            }
            if (match == null)
            {
                foreach (var file in files)
                {
                    if (HasRealmTicket(realm, file))
                    {
                        match = file;
                        break;
                    }
                }
            }
            return match;
        }
        /// <summary>
        /// Scans a credentials cache for a server principal in the realm, ignoring case. A bad
        /// header read yields false.
        /// </summary>
        private static bool HasRealmTicket(string realm, string file)
        {
            hFP source = new hde(file);
            hAh reader = new hAh(source.L());
            int version;
            int headerLength;
            try
            {
                version = reader.HS();
                headerLength = reader.HS();
            }
            catch (Exception)
            {
                return false;
            }
            // Only cache version 1284 is parsed. Any other value means no match.
            if (version == 1284 && headerLength >= 0)
            {
                while (headerLength > 0)
                {
                    reader.HS();
                    int fieldLength = reader.HS();
                    reader.GH(fieldLength);
                    // Each header tag costs 4 bytes (tag plus length) plus its data. For example,
                    // one tag of 8 bytes uses 12.
                    headerLength = headerLength - (4 + fieldLength);
                }
                // Skips the default principal at the head of the cache.
                Cs.D(reader);
                while (reader.HP())
                {
                    Cs.D(reader);
                    Cs server = Cs.D(reader);
                    if (server.k.on(realm))
                    {
                        return true;
                    }
                    // The skip order must follow the credential layout exactly, or the next record
                    // is read misaligned.
                    SkipKeyBlock(reader);
                    SkipTimes(reader);
                    SkipSessionKeyFlag(reader);
                    SkipTicketFlags(reader);
                    SkipAddresses(reader);
                    SkipAuthData(reader);
                    SkipData(reader);
                    SkipData(reader);
                }
            }
            return false;
        }
        private static bool HasPrincipalTicket(string realm, string file, string principal)
        {
            hFP source = new hde(file);
            hAh reader = new hAh(source.L());
            // Compares only the name part, without the realm. Components are joined with '/'.
            if (!principal.oI() && principal.IndexOf('@') > 0)
            {
                principal = hdP.h(principal, 0, principal.IndexOf('@'));
            }
            int version;
            int headerLength;
            try
            {
                version = reader.HS();
                headerLength = reader.HS();
            }
            catch (Exception)
            {
                return false;
            }
            if (version == 1284 && headerLength >= 0)
            {
                while (headerLength > 0)
                {
                    reader.HS();
                    int fieldLength = reader.HS();
                    reader.GH(fieldLength);
                    headerLength = headerLength - (4 + fieldLength);
                }
                Cs.D(reader);
                while (reader.HP())
                {
                    Cs client = Cs.D(reader);
                    Cs server = Cs.D(reader);
                    if (!principal.oI())
                    {
                        hdR clientName = new hdR();
                        for (int index = 0; index < client.e.Length; index++)
                        {
                            clientName.GM(client.e[index]);
                            if (index != client.e.Length - 1)
                            {
                                clientName.GM('/');
                            }
                        }
                        if (clientName.ToString().on(principal) && server.k.on(realm))
                        {
                            return true;
                        }
                    }
                    SkipKeyBlock(reader);
                    SkipTimes(reader);
                    SkipSessionKeyFlag(reader);
                    SkipTicketFlags(reader);
                    SkipAddresses(reader);
                    SkipAuthData(reader);
                    SkipData(reader);
                    SkipData(reader);
                }
            }
            return false;
        }
        /// <summary>
        /// Skips the key type and the 2-byte field that follows it, then the length-prefixed key.
        /// </summary>
        private static void SkipKeyBlock(hAh reader)
        {
            reader.Ga(2);
            reader.Ga(2);
            int keyLength = reader.HS();
            reader.Ga(keyLength);
        }
        private static void SkipTimes(hAh reader)
        {
            reader.Ga(16);
        }
        private static void SkipSessionKeyFlag(hAh reader)
        {
            reader.Ga(1);
        }
        private static void SkipTicketFlags(hAh reader)
        {
            reader.Ga(4);
        }
        private static void SkipAddresses(hAh reader)
        {
            int count = reader.HO();
            for (int index = 0; index < count; index++)
            {
                SkipAddress(reader);
            }
        }
        private static void SkipAddress(hAh reader)
        {
            reader.HS();
            SkipData(reader);
        }
        private static void SkipAuthData(hAh reader)
        {
            int count = reader.HO();
            for (int index = 0; index < count; index++)
            {
                SkipAuthDataEntry(reader);
            }
        }
        private static void SkipAuthDataEntry(hAh reader)
        {
            reader.HS();
            SkipData(reader);
        }
        public static string e(hAh reader)
        {
            int length = reader.HO();
            byte[] data = reader.GH(length);
            return data.ng();
        }
        private static void SkipData(hAh reader)
        {
            int length = reader.HO();
            reader.Ga(length);
        }
    }
}
