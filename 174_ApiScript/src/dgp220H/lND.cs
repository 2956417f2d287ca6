/*
 * Builds request byte arrays for the MongoDB wire protocol, builds the command documents those
 * requests carry, and reads reply headers back. Every message starts with the 16-byte header from
 * writeHeader, and the body is written after it with an lNi writer. The legacy builders write the
 * body into a separate writer first so that the header can carry the real length. The OP_MSG
 * builders write zero for the length and pass the finished array to lyF.Y. The command builders
 * all follow the same lrb sequence: h() to open, then h(name, code), the value and G() for each
 * element, then n() and T() for the bytes.
 */
namespace dgp220H {
    /// <summary>
    /// A helper class that provides methods for making MongoDB wire protocol messages.
    /// </summary>
    /// depends on data from http://www.mongodb.org/about/wire-protocol/

    internal sealed class lND {
        /// <summary>
        /// Opcodes placed in the header's fourth field: legacy query, legacy get-more, and OP_MSG.
        /// </summary>
        private const int MSG_QUERY = 2004;
        private const int MSG_GET_MORE = 2005;
        private const int MSG_OP = 2013;
        /// <summary>
        /// The same text is a key in the lNg message table, so lNg.X can look it up when it builds
        /// the exception.
        /// </summary>
        private const string SE_CREATE_CLIENT_REQUEST_MESSAGE_FAILURE = "Create Client Request Message Failure: {0}.";

        private lND() {
        }

        /// <summary>
        /// Legacy query: flags, full name, skip, return count, query and fields go into ewWriter,
        /// and the header is then written in front of them. timeout_flag adds bit value 4 to flags.
        /// A builder failure surfaces as the jq made by lNg.X, from here or from writeQueryBody.
        /// </summary>
        public static byte[] a(int requestId, string dbName, string strCollectionName, byte[] query, byte[] fields, int numberToSkip, int numberToReturn, bool timeout_flag) {
            lNi ewWriter = new lNi();
            int flags = 0;
            if (timeout_flag) {
                flags = flags | 4;
            }

            // Full names take the form "db.collection", e.g. "test" and "$cmd" give "test.$cmd".
            writeQueryBody(ewWriter, flags, dbName + "." + strCollectionName, numberToSkip, numberToReturn, query, fields);

            lNi ewRequest = new lNi();
            try {
                byte[] bRequestData = ewWriter.cJ();
                // 16 is the header size, four 4-byte fields, so a 40-byte body gives a message
                // length of 56.
                int query_length = 16 + bRequestData.Length;
                writeHeader(ewRequest, MSG_QUERY, requestId, 0, query_length);
                ewRequest.yt(bRequestData);
                return ewRequest.cJ();
            } catch (System.Exception e) {
                throw lNg.X("createQueryMessage", SE_CREATE_CLIENT_REQUEST_MESSAGE_FAILURE, yh.FM(e));
            }
        }

        /// <summary>
        /// OP_MSG holding a single command document. query_length is only the writer's starting
        /// size: the header's length field is written as zero. After the header come a zero flags
        /// field and a zero section kind, then the command bytes as given.
        /// </summary>
        public static byte[] n(int requestId, byte[] command) {
            int query_length = 20;
            query_length += command.Length;
            lNi ewRequest = new lNi(query_length);
            try {
                int opcode_zero = 0;
                writeHeader(ewRequest, MSG_OP, requestId, 0, opcode_zero);
                ewRequest.yk(0);
                ewRequest.yA(0);
                ewRequest.yt(command);
                byte[] ba = ewRequest.cJ();
                lyF.Y(ba, 0, ba.Length);
                return ba;
            } catch (System.Exception e) {
                throw lNg.X("createQueryMessage", SE_CREATE_CLIENT_REQUEST_MESSAGE_FAILURE, yh.FM(e));
            }
        }

        /// <summary>
        /// OP_MSG built from an lhw marker. When ewMarker.i is set, its I() sizes the buffer and
        /// G(writer) writes it; otherwise the raw bytes in ewMarker.e are written.
        /// </summary>
        public static byte[] I(int requestId, lhw ewMarker) {
            int query_length = 20;
            if (ewMarker.i != null) {
                query_length += ewMarker.i.I();
            } else {
                query_length += ewMarker.e.Length;
            }

            query_length += ewMarker.X.Length;
            lNi ewRequest = new lNi(query_length);
            try {
                int opcode_zero = 0;
                writeHeader(ewRequest, MSG_OP, requestId, 0, opcode_zero);
                ewRequest.yk(0);
                ewRequest.yA(0);
                if (ewMarker.i != null) {
                    ewMarker.i.G(ewRequest);
                } else {
                    ewRequest.yt(ewMarker.e);
                }

                byte[] ba = ewRequest.cJ();
                lyF.Y(ba, 0, ba.Length);
                return ba;
            } catch (System.Exception e) {
                throw lNg.X("createQueryMessage", SE_CREATE_CLIENT_REQUEST_MESSAGE_FAILURE, yh.FM(e));
            }
        }

