/*
 * Defines command classes, each pairing DG with KE. DG returns a fixed rsb:info XML text that
 * declares the inputs and outputs; KE does the work for one call. Every KE except mDK's follows
 * the same path: call l(Q), read inputs from Q with vX, pass a text per setting to k and then call
 * x(), get an mDf from R(Q), wrap it in a new mDH and call one mDH method. Between them the
 * classes delete by selector, insert parsed documents, run a command document, list collections,
 * and list keys with their most frequent type from a sample of documents. Results reach Q through
 * Dr followed by vK.
 */
using System;

namespace dgp150m {
    class mDB : myf, ae {
        public string DG() {
            string info =
                // <FN><FN3Desc>
                @"<rsb:info desc='Executes a delete against the database.'>" +
                // </FN3Desc><FN3Arg>
                // Server
                @"<input name='server' desc='The server address' required='true' default='127.0.0.1' />" +
                // Port
                @"<input name='port' desc='The server port' default='27017' />" +
                // Timeout
                @"<input name='timeout' desc='TBD.' default='30' />" +
                // Username
                @"<input name='user' desc='The username for authentication' />" +
                // Password
                @"<input name='password' desc='The password for authentication' />" +
                // Database Name
                @"<input name='database' desc='The database name' required='true' />" +
                // Collection Name
                @"<input name='collection' desc='The collection name.' required='true' />" +
                // added pseudo inputs
                myf.P("Delete", "") +
                // Single remove in collection
                @"<input name='singleremove' desc='If set ""true"", the database will remove only the first matching document in the collection. Otherwise all matching documents will be removed' default='false' />" +
                myf.A("Delete") +
                // </FN3Util></FN>
                @"</rsb:info>";

            return info;
        }

        /// <summary>
        /// The steps run in a fixed order. Inputs are read and passed to k before the selector is
        /// parsed, so they are passed on even when parsing fails. Nothing is sent until the
        /// selector parses, and b(Q, true) runs only after mDH.b returns without throwing.
        /// </summary>
        public void KE(mjB Q) {
            l(Q);

            string databaseName = Q.vX("database");
            string authDatabaseName = Q.vX("authdatabase");
            string mongodbCatalogPath = Q.vX("mongodbcatalog");
            string collectionName = Q.vX("collection");
            bool singleRemove = myf.k(Q, "singleremove", false);
            string selectorStr = Q.vX("selector");

            k("operation: deleterecord");
            k("database: " + databaseName);
            k("collection: " + collectionName);
            k("singleremove: " + singleRemove);
            k("selector: " + selectorStr);
            x();

            // It starts as null only so the try block can assign it. The catch always rethrows, so
            // selector is set whenever execution reaches R(Q).
            mys selector = null;
            try {
                // An empty selector falls back to mys.cbw. A selector that fails to parse is
                // logged and the error is rethrown.
                selector = myf.x(selectorStr) ? mys.cbw : mys.u(selectorStr);
            } catch (mjo ee) {
                l(ee, mDn.I);
                throw;
            }

            mDf manager = R(Q);
            // A new mDH is made on each call, and its options map starts empty, so flags from
            // earlier calls never carry over.
            mDH dbOperator = new mDH(manager);
            // mDH.o stores this under the upper-cased key SINGLEREMOVE, and mlg.I receives the
            // whole options map. When singleremove is absent, the value is false.
            dbOperator.o("singleremove", singleRemove);

            // When authdatabase is given, it is the database logged in to, while database stays
            // the request path unless mongodbcatalog is given. The request is sent with
            // sendMessageReq false, so no reply is awaited.
            dbOperator.b(databaseName, authDatabaseName, mongodbCatalogPath, collectionName, selector);
            b(Q, true);
        }
    }

    /// <summary>
    /// DG returns null, so this class has no info text, and KE only hands Q to the inherited i.
    /// </summary>
    class mDK : myf, ae {
        public string DG() {
            string info = null;
            return info;
        }

