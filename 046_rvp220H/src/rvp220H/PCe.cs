/*
 * Appends incoming rows to a CSV target. It works out a file URI, then hands currentFile.H and the
 * parameter row to context.NB. A per-connection current-file record from MeldaNix.T is reused
 * across calls; when there is none, a BEGIN call through MeldaNix creates it. In FilePerBatch mode
 * P builds a batch file name in a folder, and INTERNAL_COMMIT is issued right after the write.
 * Otherwise the target is the table name under the base folder. x works out the same kind of name
 * from context parameters alone.
 */
using System;
using System.IO;
using evdefen.oauth;
using evdefen.dataweb;

using evdefen.util;

using evdefen.providerframework;
using evdefen.providerframework.remospi;
using static rvp220H.MeldaNix;

namespace rvp220H
{
    /// <summary>
    /// An operation class that implements CSV file appending
    /// </summary>
    internal class PCe : PCS, ell
    {
        /// <summary>
        /// The current file is fetched from T before the URI is built, because batch names use its
        /// r counter and its Q value.
        /// </summary>
        public void Xc(CWh context)
        {
            this.l(context); // base class method call to establish Query, Connection, Parameters, and Session properties

            PCW format = PCW.u(context, U, U.jE("table"), E.At());

            string insertMode = ShP.yP(U.jE("InsertMode"), "SingleFile");

            // url to modify
            string uri = U.jE("uri");

            // extension taken from the table name, which is then stripped of it
            string extension = null;
            string tableName = U.jE("table");
            try
            {
                if (tableName != null)
                {
                    extension = ShP.cE(tableName);
                    tableName = ShP.cs(tableName);
                }
            }
            catch (System.IO.IOException)
            {
                // Don't do anything - just use table as it is
            }

            // Only a value matching FilePerBatch through ShP.yW takes the batch branch; every
            // other InsertMode value goes down the single-file path.
            Boolean filePerBatch = ShP.yW(insertMode, "FilePerBatch");


            // the file we are writing to, prepared if needed
            QU currentFile = T(context);

            if (filePerBatch)
            {
                // Batch mode: P gives folder plus batch file name, using the format's naming
                // convention gou and folder flag gov.
                uri = P(uri, tableName, currentFile, format.gou, format.gov);
            }
            else
            {
                if (tableName != null)
                {
                    // Single-file mode with a table: the table name is joined onto the base URI's
                    // folder by q.
                    uri = q(uri, tableName, true);
                }
                else
                {
                    // uri is already the target
                }
            }

            // An extension is appended only when ShP.cE finds none in the URI. The table's own
            // extension is used when one was split off, and .csv otherwise.
            if (ShP.wL(ShP.cE(uri)))
            {
                if (ShP.wL(extension))
                {
                    uri += ".csv";
                }
                else
                {
                    uri += extension;
                }
            }

            // A d of -1 marks a record that is not yet bound. The first call fixes d, the URI M
            // and the insert mode E, and later calls leave them unchanged.
            if (currentFile.d == -1)
            {
                currentFile.d = ShP.cd(uri);
                currentFile.M = uri;
                currentFile.E = insertMode;
            }

            // expose chosen file

            if (ShP.wL(U.jE("OutputStreamURI")))
            {
                // Written only when ShP.wL holds for the current value; any other caller-supplied
                // OutputStreamURI is kept.
                U.cY("OutputStreamURI", uri);
            }

            U.cY("Delimiter", S(format));

            if (format.c)
            {
                // hide row number on insert
                U.cY("HideRowNumber", "true");
            }

            string resolvedUri;
            try
            {
                resolvedUri = ShP.cN(uri);
            }
            catch (System.Exception)
            {
                // If ShP.cN throws, the raw URI is used for the comparison below.
                resolvedUri = uri;
            }

            // When ShP.yC says the resolved target differs from the previous call's w,
            // currentFile.H.n(true) is called. This check must come before w is overwritten on the
            // next line.
            if (!ShP.yC(resolvedUri, currentFile.w))
            {
                currentFile.H.n(true);
            }

            currentFile.w = resolvedUri;

            // If we are to set headers ourself, then do so
            if (ShP.yW(insertMode, "SingleFile") && format.gon)
            {
                // Headers from format.C() are set only in SingleFile mode with a fixed-length
                // format.
                currentFile.H.e(format.C());
            }




            // currentFile.H runs with U, which now carries the Delimiter, HideRowNumber and
            // OutputStreamURI values set above.
            context.NB(currentFile.H, U);

            if (filePerBatch)
            {
                // Commit the batch file right away
                o("INTERNAL_COMMIT", context);
            }
        }

