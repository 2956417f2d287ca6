/*
 * Base for tree nodes that hold child scanners, a source command and a context value. Visiting is
 * post-order: every child accepts the mapper before this node is mapped with its context. Render
 * first adds predicates resolved from the source command at a level given by the length of the
 * inner-scanner chain, then walks nested ParentNode children depth-first so deeper nodes are
 * applied before their parents, and finally marks the host complete.
 */
using DataProviderSettings;
using System;
namespace DataProviderSettings {
    /// <summary>File: DataProviderSettings.ParentNode.cs.</summary>
    internal abstract class ParentNode<TContext> : ResultVisitor<TContext> {
        private RowList<IScanner<TContext>> children;
        private CommandBase source;
        private TContext value;
        protected ParentNode(TContext context, CommandBase command, IScanner<TContext> inner) : base (inner)

        {

            children = new RowList<IScanner<TContext>>();
            source = command;
            value = context;
        }


        private ClientInfo GetSourceInfo()

        {

            ClientInfo info = ResolveExpression(GetSource());
            return info;
        }


        protected TContext GetValue()

        {

            TContext result = value;
            return result;
        }


        public RowList<IScanner<TContext>> GetChildren()

        {

            RowList<IScanner<TContext>> result = children;
            return result;
        }


        public CommandBase GetSource()

        {

            CommandBase result = source;
            return result;
        }


        protected int CountDepth()

        {

            // Counts links along the GetInner chain, not this node itself: no inner scanner gives
            // 0, one inner with no further inner gives 1.
            int depth = 0;
            IScanner<TContext> node = GetInner();
            for (; node != null; node = node.GetInner()) depth++;
            int count;
            return count = depth;
        }


        protected void TryClear()

        {

            try {

                // Any exception from the overridable ClearChildren is swallowed here, so callers
                // of TryClear see no failure.
                ClearChildren(children);
            } catch (System.Exception) {

            }
        }


        protected virtual void ClearChildren(RowList<IScanner<TContext>> list)

        {

            list.Clear();
        }


        protected override void VisitTyped<TResult>(IMapper<TResult, TContext> mapper)

        {

            foreach (IScanner<TContext> child in GetChildren()) child.Accept<TResult>(mapper);
            mapper.Map(this, GetValue());
        }


        public void Render(ISchemaHost host)

        {

            ApplyColumns(host);
            // Predicates must reach the host before the tree is applied, and completion is set
            // only after both steps.
            ApplyTree(0, host);
            host.SetComplete(true);
        }


        public void ApplyColumns(ISchemaHost host)

        {

            RowList<ClientInfo> predicates = CollectPredicates(host, GetSource());
            host.AddPredicates(CountDepth(), predicates);
        }


        private void ApplyTree(int level, ISchemaHost host)

        {

            // Only children that are ParentNode instances recurse, each one level deeper; other
            // scanners are skipped here.
            foreach (IScanner<TContext> child in GetChildren())

                if (child is ParentNode<TContext>)

                    ((ParentNode<TContext>)child).ApplyTree(level + 1, host);
            ApplyAt(level, host);
        }


        protected abstract void ApplyAt(int level, ISchemaHost host);
        protected virtual RowList<ClientInfo> CollectPredicates(ISchemaHost host, CommandBase command)

        {

            RowList<ClientInfo> list = new RowList<ClientInfo>();
            ClientInfo info = GetSourceInfo();
            // A source with no client info yields an empty list rather than a list holding null.
            if (info != null) list.Add(info);
            RowList<ClientInfo> result;
            return result = list;
        }


        protected virtual ClientInfo ResolveExpression(CommandBase command)

        {

            ClientInfo info = command.GetClientInfo();
            return info;
        }
    }
}
