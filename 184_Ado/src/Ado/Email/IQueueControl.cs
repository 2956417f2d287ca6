/*
 * An enable switch, Pause, and access to a ResultList of RowItem.
 */
namespace Ado.Email {
    internal interface IQueueControl {
        void SetEnabled(bool enabled);
        void Pause();
        ResultList<RowItem> GetQueue();
    }
}