        public void KE(mjB Q) {
            i(Q);
        }
    }


    /// <summary>
    /// Parses one caller-supplied command document, sends it as a query to the "$cmd" collection of
    /// the resolved database, and reports each reply document through WriteCommandResults.
    /// </summary>
    class mDU : myf, ae {
        public string DG() {
            string info =
                // <FN><FN3Desc>
                @"<rsb:info desc='Executes a query against the database.'>" +
                // </FN3Desc><FN3Arg>
                // Server
                @"<input name='server' desc='The server address' required='true' default='127.0.0.1' />" +
                // Port
                @"<input name='port' desc='The server port' default='27017' />" +
                // Timeout
                @"<input name='timeout' desc='TBD.' default='30' />" +
                // Username
                @"<input name='user' desc='The username for authentication' />" +
                // Password
                @"<input name='password' desc='The password for authentication' />" +
                // Database Name
                @"<input name='database' desc='The database name' required='true' />" +
                // Command Document
                @"<input name='command' desc='The command document.' required='true' />" +
                // Outputs
                @"<output name='*' desc='Output varies based upon the query.' />" +
                // </FN3Util></FN>
                @"</rsb:info>";

            return info;
        }

        public void KE(mjB Q) {
            l(Q);

            string databaseName = Q.vX("database");
            string authDatabaseName = Q.vX("authdatabase");
            string mongodbCatalogPath = Q.vX("mongodbcatalog");
            string commandDoc = Q.vX("command");
            bool slaveOk = mPo.yi(Q.vX("slaveok"), false);

            k("operation: ExecCmd");
            k("database: " + databaseName);
            k("command: " + commandDoc);
            x();

            mDf manager = R(Q);
            mDH dbOperator = new mDH(manager);

            // Nothing catches an error here, so a failure from mys.u reaches the caller without
            // the l(ee, ...) call that the delete and insert commands make.
            mys databaseCommand = mys.u(commandDoc);
            mlt tserver;
            // The call passes batch size 0, limit -1 and no cursor pointer. In mDH.g the pointer
            // is set only when the limit is 0 or larger than the reply count. Since -1 is neither,
            // result.s stays unset and no continuation comes back.
            tserver = dbOperator.g(databaseName, authDatabaseName, mongodbCatalogPath, "$cmd", databaseCommand, null, 0, -1, null, slaveOk);

            WriteCommandResults(Q, tserver.B);
        }

        /// <summary>
        /// Each reply document must hold "OK" as a boxed double, because the (double)(Double) cast
        /// throws on null or on any other type. A value of exactly 1 adds success=true and is
        /// followed by Q.vK(). Any other value goes to H(tdoc, true), and no vK call is made for
        /// that document.
        /// </summary>
        private void WriteCommandResults(mjB Q, mne<mys> tserver) {
            for (int nxc = 0; nxc < tserver.P(); nxc++) {
                mys tdoc = tserver.x(nxc);
                double ok = (double)(Double)tdoc.d("OK");
                if (ok == 1)
                    Q.Dr("success", "true");
                else {
                    H(tdoc, true);
                    continue;
                }
                Q.vK();
            }
        }
    }

    /// <summary>
    /// Parses each documents# entry into a mys and hands all of them to mDH.W in one array.
    /// continueonerror travels with them as the CONTINUEONERROR option.
    /// </summary>
    class mDP : myf, ae {
        public string DG() {
            string info =
                // <FN><FN3Desc>
                @"<rsb:info desc='Executes an insert against the database.'>" +
                // </FN3Desc><FN3Arg>
                // Server
                @"<input name='server' desc='The server address' required='true' default='127.0.0.1' />" +
                // Port
                @"<input name='port' desc='The server port' default='27017' />" +
                // Timeout
                @"<input name='timeout' desc='TBD.' default='30' />" +
                // Username
                @"<input name='user' desc='The username for authentication' />" +
                // Password
                @"<input name='password' desc='The password for authentication' />" +
                // Database Name
                @"<input name='database' desc='The database name' required='true' />" +
                // Collection Name
                @"<input name='collection' desc='The collection name.' required='true' />" +
                // Document#
                @"<input name='documents#' desc='One or more documents to insert into the collection.' required='true' />" +
                // Continueonerror
                @"<input name='continueonerror' desc='If set &quot;true&quot;, the database will not stop processing a bulk insert if one fails' default='false' />" +
                myf.A("Insert") +
                // </FN3Util></FN>
                @"</rsb:info>";

            return info;
        }

