using System.Xml;

namespace QueryEngine
{
    /// <summary>
    /// Base class for a simple request to the service.
    /// </summary>
    internal abstract class SimpleRequestHandler : EndpointBase, IStatementBuilder
    {
        /// <summary>
        /// This method must be implemented to prepare the request.
        /// </summary>
        public abstract void Configure();


        /// <summary>
        /// Returns the statement text.
        /// </summary>
        public string GetStatement()
        {
            string text = "";
            return text;
        }

        /// <summary>
        /// Sets up and sends the request.
        /// </summary>
        /// <param name="a">The command node.</param>
        public virtual void SetStatement(IDocumentNode a)
        {
            Initialize(a);
            Execute3();
        }

        /// <summary>
        /// Sets up instance variables to be used during execution.
        /// </summary>
        /// <param name="a">The command node.</param>
        public virtual void Initialize(IDocumentNode a)
        {
            Configure(a);
            Path = "/";
            this.HttpMethod = "get";
        }

        /// <summary>
        /// Prepares and sends the request.
        /// </summary>
        public virtual void Execute3()
        {
            this.Configure();
            this.Settings.SetUrl(Url);
            this.Settings.SetPath(Path);
            this.Settings.SetMethod(this.HttpMethod);

            XmlWriter result = SendXmlRequest(Source, Options, this.Settings);
        }
    }
}
