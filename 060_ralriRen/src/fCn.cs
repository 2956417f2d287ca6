using System.Net.Sockets;

namespace ralriRen
{
    /// <summary>
    /// This class is used by the sender class for enqueue/dequeue operations
    /// </summary>
    internal sealed class fCn
    {
        /// <summary>
        /// Node types. NodeNone marks a free node, and the value 1 is not used.
        /// </summary>
        private const int NodeNone = 0;
        private const int NodeResolve = 2;
        private const int NodeArray = 3;
        private const int NodeError = 4;
        private const int NodeClose = 5;
        private const int NodeExceptionData = 6;
        private const int NodeString = 7;
        private const int NodeException = 8;

        private BZu sender;							// the sender
        private int nodeType;								// the type of node
        private Boo exception;                               // exception
        private string stringData;									// string data (used as source for data to be sent)
        private object objectData1;									// object data
        private object objectData2;									// object data
        private byte[] byteData;									// byte array for source or target
        private string str1;									// string data
        private string str2;									// string data
        private string str3;									// string data
        private bool[] flags;									// boolean array

        /// <summary>
        /// A node is reused. Each setter overwrites its type and fields, and fields from earlier
        /// use that are not overwritten keep their old values.
        /// </summary>
        internal fCn (BZu sender)
        {
            this.sender = sender;
        }
        // Handle ENQUEUE_ERROR and DEQUEUE_ERROR
        internal void B (Boo eexcp)
        { 
            nodeType = NodeError; 
            exception = eexcp;
        }
        // Handle ENQUEUE_STRING
        internal void i (string str, Boo eexcp)
        { 
            nodeType = NodeString; 
            stringData = str; 
            exception = eexcp; 
        }
        // Handle ENQUEUE_CLOSE and ENQUEUE_END
        internal void c (Boo eexcp)
        { 
            nodeType = NodeClose; 
            exception = eexcp; 
        }
        // Handle ENQUEUE_ARRAY
        internal void B (byte[] array, string str1, string str2, string str3, bool[] barray)
        { 
            nodeType = NodeArray; 
            byteData = array; 
            this.str1 = str1; 
            this.str2 = str2; 
            this.str3 = str3; 
            flags = barray; 
        }
        // Handle ENQUEUE_RESOLVE
        internal void v (string str)
        { 
            // The resolve target is kept in str3, which NodeArray also uses.
            nodeType = NodeResolve; 
            str3 = str; 
        }
        // Handle EXCEPTION
        internal void o (Boo eexcp)
        { 
            nodeType = NodeException; 
            exception = eexcp; 
            objectData1 = null; 
            objectData2 = null; 
        }
        // Powerful method that just processes this object based on the type
        // (nodeType).
        internal void i ()
        {
            // Dispatches to the sender by type and then marks the node as free. A type of NodeNone
            // does nothing.
            int num = nodeType;
            int num2 = num;
            switch (num2)
            {
                case NodeResolve:
                    sender.Bc(str3);
                    break;
                case NodeArray:
                    sender.p(byteData, str1, str2, str3, flags);
                    break;
                case NodeExceptionData:
                    sender.e(exception, objectData1, objectData2);
                    break;
                case NodeException:
                    sender.BU(exception);
                    break;
                case NodeError:
                    sender.Bg(exception);
                    break;
                case NodeString:
                    sender.d(stringData, exception);
                    break;
                case NodeClose:
                    sender.BJ(exception);
                    break;
            }
            nodeType = NodeNone;
        }

        /// <summary>
        /// True when the node holds no pending operation.
        /// </summary>
        internal bool d ()
        {
            bool tmp = nodeType == NodeNone;
            return tmp;
        }
    }
}