        public void KE(mjB Q) {
            l(Q);

            string databaseName = Q.vX("database");
            string authDatabaseName = Q.vX("authdatabase");
            string mongodbCatalogPath = Q.vX("mongodbcatalog");
            string collectionName = Q.vX("collection");
            bool continueOnError = myf.k(Q, "continueonerror", false);
            // nd sets both the array size and the loop bound, and Q.DN fetches entries by index.
            // With nd = 3 it reads indexes 0, 1 and 2. With nd = 0, an empty array still reaches
            // mDH.W.
            int nd = Q.vB("documents");

            k("operation: insertrecord");
            k("database: " + databaseName);
            k("collection: " + collectionName);
            k("continueonerror: " + continueOnError);
            k("documentcount: " + nd);
            x();

            mys[] documents = new mys[nd];
            for (int n = 0; n < nd; n++) {
                string document = Q.DN("documents", n);
                k("document " + n + ": " + document);
                try {
                    // A document that fails to parse is logged and the error is rethrown, so
                    // the insert does not go ahead.
                    documents[n] = mys.u(document);
                } catch (mjo ee) {
                    l(ee, mDn.C);
                    throw;
                }
            }

            x();

            mDf manager = R(Q);
            mDH dbOperator = new mDH(manager);
            dbOperator.o("continueonerror", continueOnError);

            dbOperator.W(databaseName, authDatabaseName, mongodbCatalogPath, collectionName, documents);
            b(Q, true);
        }
    }

    /// <summary>
    /// Lists collection names using one of two requests, chosen by the protocol version the manager
    /// reports. Each usable name is passed to Q as a name value.
    /// </summary>
    class mDo : myf, ae {
        public string DG() {
            string info =
                // <FN><FN3Desc>
                @"<rsb:info desc='Lists the collections in the database.'>" +
                // </FN3Desc><FN3Arg>
                // Server
                @"<input name='server' desc='The server address' required='true' default='127.0.0.1' />" +
                // Port
                @"<input name='port' desc='The server port' default='27017' />" +
                // Timeout
                @"<input name='timeout' desc='TBD.' default='30' />" +
                // Username
                @"<input name='user' desc='The username for authentication' />" +
                // Password
                @"<input name='password' desc='The password for authentication' />" +
                // Database Name
                @"<input name='database' desc='The database name' required='true' />" +
                // Outputs
                @"<output name='name' desc='The name of the collection.' />" +
                // </FN3Util></FN>
                @"</rsb:info>";

            return info;
        }

        public void KE(mjB Q) {
            l(Q);

            string databaseName = Q.vX("database");
            string authDatabaseName = Q.vX("authdatabase");
            string mongodbCatalogPath = Q.vX("mongodbcatalog");
            bool slaveOk = mPo.yi(Q.vX("slaveok"), false);

            k("operation: Listcollections");
            k("database: " + databaseName);
            x();

            mDf manager = R(Q);
            mDH dbOperator = new mDH(manager);

            // manager.e() returns mDf.protocolVersion, which starts at 2 and changes only through
            // mDf.y. At 3 or above, a listCollections command with value 1 goes to "$cmd" and the
            // names are read from cursor.FIRSTBATCH. Below 3, mDH.m reads collection mDV.D and
            // each name passes through GetCollectionName.
            if (manager.e() >= 3) {
                mys cmd = new mys();
                cmd.V("listCollections", 1d);

                mlt tserver;
                tserver = dbOperator.g(databaseName, authDatabaseName, mongodbCatalogPath, "$cmd", cmd, null, 0, -1, null, slaveOk);
                WriteCollections(Q, tserver.B);
            } else {
                mlt tserver;
                tserver = dbOperator.m(databaseName, authDatabaseName, mongodbCatalogPath, mDV.D, slaveOk);
                WriteLegacyCollections(Q, tserver.B);
            }
        }

