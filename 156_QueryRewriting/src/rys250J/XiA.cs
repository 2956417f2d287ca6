/*
 * Drives one client connection on top of an XiS transport. It sends through uQ, copies incoming
 * bytes into the inherited iky buffer via h and q, and tears down in nDt. XiS calls back into
 * q(int) with the connect result, into h with received data and into T(int, string) from Ia. The
 * elw lock guards the shared flags. ikv is the handshake between a blocked sender and the
 * background ReceiveLoop, and t gates nDv until new bytes arrive. ilc is 0 before connect, 1 once
 * connected and 2 after a zero-length receive.
 */
using System;
using System.Threading;
using System.Net.Sockets;
namespace rys250J
{
    internal sealed class XiA : htm
    {

        //处理编解码和进出栈等操作
        XiS transport = null;
        
        eBW connection = null;

        /// <summary>
        /// Position in iky where the next received chunk is copied. nDv and q reset it to n, the
        /// length already buffered, so each copy appends after the existing data.
        /// </summary>
        int writeOffset = 0;

        public XiA(eBW connection
            , object target
            , object settings) : base(connection, null, settings)
        {
            // Passing this as owner and null as target makes XiS route Iv, nav and Ia back to
            // q(int), h and T(int, string), while its inherited listener stays null.
            transport = new XiS(this, null, settings);
            this.connection = connection;
            // Hands a new IPv4 TCP stream socket to the inherited V.
            V(new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp));
        }

        public void T(int timeout)
        {
            if (null != transport)
            {
                transport.nfa(timeout);
            }
        }

        public void T(int code, string message)
        {
            // Reached from XiS.Ia: it runs tW and then reports ec with a null error through the
            // hto view of this object.
            tW();
            ((hto)this).ec(null);
        }

        //连接初始化
        protected override void nDQ()
        {
            // Clears the buffer counters and sets ilc back to 0 before telling the transport to
            // start with l(true); nDt zeroes the same fields on teardown.
            ikq.els = null;
            ila
                = ilb
                = n
                = 0;
            ilc = 0;

            transport.l(true);
        }

        public override void nxv(string value)
        {
            transport.eL(value);
        }

        public override void nxa(int value)
        {
            
            transport.en(value);
        }

        //连接结果通知
        public void q(int result)
        {
            //方法锁定，忽略内部异常

            try
            {
                // Connect result from XiS.Iv, where 0 means success. The whole body runs under
                // elw, and the outer catch swallows any exception, including one rethrown from th,
                // so the caller never sees a failure here.
                lock (elw)
                {
                    imq = false;

                    if (0 == result)
                    {
                        // ilc 1 lets a later zero-length receive move it to 2 and lets nDt wait
                        // for a running send; ikv true releases a waiting sender and t true lets
                        // nDv read.
                        ilc = 1;

                        ikv = t = true;

                        try
                        {
                            th();
                        }
                        catch (htc exc)
                        {
                            // Code 303, together with a non-empty ikq path that does not exist on
                            // disk, is reported through et after tW, and the method returns at
                            // once, skipping te and the XYA.W call below. Any other htc goes on to
                            // the outer catch.
                            if (303 == exc.q()
                                && ((eBY)ikq).q().Length > 0
                                && !System.IO.File.Exists(((eBY)ikq).q()))
                            {
                                try
                                {
                                    this.tW();
                                }
                                catch
                                {
                                }

                                this.et(exc);

                                return;
                            }
                            else
                            {
                                throw exc;
                            }
                        }

                        te();
                    }
                    else
                    {
                        // On a non-zero result the stored ile error is reported through et and
                        // then cleared, so uQ does not rethrow it later.
                        tW();
                        et(ile);
                        ile = null;
                    }

                    XYA.W(elw);
                }
            }
            catch
            {
            }
        }

