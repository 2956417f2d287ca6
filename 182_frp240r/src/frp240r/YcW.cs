/*
 * Path-based file operations on top of YcP. Every public method splits its path with YHF.lU into
 * bucket and object path, selects the bucket through SetBucket (an empty bucket throws error 604),
 * and then calls an inherited operation. Folder methods make the object path end in "/". The
 * listing and bulk methods page with jy until R(g()) is no longer positive. Renaming always throws
 * error 601.
 */
using System;

namespace frp240r
{
    internal sealed partial class YcW : YcP
    {
        public YcW(object owner, object context, Ycz component)
            : base(owner, context)
        {
            v = component;
        }

        /// <summary>
        /// hU either returns normally, meaning present, or throws uXP, meaning absent; other
        /// exceptions propagate.
        /// </summary>
        private bool ItemExists(string path)
        {
            bool result;
            try
            {
                hU(path);
                result = true;
            }
            catch (uXP)
            {
                result = false;
            }

            return result;
        }

        private void SetBucket(uMP bucket)
        {
            if (bucket.g() == 0)
            {
                throw new uXP(604, "RemotePath must be specified.");
            }

            B(bucket.t());
        }

        /// <summary>
        /// Runs hY on the single object path; k(string) uses hY per listed entry in the same way.
        /// </summary>
        public void M(string path)
        {
            uMP bucket = new uMP();
            uMP objectPath = new uMP();
            YHF.lU(path, bucket, objectPath, true);
            SetBucket(bucket);
            hY(objectPath.t());
        }

        public void q(string path)
        {
            uMP bucket = new uMP();
            uMP objectPath = new uMP();
            YHF.lU(path, bucket, objectPath, true);
            SetBucket(bucket);
            hS(objectPath.t());
        }

        /// <summary>
        /// When the bucket part is empty, jx is called and no listing state is touched.
        /// </summary>
        public void a(string path, bool recursive)
        {
            uMP bucket = new uMP();
            uMP objectPath = new uMP();
            YHF.lU(path, bucket, objectPath, true);
            if (bucket.g() == 0)
            {
                jx();
                return;
            }

            B(bucket.t());
            if (!recursive)
            {
                I("/");
            }

            if (objectPath.g() > 0L)
            {
                // Example: "docs" becomes "docs/"; a path already ending in "/" is unchanged.
                if (!objectPath.rlw("/"))
                {
                    objectPath.rlG("/");
                }

                hr(objectPath.t());
                hq(pw: true);
            }

            // At least one jy call, then more while R(g()) is positive. The finally block clears
            // I, hr and z and turns hq off even on failure.
            try
            {
                do
                {
                    jy();
                }
                while (R(g()) > 0);
            }
            finally
            {
                I("");
                hr("");
                z("");
                hq(pw: false);
            }
        }

        /// <summary>
        /// With no object path jh runs; otherwise hG gets the path with a trailing "/".
        /// </summary>
        public void x(string path)
        {
            uMP bucket = new uMP();
            uMP objectPath = new uMP();
            YHF.lU(path, bucket, objectPath, true);
            SetBucket(bucket);
            if (objectPath.g() == 0)
            {
                jh();
                return;
            }

            if (!objectPath.rlw("/"))
            {
                objectPath.rlG("/");
            }

            hG(objectPath.t());
        }

        public void k(string path)
        {
            uMP bucket = new uMP();
            uMP objectPath = new uMP();
            YHF.lU(path, bucket, objectPath, true);
            SetBucket(bucket);
            int index = 0;
            int next;
            // An empty object path triggers hY for each entry on each page, followed by jm. No
            // try/finally clears z afterwards.
            if (objectPath.g() == 0)
            {
                jy();
                while (true)
                {
                    if (index >= rKH()
                        .Count)
                    {
                        if (R(g()) > 0)
                        {
                            jy();
                            // The index is reset to 0 after each further jy so the next page is
                            // read from its start.
                            index = 0;
                            continue;
                        }

                        jm();
                        return;
                    }

                    hY(((uHH)rKH()[index]).W());
                    next = checked(index + 1);
                    index = next;
                }
            }

            if (!objectPath.rlw("/"))
            {
                objectPath.rlG("/");
            }

            hY(objectPath.t());
        }

        /// <summary>
        /// Always throws error 601; neither argument is used.
        /// </summary>
        public void W(string oldPath, string newPath)
        {
            throw new uXP(601, "RenameFile is not supported for IBMStorage.");
        }

        public void f(string path, bool overwrite)
        {
            uMP bucket = new uMP();
            uMP objectPath = new uMP();
            YHF.lU(path, bucket, objectPath, true);
            SetBucket(bucket);
            // Error 608 is raised only when overwrite is false and ItemExists finds the object.
            if (!overwrite && ItemExists(objectPath.t()))
            {
                throw new uXP(608, "Item with the same name already exists.");
            }

            hG(objectPath.t());
        }

        public void B(string sourcePath, string destinationPath)
        {
            uMP sourceBucket = new uMP();
            uMP sourceObject = new uMP();
            uMP destinationBucket = new uMP();
            uMP destinationObject = new uMP();
            YHF.lU(sourcePath, sourceBucket, sourceObject, true);
            YHF.lU(destinationPath, destinationBucket, destinationObject, true);
            // Destination is validated before source, leaving the source bucket selected for h,
            // which takes destination bucket and key as arguments.
            SetBucket(destinationBucket);
            SetBucket(sourceBucket);
            h(sourceObject.t(), destinationBucket.t(), destinationObject.t());
        }
    }
}