        /// <summary>
        /// Returns the part after the first dot. For example, "shop.orders" gives "orders", and
        /// "shop.orders.archive" also gives "orders", since only item[1] is returned.
        /// "shop.system.indexes" gives null when removeSystems is true; the check lower-cases, so
        /// "System" matches too. "shop.orders.$_id_" gives null because its last part starts with
        /// "$". A name without a dot, an empty string or a non-string value also gives null.
        /// </summary>
        private static string GetCollectionName(object value, bool removeSystems) {
            string valueString;
            if (!(value is string)) return null;

            valueString = (string)value;
            if (valueString == null || valueString.Length <= 0) return null;

            string[] item = valueString.Split('.');
            if (item.Length > 1) {
                if (removeSystems && item[1].ToLower().Equals("system")) return null;
                if (item[item.Length - 1].StartsWith("$")) return null;
                return item[1];
            }
            return null;
        }

        /// <summary>
        /// Names for which GetCollectionName returns null get no Dr/vK pair. removeSystems is
        /// passed as true at this, its only call site.
        /// </summary>
        private void WriteLegacyCollections(mjB Q, mne<mys> tresults) {
            for (int n = 0; n < tresults.P(); n++) {
                mys tdoc = tresults.x(n);
                string tableName = GetCollectionName(tdoc.d("name"), true);
                if (tableName == null) continue;

                Q.Dr("name", tableName);
                Q.vK();
            }
        }

        /// <summary>
        /// Only entries in cursor.FIRSTBATCH of a reply whose "OK" is exactly 1 produce names. A
        /// missing cursor or batch, a null entry, or a null or empty NAME is passed over without
        /// error. A reply with any other OK value goes to H(tdoc, true).
        /// </summary>
        private void WriteCollections(mjB Q, mne<mys> tserver) {
            for (int nxc = 0; nxc < tserver.P(); nxc++) {
                mys tdoc = tserver.x(nxc);
                double ok = (double)(Double)tdoc.d("OK");
                if (ok == 1) {
                    mys cursor = (mys)tdoc.d("cursor");
                    if (cursor != null) {
                        myy firstBatch = (myy)cursor.d("FIRSTBATCH");
                        if (firstBatch != null) {
                            for (int nx = 0; nx < firstBatch.T(); nx++) {
                                mys collectionNode = (mys)firstBatch.s(nx);
                                if (collectionNode == null) continue;

                                string collectionName = (string)collectionNode.d("NAME");
                                if (collectionName == null || collectionName.Length <= 0) continue;

                                Q.Dr("name", collectionName);
                                Q.vK();
                            }
                        }
                    }
                } else {
                    H(tdoc, true);
                    continue;
                }
            }
        }
    }