        /// <summary>
        /// Legacy query layout built from a marker, with a zero length field. The 28 is the 16-byte
        /// header plus flags, skip and return count. The extra 2 covers the dot and the zero
        /// terminator, so "test" and "$cmd" add 4+4+2 = 10. dlm adds flag value 4 and dln adds 16,
        /// so both give 20. b goes in the skip slot and L in the return-count slot.
        /// </summary>
        public static byte[] T(int requestId, lhw ewMarker) {
            int query_length = 28;
            if (ewMarker.i != null) {
                query_length += ewMarker.i.I();
            } else {
                query_length += ewMarker.e.Length;
            }

            query_length += ewMarker.X.Length;
            query_length += ewMarker.h.Length + ewMarker.G.Length + 2;
            lNi ewRequest = new lNi(query_length);
            int query_flags = 0;
            if (ewMarker.dlm) {
                query_flags = query_flags | 4;
            }

            if (ewMarker.dln) {
                query_flags = query_flags | 16;
            }

            try {
                int opcode_zero = 0;
                writeHeader(ewRequest, MSG_QUERY, requestId, 0, opcode_zero);
                ewRequest.yk(query_flags);
                ewRequest.h(ewMarker.h + "." + ewMarker.G);
                ewRequest.yk(ewMarker.b);
                ewRequest.yk(ewMarker.L);
                if (ewMarker.i != null) {
                    ewMarker.i.G(ewRequest);
                } else {
                    ewRequest.yt(ewMarker.e);
                }
                // X follows the query document, in the slot writeQueryBody uses for fields.
                ewRequest.yt(ewMarker.X);
                byte[] ba = ewRequest.cJ();
                lyF.Y(ba, 0, ba.Length);
                return ba;
            } catch (System.Exception e) {
                throw lNg.X("createQueryMessage", SE_CREATE_CLIENT_REQUEST_MESSAGE_FAILURE, yh.FM(e));
            }
        }

        /// <summary>
        /// Same as the first a overload, with flag value 16 added when zeroSlaveOk is set, and with
        /// the request writer presized to the final length.
        /// </summary>
        public static byte[] h(int requestId, string dbName, string strCollectionName, byte[] query, byte[] fields, int numberToSkip, int numberToReturn, bool timeout_flag, bool zeroSlaveOk) {
            lNi ewWriter = new lNi();
            int flags = 0;
            if (timeout_flag) {
                flags = flags | 4;
            }

            if (zeroSlaveOk) {
                flags = flags | 16;
            }

            writeQueryBody(ewWriter, flags, dbName + "." + strCollectionName, numberToSkip, numberToReturn, query, fields);

            lNi ewRequest;
            try {
                byte[] bRequestData = ewWriter.cJ();
                int query_length = 16 + bRequestData.Length;
                ewRequest = new lNi(query_length);
                writeHeader(ewRequest, MSG_QUERY, requestId, 0, query_length);
                ewRequest.yt(bRequestData);
                return ewRequest.cJ();
            } catch (System.Exception e) {
                throw lNg.X("createQueryMessage", SE_CREATE_CLIENT_REQUEST_MESSAGE_FAILURE, yh.FM(e));
            }
        }

        /// <summary>
        /// Returns a {count: dbName} document; lNh.a passes a collection name as the argument.
        /// </summary>
        public static byte[] n(string dbName) {
            lrb doCount = new lrb(null);
            doCount.h();
            doCount.h("count", 2);
            doCount.h((object)dbName);
            doCount.G();
            doCount.n();
            return doCount.T();
        }

        /// <summary>
        /// Field order is length, request id, response id, opcode; o reads them back in this order.
        /// </summary>
        private static void writeHeader(lNi writer, int opCode, int req_id, int resp_id, int message_length) {
            try {
                writer.yk(message_length);
                writer.yk(req_id);   // requestID
                writer.yk(resp_id);   // responseID
                writer.yk(opCode);
            } catch (System.Exception e) {
                throw lNg.X("writeHeader", SE_CREATE_CLIENT_REQUEST_MESSAGE_FAILURE, yh.FM(e));
            }
        }

