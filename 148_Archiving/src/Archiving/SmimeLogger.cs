/*
 * Forwards S/MIME log messages, prefixed with "SMIME: ", to an OftpSession or an AuditLogTarget;
 * each constructor sets one target and leaves the other null.
 */
using System;
using EvdeFen.ODBCm.MySQL;

namespace Archiving {
internal sealed class SmimeLogger: Val {
    private OftpSession session = null;
    private AuditLogTarget logTarget = null;

    public SmimeLogger (OftpSession session)
    {
        // Initialize the variables
        this.session = session;
        logTarget = null;
    }

    public SmimeLogger (AuditLogTarget logTarget)
    {
        // Initialize the variables
        session = null;
        this.logTarget = logTarget;
    }

    public void LogMessage (int level, String message)
    {
        // A null target is skipped; the session receives the message through NotifyError with the
        // level unchanged.
        if (session != null) {
            session.NotifyError(level, "SMIME: " + message);
        }
        if (logTarget != null) {
            logTarget.l(level, "SMIME: " + message);
        }
    }

    public void LogFields (String first, String second, String third, String fourth)
    {
    }

    public void LogBinaryFields (String first, String second, String third, Byte[] data)
    {
    }
}
} // namespace Archiving
