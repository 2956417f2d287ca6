/*
 * Numeric status codes, each tagged by XQH with an uppercase name; Ok is 0, the value of any unset
 * StatusCode.
 */
namespace BigQueryConnector
{
    internal enum StatusCode
    {
        [XQH("OK")] Ok = 0,
        [XQH("CANCELLED")] Cancelled = 1,
        [XQH("UNKNOWN")] Unknown = 2,
        [XQH("INVALID_ARGUMENT")] InvalidArgument = 3,
        [XQH("DEADLINE_EXCEEDED")] DeadlineExceeded = 4,
        [XQH("NOT_FOUND")] NotFound = 5,
        [XQH("ALREADY_EXISTS")] AlreadyExists = 6,
        [XQH("PERMISSION_DENIED")] PermissionDenied = 7,
        /// <summary>
        /// Unauthenticated is 16 though declared between 7 and 8; Enum.GetValues sorts by value, so
        /// it comes last there, after DataLoss at 15.
        /// </summary>
        [XQH("UNAUTHENTICATED")] Unauthenticated = 16,
        [XQH("RESOURCE_EXHAUSTED")] ResourceExhausted = 8,
        [XQH("FAILED_PRECONDITION")] FailedPrecondition = 9,
        [XQH("ABORTED")] Aborted = 10,
        [XQH("OUT_OF_RANGE")] OutOfRange = 11,
        [XQH("UNIMPLEMENTED")] Unimplemented = 12,
        [XQH("INTERNAL")] Internal = 13,
        [XQH("UNAVAILABLE")] Unavailable = 14,
        [XQH("DATA_LOSS")] DataLoss = 15,
    }
}
