/*
 * Keeps a list of lNl entries, one per connection key, and supplies each key's lmK, deciding which
 * member host and port it uses. G registers an entry built by lNl.L, w returns the stored lmK or
 * asks p for one, p resolves a member and replaces the stored lmK when the member changes, and L
 * unregisters. ResolveMember tries members in list order with temporary lmK objects and reads
 * member rows from the first usable one. SelectMember and FindMember then turn those rows and a
 * read preference into a HostAndPort, and the stored lmK sits in the entry's p field.
 */
using System;

namespace dgp220H {
    /*
     * Manager the MongoDB Connection, and the MongoDB Connections would
     * contains one MongoDB Connection.
     */
    internal sealed class lNe {
        /// <summary>
        /// A maintenance structure containing all connections held by this
        /// connection manager.
        /// </summary>
        private readonly Xma<lNl> connections =
            new Xma<lNl>();

        /// <summary>
        /// Holds the exception from the latest candidate that threw in ResolveMember. It is cleared
        /// when ResolveMember starts and, when isSrv is set, again once a candidate's v() succeeds,
        /// so for those entries it stays set only if every candidate threw.
        /// </summary>
        private Exception lastError = null;

        /// <summary>
        /// Registers key once; a later call with the same key keeps the existing entry and ignores
        /// the new provider.
        /// </summary>
        public void G(string key, ba provider) {
            lNl entry = this.Q(key);
            if (null != entry) {
                return;
            }

            this.connections.Add(lNl.L(key, provider));
        }

        /// <summary>
        /// Returns the stored lmK when the entry has one, throwing if its Hs() is false. Without
        /// one it delegates to p with the read preference parsed from the settings' V. The key must
        /// already be registered through G, since the entry is used directly.
        /// </summary>
        public lmK w(string key) {
            lNl entry = this.Q(key);
            lmK connection;
            if (entry.p != null) {
                if(!entry.p.Hs()) {
                    throw new System.Exception("The connection is not open.");
                }

                connection = entry.p;
            }
            else {
                connection = this.p(key, ParseReadPreference(entry.w.V));
            }

            return connection;
        }

        /// <summary>
        /// Resolves the member for readPreference first. The stored lmK is kept when yh.oC holds
        /// for its host and its port matches exactly, with v() called on it if Hs() is false;
        /// otherwise it gets G(), is dropped, and a new lmK is built.
        /// </summary>
        public lmK p(string key, lNy readPreference) {
            lNl entry = this.Q(key);
            HostAndPort member = this.ResolveMember(entry, readPreference);

            if (entry.p != null) {
                bool changed = false;
                if (!yh.oC(entry.p.j().h, member.V) ||
                    (entry.p.j().f != member.T)) {
                    changed = true;
                }

                if (changed) {
                    entry.p.G();
                    entry.p = null;
                }
                else {
                    if (!entry.p.Hs()) {
                        entry.p.v();
                    }

                    return entry.p;
                }
            }

            // For SRV addresses, a probe failure of every member aborts here instead of connecting
            // anyway.
            if (yh.o(entry.w.h, lNj.E, true) && (null != lastError)) {
                throw lastError;
            }

            // The settings from entry.w get the chosen host and port before the new lmK is built
            // from them.
            lNO memberSettings = entry.w;
            memberSettings.h = member.V;
            memberSettings.f = member.T;

            lmK connection = new lmK(entry.U(), entry.x, memberSettings, key);
            // v() runs before the lmK is stored, so if it throws, entry.p stays null and the next
            // w or p call resolves a member again.
            connection.v();

            entry.p = connection;

            return entry.p;
        }

        /// <summary>
        /// Unregisters key: removes the entry, clears its member list and calls G() on any stored
        /// lmK. An unknown key is ignored.
        /// </summary>
        public void L(string key) {
            lNl entry = this.Q(key);
            if (null == entry) {
                return;
            }

            this.connections.Remove(entry);

            entry.l.Clear();

            if (null != entry.p) {
                entry.p.G();
            }
        }