    /// <summary>
    /// Reads a sample of documents from one collection, with the sampling value as the cursor
    /// limit. Each key is reported with the type string seen most often for it. With
    /// flattenobjects, nested documents are walked by FlattenDocument and keys get joined names and
    /// paths; otherwise only top-level elements count.
    /// </summary>
    class mDq : myf, ae {
        public string DG() {
            string info =
                // <FN><FN3Desc>
                @"<rsb:info desc='Lists the keys in the collection.'>" +
                // </FN3Desc><FN3Arg>
                // Server
                @"<input name='server' desc='The server address' required='true' default='127.0.0.1' />" +
                // Port
                @"<input name='port' desc='The server port' default='27017' />" +
                // Timeout
                @"<input name='timeout' desc='TBD.' default='30' />" +
                // Username
                @"<input name='user' desc='The username for authentication' />" +
                // Password
                @"<input name='password' desc='The password for authentication' />" +
                // Database Name
                @"<input name='database' desc='The database name' required='true' />" +
                // Collection Name
                @"<input name='collection' desc='The collection name.' required='true' />" +
                // Sampling
                @"<input name='sampling' desc='The number of sampling rows to determinate the type.' required='true' default='100' />" +
                // Outputs
                @"<output name='keyname' desc='The name of the key.' />" +
                @"<output name='datatype' desc='The data type of the column.' />" +
                // </FN3Util></FN>
                @"</rsb:info>";

            return info;
        }

        public void KE(mjB Q) {
            l(Q);

            string databaseName = Q.vX("database");
            string authDatabaseName = Q.vX("authdatabase");
            string mongodbCatalogPath = Q.vX("mongodbcatalog");
            string collectionName = Q.vX("collection");
            int nu = myf.b(Q, "sampling", 100);
            bool slaveOk = mPo.yi(Q.vX("slaveok"), false);
            bool flattenObjects = mPo.yi(Q.vX("flattenobjects"), false);
            string readPref = Q.vX("readpreference");

            // flattenarrays takes one of three forms. If absent or blank it gives 0, and text that
            // mPo.f accepts gives that number. When mPo.f throws, the text goes to myf.o, the
            // result becomes arrayFieldFlattenMap, and arrayFlattenValue stays 0. FlattenDocument
            // looks the map up by column name and treats the number as a cap for every column.
            string arrayFlattenStr = Q.vX("flattenarrays");
            int arrayFlattenValue = 0;
            mns arrayFieldFlattenMap = null;
            if (arrayFlattenStr == null)
                arrayFlattenValue = 0;
            else {
                arrayFlattenStr = arrayFlattenStr.Trim();
                if (arrayFlattenStr.Length == 0)
                    arrayFlattenValue = 0;
                else {
                    try {
                        arrayFlattenValue = mPo.f(arrayFlattenStr, 0);
                    } catch (Exception ee) {
                        arrayFieldFlattenMap = myf.o(arrayFlattenStr);
                    }
                }
            }

            k("operation: listkeys");
            k("database: " + databaseName);
            k("collection: " + collectionName);
            k("sampling: " + nu);
            x();

            mDf manager = R(Q);
            mDH dbOperator = new mDH(manager);

            // options starts from mys.cbw. When readpreference is given, it also gets an empty
            // $query and a $readPreference document whose mode is readPref, and the same object is
            // then sent as the query.
            mys options = mys.cbw;

            if (!mPo.Nl(readPref)) {
                myf.m(readPref);

                mys readPreference = new mys();
                readPreference.H("mode", readPref);

                options.d("$query", new mys());
                options.d("$readPreference", readPreference);
            }

            // nu goes in as cursorLimit, with batch size 0 and no field selector. tserver.B holds
            // the reply documents that CollectKeys examines.
            mlt tserver = dbOperator.g(databaseName, authDatabaseName, mongodbCatalogPath, collectionName, options, null, 0, nu, null, slaveOk);
            CollectKeys(Q, tserver.B, flattenObjects, arrayFlattenValue, arrayFieldFlattenMap);
            x();
        }

