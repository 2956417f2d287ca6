/*
 * Storage handler for the LocalFile and UNC kinds returned by R. Fr either takes the stream the
 * context already holds or opens the resource's path itself. It rewinds the stream when By()
 * allows, and Pump then pushes the bytes to the listener in 10240-byte chunks until the stream
 * runs out or Bk sets the cancelled flag. Fv lists a folder, Fu and NP pass paths to pO helpers,
 * and move and upload throw pS. yI notifies the listener and calls yI on the stream only when this
 * class opened it.
 */
using System;

namespace rxo220u
{
    internal class SIB : SMQ, IX
    {
        private readonly SeV listener;

        private readonly Seh context;

        private SMS stream = null;

        /// <summary>
        /// Bk sets this flag and Pump checks it before each read, so a cancel takes effect at the
        /// next chunk boundary.
        /// </summary>
        private bool cancelled = false;

        public SIB(Seh context, SeV listener)
        {
            this.context = context;
            this.listener = listener;
        }

        public void Fr(SeS resource)
        {
            try
            {
                if (this.context.E() == null)
                {
                    this.context.K().A(On.s, "ReadFromLocalFile");
                    Sen.O(resource.S());
                    int rowScanDepth = pO.Qw(this.context.K("RowScanDepth"), 0x3e8);
                    this.stream = SMp.C(resource.S(), false, rowScanDepth * 0x800);
                }
                else
                {
                    this.stream = this.context.E();
                }
                // The stream goes back to offset 0 only when By() is true; otherwise it is read
                // from its current position.
                if (this.stream.By())
                {
                    this.stream.Nt(0L, SMB.Begin);
                }
                this.Pump();
            }
            catch (Exception exception)
            {
                throw Sen.w(exception);
            }
        }

        public void Bk()
        {
            this.cancelled = true;
            if (this.listener != null)
            {
                this.listener.w();
            }
        }

        public SIl Fv(SeS resource)
        {
            this.context.K().A(On.s, "ListFilesFromLocalFolder");
            SIl result;
            try
            {
                string folder = resource.S();
                // The folder must end with the cuB.Y() separator so that joining it with an entry
                // name below gives a full path.
                if (!folder.EndsWith(cuB.Y()))
                {
                    folder = string.Concat(folder, cuB.Y());
                }
                ctt lister = new ctt(null);
                ctp[] found = lister.DQ(folder, "*", "all");
                if (found != null)
                {
                    SIl entries = Sen.K(this.context);
                    for (int i = 0; i < found.Length; i++)
                    {
                        ctp item = found[i];
                        string name = item.i;
                        // Directory names also get the separator appended, so the path can be
                        // passed back to Fv. The flag given to SeS is the negation of isDirectory.
                        bool isDirectory = pO.QN(item.A, "dir");
                        if (isDirectory)
                        {
                            name = string.Concat(name, cuB.Y());
                        }
                        entries.Add(new SeS(this.context.Y(), string.Concat(folder, name), item.i, !isDirectory, item.cji));
                    }
                    result = entries;
                }
                else
                {
                    // A null result from DQ produces an empty list, not null.
                    result = Sen.K(this.context);
                }
            }
            catch (Exception exception)
            {
                throw Sen.w(exception);
            }
            return result;
        }

        public bool Fu(SeS resource)
        {
            this.context.K().A(On.s, "DeleteLocalFile");
            bool isDirectory = pO.WX(resource.S());
            if (isDirectory)
            {
                return pO.WC(resource.S());
            }
            else
            {
                return pO.WO(resource.S());
            }
        }

        public void NP(SeS source, SeS destination)
        {
            pO.p(source.S(), destination.S(), true);
        }

        public void NQ(SeS source, SeS destination)
        {
            throw new pS("The 'MOVE' operation is not supported for this storage.");
        }

        public void Ng(SeS resource, cIZ content)
        {
            throw new pS("The 'UPLOAD' operation is not supported for this storage.");
        }

        public void yI()
        {
            if (this.listener != null)
            {
                this.listener.O();
            }
            // Only a stream this class opened is passed to yI, so a stream owned by the context is
            // left alone. Any exception thrown here is swallowed.
            if (this.context.E() == null && this.stream != null)
            {
                try
                {
                    this.stream.yI();
                }
                catch (Exception)
                {
                }
            }
        }

        public static Sec[] R()
        {
            return new Sec[] { Sec.LocalFile, Sec.UNC };
        }

        private void Pump()
        {
            byte[] buffer = new byte[10240];
            long total = 0L;
            int chunkSize = 10240;
            int read;
            // The chunk size equals the buffer length. The listener receives the running byte
            // total, for example 10240 and then 20480 after two full reads. v(1) runs after the
            // loop whether it ended at end of stream or on cancel.
            while (!this.cancelled && (read = this.stream.Ik(buffer, 0, chunkSize)) > 0)
            {
                total = total + read;
                this.listener.n(1, total, 0, buffer, 0, read);
            }
            this.listener.v(1);
        }
    }
}
