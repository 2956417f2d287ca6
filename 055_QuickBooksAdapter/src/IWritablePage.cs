/*
 * Text page that can be cleared, filled cell by column, tested for fullness and committed.
 * IPageCache creates, pushes and releases pages of this type.
 */
namespace QuickBooksAdapter {
    interface IWritablePage : ITextPage {
        void Clear();
        void AddCell(int column, string value);
        bool IsFull();
        void Commit();
    }
}
