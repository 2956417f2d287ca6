using frp240r;
#nullable enable

#region

using System;

#endregion

namespace frp240r
{
    internal class ObY : ObO
    {
        /// <summary>
        /// With a count of 1, a single AF or Ai call releases I. With a count of 0, a later
        /// decrement is still needed, since done starts false.
        /// </summary>
        public ObY(int count)
        {
            remaining = count;
        }

        public void AJ()
        {
        }

        public void AF()
        {
            lock (syncRoot)
            {
                remaining--;
                if (remaining <= 0)
                {
                    done = true;
                    YTc.q(syncRoot);
                }
            }
        }

        public void Db(System.Exception exception)
        {
            lock (syncRoot)
            {
                // Recording an error does not set done; I's loop stops on the non-null error
                // instead. A later error overwrites an earlier one.
                error = exception != null ? exception.Message : null;
                if (error == null)
                {
                    error = "Unrecognized AWS S3 issue while uploading";
                }
            }
        }

        public void DC(System.Exception exception)
        {
            lock (syncRoot)
            {
                error = exception != null ? exception.Message : null;
                if (error == null)
                {
                    error = "Unrecognized AWS S3 issue while delete";
                }
            }
        }

        public void AQ()
        {
        }

        public void Ai()
        {
            lock (syncRoot)
            {
                remaining--;
                if (remaining <= 0)
                {
                    done = true;
                    YTc.q(syncRoot);
                }
            }
        }

        public void I()
        {
            lock (syncRoot)
            {
                while (!done && error == null)
                {
                    YTc.t(syncRoot, 1);
                }
            }

            if (error != null)
            {
                throw new System.Exception(error);
            }
        }

        private int remaining;

        private string? error;

        private bool done;

        private object syncRoot = new object();
    }
}
