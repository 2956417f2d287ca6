/*
 * Declares notifications for named changes of a given kind, flagging, attaching, detaching or
 * replacing a column source under a name, and indexed labels.
 */
using System;

namespace SapConnector
{
    interface IRecordSink
    {
        void Emit(String name, ChangeKind kind, bool flag);


        void SetFlagged(String name, bool flagged);
        void Attach(String name, SapConnector.IColumnSource source);
        void Detach(String name, SapConnector.IColumnSource source);
        void Replace(String name, SapConnector.IColumnSource source);
        void SetLabel(int index, String label);
    }
}
