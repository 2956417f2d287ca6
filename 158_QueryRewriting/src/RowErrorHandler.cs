/*
 * Delegate that answers with a bool for a coded error and its sender.
 */
namespace QueryRewriting {
	internal delegate bool RowErrorHandler(CodedException error, IRowSender sender);
}
