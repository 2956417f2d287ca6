/*
 * Path-based file operations over YcX. Each public method splits its path with YHF.lU into bucket
 * and object path and selects the bucket through SetBucket, which throws error 604 for an empty
 * bucket. It then calls one inherited operation, appending "/" to the object path for folder
 * methods. The listing methods page with jy while base.R(g()) is positive. Renaming always throws
 * error 601.
 */
using System;

namespace frp240r
{
    internal sealed partial class Yci : YcX
    {
        public Yci(object owner, object context, Ycz component)
            : base(owner, context)
        {
            esw = component;
        }

        /// <summary>
        /// A uXP from hU means the object is absent; other exception types are not caught here.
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
        /// One hY call on the parsed object path; j(string) reuses hY for each listed entry.
        /// </summary>
        public void I(string path)
        {
            uMP bucket = new uMP();
            uMP objectPath = new uMP();
            YHF.lU(path, bucket, objectPath, true);
            SetBucket(bucket);
            hY(objectPath.t());
        }

        public void x(string path)
        {
            uMP bucket = new uMP();
            uMP objectPath = new uMP();
            YHF.lU(path, bucket, objectPath, true);
            SetBucket(bucket);
            hS(objectPath.t());
        }

        public void f(string path, bool recursive)
        {
            uMP bucket = new uMP();
            uMP objectPath = new uMP();
            YHF.lU(path, bucket, objectPath, true);
            // An empty bucket part calls jx and returns before any listing state is set.
            if (bucket.g() == 0)
            {
                jx();
                return;
            }

            B(bucket.t());
            if (!recursive)
            {
                // base.I is needed because Yci declares its own I(string), which would parse a
                // path and call hY.
                base.I("/");
            }

            if (objectPath.g() > 0L)
            {
                if (!objectPath.rlw("/"))
                {
                    objectPath.rlG("/");
                }

                hr(objectPath.t());
                hq(pw: true);
            }

            try
            {
                do
                {
                    jy();
                }
                while (base.R(g()) > 0);
            }
            finally
            {
                base.I("");
                hr("");
                z("");
                hq(pw: false);
            }
        }

        public void R(string path)
        {
            uMP bucket = new uMP();
            uMP objectPath = new uMP();
            YHF.lU(path, bucket, objectPath, true);
            SetBucket(bucket);
            // No object path calls jh; otherwise the path gets a trailing "/" and goes to hG.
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

        public void j(string path)
        {
            uMP bucket = new uMP();
            uMP objectPath = new uMP();
            YHF.lU(path, bucket, objectPath, true);
            SetBucket(bucket);
            // An empty object path calls hY for every entry of every page. z is cleared in finally
            // even on failure, and jm runs only if the loop completes.
            if (objectPath.g() == 0)
            {
                try
                {
                    jy();
                    int index = 0;
                    int next;
                    while (true)
                    {
                        if (index >= rKH()
                            .Count)
                        {
                            if (base.R(g()) > 0)
                            {
                                jy();
                                // The index restarts at 0 for each new page read through rKH().
                                index = 0;
                                continue;
                            }

                            break;
                        }

                        hY(((uHH)rKH()[index]).W());
                        next = checked(index + 1);
                        index = next;
                    }
                }
                finally
                {
                    z("");
                }

                jm();
                return;
            }

            // Example: "logs" becomes "logs/" before the single hY call.
            if (!objectPath.rlw("/"))
            {
                objectPath.rlG("/");
            }

            hY(objectPath.t());
        }

        /// <summary>
        /// Always throws error 601; both paths are ignored.
        /// </summary>
        public void L(string oldPath, string newPath)
        {
            throw new uXP(601, "RenameFile is not supported for GoogleStorage.");
        }

        public void B(string path, bool overwrite)
        {
            uMP bucket = new uMP();
            uMP objectPath = new uMP();
            YHF.lU(path, bucket, objectPath, true);
            SetBucket(bucket);
            // Error 608 is raised only when overwrite is false and ItemExists finds an object;
            // otherwise hG receives the path unchanged.
            if (!overwrite && ItemExists(objectPath.t()))
            {
                throw new uXP(608, "Item with the same name already exists.");
            }

            hG(objectPath.t());
        }

        public void k(string sourcePath, string destinationPath)
        {
            uMP sourceBucket = new uMP();
            uMP sourceObject = new uMP();
            uMP destinationBucket = new uMP();
            uMP destinationObject = new uMP();
            YHF.lU(sourcePath, sourceBucket, sourceObject, true);
            YHF.lU(destinationPath, destinationBucket, destinationObject, true);
            // The destination bucket is checked first, so the source bucket stays selected when h
            // receives the destination bucket and key.
            SetBucket(destinationBucket);
            SetBucket(sourceBucket);
            h(sourceObject.t(), destinationBucket.t(), destinationObject.t());
        }
    }
}