        /// <summary>
        /// Linear scan that returns the first entry whose A passes yh.oC against key, or null. The
        /// iterator is disposed in finally, also on the early return.
        /// </summary>
        public lNl Q(string key) {
            aPO<lNl> iterator = this.connections.n();
            try {
                while (iterator.MoveNext()) {
                    lNl entry = iterator.get_Current();
                    if (yh.oC(entry.A, key)) {
                        return entry;
                    }
                }
            }
            finally {
                if (null != iterator) {
                    ((IDisposable)iterator).Dispose();
                }
            }

            return null;
        }

        /// <summary>
        /// With exactly one member, it returns that member without creating any lmK. Otherwise
        /// candidates that throw get G() in the catch, and the candidate that succeeded gets G()
        /// before a normal return.
        /// </summary>
        private HostAndPort ResolveMember(lNl entry, lNy readPreference) {
            lastError = null;
            if (1 == entry.l.bc()) {
                return new HostAndPort(entry.l.Ay(0).e.h, entry.l.Ay(0).e.f);
            }

            HostAndPort selected = null;

            lNO fallback;

            lhj reader = null;
            lmK connection = null;

            int index = 0;

            // isSrv is what yh.o returns for the "server" value and lNj.E. When it is set, the
            // first candidate whose v() succeeds is chosen and no status query runs.
            bool isSrv = yh.o(entry.U().si("server"), lNj.E, true);
            for (index = 0; index < entry.l.bc(); index++) {
                lNa member = entry.l.Ay(index);

                lmK candidate = new lmK(entry.U(), entry.x,
                    member.e, entry.A);

                connection = candidate;

                try {
                    candidate.v();
                    if (isSrv) {
                        lastError = null;
                        break;
                    }

                    candidate.L(lND.djz);

                    lhw options = new lhw(lND.djz,
                        lND.E, true);
                    options.L = -1;
                    if (-1 < member.e.q.v(lbe.M)) {
                        options.e = lND.f(lND.djz);
                    }
                    else {
                        options.e = lND.f(null);
                    }

                    // Member rows come from [$cmd.members] joined to [$cmd]; the loop after the
                    // probe reads columns 0, 1 and 2 as id, name and state.
                    XgT statusQuery = XgT.w(
                    "SELECT m._id, m.name, m.stateStr " +
                    "FROM [$cmd.members] AS m " +
                    "JOIN [$cmd] AS b ON m.P_id = b._id");

                    lgw select = lgw.T(statusQuery.I());
                    lgj tableRef = lgj.T(statusQuery.I().bl());

                    lhb source = new lhb(candidate.j(),
                        tableRef.A, select.K, select.Y);

                    reader = new lhj(candidate, options, source);

                    break;
                }
                catch (System.Exception ex) {
                    // A throwing candidate is recorded, passed to Al with 0 and given G(), and the
                    // next member is tried.
                    lastError = ex;
                    candidate.Al(lNg.I(
                        "Failed to get replica status from {0}:{1}, {2}.",
                        candidate.j().h, candidate.j().f, yh.FM(ex)), 0);

                    candidate.G();
                }
            }

            // An index below the member count means the loop left through break, so with isSrv
            // set, that member is returned.
            if (isSrv && (index < entry.l.bc())) {
                connection.G();
                return new HostAndPort(entry.l.Ay(index).e.h, entry.l.Ay(index).e.f);
            }

            // After every member threw, index equals the count. Resetting it to 0 makes the
            // non-Primary fallbacks below use the first member.
            if (index >= entry.l.bc()) {
                index = 0;
            }

            // No reader means no candidate got through: Primary gets the host and port of entry.w,
            // and other preferences get the member at index.
            if (null == reader) {
                if (lNy.Primary == readPreference) {
                    return new HostAndPort(entry.w.h, entry.w.f);
                }
                else {
                    return new HostAndPort(entry.l.Ay(index).e.h, entry.l.Ay(index).e.f);
                }
            }

            connection.Al(lNg.I("Get replica status from {0}:{1}.",
                connection.j().h, connection.j().f + ""), 2);

            Xma<lNT> members = new Xma<lNT>();
            // The do/while(false) runs its body once. A jq thrown while reading is passed to Al
            // and ends the read, keeping the rows already collected.
            do {
                try {
                    while (reader.cH()) {
                        object idValue = reader.Wb(0);
                        string id = idValue.ToString();
                        string name = (string)reader.Wb(1);
                        string state = (string)reader.Wb(2);

                        connection.Al(lNg.I("Replica member status, _id '{0}', " +
                            "name '{1}', stateStr '{2}'.",
                            id, name, state), 2);

                        // Only rows whose state passes yh.oC against "Primary" or "Secondary"
                        // become candidates; other rows are only passed to Al.
                        if (yh.oC("Primary", state)) {
                            members.Add(new lNT(id, name, lNw.Primary));
                        }
                        else if (yh.oC("Secondary", state)) {
                            members.Add(new lNT(id, name, lNw.Secondary));
                        }
                    }
                }
                catch(jq ex) {
                    connection.Al(yh.FM(ex), 0);
                }
            }
            while (false);
            reader.ct();

            selected = SelectMember(members, readPreference);
            // A null selection means no collected row had a suitable role, for example Primary
            // preference with no Primary row; Secondary preference throws in SelectMember instead.
            // The fallback is entry.w for Primary, and otherwise the member whose candidate
            // produced the reader.
            if (null == selected) {
                if (lNy.Primary == readPreference) {
                    fallback = entry.w;
                }
                else {
                    fallback = entry.l.Ay(index).e;
                }

                selected = new HostAndPort(fallback.h, fallback.f);
            }
            else {
                connection.Al(lNg.I("Replica selected member, {0}:{1}.",
                    selected.V, selected.T + ""), 2);
            }

            connection.G();

            return selected;
        }

