/*
 * Provides ECE text and writes itself through an EwA writer.
 */
namespace QuickBooksAdapter {
    interface ITextSource {
        ECE GetText();
        void Write(EwA writer);
    }
}
