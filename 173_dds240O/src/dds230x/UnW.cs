/*
 * Keeps the status table at the latest layout and carries forward the status row for one source
 * query. x recognises each table's layout by matching its schema against the known versions, and
 * moves an older status table to the backup name when needed. It then reads the query's row from
 * the backup and writes it into a latest-layout status table through UpdateStatus. A reports
 * whether such an upgrade is pending.
 */
namespace dds230x {
    using System;
    
    
    internal class UnW {
        
        private En pInfo;
        
        private Qn conn;
        
        private kEf statusTable;
        
        private kEf backupTable;

        private UTE creds;
        
        /// <summary>
        /// Both tables are built in the constructor from the same two pInfo values and differ only
        /// in these names.
        /// </summary>
        private static string statusTableName = "EVDEFEN_SYNC_STATUS";
        
        private static string backupTableName = "EVDEFEN_SYNC_STATUS_BACKUP";
        
        /* all status table versions we know, the latest first */
        private static dds230x.Uni[] statuses = new dds230x.Uni[] {
                new Unm(),
                new Unf(),
                new Unj(),
                new UnQ()};
        
        public UnW(En pInfo, Qn conn, UTE crds) {
            this.pInfo = pInfo;
            this.creds = crds;
            this.conn = conn;
            string tabName = pInfo.TE();
            string schName = pInfo.TY();
            statusTable = new kEf(tabName, schName, statusTableName);
            backupTable = new kEf(tabName, schName, backupTableName);
        }
        
        /// <summary>
        /// Update the status table.
        /// 
        /// If the status table is of an older version, it is moved to the backup table
        /// and a status table of the latest version is created. The row for the given
        /// query is then read from the backup table and written to the status table.
        /// </summary>
        public int x(kET srcStr, string repId, string destStr) {
            // Stays 0 when no backup table is recognised or it holds no row for this query;
            // becomes 1 only after UpdateStatus succeeds.
            int uks = 0;
            dds230x.Uni r = this.FindStatus(this.statusTable);
            dds230x.Uni p = null;
            dds230x.UnY d = null;
            /* case 1: the status table does not exist */
            if (r == null) {
                // r is null both when the status table cannot be read and when its schema matches
                // no known version; either way a backup row is written into a newly created
                // latest-layout table.
                p = this.FindStatus(this.backupTable);
                if (p != null) {
                    try {
                        d = p.SD(srcStr, repId, destStr);
                    }
                    catch (System.Exception st) {
                        throw new System.Exception("Unable to query the status table.", st);
                    }
                    /* if we get current state, then do update */
                    if (d != null) {
                        try {
                            uks = this.UpdateStatus(r, d, srcStr, repId, destStr);
                        }
                        catch (System.Exception st) {
                            throw new System.Exception("Unable to update the \'EVDEFEN_SYNC_STATUS\' table.", st);
                        }
                    }
                }
            }
            else {
                /* case 2: the status table is the latest version */
                if (r.PG()) {
                    // Even with a current status table, a recognised backup is still read, and its
                    // row goes to UpdateStatus to be updated or inserted.
                    p = this.FindStatus(this.backupTable);
                    if (p != null) {
                        try {
                            d = p.SD(srcStr, repId, destStr);
                        }
                        catch (System.Exception st) {
                            throw new System.Exception("Unable to query the status table.", st);
                        }
                        /* if we get current state, then do update */
                        if (d != null) {
                            try {
                                uks = this.UpdateStatus(r, d, srcStr, repId, destStr);
                            }
                            catch (System.Exception st) {
                                throw new System.Exception("Unable to update the \'EVDEFEN_SYNC_STATUS\' table.", st);
                            }
                        }
                    }
                }
                /* case 3: the status table is an older version */
                else {
                    // Any recognised backup table is handed to Pa before BackupStatus calls UTo.F.
                    p = this.FindStatus(this.backupTable);
                    if (p != null) {
                        p.Pa();
                        p = null;
                    }
                    try {
                        p = this.BackupStatus(r);
                        // Without this, UpdateStatus would throw because r is not the latest
                        // version; null makes it create the latest table and insert.
                        r = null;
                    }
                    catch (System.Exception st) {
                        throw new System.Exception("Failed to backup the old status row.", st);
                    }
                    try {
                        // p now reads with the old layout's SD, against the backup table.
                        d = p.SD(srcStr, repId, destStr);
                    }
                    catch (System.Exception st) {
                        throw new System.Exception("Unable to query the status table.", st);
                    }
                    /* if we get current state, then do update */
                    if (d != null) {
                        try {
                            uks = this.UpdateStatus(r, d, srcStr, repId, destStr);
                        }
                        catch (System.Exception st) {
                            throw new System.Exception("Unable to update the \'EVDEFEN_SYNC_STATUS\' table.", st);
                        }
                    }
                }
            }
            return uks;
        }
        
