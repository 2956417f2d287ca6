/*
 * Contract taking one RowItem per call, with no result.
 */
namespace Ado.Email {
    internal interface IConsumer {
        void Consume(RowItem item);
    }
}
