/*
 * Wraps calls of BtrieveRequest.Execute, each with a fixed operation code, and turns the returned
 * status into either a returned integer or an exception from BtrieveErrorCatalog.CreateException.
 * A caller gets an open request from OpenDatabaseFile, which checks the path, runs operation 0 and
 * hands back the request. The caller then passes that same request to the Check methods, which
 * keep no state of their own and never release it. Each Check method accepts a small set of
 * statuses, maps a few known failure statuses to named details and treats any other value as
 * 'Undefined'. CloseFile and ExecuteAndClose end the sequence: each runs one more operation and
 * releases the request even when Execute throws.
 */
using System;

namespace App.Networking
{
    /// <summary>
    /// A holder for static helpers. Apart from the constructor every member is static, so the state
    /// of each call lives only in the BtrieveRequest the caller passes in.
    /// </summary>
    internal sealed class BtrieveStatusChecks
    {
        /// <summary>
        /// Runs operation 78 on the given request and returns the status when it is 0 or 173. Nine
        /// other statuses raise an exception whose detail names the failure, and any other value
        /// raises one with detail 'Undefined'. The request is neither configured nor released here,
        /// so Execute sees whatever key and data buffers the caller set beforehand.
        /// </summary>
        public static int CheckLoginStatus(BtrieveRequest request)
        {
            // Execute is called exactly once, and the returned status alone selects the branch
            // below, so any retry has to come from the caller.
            int status = request.Execute(78);
            // Case labels match by value, so listing 161 after 178 changes nothing. A new named
            // failure needs only another case with the same CreateException call.
            switch (status)
            {
                // B_NO_ERROR
                case 0:
                // Status 173 shares the success branch with 0 and is returned unchanged, so the
                // caller can tell the two apart by the returned value.
                case 173:
                    return status;
                // B_LOGIN_FAILED_BAD_USERNAME
                case 170:
                    // Each failure branch passes the category 'BtrieveAPI' and the same message
                    // template, with the numeric status as the first argument and a symbolic name
                    // as the second. For example, status 170 produces the arguments 170 and
                    // 'B_LOGIN_FAILED_BAD_USERNAME'.
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_LOGIN_FAILED_BAD_USERNAME"
                });
                // B_LOGIN_FAILED_BAD_PASSWORD
                case 171:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_LOGIN_FAILED_BAD_PASSWORD"
                });
                // B_LOGIN_FAILED_BAD_DATABASE
                case 172:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_LOGIN_FAILED_BAD_DATABASE"
                });
                // B_LOGIN_LOGOUT_FAILED
                case 174:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_LOGIN_LOGOUT_FAILED"
                });
                // B_LOGIN_WRONG_URI_FORMAT
                case 175:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_LOGIN_WRONG_URI_FORMAT"
                });
                // B_LOGIN_FILE_AND_TABLE_NOT_FOUND
                case 176:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_LOGIN_FILE_AND_TABLE_NOT_FOUND"
                });
                // B_LOGIN_TABLE_NOT_IN_DATABASE
                case 177:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_LOGIN_TABLE_NOT_IN_DATABASE"
                });
                // B_LOGIN_DIRECTORY_NOT_IN_DATABASE
                case 178:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_LOGIN_DIRECTORY_NOT_IN_DATABASE"
                });
                // B_USER_COUNT_LIMIT_EXCEEDED
                case 161:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_USER_COUNT_LIMIT_EXCEEDED"
                });
                // Any status not listed above, negative values included, ends up here. Since
                // 'Undefined' is the only detail given, the numeric code in the first argument is
                // what identifies the failure.
                default:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "Undefined"
                });
            }
        }
        /// <summary>
        /// Runs operation 78 and returns the raw status without interpreting it, unlike
        /// CheckLoginStatus, so no status value causes an exception here. Afterwards the request
        /// has been released and the caller must not use it again.
        /// </summary>
        public static int ExecuteAndClose(BtrieveRequest request)
        {
            int result;
            try
            {
                // If Execute throws, result is never assigned, and the exception propagates once
                // the finally block has run.
                result = request.Execute(78);
            }
            finally
            {
                // Release runs on both the normal and the exceptional path, so the request is
                // released whether or not the operation succeeded.
                request.Release();
            }
            return result;
        }
        /// <summary>
        /// Checks the database path and file name, then builds a new request whose key buffer holds
        /// the combined path and whose key number holds openMode, and runs operation 0 on it. On
        /// status 0 the open request is returned, and the caller owns it until passing it to
        /// CloseFile or ExecuteAndClose. On any other status, or if Execute throws, Release is
        /// called before the exception leaves the method.
        /// </summary>
        public static BtrieveRequest OpenDatabaseFile(string databasePath, string fileName, int openMode)
        {
            // When ConnectionKeys.IsNullOrEmpty reports true for databasePath, the method stops
            // before any request exists, and the message is formatted with an empty string as its
            // argument.
            if (ConnectionKeys.IsNullOrEmpty(databasePath))
            {
                throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "The database '{0}' doesn't exist.", new object[]
                {
                    ""
                });
            }
            // The same test is applied to fileName but uses the open-failure template. It supplies
            // status -1 here, because no operation has yet run to produce a status.
            if (ConnectionKeys.IsNullOrEmpty(fileName))
            {
                throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Couldn't open the file. File='{0}', Status={1}.", new object[]
                {
                    "",
                    -1
                });
            }
            // CombinePath joins the two checked parts. Its result serves both for the existence
            // test and as the key buffer contents, so both see the same string.
            string filePath = ConnectionKeys.CombinePath(databasePath, fileName);
            // Testing existence first means a missing file fails with status -1 and the combined
            // path in the message, before any request is allocated.
            if (!ConnectionKeys.FileExists(filePath))
            {
                throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Couldn't open the file. File='{0}', Status={1}.", new object[]
                {
                    filePath,
                    -1
                });
            }
            // The request is created only after all three checks pass, so none of the early exits
            // above has anything to release.
            BtrieveRequest request = new BtrieveRequest();
            // A '\0' character is appended to the path before conversion, so the key bytes end
            // with the conversion of that zero character after the path text.
            byte[] bytes = ConnectionKeys.ToBytes(filePath + '\0');
            request.SetKeyValue(bytes);
            // openMode is passed through unchanged as the key number. Its range is not checked
            // here, so any int reaches Execute.
            request.SetKeyNumber(openMode);
            BtrieveRequest result;
            try
            {
                // Operation 0 is the only call in this method, and its status decides between
                // returning the request and failing.
                int status = request.Execute(0);
                // B_NO_ERROR
                if (0 != status)
                {
                    // Release is called before the exception is built, and the message carries the
                    // full path and the returned status. For example, a returned 20 yields
                    // Status=20 in the text.
                    request.Release();
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Couldn't open the file. File='{0}', Status={1}.", new object[]
                {
                    filePath,
                    status
                });
                }
                // Only status 0 reaches this point, and ownership of the still-open request passes
                // to the caller.
                result = request;
                return result;
            }
            catch (Exception ex)
            {
                // The catch receives both an exception from Execute and the one thrown just above
                // for a non-zero status. In both cases Release is called and the exception then
                // continues to the caller.
                request.Release();
                throw ex;
            }
        }
        /// <summary>
        /// Runs operation 1 on a request, normally one returned by OpenDatabaseFile, and returns
        /// the raw status without turning it into an exception. Afterwards the request must be
        /// treated as released whatever the result.
        /// </summary>
        public static int CloseFile(BtrieveRequest request)
        {
            int result;
            try
            {
                // Operation 1 runs on the request as it stands. Whatever status comes back, a
                // non-zero one included, is returned to the caller after the release.
                result = request.Execute(1);
            }
            finally
            {
                // Release sits in the finally block, so it also runs when Execute throws, and the
                // request cannot be reused on either path.
                request.Release();
            }
            return result;
        }
        /// <summary>
        /// Overwrites three request settings before running operation 15, so any data length, key
        /// value or key number the caller set earlier is replaced. Status 0 is returned, 3 and 22
        /// raise named errors, and anything else raises 'Undefined'. Unlike CheckUpdateStatus and
        /// the other checks that accept 9, this method does not accept status 9, which falls to the
        /// default branch.
        /// </summary>
        public static int ResetAndCheckStatus(BtrieveRequest request)
        {
            // The data length is set to 1920 for this call. If Execute answers with status 22, it
            // is reported below as B_DATALENGTH_ERROR.
            request.SetDataLength(1920);
            // SetKeyValue is given null in place of the bytes an earlier call supplied, such as
            // the path from OpenDatabaseFile.
            request.SetKeyValue(null);
            // Key number -1 is passed instead of the openMode or other key number used by earlier
            // calls on the same request.
            request.SetKeyNumber(-1);
            int status = request.Execute(15);
            switch (status)
            {
                // B_NO_ERROR
                case 0:
                    return status;
                // B_FILE_NOT_OPEN
                case 3:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_FILE_NOT_OPEN"
                });
                // B_DATALENGTH_ERROR
                case 22:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_DATALENGTH_ERROR"
                });
                // Any status other than 0, 3 and 22 lands here with detail 'Undefined', status 9
                // included.
                default:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "Undefined"
                });
            }
        }
        /// <summary>
        /// Runs operation 33 and returns 0 or 9. Statuses 3 and 22 raise named errors and any other
        /// value raises 'Undefined'. Nothing is set on the request here, so the caller must fill
        /// its buffers first and must still close it afterwards.
        /// </summary>
        public static int CheckUpdateStatus(BtrieveRequest request)
        {
            int status = request.Execute(33);
            switch (status)
            {
                // B_NO_ERROR
                case 0:
                // Status 9 is grouped with 0 as a non-failure and returned as is, so callers that
                // branch on the result must handle both values.
                case 9:
                    return status;
                // B_FILE_NOT_OPEN
                case 3:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_FILE_NOT_OPEN"
                });
                // B_DATALENGTH_ERROR
                case 22:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_DATALENGTH_ERROR"
                });
                default:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "Undefined"
                });
            }
        }
        /// <summary>
        /// Runs operation 24 and accepts the same statuses as CheckUpdateStatus (0 and 9), with the
        /// same named failures 3 and 22. Accepted codes break out of the switch and return after it
        /// rather than inside the case, which gives the same result.
        /// </summary>
        public static int CheckInsertStatus(BtrieveRequest request)
        {
            int status = request.Execute(24);
            switch (status)
            {
                // B_NO_ERROR
                case 0:
                case 9:
                    break;
                // B_FILE_NOT_OPEN
                case 3:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_FILE_NOT_OPEN"
                });
                // B_DATALENGTH_ERROR
                case 22:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_DATALENGTH_ERROR"
                });
                default:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "Undefined"
                });
            }
            // Reached only through the break taken for 0 or 9, since every other status has
            // already thrown.
            return status;
        }
        /// <summary>
        /// Runs operation 5 and returns 0, 4 or 9 unchanged. Statuses 3, 6, 22 and 21 raise named
        /// errors, and any other value raises 'Undefined'. For example, a returned 4 comes back to
        /// the caller as 4 with no exception, while a returned 5 is reported as 'Undefined'.
        /// </summary>
        public static int CheckGetKeyStatus(BtrieveRequest request)
        {
            int status = request.Execute(5);
            switch (status)
            {
                // B_NO_ERROR
                case 0:
                // Status 4 is accepted only in this method and the four that follow it.
                // CheckGetGreaterStatus and every later check throw 'Undefined' for it.
                case 4:
                case 9:
                    return status;
                // B_FILE_NOT_OPEN
                case 3:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_FILE_NOT_OPEN"
                });
                // B_INVALID_KEYNUMBER
                case 6:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_INVALID_KEYNUMBER"
                });
                // B_DATALENGTH_ERROR
                case 22:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_DATALENGTH_ERROR"
                });
                // B_KEYBUFFER_TOO_SHORT
                case 21:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_KEYBUFFER_TOO_SHORT"
                });
                default:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "Undefined"
                });
            }
        }
        /// <summary>
        /// Runs operation 8. Its status handling matches CheckGetKeyStatus, except that 21 has no
        /// case here and is therefore reported as 'Undefined'.
        /// </summary>
        public static int CheckGetPreviousStatus(BtrieveRequest request)
        {
            int status = request.Execute(8);
            switch (status)
            {
                // B_NO_ERROR
                case 0:
                // As in CheckGetKeyStatus, statuses 4 and 9 are returned alongside 0 rather than
                // thrown.
                case 4:
                case 9:
                    return status;
                // B_FILE_NOT_OPEN
                case 3:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_FILE_NOT_OPEN"
                });
                // B_INVALID_KEYNUMBER
                case 6:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_INVALID_KEYNUMBER"
                });
                // B_DATALENGTH_ERROR
                case 22:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_DATALENGTH_ERROR"
                });
                default:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "Undefined"
                });
            }
        }
        /// <summary>
        /// Runs operation 9 with the same status handling as CheckGetKeyStatus, including the named
        /// case for 21.
        /// </summary>
        public static int CheckGetNextStatus(BtrieveRequest request)
        {
            int status = request.Execute(9);
            switch (status)
            {
                // B_NO_ERROR
                case 0:
                case 4:
                case 9:
                    return status;
                // B_FILE_NOT_OPEN
                case 3:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_FILE_NOT_OPEN"
                });
                // B_INVALID_KEYNUMBER
                case 6:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_INVALID_KEYNUMBER"
                });
                // B_DATALENGTH_ERROR
                case 22:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_DATALENGTH_ERROR"
                });
                // B_KEYBUFFER_TOO_SHORT
                case 21:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_KEYBUFFER_TOO_SHORT"
                });
                default:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "Undefined"
                });
            }
        }
        /// <summary>
        /// Runs operation 10 and returns 0, 4 or 9. Statuses 3, 6 and 22 are named, and 21 falls to
        /// 'Undefined' as in CheckGetPreviousStatus.
        /// </summary>
        public static int CheckGetEqualStatus(BtrieveRequest request)
        {
            int status = request.Execute(10);
            switch (status)
            {
                // B_NO_ERROR
                case 0:
                case 4:
                case 9:
                    return status;
                // B_FILE_NOT_OPEN
                case 3:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_FILE_NOT_OPEN"
                });
                // B_INVALID_KEYNUMBER
                case 6:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_INVALID_KEYNUMBER"
                });
                // B_DATALENGTH_ERROR
                case 22:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_DATALENGTH_ERROR"
                });
                default:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "Undefined"
                });
            }
        }
        /// <summary>
        /// Runs operation 11 with the same status handling as CheckGetEqualStatus: 0, 4 and 9 are
        /// returned, 3, 6 and 22 are named, and anything else is 'Undefined'.
        /// </summary>
        public static int CheckGetLastStatus(BtrieveRequest request)
        {
            int status = request.Execute(11);
            switch (status)
            {
                // B_NO_ERROR
                case 0:
                case 4:
                case 9:
                    return status;
                // B_FILE_NOT_OPEN
                case 3:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_FILE_NOT_OPEN"
                });
                // B_INVALID_KEYNUMBER
                case 6:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_INVALID_KEYNUMBER"
                });
                // B_DATALENGTH_ERROR
                case 22:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_DATALENGTH_ERROR"
                });
                default:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "Undefined"
                });
            }
        }
        /// <summary>
        /// Runs operation 12. Unlike the five methods above it, this method does not accept status
        /// 4, so only 0 and 9 are returned. For example, a returned 4 reaches the default branch
        /// and throws with detail 'Undefined'.
        /// </summary>
        public static int CheckGetGreaterStatus(BtrieveRequest request)
        {
            int status = request.Execute(12);
            switch (status)
            {
                // B_NO_ERROR
                case 0:
                case 9:
                    break;
                // B_FILE_NOT_OPEN
                case 3:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_FILE_NOT_OPEN"
                });
                // B_INVALID_KEYNUMBER
                case 6:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_INVALID_KEYNUMBER"
                });
                // B_DATALENGTH_ERROR
                case 22:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_DATALENGTH_ERROR"
                });
                // Statuses 4 and 21 both end up here, along with any other value not handled
                // above.
                default:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "Undefined"
                });
            }
            return status;
        }
        /// <summary>
        /// Runs operation 6 and returns 0 or 9. Besides 3, 6 and 22 it has named cases for 7, 8 and
        /// 82, giving six named failures before the 'Undefined' fallback.
        /// </summary>
        public static int CheckStepStatus(BtrieveRequest request)
        {
            int status = request.Execute(6);
            switch (status)
            {
                // B_NO_ERROR
                case 0:
                // Breaking out for 0 and 9 leads to the single return after the switch.
                case 9:
                    break;
                // B_FILE_NOT_OPEN
                case 3:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_FILE_NOT_OPEN"
                });
                // B_INVALID_KEYNUMBER
                case 6:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_INVALID_KEYNUMBER"
                });
                // B_DIFFERENT_KEYNUMBER
                case 7:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_DIFFERENT_KEYNUMBER"
                });
                // B_POSITION_NOT_SET
                case 8:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_POSITION_NOT_SET"
                });
                // B_DATALENGTH_ERROR
                case 22:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_DATALENGTH_ERROR"
                });
                // B_LOST_POSITION
                case 82:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_LOST_POSITION"
                });
                // Any status outside the accepted pair and the six named cases throws here, 4
                // included.
                default:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "Undefined"
                });
            }
            return status;
        }
        /// <summary>
        /// Runs operation 7 with the same status handling as CheckStepStatus: 0 and 9 are returned,
        /// and 3, 6, 7, 8, 22 and 82 are named.
        /// </summary>
        public static int CheckStepNextStatus(BtrieveRequest request)
        {
            int status = request.Execute(7);
            switch (status)
            {
                // B_NO_ERROR
                case 0:
                case 9:
                    break;
                // B_FILE_NOT_OPEN
                case 3:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_FILE_NOT_OPEN"
                });
                // B_INVALID_KEYNUMBER
                case 6:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_INVALID_KEYNUMBER"
                });
                // B_DIFFERENT_KEYNUMBER
                case 7:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_DIFFERENT_KEYNUMBER"
                });
                // B_POSITION_NOT_SET
                case 8:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_POSITION_NOT_SET"
                });
                // B_DATALENGTH_ERROR
                case 22:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_DATALENGTH_ERROR"
                });
                // B_LOST_POSITION
                case 82:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_LOST_POSITION"
                });
                default:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "Undefined"
                });
            }
            return status;
        }
        /// <summary>
        /// Runs operation 36 and has the largest case list in the type. Statuses 0 and 9 are
        /// returned, while 3, 6, 7, 8, 22, 60, 61, 62, 64, 65, 82, 134, 135 and 136 each raise an
        /// error with their own detail. The caller must prepare the request's buffers, because
        /// nothing is set on it here.
        /// </summary>
        public static int CheckExtendedGetStatus(BtrieveRequest request)
        {
            int status = request.Execute(36);
            switch (status)
            {
                // B_NO_ERROR
                case 0:
                // Only the listed values get a named detail. For example, 63 lies between the
                // named cases 62 and 64 but still falls to 'Undefined'.
                case 9:
                    break;
                // B_FILE_NOT_OPEN
                case 3:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_FILE_NOT_OPEN"
                });
                // B_INVALID_KEYNUMBER
                case 6:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_INVALID_KEYNUMBER"
                });
                // B_DIFFERENT_KEYNUMBER
                case 7:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_DIFFERENT_KEYNUMBER"
                });
                // B_POSITION_NOT_SET
                case 8:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_POSITION_NOT_SET"
                });
                // B_DATALENGTH_ERROR
                case 22:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_DATALENGTH_ERROR"
                });
                // B_REJECT_COUNT_REACHED
                case 60:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_REJECT_COUNT_REACHED"
                });
                // B_SMALL_EX_GET_BUFFER_ERROR
                case 61:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_SMALL_EX_GET_BUFFER_ERROR"
                });
                // B_INVALID_GET_EXPRESSION
                case 62:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_INVALID_GET_EXPRESSION"
                });
                // B_OPTIMIZE_LIMIT_REACHED
                case 64:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_OPTIMIZE_LIMIT_REACHED"
                });
                // B_INVALID_EXTRACTOR
                case 65:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_INVALID_EXTRACTOR"
                });
                // B_LOST_POSITION
                case 82:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_LOST_POSITION"
                });
                // B_ISR_NOT_FOUND
                case 134:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_ISR_NOT_FOUND"
                });
                // B_ISR_INVALID
                case 135:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_ISR_INVALID"
                });
                // B_ACS_NOT_FOUND
                case 136:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_ACS_NOT_FOUND"
                });
                default:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "Undefined"
                });
            }
            return status;
        }
        /// <summary>
        /// Runs operation 2 and returns 0 or 9. Here status 5 is reported as B_DUPLICATE_KEY_VALUE,
        /// and no other method in this type names status 5.
        /// </summary>
        public static int CheckIndexedWriteStatus(BtrieveRequest request)
        {
            int status = request.Execute(2);
            switch (status)
            {
                // B_NO_ERROR
                case 0:
                case 9:
                    break;
                // B_FILE_NOT_OPEN
                case 3:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_FILE_NOT_OPEN"
                });
                // B_INVALID_KEYNUMBER
                case 6:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_INVALID_KEYNUMBER"
                });
                // B_POSITION_NOT_SET
                case 8:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_POSITION_NOT_SET"
                });
                // B_DATALENGTH_ERROR
                case 22:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_DATALENGTH_ERROR"
                });
                // B_DUPLICATE_KEY_VALUE
                case 5:
                    // The duplicate-key case is listed after 22, but as in every switch, order has
                    // no effect on which case matches.
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_DUPLICATE_KEY_VALUE"
                });
                default:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "Undefined"
                });
            }
            return status;
        }
        /// <summary>
        /// Runs operation 53. It accepts 0 and 9 and names 3, 6, 8 and 22, which is the case list
        /// of CheckIndexedWriteStatus without the duplicate-key case.
        /// </summary>
        public static int CheckPositionStatus(BtrieveRequest request)
        {
            int status = request.Execute(53);
            switch (status)
            {
                // B_NO_ERROR
                case 0:
                case 9:
                    break;
                // B_FILE_NOT_OPEN
                case 3:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_FILE_NOT_OPEN"
                });
                // B_INVALID_KEYNUMBER
                case 6:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_INVALID_KEYNUMBER"
                });
                // B_POSITION_NOT_SET
                case 8:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_POSITION_NOT_SET"
                });
                // B_DATALENGTH_ERROR
                case 22:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_DATALENGTH_ERROR"
                });
                default:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "Undefined"
                });
            }
            return status;
        }
        /// <summary>
        /// Runs operation 4 with the same status handling as CheckPositionStatus: 0 and 9 are
        /// returned, and 3, 6, 8 and 22 are named.
        /// </summary>
        public static int CheckFindStatus(BtrieveRequest request)
        {
            int status = request.Execute(4);
            switch (status)
            {
                // B_NO_ERROR
                case 0:
                case 9:
                    break;
                // B_FILE_NOT_OPEN
                case 3:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_FILE_NOT_OPEN"
                });
                // B_INVALID_KEYNUMBER
                case 6:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_INVALID_KEYNUMBER"
                });
                // B_POSITION_NOT_SET
                case 8:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_POSITION_NOT_SET"
                });
                // B_DATALENGTH_ERROR
                case 22:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_DATALENGTH_ERROR"
                });
                default:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "Undefined"
                });
            }
            return status;
        }
        /// <summary>
        /// Runs operation 19 and returns only on status 0. Statuses 36, 37 and 40 get named
        /// details, and anything else throws 'Undefined', 9 included. Nothing is set on the request
        /// here, so the caller decides which request carries the call.
        /// </summary>
        public static int CheckBeginTransactionStatus(BtrieveRequest request)
        {
            int status = request.Execute(19);
            switch (status)
            {
                // B_NO_ERROR
                case 0:
                    return status;
                // B_TRANSACTION_ERROR
                case 36:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_TRANSACTION_ERROR"
                });
                // B_TRANSACTION_IS_ACTIVE
                case 37:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_TRANSACTION_IS_ACTIVE"
                });
                // B_TRANSACTION_MAX_FILES
                case 40:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_TRANSACTION_MAX_FILES"
                });
                default:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "Undefined"
                });
            }
        }
        /// <summary>
        /// Runs operation 20. Status 0 is returned, and 38, 39 and 40 are named. Status 36, named
        /// in the begin and abort checks, has no case here and is reported as 'Undefined'.
        /// </summary>
        public static int CheckEndTransactionStatus(BtrieveRequest request)
        {
            int status = request.Execute(20);
            switch (status)
            {
                // B_NO_ERROR
                case 0:
                    return status;
                // B_TRANSACTION_FILE_IO_ERROR
                case 38:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_TRANSACTION_FILE_IO_ERROR"
                });
                // B_END_TRANSACTION_ERROR
                case 39:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_END_TRANSACTION_ERROR"
                });
                // B_TRANSACTION_MAX_FILES
                case 40:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_TRANSACTION_MAX_FILES"
                });
                default:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "Undefined"
                });
            }
        }
        /// <summary>
        /// Runs operation 21. Status 0 is returned and 36, 38 and 40 are named. Status 39, named
        /// only in CheckEndTransactionStatus, is reported here as 'Undefined'.
        /// </summary>
        public static int CheckAbortTransactionStatus(BtrieveRequest request)
        {
            int status = request.Execute(21);
            switch (status)
            {
                // B_NO_ERROR
                case 0:
                    return status;
                // B_TRANSACTION_ERROR
                case 36:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_TRANSACTION_ERROR"
                });
                // B_TRANSACTION_FILE_IO_ERROR
                case 38:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_TRANSACTION_FILE_IO_ERROR"
                });
                // B_TRANSACTION_MAX_FILES
                case 40:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "B_TRANSACTION_MAX_FILES"
                });
                default:
                    throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", new object[]
                {
                    status,
                    "Undefined"
                });
            }
        }
        /// <summary>
        /// The public parameterless constructor creates an instance with no fields. All the work is
        /// done through the static methods, so an instance carries no state.
        /// </summary>
        public BtrieveStatusChecks()
        {
        }
    }
}
