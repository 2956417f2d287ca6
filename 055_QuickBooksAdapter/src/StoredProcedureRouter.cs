#if NET || !CODEANALYSIS
using System.Diagnostics.CodeAnalysis;
#endif

using System.Data.Common;
    
namespace QuickBooksAdapter {
/// <summary>
/// Routes ExecSp calls to the stored procedure builder
/// </summary>
class StoredProcedureRouter : CommandResolverBase {  
    public StoredProcedureRouter(ColumnFormatContext context, QueryPlan plan) : base(context, plan) {
    }
    public override Statement Resolve(ISessionState state, ResolveArgs args, int index) {
        if (!StringHelper2.sT(eez.pQ(""), false)) {
            RequestNode node = state.NZ();
            TableMeta meta = null;
            if (node.l().i() != null) {
                meta = node.l().i().Lb();
            }
            if (meta != null && meta.Tj()) {
                string name = meta.eT();
                if (StringHelper2.sC(name, "ExecSp")) {
                    StoredProcedureBuilder builder = new StoredProcedureBuilder(eez);
                    builder.c(node);
                    builder.J(args);
                    return builder.Le();
                }
            }
        }
        return base.Resolve(state, args, index);
    }
} //class
} //namespace
