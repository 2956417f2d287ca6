/*
 * Has an execute step and a read of rows as value trees.
 */
namespace DataProviderSettings {
    internal interface IPartQueue {
        void Execute();
        RowList<IValueTree> ReadRows();
    }
}
