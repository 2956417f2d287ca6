using System;
using System.Net.Sockets;
using System.Threading;



namespace QueryRewriting
{
    internal sealed class RudpConnection: TcpSocketClient
    {
        ConnectionEventRelay relay = null;
        SecureTcpClient secureClient = null;
        int receiveOffset = 0;

        public RudpConnection(SecureTcpClient client, object c, object context):
            base(client, null, context)
        {
            relay = new ConnectionEventRelay(this, null, context);
            secureClient = client;

            SetSocket(new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp));
        }

        public void PollRelay(int timeout)
        {
            if (relay != null)
            {
                relay.ProcessTick(timeout);
            }
        }


        public void FailWith(int code, string description)
        {
            CloseConnection();
            RaiseDisconnected(null);
        }

        protected override void StartConnect()
        {
            Owner.PendingData = null;
            sendStart = bufferedAmount = receiveLength = 0;
            connectionState = 0;

            relay.ToggleConnection(true);

        }
        public override void SetRemoteHost(string host)
        {
            relay.SetPeerHost(host);
        }

        public override void SetRemotePort(int port)
        {
            relay.SetPeerPort(port);
        }


                
        public void SetLocalPort(int status)
        {
            try
            {
                lock (syncRoot)
                {
                    connectPending = false;

                    if (status == 0)
                    {                   
                        connectionState = 1;                    
                        writeReady = dataPending = true;

                        // the handshake comes first
                        try
                        {
                            FinishConnect();
                        }
                        catch (PgpException de)
                        {
                            if (de.Code() == 303 && Owner.GetStorePath().Length > 0 && !System.IO.File.Exists(Owner.GetStorePath()))
                            {
                                try
                                {
                                    CloseConnection();
                                }
                                catch { }

                                RaiseConnected(de);
                                return;
                            }

                           throw de;
                        }


                        // then the reliable UDP connection
                        ((TransportBase)this).ProcessEvents();
                    }
                    else
                    {
                        // connect failed
                        CloseConnection();
                        RaiseConnected(pendingError); // raise the connected event
                        pendingError = null;
                    }

                    DictionaryHelper.PulseAll(syncRoot);

                }
            }
            catch { }
        }

        public override void StartReceive()
        {
            if (!dataPending)
            {
                return;
            }

            int space = GetFreeSpace();
            if (space <= 0)
            {
                return;
            }

            dataPending = false;

            int received = receiveLength;
            receiveOffset = received;


            Exception ec = relay.ReadAvailable();
            if(ec != null)
            {
                RaiseError(new PgpException(ec));
                try
                {
                    if(deferClose && CanReceive())
                    {
                        closeDeferred = true;
                    }
                    else
                    {
                        Disconnect(false, false);
                    }                   
                }
                catch { }
            }
        }

        private void BufferIncoming(byte[] data, int offset, int count)
        {
            int received = count;

            // copy into the receive buffer
            if (data.Length > 0)
            {
                Array.Copy(data, offset, receiveBuffer, receiveOffset, count);
                receiveOffset += count;
            }

            try
            {
                if (received > 0)
                {
                    totalReceived += received;
                    receiveLength = GrowReceiveLength(receiveLength, received);
                    receiveOffset = receiveLength;
                    dataPending = true;
                }
                else
                {
                    if (connectionState != 0)
                    {
                        connectionState = 2;
                    }
                }

                ((TransportBase)this).ProcessEvents();
            }
            catch { }
        }
        public void ReceiveData(byte[] data)
        {
            int space = GetFreeSpace();
            if (space >= data.Length)
            {
                BufferIncoming(data, 0, data.Length);
            }
            else
            {
                int position = 0;
                while (space <= 0)
                {
                    Owner.DoEvents();

                    space = Math.Min(GetFreeSpace(), data.Length);
                }
                while (true)
                {
                    BufferIncoming(data, position, space);
                    position += space;

                    int remaining = data.Length - position;
                    if (remaining <= 0)
                    {
                        break;
                    }

                    space = Math.Min(GetFreeSpace(), remaining);
                    while (space <= 0 && position < data.Length)
                    {
                        Owner.DoEvents();

                        space = Math.Min(GetFreeSpace(), remaining);
                    }
                }


            }

        }