        /// <summary>
        /// Primary needs a primary row, and Secondary needs a secondary one and throws without it.
        /// PrimaryPreferred and Nearest try primary then secondary, and SecondaryPreferred tries
        /// secondary then primary. Null means nothing matched.
        /// </summary>
        private static HostAndPort SelectMember(Xma<lNT> members, lNy readPreference) {
            HostAndPort result = null;

            switch (readPreference) {
                case lNy.Primary: {
                    result = FindMember(members, lNw.Primary);
                    break;
                }
                case lNy.Secondary: {
                    result = FindMember(members, lNw.Secondary);
                    if (null == result) {
                        throw new System.Exception("No secondary members " +
                            "of the replica set could be found.");
                    }

                    break;
                }
                case lNy.PrimaryPreferred:
                case lNy.Nearest: {
                    result = FindMember(members, lNw.Primary);
                    if (null == result) {
                        result = FindMember(members, lNw.Secondary);
                    }

                    break;
                }
                case lNy.SecondaryPreferred: {
                    result = FindMember(members, lNw.Secondary);
                    if (null == result) {
                        result = FindMember(members, lNw.Primary);
                    }

                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the first member with the role, in the order rows were read, or null. parts
        /// comes from yh.gV on the name and ":". The host is parts[0], and the port is yh.oV
        /// applied to parts[1] with 27017.
        /// </summary>
        private static HostAndPort FindMember(Xma<lNT> members,
            lNw role) {
            HostAndPort result = null;

            aPO<lNT> iterator = members.n();
            try {
                while (iterator.MoveNext()) {
                    lNT member = iterator.get_Current();
                    if (role == member.b) {
                        string[] parts = yh.gV(member.W, ":");

                        result = new HostAndPort(parts[0],
                            yh.oV(parts[1], 27017));

                        break;
                    }
                }
            }
            finally {
                if (null != iterator) {
                    ((IDisposable)iterator).Dispose();
                }
            }

            return result;
        }

        /// <summary>
        /// Tests the names in a fixed order with yh.oC and returns the first that holds; any other
        /// value gives Primary.
        /// </summary>
        private static lNy ParseReadPreference(string value) {
            if (yh.oC("Primary", value)) {
                return lNy.Primary;
            }

            if (yh.oC("Secondary", value)) {
                return lNy.Secondary;
            }

            if (yh.oC("PrimaryPreferred", value)) {
                return lNy.PrimaryPreferred;
            }

            if (yh.oC("SecondaryPreferred", value)) {
                return lNy.SecondaryPreferred;
            }

            if (yh.oC("Nearest", value)) {
                return lNy.Nearest;
            }

            return lNy.Primary;
        }
    }
}
