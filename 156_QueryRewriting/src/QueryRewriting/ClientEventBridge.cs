namespace QueryRewriting
{
    internal class ClientEventBridge : RudpConnection3
    {
        RudpClientOwner owner = null;
        public ClientEventBridge(object parent, object context): base(parent, context)
        {
            if(parent is RudpClientOwner)
            {
                owner = (RudpClientOwner)parent;
            }
            ConnectionName = "RUDPClient_" + GetHashCode();
        }
        public void OnConnectResult(int code, string description)
        {
            if (owner != null)
            {
                owner.OnConnected(code, description);
            }
        }
        public void ForwardMessage(string message, int code, string description)
        {
            if (owner != null)
            {
                owner.OnMessage(message, code, description);
            }
        }

        public virtual void ForwardData(byte[] data)
        {
            if (owner != null)
            {
                owner.OnDataIn(data);
            }
        }
        public void ForwardError(int code, string description)
        {
            if (owner != null)
            {
                owner.OnDisconnected(code, description);
            }
        }

        public override  void OnPeerError(int code, string description)
        {
            if (owner != null)
            {
                owner.OnError(code, description);
            }
        }

        public override void OnStatus(int code, string description, string detail)
        {
        }

        public override void OnTick()
        {
            if (owner != null)
            {
                owner.OnReadyToSend();
            }
        }
        public void ForwardLog(string message)
        {
            if (owner != null)
            {
                owner.OnLog(message);
            }
        }


        public override void OnDebugMessage(string message)
        {
            ForwardLog(message);
        }
        public override void OnConnectStatus(int code, string description)
        {
            OnConnectResult(code, description);
        }
        public override void OnCloseReason(string message, int code, string description)
        {
            ForwardMessage(message, code, description);
        }
        public override void OnRawData(byte[] data)
        {
            ForwardData(data);
        }
        public override void OnRemoteClosed(int code, string description)
        {
            ForwardError(code, description);
        }

        public override void OnWritable()
        {
            OnTick();
        }
    }
}
