/*
 * Stages and loads rows exactly like the temporary-table writer, but replaces the merge step with
 * calls chosen from options.Y and options.b. It keeps the same optional s.vP/s.vO bracketing and
 * the s.va call on failure.
 */
using System;
using System.Data.Common;

namespace GoogleDrive.Metadata
{
    internal sealed class CdcBulkWriter : TempTableBulkWriter
    {
        public CdcBulkWriter(DatabaseSession session, TransferLogger logger, int mode) : base(session, logger, mode)
        {
        }

        protected internal override void MergeIntoTarget(QualifiedName source, QualifiedName target, TransferOptions options)
        {
            bool flag = options.elh;
            if (flag)
            {
                this.s.vP();
            }

            try
            {
                // The cases are: Y and b both set throws; Y alone calls s.K then s.q; b alone
                // calls s.cv, the same call the base merge makes; neither set throws.
                if (options.Y)
                {
                    if (options.b)
                    {
                        // Both throws sit inside the try, so with elh set, s.va still runs before
                        // the exception leaves.
                        throw new NotImplementedFeatureException("[PGSQL CDC]", "This feature has not been implemented");
                    }
                    this.s.K(source, target);
                    this.s.q(source, target);
                }
                else if (options.b)
                {
                    this.s.cv(source, target);
                }
                else
                {
                    throw new NotImplementedFeatureException("[PGSQL CDC]", "This feature has not been implemented");
                }

                if (flag)
                {
                    this.s.vO();
                }
            }
            catch (Exception)
            {
                if (flag)
                {
                    try
                    {
                        this.s.va();
                    }
                    catch (Exception ex)
                    {
                        if (dgm != null)
                        {
                            dgm.ww(DatabaseSession.dec, "[" + this.s.hw() + "|Q-Id]\t[SQL |Bulk  ] ", "Unable to rollback transaction. Error: " + ConnectionStringUtil.nL(ex), "SQL ", "Bulk  ");
                        }
                    }
                }
                throw;
            }
        }
    }
}