        //走进线程。在底层读取到数据后回调
        public override void nDv()
        {
            // t is cleared below and set again by q(byte[], int, int) once bytes arrive, so the
            // transport's A runs once per arrival rather than on every callback.
            if(t == false)
            {
                return;
            }

            int available = ts();
            if (available > 0)
            {
                t = false;

                int length = n;

                // New data is copied after the n bytes already held.
                writeOffset = length;
                Exception error = ((eBg)transport).A();
                // An error from A is reported through nfx. Then either ilf is set, when o and y()
                // both hold, or G(false, false) runs; failures in that step are ignored.
                if (null != error)
                {
                    nfx(new htc(error));

                    try
                    {
                        if (o && y())
                        {
                            ilf = true;
                        }
                        else
                        {
                            G(false, false);
                        }
                    }
                    catch
                    {

                    }
                }
            }
        }

        protected void q(byte[] data, int offset, int count)
        {
            int received = count;

            // Copies count bytes to writeOffset in iky. A positive count is added to u, n advances
            // through P, writeOffset is realigned to n and t is re-armed for nDv.
            if (data.Length > 0)
            {
                System.Array.Copy(data, offset, iky, writeOffset, count);

                writeOffset += count;
            }

            try
            {
                if (received > 0)
                {

                    u += received;
                    n = P(n, received);

                    writeOffset = n;

                    t = true;
                }
                else
                {
                    // A zero-length receive after connect records ilc 2, which ends nDt's wait for
                    // an in-flight send.
                    if (ilc != 0)
                    {
                        ilc = 2;
                    }
                }

                // te runs for both data and zero-length receives, and exceptions from any step
                // here are swallowed.
                te();
            }
            catch
            {
            }
        }

        //发送处理
        public void h(byte[] data)
        {
            // Delivers received data to q in chunks no larger than ts() returns. When everything
            // fits, one copy is made. Otherwise ikq.RD is called until ts() is positive. Example:
            // 10 bytes with ts() returning 4 and then 6 are copied as 4 bytes and then 6.
            int available = ts();

            if (available >= data.Length)
            {
                q(data, 0, data.Length);
            }
            else
            {
                int offset = 0;

                // Blocks on ikq.RD while ts() is not positive, so no chunk is copied with a zero
                // or negative count.
                while (available <= 0)
                {
                    ikq.RD();
                    available = Math.Min(ts(), data.Length);
                }

                while (offset < data.Length)
                {
                    q(data, offset, available);

                    offset += available;

                    int remaining = data.Length - offset;

                    if (remaining <= 0)
                    {
                        break;
                    }

                    // Math.Min caps each later chunk at what is left, so a copy never reads past
                    // the end of data.
                    available = Math.Min(ts(), remaining);

                    while ((available <= 0)
                        && (offset < data.Length))
                    {
                        ikq.RD();
                        available = Math.Min(ts(), remaining);
                    }
                }
            }
        }

