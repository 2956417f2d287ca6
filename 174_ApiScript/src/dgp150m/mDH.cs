/*
 * Turns the calls of the command classes into mlg requests sent through one mDf. Each public
 * method first resolves the database with SelectDatabase, which also makes the manager log in.
 * When mPo.Nl(mongodbPath) holds, that database name becomes the request path. Reads send with
 * sendMessageReq true and wrap the reply in an mlt with an optional continuation pointer. Writes
 * send with false, and flags set through o travel with each write built from this instance.
 */
using System;
using System.Security.Cryptography;

namespace dgp150m {
    class mDH {
        private mDf manager;
        private mns options;

        public mDH(mDf tmanager) {
            manager = tmanager;
            options = new mns();
        }

        public void o(string name, bool value) {
            options.o(name.ToUpper(), value);
        }

        /// <summary>
        /// Passes limit 0 with no query document. In g, a limit of 0 means a pointer is set
        /// whenever the server reports a nonzero cursor.
        /// </summary>
        public mlt m(string database, string authDatabase, string mongodbPath, string collection, bool slaveOk) {
            mlt tserver = g(database, authDatabase, mongodbPath, collection, null, null, 0, 0, null, slaveOk);
            return tserver;
        }

        public mlt g(string aDatabase, string authDatabase, string mongodbPath, string collection,
            mys query, string cursorPointer, int cursorBatchSize, int cursorLimit, mys fieldSelector, bool slaveOk) {
            aDatabase = SelectDatabase(aDatabase, authDatabase);

            int requestSkip = 0;
            mlm tserver;

            if (mPo.Nl(mongodbPath))
                mongodbPath = aDatabase;

            if (query == null)
                query = new mys();

            if (cursorPointer == null) {
                mlg mr = mlg.T(mongodbPath, collection, query, cursorBatchSize, cursorLimit, fieldSelector, slaveOk);
                tserver = manager.V(mr, true);
            } else {
                // cursorPointer has the "cursor:count" form that g writes into result.s. For
                // example, "42:100" with limit 250 resumes cursor 42 with limit 150. If 100
                // documents come back, 150 > 100, so the next pointer is "42:200".
                string[] poi = mPo.yP(cursorPointer, ":");
                long activeCursor = mWB.k(poi[0]);
                requestSkip = mWB.i(poi[1]);
                if (cursorLimit != 0) {
                    cursorLimit -= requestSkip;
                }

                mlg mr2 = mlg.J(mongodbPath, collection, cursorLimit, activeCursor);
                tserver = manager.V(mr2, true);
            }

            if (tserver == null) {
                throw new mPB(mDn.E);
            }

            mlt result = new mlt();

            long rsCursor = tserver.o();
            result.B = tserver.P();
            long rsResultSize = result.B.P();
            if (rsCursor != 0 && ((cursorLimit > rsResultSize) || (cursorLimit == 0))) {
                result.s = rsCursor + ":" + (rsResultSize + requestSkip);
            }
            return result;
        }

        public void g(string adatabase, string authDatabase, string mongodbPath, string collection, mys selector, mys doc) {
            adatabase = SelectDatabase(adatabase, authDatabase);

            if (mPo.Nl(mongodbPath))
                mongodbPath = adatabase;

            mlg mr = mlg.b(mongodbPath, collection, selector, doc, options);
            manager.V(mr, false);
        }

        public void W(string adatabase, string authDatabase, string mongodbPath, string collection, mys[] bsons) {
            adatabase = SelectDatabase(adatabase, authDatabase);

            if (mPo.Nl(mongodbPath))
                mongodbPath = adatabase;

            mlg mr = mlg.k(mongodbPath, collection, bsons, options);
            manager.V(mr, false);
        }

        public void b(string aDatabase, string authDatabase, string mongodbPath, string collection, mys selector) {
            aDatabase = SelectDatabase(aDatabase, authDatabase);

            if (mPo.Nl(mongodbPath))
                mongodbPath = aDatabase;

            mlg mr = mlg.I(mongodbPath, collection, selector, options);
            manager.V(mr, false);
        }

        /// <summary>
        /// Returns the database to use as the request path, and has the manager log in to
        /// authDatabase instead when one is given. For example, "sales" with auth "admin" logs in
        /// to admin and returns "sales". A null name with no auth uses manager.k() for both; if
        /// that is null too, mDn.f is thrown.
        /// </summary>
        private string SelectDatabase(string aDatabase, string authDatabase) {
            // gets the selected database
            string odatabase = aDatabase ?? manager.k();

            // switch database
            if (!mPo.Nl(authDatabase))
                aDatabase = authDatabase;

            // no selected db
            if (aDatabase == null) {
                aDatabase = manager.k();
                odatabase = aDatabase;
            }

            if (aDatabase == null) {
                throw new mPB(mDn.f);
            }

            manager.d(aDatabase);
            return odatabase;
        }
    }
}