        /// <summary>
        /// True only for an existing status table with a recognised layout other than the latest; a
        /// missing or unrecognised table gives false.
        /// </summary>
        public bool A() {
            dds230x.Uni sysStatus = this.FindStatus(this.statusTable);
            return ((sysStatus != null) && (!sysStatus.PG()));
        }
        
        /// <summary>
        /// Relies on the version list keeping the latest layout first; every PG compares its own
        /// type against this entry.
        /// </summary>
        internal static dds230x.Uni E() {
            dds230x.Uni latest = UnW.statuses[(0)];
            return latest;
        }
        
        /// <summary>
        /// Returns null when conn.P throws or no known layout matches. Versions are tried in list
        /// order and the first match wins. Their schemas have 11, 9, 6 and 5 columns, so the length
        /// check in Uni.F keeps them from matching one another. The result is a new instance bound
        /// to tab.
        /// </summary>
        private dds230x.Uni FindStatus(kEf tab) {
            kZa[] curSchema = null;
            try {
                curSchema = this.conn.P(tab.j(), tab.g(), tab.b(), null);
            }
            catch (System.Exception) {
                return null;
            }
            foreach (dds230x.Uni stat in UnW.statuses) {
                if (stat.Vc(curSchema)) {
                    return stat.hS(this.pInfo, this.conn, tab, this.creds);
                }
            }
            return null;
        }
        
        /// <summary>
        /// With no status table, the latest layout is bound to the status table name, created with
        /// PJ and given the row with VN. With a current table, SD checks for an existing row, and
        /// VG updates it or VN inserts it. Values come from oldRep through UnY.A.
        /// </summary>
        private int UpdateStatus(dds230x.Uni oldStatus, dds230x.UnY oldRep, kET srcStr, string repId, string destStr) {
            int uks = 0;
            if (oldStatus == null) {
                oldStatus = UnW.E().hS(this.pInfo, this.conn, this.statusTable, this.creds);
                oldStatus.PJ();
                oldStatus.VN(oldRep);
            }
            else {
                if (oldStatus.PG()) {
                    if ((oldStatus.SD(srcStr, repId, destStr) != null)) {
                        oldStatus.VG(oldRep);
                    }
                    else {
                        oldStatus.VN(oldRep);
                    }
                }
                else {
                    throw new System.Exception("Internal error: The \'EVDEFEN_SYNC_STATUS\' table is not the latest version.");
                }
            }
            uks = 1;
            return uks;
        }
        
        /// <summary>
        /// Requires an existing older-layout status table; after UTo.F, that same layout is bound
        /// to the backup name so the old row can be read from there.
        /// </summary>
        private dds230x.Uni BackupStatus(dds230x.Uni oldStatus) {
            if ((oldStatus == null)) {
                throw new System.Exception("Internal error: The \'EVDEFEN_SYNC_STATUS\' table does not exist.");
            }
            if (oldStatus.PG()) {
                throw new System.Exception("Internal error: The \'EVDEFEN_SYNC_STATUS\' table is already the latest version.");
            }
            UTo.F(this.conn, this.statusTable, this.backupTable);
            dds230x.Uni newBS = oldStatus.hS(this.pInfo, this.conn, this.backupTable, this.creds);
            return newBS;
        }
    }
}
