/*
 * Maps path-based file operations onto the bucket-and-key calls inherited from Ycl. Each public
 * method first splits the path with YHF.lU into a bucket part and an object path. It then selects
 * the bucket, with SetBucket refusing an empty bucket as error 604, and calls one inherited
 * operation. Folder methods add a trailing "/" to the object path. The listing and bulk methods
 * call jy repeatedly until R(g()) is no longer positive. Renaming always throws error 601.
 */
using System;

namespace frp240r
{
    internal sealed partial class YcG : Ycl
    {
        public YcG(object owner, object context, Ycz component)
            : base(owner, context)
        {
            t = component;
        }

        /// <summary>
        /// Existence is probed by calling hU: a uXP means absent, and any other exception type
        /// escapes to the caller.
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
        /// Calls hY on one object path; c(string) applies the same hY to each listed entry.
        /// </summary>
        public void I(string path)
        {
            uMP bucket = new uMP();
            uMP objectPath = new uMP();
            YHF.lU(path, bucket, objectPath, true);
            SetBucket(bucket);
            hY(objectPath.t());
        }

        public void L(string path)
        {
            uMP bucket = new uMP();
            uMP objectPath = new uMP();
            YHF.lU(path, bucket, objectPath, true);
            SetBucket(bucket);
            hS(objectPath.t());
        }

        /// <summary>
        /// An empty bucket part calls jx and returns before any listing state is set. Otherwise the
        /// bucket is selected directly, since the empty case is already handled.
        /// </summary>
        public void c(string path, bool recursive)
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
            // base.I is required here because an unqualified I(string) would resolve to this
            // class's own I, which parses a path and calls hY.
            if (!recursive)
            {
                base.I("/");
            }

            if (objectPath.g() > 0L)
            {
                // Example: an object path "photos" becomes "photos/" before reaching hr; "photos/"
                // is left as it is.
                if (!objectPath.rlw("/"))
                {
                    objectPath.rlG("/");
                }

                hr(objectPath.t());
                hq(pw: true);
            }

            // jy runs at least once and repeats while R(g()) is positive. The finally block resets
            // base.I, hr, z and hq even if a page call throws, so later calls start clean.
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
                base.I("");
                hr("");
                z("");
                hq(pw: false);
            }
        }

        /// <summary>
        /// An empty object path calls jh on the selected bucket; otherwise hG gets the path with a
        /// trailing "/".
        /// </summary>
        public void g(string path)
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

        /// <summary>
        /// With no object path, hY runs for every entry of every page and then jm runs. A non-empty
        /// path gets a trailing "/" and a single hY.
        /// </summary>
        public void c(string path)
        {
            uMP bucket = new uMP();
            uMP objectPath = new uMP();
            YHF.lU(path, bucket, objectPath, true);
            SetBucket(bucket);
            int index = 0;
            int next;
            if (objectPath.g() == 0)
            {
                jy();
                while (true)
                {
                    // After each further jy the index restarts at 0, so rKH() is read from its
                    // first entry again.
                    if (index >= rKH()
                        .Count)
                    {
                        // Further pages are fetched until R(g()) is no longer positive.
                        if (R(g()) > 0)
                        {
                            jy();
                            index = 0;
                            continue;
                        }

                        jm();
                        return;
                    }

                    hY(((uHH)rKH()[index]).W());
                    // checked makes an int overflow throw instead of wrapping.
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
        /// Both arguments are ignored; the call always fails with error 601.
        /// </summary>
        public void E(string oldPath, string newPath)
        {
            throw new uXP(601, "RenameFile is not supported for Linode.");
        }

        /// <summary>
        /// Unless overwrite is true, an existing object at the path raises error 608. hG then
        /// receives the path with no "/" added.
        /// </summary>
        public void B(string path, bool overwrite)
        {
            uMP bucket = new uMP();
            uMP objectPath = new uMP();
            YHF.lU(path, bucket, objectPath, true);
            SetBucket(bucket);
            if (!overwrite && ItemExists(objectPath.t()))
            {
                throw new uXP(608, "Item with the same name already exists.");
            }

            hG(objectPath.t());
        }

        /// <summary>
        /// The destination bucket is checked first, so the source bucket is the one left selected
        /// when h runs. h is given the destination bucket and key explicitly.
        /// </summary>
        public void k(string sourcePath, string destinationPath)
        {
            uMP sourceBucket = new uMP();
            uMP sourceObject = new uMP();
            uMP destinationBucket = new uMP();
            uMP destinationObject = new uMP();
            YHF.lU(sourcePath, sourceBucket, sourceObject, true);
            YHF.lU(destinationPath, destinationBucket, destinationObject, true);
            SetBucket(destinationBucket);
            SetBucket(sourceBucket);
            h(sourceObject.t(), destinationBucket.t(), destinationObject.t());
        }
    }
}
