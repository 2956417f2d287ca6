/*
 * Decides from an audit-mode string whether started BigQuery jobs are audited and, when they are,
 * keeps one row per job in the AuditJobs#TEMP table through the AZ connection. The constructor
 * parses the mode once, and when auditing is on it checks for the table and hands over column
 * definitions if the check fails. Later, p stores a job ID, and each c call trims the table to the
 * configured limit before appending a row with that ID, the query, the location and the project. p
 * must run before each c so the row carries the right job ID.
 */
using System;
using dbo6;

namespace dbo200c
{
    // Configuration to enable writing of audit jobs. Translates the AuditMode string into
    // respective fields (so as to minimize parsing everything a write)
    internal class THk
    {

        private AZ _connection;
        private string _jobId;
        /// <summary>
        /// Upper bound used by TrimAuditTable. The value -1 disables trimming entirely.
        /// </summary>
        private int maxJobs;
        private bool _startJobs;
        private static NIN TABLE = new NIN("AuditJobs#TEMP");

        public THk(AZ connection, string auditMode, int maxJobsRecorded)
        {
            _connection = connection;
            maxJobs = maxJobsRecorded;
            ParseAuditMode(auditMode);
        }

        private void ParseAuditMode(string auditMode)
        {
            // When DZ.Kn holds for the mode, this returns before any checks, so _startJobs keeps
            // its default false and c records nothing.
            if (DZ.Kn(auditMode))
            {
                return;
            }

            string[] modeSplit = DZ.hM(auditMode, ",");

            _startJobs = false;

            // Only a lone "none" switches auditing off here. A list that mixes "none" with other
            // entries reaches the loop below and is rejected there.
            if (modeSplit.Length == 0 || (modeSplit.Length == 1 && DZ.tn(modeSplit[0], "none")))
            {
                return;
            }

            foreach (string mode in modeSplit)
            {
                if (DZ.tn(mode, "start-jobs"))
                {
                    _startJobs = true;
                }
                else
                {
                    // Any entry other than start-jobs aborts construction, so a misspelled mode
                    // fails loudly instead of silently leaving auditing off.
                    throw new Bu("BigQuery", mode + " not a valid audit mode.");
                }
            }


            try
            {
                if (_startJobs)
                {
                    // When _connection.c(TABLE) returns false, five column definitions (each with
                    // code 16 and size 2000) go to the two-argument overload. A failure in either
                    // call is rewrapped as Bu.
                    if (!_connection.c(TABLE))
                    {
                        Nwq[] columns =
                        {
                            new Nwq("Timestamp", 16, 2000),
                            new Nwq("Query", 16, 2000),
                            new Nwq("ProjectId", 16, 2000),
                            new Nwq("Location", 16, 2000),
                            new Nwq("JobID", 16, 2000),
                        };

                        _connection.c(TABLE, columns);
                    }
                }

            }
            catch (Exception ex)
            {
                throw new Bu("BigQuery", DZ.dO(ex), ex);
            }
        }

        private void TrimAuditTable(NIN table, int columnSize)
        {
            Ac rs = _connection.v(TABLE);
            // Nothing changes while maxJobs is -1 or rs.PO() is still below maxJobs.
            if (maxJobs == -1 || rs.PO() < maxJobs)
            {
                return;
            }
            fwx[] rows = new fwx[rs.PO() - 1];
            // This PP call runs once before the copy loop, so the first row is never copied into
            // rows. That is why the array holds rs.PO() - 1 entries. Example: with maxJobs 3 and
            // rs.PO() returning 3, two rows are written back, and c then adds the new one.
            rs.PP();
            int i = 0;
            while (rs.PP())
            {
                fwx row = new fwx();
                for (int j = 0; j < columnSize; j++)
                {
                    row.Add(rs.GQ(j));
                }
                rows[i++] = row;
            }
            _connection.q(table);
            for (i = 0; i < rows.Length; i++)
            {
                _connection.d(TABLE, rows[i]);
            }
        }

        public void p(string jobId)
        {
            _jobId = jobId;
        }

        public void c(string query, string projectId, string location)
        {
            if (!_startJobs)
            {
                return;
            }

            // Truncate audit.
            try
            {
                // The table is trimmed before the insert, so the new row is never among the rows
                // dropped. A failed trim stops the insert.
                TrimAuditTable(TABLE, 5);
            }
            catch (Exception ex)
            {
                throw new Bu("BigQuery", "Could not truncate audit table: " + DZ.dO(ex), ex);
            }

            // Record job info.
            fwx jobA = new fwx();
            // The five values match the five columns that ParseAuditMode defined, one per column.
            jobA.Add(new BA().Ae("u"));
            jobA.Add(_jobId);
            jobA.Add(query);
            jobA.Add(location);
            jobA.Add(projectId);
            try
            {
                _connection.d(TABLE, jobA);
            }
            catch (Exception ex)
            {
                throw new Bu("BigQuery", "Could not record job in audit table: " + DZ.dO(ex), ex);
            }
        }
    }
}