        /// <summary>
        /// The name is written as a zero-terminated UTF-8 string by lNi.h; query and fields must
        /// already be encoded and are copied as they are.
        /// </summary>
        private static void writeQueryBody(lNi writer, int flags, string strname, int nskip, int nreturn, byte[] query, byte[] fields) {
            try {
                writer.yk(flags);
                // full collection name.
                writer.h(strname);
                writer.yk(nskip);
                writer.yk(nreturn);
                writer.yt(query);
                writer.yt(fields);
            } catch (System.Exception e) {
                throw lNg.X("writeQueryBody", SE_CREATE_CLIENT_REQUEST_MESSAGE_FAILURE, yh.FM(e));
            }
        }

        /// <summary>
        /// buildinfo command without a $db element.
        /// </summary>
        public static byte[] n() {
            return I((string)null);
        }

        /// <summary>
        /// The $db element is added only for a non-null dbName, which is the form S wraps in
        /// OP_MSG.
        /// </summary>
        public static byte[] I(string dbName) {
            lrb mCommandDoc = new lrb(null);
            mCommandDoc.h();
            mCommandDoc.h("buildinfo", 1);
            mCommandDoc.h((object)"1");
            mCommandDoc.G();
            if (dbName != null) {
                mCommandDoc.h("$db", 2);
                mCommandDoc.h((object)dbName);
                mCommandDoc.G();
            }

            mCommandDoc.n();
            return mCommandDoc.T();
        }

        /// <summary>
        /// listCollections. From version 4 on it also sets nameOnly and authorizedCollections to
        /// true. A non-null dbName adds $db and a nested $readPreference {mode: strReadMode}, and
        /// strReadMode is written even when it is null.
        /// </summary>
        public static byte[] h(int version, string dbName, string strReadMode) {
            lrb mCommandDoc = new lrb(null);
            mCommandDoc.h();
            mCommandDoc.h("listCollections", 1);
            mCommandDoc.h((object)"1");
            mCommandDoc.G();
            if (version >= 4) {
                mCommandDoc.h("nameOnly", 8);
                mCommandDoc.h((object)true);
                mCommandDoc.G();
                mCommandDoc.h("authorizedCollections", 8);
                mCommandDoc.h((object)true);
                mCommandDoc.G();
            }

            if (dbName != null) {
                mCommandDoc.h("$db", 2);
                mCommandDoc.h((object)dbName);
                mCommandDoc.G();
                mCommandDoc.h("$readPreference", 3);
                mCommandDoc.h("mode", 2);
                mCommandDoc.h((object)strReadMode);
                mCommandDoc.G();
                // The second G() closes the $readPreference element that holds "mode".
                mCommandDoc.G();
            }

            mCommandDoc.n();

            return mCommandDoc.T();
        }

        /// <summary>
        /// listCollections with neither $db nor read preference; the version still controls the two
        /// extra flags.
        /// </summary>
        public static byte[] T(int version) {
            return h(version, null, null);
        }

        public static byte[] I() {
            return o((string)null);
        }

        /// <summary>
        /// listDatabases command, with $db added only for a non-null dbName; I() builds it without
        /// one.
        /// </summary>
        public static byte[] o(string dbName) {
            lrb mCommandDoc = new lrb(null);
            mCommandDoc.h();
            mCommandDoc.h("listDatabases", 16);
            mCommandDoc.h((object)"1");
            mCommandDoc.G();
            if (dbName != null) {
                mCommandDoc.h("$db", 2);
                mCommandDoc.h((object)dbName);
                mCommandDoc.G();
            }

            mCommandDoc.n();
            return mCommandDoc.T();
        }

        /// <summary>
        /// Legacy get-more: a zero int, the full name, numberToReturn, then the cursor id written
        /// with yi. For "test" and "c" the body is 4+7+4+8 = 23 bytes and the length is 39.
        /// </summary>
        public static byte[] G(int requestId, string dbName, string strCollectionName, int numberToReturn, long newCursorID) {
            try {
                lNi ewWriter = new lNi();
                ewWriter.yk(0);
                ewWriter.h(dbName + "." + strCollectionName);
                ewWriter.yk(numberToReturn);
                ewWriter.yi(newCursorID);
                byte[] ba = ewWriter.cJ();

                int length_2_write = 16 + ba.Length;

                lNi oMsg = new lNi();

                writeHeader(oMsg, MSG_GET_MORE, requestId, 0, length_2_write);
                oMsg.yt(ba);

                return oMsg.cJ();

            } catch (System.Exception e) {
                throw lNg.X("createGetMoreMessage", SE_CREATE_CLIENT_REQUEST_MESSAGE_FAILURE, yh.FM(e));
            }
        }

