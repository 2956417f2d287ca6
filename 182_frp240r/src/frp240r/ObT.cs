/*
 * Runs object-store transfers through YOz clients built from a qY configuration. Each transfer
 * waits on an ObY latch with a count of 1. Gv either starts a transfer and blocks until it
 * finishes, or queues the client and waiter as a PendingTransfer under syncRoot. DJ later waits on
 * and releases the queued transfers for a target, and DF releases them without waiting. FU runs pQ
 * with the ignoreMissing flag and waits at once.
 */
using frp240r;
#nullable enable

#region


#endregion

namespace frp240r
{
    internal class ObT : OGY, OGO
    {
        /// <summary>
        /// Holds a started client and its waiter until Complete or Cancel. Both null the fields, so
        /// a second call on the same entry returns at once.
        /// </summary>
        private sealed class PendingTransfer
        {
            public PendingTransfer(OGJ owner, YOz transferClient, ObY transferWaiter)
            {
                client = transferClient;
                waiter = transferWaiter;
                target = owner;
            }

            /// <summary>
            /// Waits through Db, then calls client.t() in the finally, so t() runs even if the wait
            /// throws.
            /// </summary>
            public void Complete()
            {
                if (client == null)
                {
                    return;
                }
                try
                {
                    Db(waiter!);
                }
                finally
                {
                    client.t();
                    client = null;
                    waiter = null;
                }
            }

            /// <summary>
            /// Calls client.t() without waiting on the waiter.
            /// </summary>
            public void Cancel()
            {
                if (client == null)
                {
                    return;
                }
                try
                {
                    client.t();
                }
                finally
                {
                    client = null;
                    waiter = null;
                }
            }

            public OGJ Target()
            {
                OGJ owner = target;
                return owner;
            }

            private YOz? client;

            private ObY? waiter;

            private OGJ target;
        }

        public ObT(qY configuration)
        {
            settings = configuration;
        }

        public static void Db(ObY waiter)
        {
            waiter.I();
        }

        /// <summary>
        /// The request's target fields come from the arguments. Region and credential fields are
        /// read from the configuration by setting name through Fy.
        /// </summary>
        private YOz CreateClient(string path, string bucket, string key, bool isObject, bool ignoreMissing)
        {
            YYA request = new YYA();
            request.Y = path;
            request.x = bucket;
            request.T = key;
            request.m = isObject;
            request.b = ignoreMissing;
            request.P = settings.Fy("AWSRegion");
            request.k = settings.Fy("AWSAccessKey");
            request.l = settings.Fy("AWSSecretKey");
            request.H = settings.Fy("AwsSessionToken");
            YOz client = YOz.f(request, settings);
            return client;
        }

        /// <summary>
        /// Returns a new instance with its own empty queue and lock; queued transfers are not
        /// shared with it.
        /// </summary>
        public OGO DG(qY configuration)
        {
            OGO transfer = new ObT(configuration);
            return transfer;
        }

        public OlN Dl(OSW statement)
        {
            OlN writer = new Olb(statement);
            return writer;
        }

        public void Gv(OGJ target, string path, OTV parameters, bool deferred)
        {
            // dispose stays true on every path except a successful deferred queueing, so
            // client.t() runs in the finally if a setup call throws or an inline wait ends. A
            // queued client is released later through its PendingTransfer.
            bool dispose = true;
            YOz client = CreateClient(path, target.vA(), target.ve(), target.vp(), false);
            ObY waiter = new ObY(1);
            try
            {
                client.x(waiter);
                client.P(parameters);
                client.pF();
                if (deferred)
                {
                    lock (syncRoot)
                    {
                        pending.s(new PendingTransfer(target, client, waiter));
                    }
                    dispose = false;
                    return;
                }
                // Blocks until the latch releases. An error the waiter recorded is rethrown as an
                // exception.
                Db(waiter);
            }
            finally
            {
                if (dispose)
                {
                    client.t();
                }
            }
        }

        public void FU(OGJ target, string path, bool ignoreMissing)
        {
            YOz client = CreateClient(path, target.vA(), target.ve(), true, ignoreMissing);
            try
            {
                ObY waiter = new ObY(1);
                client.x(waiter);
                client.pQ();
                // client.t() runs in the finally whether or not the wait throws.
                waiter.I();
            }
            finally
            {
                client.t();
            }
        }

        public void DJ(OGJ target)
        {
            // When vv() holds, every queued transfer is completed, not just those for this target.
            bool all = target.vv();
            lock (syncRoot)
            {
                OKT<PendingTransfer> remaining = new OKT<PendingTransfer>();
                try
                {
                    // Entries are dequeued one at a time. Matches are completed, and the others
                    // are moved to the remaining queue.
                    while (pending.t() > 0)
                    {
                        PendingTransfer transfer = pending.R();
                        // Targets are matched by reference, not by equality.
                        if (all || ReferenceEquals(transfer.Target(), target))
                        {
                            transfer.Complete();
                        }
                        else
                        {
                            remaining.s(transfer);
                        }
                    }
                }
                finally
                {
                    // If a Complete throws, the entries not yet examined are moved across here, so
                    // they stay queued. The failing entry has already been dequeued and had its
                    // fields cleared.
                    while (pending.t() > 0)
                    {
                        remaining.s(pending.R());
                    }
                    pending = remaining;
                }
            }
        }

        /// <summary>
        /// Drains the queue like DJ but cancels matching entries instead of waiting on them. There
        /// is no mode that covers all targets here.
        /// </summary>
        public void DF(OGJ target)
        {
            lock (syncRoot)
            {
                OKT<PendingTransfer> remaining = new OKT<PendingTransfer>();
                while (pending.t() > 0)
                {
                    PendingTransfer transfer = pending.R();
                    if (ReferenceEquals(transfer.Target(), target))
                    {
                        transfer.Cancel();
                    }
                    else
                    {
                        remaining.s(transfer);
                    }
                }
                pending = remaining;
            }
        }

        private qO settings;

        /// <summary>
        /// Read and replaced only while syncRoot is held; each drain swaps in a rebuilt queue.
        /// </summary>
        private OKT<PendingTransfer> pending = new OKT<PendingTransfer>();

        private object syncRoot = new object();
    }
}