        /// <summary>
        /// Sends count bytes from buffer at offset through the transport. It loops until all bytes
        /// are taken when blocking, or makes one pass otherwise. ikx totals the bytes sent in this
        /// call, w marks a send in progress for nDt, and ild holds XYA.q() for the call; finally
        /// clears w and ild. A mode of 1 skips handing the sent bytes to d.
        /// </summary>
        public override void uQ(byte[] buffer, int offset, int count, int mode, bool blocking)
        {
            ThreadStart receiveStart = null;

            ikx = 0;

            try
            {
                //表示正在进行中
                w = true;

                ild = XYA.q();

                while (count > 0)
                {
                    lock (elw)
                    {
                        // While blocking and the transport's LV() is false, the loop waits with
                        // nfa on the imx timeout when imx is positive, or with RD otherwise. A
                        // stored ile error ends the wait and is thrown below.
                        while ((ile == null)
                            && blocking != false && transport != null
                            && (!transport.LV()))
                        {
                            if (imx > 0)
                            {
                                transport.nfa(imx);
                            }
                            else
                            {
                                transport.RD();
                            }
                        }

                        if (ile != null)
                        {
                            throw ile;
                        }

                        tG();

                        if (transport == null)
                        {
                            throw new htc(1117, "Action impossible while not connected.");
                        }
                    }

                    try
                    {
                        transport.Kw(buffer, offset, count);

                        // LG reports how many bytes Kw took. This may be fewer than count, and in
                        // blocking mode the loop continues with the rest.
                        int sent = transport.LG();
                        ikq.nfv(sent);

                        if (1 != mode)
                        {
                            byte[] data;
                            // A partial send is copied out as a slice before d; with offset 0,
                            // count 100 and sent 40, d gets a copy of the first 40 bytes.
                            if (sent < buffer.Length)
                            {
                                data = XYn.q(buffer, offset, sent);
                            }
                            else
                            {
                                data = buffer;
                            }
                            this.d(sent, data);
                        }

                        ikx += sent;
                        offset += sent;
                        count -= sent;

                        lock (elw)
                        {
                            iln = XWP.V();
                            ilm += sent;
                        }

                        if (!blocking)
                        {
                            break;
                        }
                    }
                    catch (Exception exc)
                    {
                        // Any error other than code 135 is wrapped and clears w. If the
                        // transport's Li() holds, the connection is torn down through nDt and
                        // reported through ec before the error is rethrown.
                        if (htc.G(exc) != 135)
                        {
                            htc error = new htc(exc);

                            lock (elw)
                            {
                                w = false;
                                if (transport.Li())
                                {
                                    nDt();
                                    ((hto)this).ec(error);
                                }
                            }

                            throw error;
                        }

                        // Code 135 is the would-block case. Whatever LG reports as taken is still
                        // counted, and a background thread running ReceiveLoop is started to wait
                        // on the transport.
                        ikx += transport.LG();
                        offset += transport.LG();
                        count -= transport.LG();

                        lock (elw)
                        {
                            if (receiveStart == null)
                            {
                                receiveStart = new ThreadStart(RunReceiveThread);
                            }
                            new Thread(receiveStart).Start();

                            // Non-blocking callers get en() and a code 135 error instead of
                            // waiting.
                            if (!blocking)
                            {
                                en();
                                throw new htc(135, "Operation would block.");
                            }

                            // Blocking callers poll RD and pause through XYA.l until ReceiveLoop
                            // sets ikv. They then clear ikv before the next pass.
                            while (!ikv)
                            {
                                try
                                {
                                    transport.RD();
                                }
                                catch (Exception readExc)
                                {
                                    throw readExc;
                                }

                                //释放锁
                                XYA.l(elw, 10);
                            }

                            ikv = false;
                        }
                    }
                }


                // Leaving ikv true on completion makes any ReceiveLoop started later exit at once.
                ikv = true;
            }
            finally
            {
                w = false;
                ild = null;
            }
        }

        //接收线程
        void ReceiveLoop()
        {
            // Runs on the background thread started by uQ. hasPending is read once, before elw is
            // taken; when it is false, each pass also calls nfa(1) and tM runs at the end. The
            // loop ends when LV() turns ikv true or the transport is null, and exceptions inside a
            // pass are ignored so the loop retries. It finishes with ikv true and a XYA.W call on
            // elw, which the blocked uQ loop is waiting for.
            bool hasPending = transport.Sp() > 0;

            lock (elw)
            {
                while (!ikv)
                {
                    if (transport == null)
                    {
                        return;
                    }

                    try
                    {
                        ikv = transport.LV();

                        //释放锁
                        XYA.l(elw, 10);

                        if (!hasPending)
                        {
                            transport.nfa(1);
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
                ikv = true;
                if (!hasPending)
                {
                    tM();
                }
                XYA.W(elw);
            }
        }
        
        //出栈处理
        protected override void nDt()
        {
            // Clears t and L and closes the transport through LO when Li() holds; a close error is
            // reported via nfx rather than thrown. It then waits with RD while w marks a send in
            // progress, ilc is neither 0 nor 2, and ild differs from the current XYA.q().
            // Afterwards the counters and ilc are reset as in nDQ.
            t
                = L
                = false;
            if (transport != null)
            {
                if (transport.Li())
                {
                    try
                    {
                        transport.LO();
                    }
                    catch (Exception exc)
                    {
                        nfx(new htc(exc));
                    }

                    while ((w)
                        && (0 != ilc)
                        && (2 != ilc)
                        && (ild != XYA.q()))
                    {
                        transport.RD();
                    }
                }
            }

            ila = ilb = n = 0;
            ilc = 0;
        }

        void RunReceiveThread()
        {
            // A background thread does not keep the process alive once the foreground threads have
            // ended.
            Thread.CurrentThread.IsBackground = true;
            ReceiveLoop();
        }
    }
}
