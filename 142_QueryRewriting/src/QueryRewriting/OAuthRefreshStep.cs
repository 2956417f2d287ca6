/*
 * Runs a token step marked "refresh" and writes the resulting token fields as one record. Execute
 * gets a token from the request and calls BA("refresh") on it. It lets OnTokenReceived see the
 * token, then runs OAuthExecutor.b and writes OAuthAccessToken, OAuthRefreshToken and ExpiresIn.
 * An ImportException goes to OnFailure, which throws it again unless overridden.
 */
namespace QueryRewriting
{
    internal class OAuthRefreshStep : IRestTask
    {
        protected internal OAuthToken currentToken;

        /// <summary>
        /// This step has no continuation, so the token is always null.
        /// </summary>
        public string GetContinuationToken()
        {
            string token = null;
            return token;
        }

        public void Execute(ImportRequest request)
        {
            currentToken = OAuthToken.gY(request);
            currentToken.BA("refresh");
            // The hook runs before OAuthExecutor.b, so an override sees the token before the call.
            this.OnTokenReceived(request, currentToken);
            try
            {
                OAuthExecutor.b(currentToken, request, true, 0);
                // Fields are written only when OAuthExecutor.b returns without an ImportException.
                WriteTokenFields(request, currentToken);
            }
            catch (ImportException exception)
            {
                OnFailure(exception);
            }
        }

        public virtual void OnTokenReceived(ImportRequest request, OAuthToken token)
        {
        }

        public virtual void OnFailure(ImportException exception)
        {
            throw exception;
        }

        public virtual void WriteTokenFields(ImportRequest request, OAuthToken token)
        {
            request.tu("OAuthAccessToken", token.w());
            request.tu("OAuthRefreshToken", token.Sp());
            // ExpiresIn is written as the text form of token.SN().
            request.tu("ExpiresIn", string.Concat(token.SN()));
            request.Bt();
        }
    }
}
