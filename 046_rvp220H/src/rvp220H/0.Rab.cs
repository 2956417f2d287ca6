/*
 * Runs a request through a fixed sequence and collects the response: the subclass's beforeExecute
 * hook, request.r with the method name, the afterExecute hook, and then a read of the buffered
 * output as a string or as bytes. The on* methods are callbacks. Only onTransfer and
 * onDisconnected do any work: they fill output and record the first failure in error, which the
 * getters then rethrow.
 */
namespace rvp220H {
    internal abstract class Sao {
        protected internal SFC error;
        protected internal Snb output = new Snb();

        protected internal abstract void beforeExecute(SaW request);
        protected internal abstract void afterExecute(SaW request);

        public string execute(SaW request, string method) {
            string result = execute(request, method, null);
            return result;
        }

        public string execute(SaW request, string method, string encoding) {
            // The hooks bracket the request call, and the result is read only after it, so a
            // failure recorded during the call is thrown from getResult.
            beforeExecute(request);
            request.r(method);
            afterExecute(request);

            string result = this.getResult(encoding);
            return result;
        }

        public byte[] executeBytes(SaW request, string method) {
            beforeExecute(request);
            request.r(method);
            afterExecute(request);

            byte[] result = this.getBytes();
            return result;
        }

        public string post(SaW request) {
            string result = execute(request, "POST", null);
            return result;
        }

        public string get(SaW request) {
            string result = execute(request, "GET", null);
            return result;
        }

        public string getResult() {
            string result = this.getResult(null);
            return result;
        }

        public string getResult(string encoding) {
            string result;
            // A stored error takes precedence over any buffered data. Nothing in this class clears
            // it, so every later read on the same object throws it again.
            if (error != null) {
                throw error;
            }
            // When ShP.wL is true for the encoding, output.W supplies the text. Otherwise output.e
            // receives the encoding before output.l reads. The two-argument execute and
            // getResult() both pass null here.
            if (ShP.wL(encoding)) {
                result = output.W();
            } else {
                output.e(encoding);
                result = output.l();
            }

            return result;
        }

        public byte[] getBytes() {
            if (error != null) {
                throw error;
            }
            return output.S();
        }

        public void onConnected(int statusCode, string description) {
        }

        public void onConnectionStatus(string connectionEvent, int statusCode, string description) {
        }

        public void onDisconnected(int statusCode, string description) {
            // A status of 0 is not treated as a failure. A nonzero status becomes an SFC built
            // from the status text and description, unless an earlier error is already held.
            if (statusCode != 0 && error == null) {
                error = new SFC(statusCode + "", description);
            }
        }

        public void onEndTransfer(int direction) {
        }

        public void onError(int errorCode, string description) {
        }

        public void onHeader(string field, string value) {
        }

        public void onLog(int logLevel, string message, string logType) {
        }

        public void onRedirect(string location, bool[] accept) {
        }

        public void onSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
        }

        public void onSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
        }

        public void onSSLStatus(string message) {
        }

        public void onStartTransfer(int direction) {
        }

        public void onStatus(string httpVersion, int statusCode, string description) {
        }

        public virtual void onTransfer(int direction, byte[] data, int offset, int length) {
            // Only direction 1 is buffered, and chunks are dropped once an error is held. An SFC
            // thrown while appending is stored rather than propagated, so it surfaces on the next
            // getResult or getBytes.
            if (direction == 1 && error == null) {
                try {
                    output.u(data, offset, length);
                } catch (SFC e) {
                    error = e;
                }
            }
        }

    }
}