        /// <summary>
        /// getMore as a command sent over a legacy query to "dbName.$cmd", with skip 0, return -1
        /// and an empty fields array. The cursor id is written as its decimal text, so 12345
        /// becomes "12345". batchSize is left out unless it is positive.
        /// </summary>
        public static byte[] a(int requestId, string dbName, string strCollectionName, long newCursorID, bool timeout_flag, int batchSize) {
            lrb mCommandDoc = new lrb(null);
            mCommandDoc.h();
            mCommandDoc.h("getMore", 18);
            mCommandDoc.h((object)(newCursorID + ""));
            mCommandDoc.G();
            mCommandDoc.h("collection", 2);
            mCommandDoc.h((object)strCollectionName);
            mCommandDoc.G();
            if (batchSize > 0) {
                mCommandDoc.h("batchSize", 16);
                mCommandDoc.h((object)batchSize);
                mCommandDoc.G();
            }

            mCommandDoc.n();

            byte[] bRes = a(requestId, dbName, E, mCommandDoc.T(), new byte[0], 0,-1, timeout_flag);
            return bRes;
        }

        /// <summary>
        /// Same getMore document plus $db, wrapped by the OP_MSG builder; timeout_flag is not used
        /// on this path.
        /// </summary>
        public static byte[] S(int requestId, string dbName, string strCollectionName, long newCursorID, bool timeout_flag, int batchSize) {
            lrb mCommandDoc = new lrb(null);
            mCommandDoc.h();
            mCommandDoc.h("getMore", 18);
            mCommandDoc.h((object)(newCursorID + ""));
            mCommandDoc.G();
            mCommandDoc.h("collection", 2);
            mCommandDoc.h((object)strCollectionName);
            mCommandDoc.G();
            if (batchSize > 0) {
                mCommandDoc.h("batchSize", 16);
                mCommandDoc.h((object)batchSize);
                mCommandDoc.G();
            }

            mCommandDoc.h("$db", 2);
            mCommandDoc.h((object)dbName);
            mCommandDoc.G();

            mCommandDoc.n();

            byte[] bRes = n(requestId, mCommandDoc.T());
            return bRes;
        }

        /// <summary>
        /// replSetGetStatus command, with $db added only for a non-null dbName.
        /// </summary>
        public static byte[] f(string dbName) {
            lrb mCommandDoc = new lrb(null);
            mCommandDoc.h();
            mCommandDoc.h("replSetGetStatus", 16);
            mCommandDoc.h((object)"1");
            mCommandDoc.G();
            if (dbName != null) {
                mCommandDoc.h("$db", 2);
                mCommandDoc.h((object)dbName);
                mCommandDoc.G();
            }

            mCommandDoc.n();
            return mCommandDoc.T();
        }

        /// <summary>
        /// Reads four ints at offset, offset+4, +8 and +12, so bSrc needs 16 bytes from offset; any
        /// failure becomes a jq tagged "readHeader".
        /// </summary>
        public static MessageHeader o(byte[] bSrc, int offset) {
            try {
                //read a standard message header
                int messageLength = lyu.D(bSrc, offset);
                offset += 4;
                int requestID = lyu.D(bSrc, offset);
                offset += 4;
                int responseID = lyu.D(bSrc, offset);
                offset += 4;
                int opCode = lyu.D(bSrc, offset);
                MessageHeader ewMHeader = new MessageHeader(messageLength, requestID, responseID, opCode);
                return ewMHeader;
            } catch (System.Exception e) {
                throw new jq("readHeader", yh.FM(e));
            }
        }

        public static string djw = "system.profile";
        public static string djx = "system.users";
        public static string djy = "system.js";
        /// <summary>
        /// Collection name that command queries target, e.g. the getMore wrapper and lNh.a's count.
        /// </summary>
        public static string E = "$cmd";
        public static string djz = "admin";

        private static string dbNameKey = "dbname";
        private static string fullCollectionNameKey = "fullCollectionName";
        public static string l = "getnonce";
    }
}
