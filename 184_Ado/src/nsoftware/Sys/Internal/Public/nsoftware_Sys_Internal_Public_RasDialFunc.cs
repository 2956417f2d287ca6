/*
 * Callback signature receiving a message, a RAS connection state and an error code.
 */
namespace nsoftware.Sys.Internal.Public {

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal delegate void RasDialFunc(int unMsg, int rasconnstate, int dwError);
}
