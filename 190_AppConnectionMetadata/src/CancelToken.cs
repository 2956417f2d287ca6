/*
 * Holds a cancellation flag that Cancel sets; volatile makes the write visible across threads.
 */
namespace App.ConnectionMetadata{
class CancelToken {
    volatile bool cancelled = false;
    public void Cancel() { this.cancelled = true; }
    }

}
