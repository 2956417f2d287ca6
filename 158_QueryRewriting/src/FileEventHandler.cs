/*
 * Delegate type for callbacks that receive only the sending IRowSender.
 */
namespace QueryRewriting {
	internal delegate void FileEventHandler(IRowSender sender);
}
