/*
 * Maps a requested operation name to a command object and runs it through the request context,
 * after a permission check. Upload and copy operations are refused, with an error naming the
 * operation, when the connection lacks InsertFlag. The other operations do not depend on the flag.
 */
namespace DataProvider
{
    internal class S3OperationDispatcher : S3OperationBase, IIdentified
    {
        public void Accept(RequestContext requestContext)
        {
            Initialize(requestContext);
            bool canInsert = connection.HasFlag(ScriptingOptions.InsertFlag);
            string blocked = "";
            string requestedName = requestContext.La("operationName");
            IIdentified operation = this.CreateOperation(requestedName);
            // The upload check runs first and the copy check only if it passes, so only one name
            // is ever reported.
            bool allowed = !(operation is pIe) ? true : canInsert;
            if (!allowed)
            {
                blocked = "UploadObject";
            }
            else
            {
                allowed = !(operation is CopyObjectCommand) ? true : canInsert;
                if (!allowed)
                {
                    blocked = "CopyObject";
                }
            }
            if (!StringUtil.vO(blocked))
            {
                string code = blocked;
                string message = "The provider does not allow the \"{0}\" operation.";
                object[] args = new object[1];
                args[0] = blocked;
                throw ErrorFactory5.d(code, message, args);
            }
            requestContext.Xu(operation, settings);
        }

        /// <summary>
        /// Names are matched exactly and case-sensitively by string.Equals, apart from the two ACL
        /// names passed to StringUtil.tg. An unrecognised name returns null, which Accept hands to
        /// Xu, and a null name throws NullReferenceException.
        /// </summary>
        private IIdentified CreateOperation(string name)
        {
            IIdentified operation = null;
            if (name.Equals("DownloadObjects"))
            {
                operation = new DownloadObjectsCommand();
            }
            else if (name.Equals("UploadObject"))
            {
                operation = new pIe();
            }
            else if (name.Equals("CopyObject"))
            {
                operation = new CopyObjectCommand();
            }
            else if (name.Equals("DeleteObject"))
            {
                operation = new DeleteObjectCommand();
            }
            else if (name.Equals("MoveObject"))
            {
                operation = new MoveObjectCommand();
            }
            else
            {
                string[] aclOperations = new string[2];
                aclOperations[0] = "PutObjectAcl";
                aclOperations[1] = "PutBucketAcl";
                if (StringUtil.tg(aclOperations, name, true))
                {
                    operation = new PutAclCommand();
                }
                else if (name.Equals("GeneratePresignedURL"))
                {
                    operation = new GetUrlCommand();
                }
            }
            return operation;
        }

        /// <summary>
        /// Always returns an empty identifier.
        /// </summary>
        public string GetIdentifier()
        {
            string identifier = "";
            return identifier;
        }
    }
}