        public string XL()
        {
            String result = null; // no rows to return
            return result;
        }


        /// <summary>
        /// Builds a fresh row from context.sL() plus Verb for MeldaNix, so transaction calls do not
        /// see the URI and Delimiter changes that Xc made to U.
        /// </summary>
        private static void o(string verb, CWh context)
        {
            IlW parameters = context.st();

            ShP.bW(context.sL(), parameters, false);

            parameters.cY("Verb", verb);

            context.NB(new MeldaNix(), parameters);
        }


        /// <summary>
        /// The folder comes from q, with the table appended when createFolder is true, and is
        /// created when ShP.cQ fails. The name is currentFile.Q.cf("") + "_" + r, or tableName +
        /// "_" + r under TableName_BatchNumber. For example, table orders with r = 3 gives
        /// orders_3.
        /// </summary>
        private static string P(string baseUri, string tableName, QU currentFile, string namingConvention, Boolean createFolder)
        {
            // Folder the batch file goes into
            String folder;

            folder = q(baseUri, tableName, createFolder);

            // Create the batch folder if it doesn't exist
            if (!ShP.cQ(folder))
            {
                ShP.cB(folder);
            }


            String fileName = currentFile.Q.cf("") + "_" + currentFile.r;

            if (ShP.yW(namingConvention, "TableName_BatchNumber"))
            {
                fileName = tableName + "_" + currentFile.r;
            }

            string result;

            result = ShP.W(folder, fileName);

            return result;
        }


        /// <summary>
        /// When ShP.hp(baseUri) is false, the folder is ShP.hc(baseUri); otherwise the base URI is
        /// used as it is. The table name is joined on through ShP.W only when appendTable is set.
        /// </summary>
        private static string q(string baseUri, string tableName, Boolean appendTable)
        {
            String folder = baseUri; // The URI resolved earlier

            if (!ShP.hp(baseUri))
            {
                folder = ShP.hc(baseUri);
            }

            String result;

            if (appendTable)
            {
                result = ShP.W(folder, tableName);
            }
            else
            {
                result = folder;
            }

            return result;
        }

        /// <summary>
        /// If the connection has no current file, one BEGIN call is made and the lookup is retried
        /// once. SFC is thrown if there is still no file.
        /// </summary>
        private static QU T(CWh context)
        {
            Stu connection = (Stu)context.jY("connection");

            // determine if a file is in play...
            QU currentFile = MeldaNix.T(connection);

            if (currentFile == null)
            {
                // this will set up a file since one isn't there
                o("BEGIN", context);

                // try again after establishing a file
                currentFile = MeldaNix.T(connection);

                if (currentFile == null)
                {
                    throw new SFC("", "Could not initialize the current file.");
                }
            }

            return currentFile;
        }

        /// <summary>
        /// Works out the relative target name from the Table, InsertMode, BatchNamingConvention and
        /// CreateBatchFolder parameters, falling back to the query's table name. In FilePerBatch
        /// mode it calls T, which may issue BEGIN. For example, table orders with r = 2,
        /// TableName_BatchNumber and the folder flag set gives orders/orders_2, plus ".csv" when no
        /// extension was split off.
        /// </summary>
        public static String x(CWh context)
        {
            string table = ShP.yP(context.jp("Table"), ((etC)context.jY("Query")).D().n());

            String insertMode = ShP.yP(context.jp("InsertMode"), "SingleFile");

            String extension = null;
            try
            {
                if (table != null)
                {
                    extension = ShP.cE(table);
                    table = ShP.cs(table);
                }
            }
            catch (Exception)
            {
                // Do nothing - we weren't able to retrieve an extension..
            }


            String fileName;

            fileName = "";
            if (ShP.yW(insertMode, "FilePerBatch"))
            {
                QU currentFile = T(context);
                String namingConvention = ShP.yP(context.jp("BatchNamingConvention"), "Timestamp_BatchNumber");

                Boolean createBatchFolder = ShP.yO(context.jp("CreateBatchFolder"), true);

                if (createBatchFolder)
                {
                    fileName = table + "/";
                }

                if (ShP.yW(namingConvention, "TableName_BatchNumber"))
                {
                    fileName = fileName + table + "_" + currentFile.r;
                }
                else
                {
                    fileName = fileName + currentFile.Q.cf("") + "_" + currentFile.r;
                }
            }
            else
            {
                if (ShP.wL(table))
                {
                    // SingleFile mode with no table returns "" before the extension step.
                    return fileName;
                }
                else
                {
                    fileName = table;
                }
            }

            if (ShP.wL(ShP.cE(fileName)))
            {
                fileName = fileName + ShP.yP(extension, ".csv");
            }

            return fileName;
        }

    }
}
