namespace ck200r {
    internal sealed class ClientOp {
        public int Code = 0;
        public byte[] Body = pnL.e;
        /// <summary>
        /// Reads a ClientOp from the specified reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        internal ClientOp(pgX reader) {
            this.Code = reader.L();
            int count = reader.L();
            this.Body = reader.Ge(count);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ClientOp"/> class.
        /// </summary>
        public ClientOp() {
            this.Code = 0;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ClientOp"/> class.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <param name="body">The body.</param>
        public ClientOp(int code, byte[] body) {
            this.Code = code;
            this.Body = body;
        }
        /// <summary>
        /// Converts a ClientOp into a byte[].
        /// </summary>
        /// <returns>A byte[] representation of the ClientOp</returns>
        public byte[] ToByteArray() {
            pgM memoryStream = new pgM();
            memoryStream.DP(this.Code);
            int i = this.Body == null ? 0 : this.Body.Length;
            memoryStream.DP(i);
            if (i > 0) {
                memoryStream.V(this.Body);
            }
            byte[] result = memoryStream.r();
            return result;
        }
    }
}
