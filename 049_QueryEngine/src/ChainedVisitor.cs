namespace QueryEngine
{
    using System;

    /// <summary>
    /// <c>ChainedVisitor</c> は、例外収集機能をもつビジターです。
    /// </summary>
    /// <remarks>
    /// <c>ChainedVisitor</c> は、<c>Parent</c> に設定された <c>ChainedVisitor</c> が
    /// ある場合、そのビジターの <see cref="Traverse(IQueryNode, Context)"/> を呼び出します。
    /// 訪問中に例外が発生した場合、その例外を <c>Errors</c> に追加します。<c>Errors</c> に追加する
    /// ことで、<c>ChainedVisitor</c> で捉えた例外を後から確認することができるよう
    /// にします。
    /// </remarks>
    internal abstract class ChainedVisitor : IQueryVisitor
    {
        /// <summary>
        /// <c>Errors</c> は、<c>ChainedVisitor</c> がもつ例外のリストです。
        /// </summary>
        protected internal readonly System.Collections.Generic.IList<System.Exception> Errors;
        /// <summary>
        /// <c>Parent</c> は、続けて実行されるビジターを保持しています。
        /// </summary>
        protected internal readonly ChainedVisitor Parent;

        /// <summary>
        /// <paramref name="b"/> と <paramref name="c"/> を参照する
        /// <c>ChainedVisitor</c> を初期化します。
        /// </summary>
        protected internal ChainedVisitor(ChainedVisitor b, System.Collections.Generic.IList<System.Exception> c)
        {
            this.Parent = b;
            this.Errors = c;
            return;
        }

        /// <summary>
        /// The parent visitor runs on the same node and context even when this visitor throws. The
        /// chain stops only when IsAmbiguityError holds for the caught exception.
        /// </summary>
        public void Traverse(IQueryNode b, Context c)
        {
            Exception d = null;
            try
            {
                this.Visit(b, c);
            }
            catch (Exception e)
            {
                d = e;
                // When Errors is null, the exception is swallowed without being recorded.
                if (this.Errors != null)
                {
                    this.Errors.Add(e);
                }
            }
            finally
            {
                if (this.Parent != null && !NormalizationPass2.IsAmbiguityError(d))
                {
                    this.Parent.Traverse(b, c);
                }
            }
        }

        public abstract void Visit(IQueryNode b, Context c);
    }
}
