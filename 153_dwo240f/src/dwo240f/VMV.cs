/*
 * Exec writes one batch of rows through the current file object. y fetches that object from the
 * connection, sends BEGIN to VMr if it is missing, and throws if it is still missing afterwards.
 * Exec may create the output directory first and records the file on first use. It also sets the
 * delimiter, and when the resolved output path differs from the last one, it calls c.y(true)
 * before writing. In FilePerBatch mode every batch ends with an INTERNAL_COMMIT verb sent to a new
 * VMr.
 */
using System;
using System.Data.Common;
using MelmeTro;

namespace dwo240f
{
    class VMV : VMJ, RSBOperation
    {
        public void Exec(RSBContext context)
        {
            o(context);

            VNE settings = VNE.U(context, X, X.GetAttr("table"), dto.BL());

            string file = X.GetAttr("OutputStreamURI");
            string insertMode = LA.LU(X.GetAttr("InsertMode"), "SingleFile");
            bool isFilePerBatch = LA.NL(insertMode, "FilePerBatch");
            bool isDestination = LA.LS(dto.Wu("IsDestination"), false);

            // && binds tighter than ||. A destination connection therefore always gets its
            // directory checked, and any other connection only in FilePerBatch mode with
            // settings.dwp set.
            if (isFilePerBatch && settings.dwp || isDestination)
            {
                string directory = LA.jY(LA.ot(file, "/", JAE.Q()));

                if (!LA.Q(directory))
                {
                    LA.v(directory);
                }
            }

            VMr.tu currentFile = y(context);

            // An M of -1 is treated here as a file not yet set up, and the first call stores
            // LA.d(file), the path and the insert mode.
            if (currentFile.M == -1)
            {
                currentFile.M = LA.d(file);
                currentFile.v = file;
                currentFile.i = insertMode;
            }

            X.SetAttr("Delimiter", w(settings));
            if(settings.dwi) {
                X.SetAttr("HideRowNumber", "true");
            }

            /*
             * if file is changing, close out the previous file.
             */
            string resolvedFile;
            try
            {
                // If resolving the path throws, the raw path is used for the comparison instead,
                // so the write goes ahead.
                resolvedFile = LA.i(file);
            }
            catch (Exception)
            {
                resolvedFile = file;
            }

            if (!LA.NN(resolvedFile, currentFile.k))
            {
                currentFile.c.y(true);
            }
            // k is updated only after the comparison, so the next batch is compared against this
            // batch's path.
            currentFile.k = resolvedFile;

            if (LA.NL(insertMode, "SingleFile") && settings.X)
            {
                currentFile.c.R(settings.U());
            }

            context.Call(currentFile.c, X);

            if (isFilePerBatch)
            {
                CallVerb("INTERNAL_COMMIT", context);
            }
        }
        public string Info()
        {
            string info = null;
            return info;
        }

        /// <summary>
        /// Each verb gets a fresh item that LA.bP fills from the input item, with Verb set on it,
        /// and is run by a new VMr.
        /// </summary>
        static void CallVerb(string verb, RSBContext context)
        {
            RSBItem item = context.CreateItem();
            LA.bP(context.GetInputItem(), item, false);
            item.SetAttr("Verb", verb);
            context.Call(new VMr(), item);
        }

        protected internal static VMr.tu y(RSBContext a)
        {
            fk connection = (fk)a.GetObject("connection");
            VMr.tu current = VMr.F(connection);

            if (current == null)
            {
                CallVerb("BEGIN", a);
                current = VMr.F(connection);

                if (current == null)
                {
                    throw new RSBException("", "Could not initialize the current file.");
                }
            }
            return current;
        }
    }
}
