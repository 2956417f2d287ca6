/*
 * Runs one command on an exec channel and feeds it standard input. pMK makes the optional pty
 * call, sends the "exec" request with the stored command and resets the state. F() then steps
 * through states held in the inherited a field: 0 starts, 1 sends chunks from the stream t, 2
 * sends chunks from the file named by W, and 3 finishes and returns to 0. Without M, F() loops
 * until done and throws any stored error; with M, it does one step per call and pMp drives it. pMt
 * marks the process finished, reports its exit status and releases the channel.
 */
using System;

namespace dds240O
{
    internal sealed class WPn : WPq
    {
        private Ikd stdInFile = null;
        public WPn(String name) : base(name)
        {
            // Exec channels default to no pty; pMH sets this again because WPq.pMH leaves the pty
            // setting untouched.
            R(false);
        }
        public override void pMH()
        {
            R(false);
            base.pMH();
        }
        public override void pMK(WPU session)
        {
            base.pMK(session);
            if (v())
            {
                session.Y(this, C(), l(), T(), s(), IWz.Jg(w()));
            }
            // base.F() reads the command from WPq, because F in this class is the sending loop and
            // hides the inherited getter.
            session.C(this, "exec", base.F());
            a(false);
            ((Wyz)this).a = 0;
        }
        public override void Vj(Wyz other)
        {
            base.Vj(other);
        }
        public override void pMp()
        {
            // pMp only continues a run that F() has already started; in state 0 it does nothing.
            if ((M && ((Wyz)this).a != 0))
            {
                F();
            }
        }
        public String F()
        {
            while (true)
            {
                try
                {
                    // An error stored during an earlier step ends the run at the next call, so no
                    // more data is sent.
                    if (((Wyz)this).a != 0 && ((Wyz)this).U != null)
                    {
                        throw ((Wyz)this).U;
                    }
                    bool chunkSent = false;
                    switch (((Wyz)this).a)
                    {
                        case 0:
                            ((Wyz)this).U = null;
                            if (M)
                            {
                                p = kab.pDz();
                            }
                            ((Wyz)this).a = 1;
                            break;
                        case 1:
                        case 2:
                            if (((Wyz)this).a == 1)
                            {
                                // Each pass sends at most one chunk of 0x4000 (16384) bytes from
                                // t, and state 1 keeps reading until a read returns 0 or less.
                                if (t != null)
                                {
                                    try
                                    {
                                        int totalRead = 0;
                                        byte[] buffer = new byte[0x4000];
                                        if ((totalRead = t.Lz(buffer, 0, buffer.Length)) > 0)
                                        {
                                            v(buffer, 0, totalRead);
                                            chunkSent = true;
                                        }
                                    }
                                    catch (System.IO.IOException e)
                                    {
                                        throw new WIk(305, ("Could not send std in to executing command: " + WIk.C(e)));
                                    }
                                }
                                // When t is absent or exhausted, the file named by o() is opened,
                                // the byte counter kfh is reset and the state moves to 2; if the
                                // open fails, error 305 is raised.
                                if (!chunkSent)
                                {
                                    if (!IWz.Dg(o()))
                                    {
                                        try
                                        {
                                            stdInFile = new Ikd(o());
                                            kab.el(("[StdInFile] Start sending \"" + W + "\"."));
                                            kfh = 0;
                                        }
                                        catch (System.Exception e)
                                        {
                                            throw new WIk(305, ("An I/O exception has occurred: " + WIk.C(e)));
                                        }
                                    }
                                    ((Wyz)this).a = 2;
                                }
                            }
                            // The file is read in the same pass whenever the stream sent nothing,
                            // so switching from stream to file takes no extra call.
                            if (!chunkSent)
                            {
                                if (stdInFile != null)
                                {
                                    try
                                    {
                                        int totalRead = 0;
                                        byte[] buffer = new byte[0x4000];
                                        // Example: a 40000-byte file is sent as 16384, 16384 and
                                        // 7232 bytes, and kfh is logged as 16384, 32768 and 40000;
                                        // the next read returns 0, logs the finish and closes the
                                        // file.
                                        if ((totalRead = stdInFile.Lz(buffer, 0, buffer.Length)) > 0)
                                        {
                                            v(buffer, 0, totalRead);
                                            kfh += totalRead;
                                            kab.el(("[StdInFile] " + kfh + " bytes sent for \"" + W + "\"."));
                                            chunkSent = true;
                                        }
                                        else
                                        {
                                            kab.el(("[StdInFile] Finish sending \"" + W + "\"."));
                                        }
                                    }
                                    catch (System.IO.IOException e)
                                    {
                                        throw new WIk(305, ("An I/O exception has occurred: " + WIk.C(e)));
                                    }
                                    if (!chunkSent)
                                    {
                                        try
                                        {
                                            // Close errors are ignored, and the reference is
                                            // cleared either way so the file is not read again.
                                            stdInFile.zq();
                                        }
                                        catch (System.Exception)
                                        {
                                        }
                                        stdInFile = null;
                                    }
                                }
                                // When neither source has anything left, W is cleared and the
                                // state moves to 3.
                                if (!chunkSent)
                                {
                                    W = "";
                                    ((Wyz)this).a = 3;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
                catch (System.Exception e)
                {
                    try
                    {
                        // The close has its own try block, so a missing file or a failing close
                        // does not replace the error being handled.
                        stdInFile.zq();
                    }
                    catch (System.Exception)
                    {
                    }
                    stdInFile = null;
                    if (e is WIk)
                    {
                        ((Wyz)this).U = (WIk)e;
                    }
                    else
                    {
                        ((Wyz)this).U = new WIk(e);
                    }
                    kab.P(p, ((Wyz)this).U.E(), ((Wyz)this).U.v());
                    ((Wyz)this).a = 3;
                }
                if (((Wyz)this).a == 3)
                {
                    // h() is called only when KP() returns an object whose yW() is above 0;
                    // otherwise F() returns without waiting for the process to exit.
                    Km();
                    if (KP() != null && KP().yW() > 0)
                    {
                        h();
                    }
                    ((Wyz)this).a = 0;
                    break;
                }
                else if (M)
                {
                    break;
                }
            }
            if (((!M) && ((Wyz)this).U != null))
            {
                throw ((Wyz)this).U;
            }
            return p;
        }
        /// <summary>
        /// Pumps kab.yf() until pMt has set the finished flag, and throws error 1001 if kab.Vc()
        /// turns false first. Errors from the later Ki() call are reported through kab.P and not
        /// thrown.
        /// </summary>
        public void h()
        {
            while (!U())
            {
                kab.yf();
                if (U())
                {
                    break;
                }
                else if (!kab.Vc())
                {
                    throw new WIk(1001,"Command execution failed: server disconnected before the process exited.");
                }
            }
            try
            {
                Ki();
            }
            catch (WIk e)
            {
                kab.P(p,e.E(), e.v());
            }
        }
        /// <summary>
        /// Repeats WPq.pMt's steps and adds a report: in M mode kab.Q receives error 0 and empty
        /// text unless an error is stored, together with the exit status from a().
        /// </summary>
        public override void pMt()
        {
            a(true);
            if (M)
            {
                int errorCode;
                String errorText;
                if (((Wyz)this).U != null)
                {
                    errorCode = ((Wyz)this).U.E();
                }
                else
                {
                    errorCode = 0;
                }
                if (((Wyz)this).U != null)
                {
                    errorText = ((Wyz)this).U.v();
                }
                else
                {
                    errorText = "";
                }
                kab.Q(p, errorCode, errorText, a());
            }
            IIL.h(j);
            ((Wyz)this).l();
        }
    }
}