        /// <summary>
        /// Walks one document recursively and records each leaf key in keyRegister, which maps each
        /// key to a map of type string to count. parentContainer is null only at the top, so the
        /// joined name at the first nested level becomes the container for everything below it.
        /// oKeys, oContainers and oRootElement are appended together on a key's first sighting, so
        /// index n names the same key in all three.
        /// </summary>
        private void FlattenDocument(mys bsonD, string parentContainer, string columnName, string rootElement,
            mns keyRegister, mnW oKeys, mnW oContainers, mnW oRootElement, int arrayFlatValue, mns arrayFieldFlatMap) {

            myV bsonValue = bsonD;
            int bsonLength = bsonD.T();
            // When bsonValue.T() is 4, the number of elements walked is capped. With a map, a
            // columnName listed in it is capped at its value parsed by mPo.NA, unless that value
            // is -1 or not below the element count; a columnName missing from the map walks
            // nothing. Without a map, arrayFlatValue caps the walk the same way. For example,
            // arrayFlatValue 2 on 5 elements walks 2, -1 or 7 walks all 5, and the default 0 walks
            // none.
            if (bsonValue.T() == 4) {
                if (arrayFieldFlatMap != null) {
                    if (arrayFieldFlatMap.ContainsKey(columnName)) {
                        int componentLength = mPo.NA((string)arrayFieldFlatMap.u(columnName));
                        if (componentLength < bsonD.T() && componentLength != -1)
                            bsonLength = componentLength;
                    } else
                        bsonLength = 0;
                } else if ((arrayFlatValue < bsonD.T()) && (arrayFlatValue != -1))
                    bsonLength = arrayFlatValue;
            }

            for (int n = 0; n < bsonLength; n++) {
                myW be = bsonD.C(n);
                if (be == null) continue;

                string en, ec;
                // Names join with "_" and paths with ".". Inside column "address" with root
                // "address", and with mPo.Nl false for both, element "city" gets key
                // "address_city" and path "address.city".
                if (!mPo.Nl(columnName))
                    en = columnName + "_" + be.e();
                else
                    en = be.e();

                if (!mPo.Nl(rootElement))
                    ec = rootElement + "." + be.e();
                else
                    ec = be.e();

                int bdataType = be.m();
                // Elements whose be.m() is 3 are not registered themselves. The walk continues
                // inside them, with en as the new columnName and ec as the new root.
                if (bdataType == 3) {
                    FlattenDocument((mys)be.o(), parentContainer == null ? en : parentContainer, en, ec, keyRegister, oKeys, oContainers, oRootElement, arrayFlatValue, arrayFieldFlatMap);
                } else {
                    string bdm = be.Q();
                    // Each sighting of key en adds one to the count for its type string be.Q(),
                    // and a new map starts at 1 on the first sighting. For example, a key seen
                    // twice with one type and once with another ends with counts 2 and 1.
                    if (keyRegister.ContainsKey(en)) {
                        mns typeMap = (mns)keyRegister.u(en);
                        int valueCount = 0;
                        if (typeMap.ContainsKey(bdm))
                            valueCount = (int)typeMap.u(bdm);
                        typeMap.o(bdm, ++valueCount);
                    } else {
                        mns typeMap = new mns();
                        typeMap.o(bdm, 1);
                        keyRegister.o(en, typeMap);

                        oKeys.Add(en);
                        oContainers.Add(parentContainer);
                        oRootElement.Add(ec);
                    }

                    // An element whose be.m() is 4 is registered as a key and then also walked,
                    // but only while the current container's bsonValue.T() is not 4. Such elements
                    // directly inside a container whose T() is 4 are registered without being
                    // walked.
                    if (bdataType == 4 && bsonValue.T() != 4) {
                        FlattenDocument((mys)be.o(), parentContainer == null ? en : parentContainer, en, ec, keyRegister, oKeys, oContainers, oRootElement, arrayFlatValue, arrayFieldFlatMap);
                    }
                }
            }
        }

