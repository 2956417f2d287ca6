/*
 * Exec runs one DeleteFile, CopyFile or MoveFile operation through a provider built from options.
 * InitializeOptions copies the input item into a new item, sets the URI from VVI.Q on it, applies
 * IO.a and VVI.x, and wraps the result in options. ResolvePath and the provider calls read
 * options, and ResolvePath adjusts each path using the catalog name from VVI.t. The finally block
 * pushes the Success row and calls Ag on the provider, whether or not the operation failed.
 */
using System;
using MelmeTro;

namespace dwo240f
{
    class VMu : VMJ, RSBOperation
    {
        private VVO options;

        public void Exec(RSBContext a)
        {
            // InitializeOptions must run before VVW.w().n and ResolvePath, because both read
            // options.
            U(a, false);
            InitializeOptions(a, a.GetInputItem());

            VgD provider = VVW.w().n(options);
            string catalog = VVI.t(options.w());
            string operation = a.GetInput("operation");

            bool success = true;

            try
            {
                if (LA.Gh(catalog))
                {
                    fk connection = (fk)a.GetObject("connection");
                    connection.G(hD.W, operation);
                }

                if (LA.NL(operation, "DeleteFile"))
                {
                    success = provider.TP(new VVD(options.H(), ResolvePath(a.GetInput("Path"), catalog)));
                }
                else
                {
                    string sourcePath = ResolvePath(a.GetInput("SourcePath"), catalog);
                    string destPath = ResolvePath(a.GetInput("DestinationPath"), catalog);

                    // Any other operation name still resolves both paths but calls nothing, and
                    // success stays true.
                    if (LA.NL(operation, "CopyFile"))
                    {
                        provider.Lg(new VVD(options.H(), sourcePath), new VVD(options.H(), destPath));
                    }
                    else if (LA.NL(operation, "MoveFile"))
                    {
                        provider.LD(new VVD(options.H(), sourcePath), new VVD(options.H(), destPath));
                    }
                }
            }
            catch (Exception ex)
            {
                // Only messages that LA.ob matches against the "does not allow" text or "operation
                // is not supported" are rethrown, as RSBException with code 500. Every other
                // failure only sets success to false.
                string message = LA.hx(ex);

                if (LA.ob(message, LA.EY("The provider does not allow the \"{0}\" operation.", operation), true))
                {
                    throw new RSBException("500", LA.EY("The provider does not allow the \"{0}\" operation.", operation));
                }

                if (LA.ob(message, "operation is not supported", true))
                {
                    throw new RSBException("500", message);
                }

                success = false;
            }
            finally
            {
                a.SetOutput("Success", LA.Gi(success));
                a.PushItem();
                provider.Ag();
            }
        }

        public string Info()
        {
            string info = null;
            return info;
        }

        private void InitializeOptions(RSBContext context, RSBItem item)
        {
            // options is assigned only after every step has succeeded. Any exception is rethrown
            // as an RSBException with an empty code and the LA.hx text.
            try
            {
                fk connection = (fk)context.GetObject("connection");
                RSBItem otherProps = context.CreateItem();
                string uri = VVI.Q(connection, item);

                LA.bP(item, otherProps, false);
                otherProps.SetAttr("URI", uri);

                IO.a(otherProps, connection);
                VVI.x(context, otherProps, connection);

                options = new VVO(context, otherProps);
            }
            catch (Exception ex)
            {
                throw new RSBException("", LA.hx(ex));
            }
        }

        private string ResolvePath(string path, string lastCatalogName)
        {
            string result;

            // With a catalog that passes LA.Gh, a path that LA.oY matches against / or \ gets
            // options.t() prepended, and any other path is kept as it is.
            if (LA.Gh(lastCatalogName))
            {
                if (LA.oY(path, "/", true) || LA.oY(path, "\\", true))
                {
                    result = options.t() + path;
                }
                else
                {
                    result = path;
                }
            }
            else
            {
                // Otherwise a path that LA.oY matches against the catalog name goes through LA.ot
                // with that name and an empty string. Every other path is combined with
                // options.t() by VVI.e.
                if (LA.oY(path, lastCatalogName, true))
                {
                    result = LA.ot(path, lastCatalogName, "");
                }
                else
                {
                    result = VVI.e(options.t(), path);
                }
            }

            return result;

        }
    }
}