        public override void SendData(byte[] buffer, int offset, int length, int flags, bool blocking)
        {
            ThreadStart waiter = null;

            bytesSent = 0;


            try
            {
                isSending = true;
                sendingThread = DictionaryHelper.CurrentThread();


                while (length > 0)
                {
                    lock (syncRoot)
                    {
                        while (pendingError == null && blocking && relay != null && !relay.IsSendReady())
                        {
                            if (writeRetryDelay > 0)
                            {
                                relay.ProcessTick(writeRetryDelay);
                            }
                            else
                            {
                                relay.DoEvents();
                            }
                        }

                        if (pendingError != null)
                        {
                            throw pendingError;
                        }

                        EnsureOpen();

                        if (relay == null)
                        {
                            throw new PgpException(1117, "Action impossible while not connected.");
                        }
                    }

                    try
                    {
                        relay.SendRange(buffer, offset, length);
                        int sent = relay.GetSentLength();

                        Owner.AddBytesSent(sent);
                        if (flags != 1)
                        {
                            byte[] sentData = null;
                            if (sent < buffer.Length)
                            {
                                sentData = StringHelper2.SubArray(buffer, offset, sent);
                            }
                            else
                            {
                                sentData = buffer;
                            }
                            RaiseDataSent(sent, sentData);
                        }

                        bytesSent += sent;
                        offset += sent;
                        length -= sent;

                        lock (syncRoot)
                        {
                            lastActivityTime = ArrayUtil.GetTickCount();
                            totalSent = totalSent + sent;
                        }


                        if (!blocking)
                        {
                            break;
                        }
                    }
                    catch (Exception ie)
                    {

                        if (PgpException.GetCode(ie) != 135)
                        {
                            PgpException ao = new PgpException(ie);
                            lock (syncRoot)
                            {
                                this.isSending = false;
                                if (this.relay.IsConnected())
                                {
                                    this.CloseSocket();
                                    this.RaiseDisconnected(ao);
                                }
                            }

                            throw ao;
                        }

                        // the send buffer is full: account for what was written, then wait
                        bytesSent += relay.GetSentLength();
                        offset += relay.GetSentLength();
                        length -= relay.GetSentLength();

                        lock (syncRoot)
                        {
                            if (waiter == null)
                            {
                                waiter = new ThreadStart(this.RunWriteWaiter);
                            }
                            new Thread(waiter).Start();
 
                            if (!blocking)
                            {
                                EnableWritableEvent();
                                throw new PgpException(135, "Operation would block.");
                            }

                            while (!writeReady)
                            {
                                relay.DoEvents();
                                DictionaryHelper.Wait(syncRoot, 10);
                            }
                            writeReady = false;
                        }

                    }
                }



                writeReady = true;

            }
            finally
            {
                isSending = false;
                sendingThread = null;
            }


        }


        void WaitUntilWritable()
        {
            bool hasPending = relay.GetPendingSegmentCount() > 0;


            lock (syncRoot)
            {
                while (!writeReady)
                {

                    try
                    {
                        if (relay == null)
                        {
                            return;
                        }

                        writeReady = relay.IsSendReady();
                        DictionaryHelper.Wait(syncRoot, 10);
                        if (!hasPending)
                        {
                            relay.ProcessTick(1);
                        }
                    }
                    catch (Exception ) { }
                }

                writeReady = true;

                if (!hasPending)
                {
                    RaiseReadyToSend();
                }

                DictionaryHelper.PulseAll(syncRoot);

            }
        }


        protected override void CloseSocket()
        {
            dataPending = this.isActive = false;
            bool connected = relay != null;
            if(connected)
            {
                connected = relay.IsConnected();
                if(connected)
                {
                    try
                    {
                        relay.RequestDisconnect();
                    }
                    catch (Exception odx)
                    {
                        Exception ao = odx;
                        RaiseError(new PgpException(ao));
                    }
                    while (isSending && connectionState != 0 && !(connectionState == 2))
                    {
                        if (sendingThread == DictionaryHelper.CurrentThread())
                        {
                            break;
                        }
                        relay.DoEvents();
                    }
                }
            }

            sendStart = bufferedAmount = receiveLength = 0;
            connectionState = 0;

        }

        private void RunWriteWaiter()
        {
            System.Threading.Thread.CurrentThread.IsBackground = true;
            WaitUntilWritable();
        }
    }


    internal sealed class ConnectionEventRelay: ClientEventBridge
    {
        RudpConnection connection = null;
        public ConnectionEventRelay(RudpConnection connection, object parent, object context) : base(parent, context)
        {
            this.connection = connection;
        }

        public override void OnConnectStatus(int code, string description)
        {
            if (connection != null)
            {
                connection.SetLocalPort(code);
            }
        }

        public override void OnRawData(byte[] data)
        {
            if (connection != null)
            {
                connection.ReceiveData(data);
            }
        }

        public override void OnRemoteClosed(int code, string description)
        {
            if (connection != null)
            {
                connection.FailWith(code, description);
            }
        }
    }
}