        /// <summary>
        /// An empty sample still yields one key, _id, with datatype myV.m(7).
        /// </summary>
        private void CollectKeys(mjB Q, mne<mys> recordSet, bool flattenObjects, int arrayFlattenValue, mns arrayFieldFlattenMap) {
            if (recordSet.P() == 0) {
                Q.Dr("columnbsonpath", "_id");
                Q.Dr("keyname", "_id");
                Q.Dr("datatype", myV.m(7));
                k("columnbsonpath: _id");
                k("keyname: _id");
                k("datatype: " + myV.m(7));
                Q.vK();
                return;
            }

            if (flattenObjects) {
                mns keyRegister = new mns();
                mnW oKeys = new mnW();
                mnW oContainers = new mnW();
                mnW oRootElement = new mnW();

                for (int n = 0; n < recordSet.P(); n++) {
                    mys doc = recordSet.x(n);
                    FlattenDocument(doc, null, "", "", keyRegister, oKeys, oContainers, oRootElement, arrayFlattenValue, arrayFieldFlattenMap);
                }

                // Keys come out in first-seen order. For each key the type with the highest count
                // wins, and because the test is a strict greater-than, a tie keeps whichever type
                // the enumerator yields first. For example, 60 sightings of one type against 40 of
                // another report the first type.
                for (int n = 0; n < oKeys.n(); n++) {
                    string key = (string)oKeys.m(n);
                    string container = (string)oContainers.m(n);
                    string rootElement = (string)oRootElement.m(n);
                    mns typeMap = (mns)keyRegister.u(key);
                    if (typeMap == null) continue;

                    mnf en = typeMap.n();
                    string keyDataType = null;
                    int mc = 0;
                    while (en.vX()) {
                        string d2key = (string)en.vB();
                        int d2value = (int)typeMap.u(d2key);
                        if (d2value > mc) {
                            mc = d2value;
                            keyDataType = d2key;
                        }
                    }
                    if (keyDataType != null) {
                        Q.Dr("columnbsonpath", rootElement);
                        Q.Dr("rootelement", container);
                        Q.Dr("keyname", key);
                        Q.Dr("datatype", keyDataType);
                        k("columnbsonpath:" + rootElement);
                        k("rootelement:" + container);
                        k("keyname: " + key);
                        k("datatype: " + keyDataType);
                        Q.vK();
                    }
                }
            } else {
                // Only top-level elements of each sampled document are counted here.
                // columnbsonpath repeats the key name, and no rootelement value is passed to Q for
                // these keys.
                mns keyRegister = new mns();
                mnW oKeys = new mnW();

                for (int n = 0; n < recordSet.P(); n++) {
                    mys doc = recordSet.x(n);

                    for (int d = 0; d < doc.T(); d++) {
                        myW bdo = doc.C(d);
                        if (bdo == null) continue;

                        string bkey = bdo.e();
                        string bdm = bdo.Q();
                        if (keyRegister.ContainsKey(bkey)) {
                            mns typeMap = (mns)keyRegister.u(bkey);
                            int valueCount = 0;
                            if (typeMap.ContainsKey(bdm))
                                valueCount = (int)typeMap.u(bdm);
                            typeMap.o(bdm, ++valueCount);
                        } else {
                            mns typeMap = new mns();
                            typeMap.o(bdm, 1);
                            keyRegister.o(bkey, typeMap);

                            oKeys.Add(bkey);
                        }
                    }
                }

                for (int n = 0; n < oKeys.n(); n++) {
                    string key = (string)oKeys.m(n);
                    mns typeMap = (mns)keyRegister.u(key);
                    if (typeMap == null) continue;

                    mnf en = typeMap.n();
                    string keyDataType = null;
                    int mc = 0;
                    while (en.vX()) {
                        string d2key = (string)en.vB();
                        int d2value = (int)typeMap.u(d2key);
                        if (d2value > mc) {
                            mc = d2value;
                            keyDataType = d2key;
                        }
                    }
                    if (keyDataType != null) {
                        Q.Dr("columnbsonpath", key);
                        Q.Dr("keyname", key);
                        Q.Dr("datatype", keyDataType);
                        k("columnbsonpath: " + key);
                        k("keyname: " + key);
                        k("datatype: " + keyDataType);
                        Q.vK();
                    }
                }
            }
        }
    }
}
