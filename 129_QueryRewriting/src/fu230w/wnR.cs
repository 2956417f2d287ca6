/*
 * Walks a query plan and decides, node by node, which parts can be pushed to the source. Wi must
 * run first: it stores the plan, builds the wnh handler and sets it up before the base walk calls
 * the node overrides. Each override asks the handler whether its node can be pushed and passes
 * unpushed nodes to u. After the walk, entries of type RST.c are handed on through I.
 */
using System;
namespace fu230w{
internal class wnR:hYT{
private wnh planHandler;
private hnf plan;public wnR(){}
/// <summary>Visits a plan.</summary>
/// <param name="source">Source plan.</param>
protected internal override hYG Wi(hnf source){hYG result;
// Setup failures are swallowed, so the base walk still runs.
try{plan=source;
planHandler=new wnh(source);
planHandler.Gn(bqz.a.Qk(((hfX)plan).c()));
planHandler.GH(bqz.a.qz(null,null,((hfX)plan).c(),true,true));
// If the handler reports w(), all eleven base flags are cleared; otherwise E() runs instead.
if(planHandler.w()){this.q=false;this.g=false;this.X=false;this.U=false;this.o=false;this.j=false;this.D=false;this.p=false;this.i=false;this.N=false;this.s=false;}else{planHandler.E();}
planHandler.d();
}catch(Exception){}
result=base.Wi(source);
wwD<wmB>entries=planHandler.M().y();
// For such an entry, when u() returns a value and the expression is hin or wraps an hnl, the inner
// expression replaces it.
try{for(;entries.MoveNext();){wmB entry=entries.Current;if(RST.c==entry.O){RKZ<object,object> pushed=u();if(entry.g is hiJ){hiJ expression=(hiJ)entry.g;if((expression is hin||expression.x() is hnl)&&pushed!=null){entry.g=expression.x();}}
I(entry.g,RST.c);}}
}finally{if(entries!=null){((IDisposable)entries).Dispose();}}
return result;}
/// <summary>Visit an IPlan.TableScan plan.</summary>
/// <param name="node">Plan instance.</param>
/// <returns>true if the plan exists and will be pushed; false otherwise</returns>
protected internal override bool WW(hiD node){bool pushed=false;try{
pushed=planHandler.x(node,plan);}
catch(cG){u(node);
}return pushed;}
protected internal override bool Wq(hnq node){bool pushed=false;try{pushed=planHandler.P(plan.RW());}catch(cG){u(plan.RW());}return pushed;}
/// <summary>Visit a IPlan.Update plan.</summary>
/// <param name="node">Plan instance.</param>
/// <returns>true if the plan will be pushed; false otherwise</returns>
protected internal override bool WD(hiq node){if(planHandler==null){u(node);return false;}
bool pushed=false;try{pushed=planHandler.G(node);
}
catch(Exception ex){if(bqz.hK()!=null){bqz.hK().CY(3,"500",DK.wY(ex));}}
return pushed;}
protected internal override bool WR(hiq node){bool pushed=false;
try{pushed=planHandler.A(plan.u());}
catch(Exception ex){if(bqz.hK()!=null){bqz.hK().CY(3,"500",DK.wY(ex));}}
if(!pushed){
u(node);}
return pushed;}
protected internal override bool WB(hiq node){bool pushed=false;
try{pushed=planHandler.T(node);
if(!pushed){u(node);}}
catch(Exception){u(node);}
return pushed;}
/// <summary>
/// Both checks must hold, and b() runs only when k succeeds.
/// </summary>
protected internal override bool Wt(hiB node){bool pushed=false;try{pushed=planHandler.k((hiq)node,new wwv())&&planHandler.b();}catch(Exception){u(node);}
return pushed;}
protected internal override object aq(hiJ expression,hno table,string column){
// Only DATAMODELID on datasets and sid on searchjobs get this result; every other column, or an
// exception, returns null.
try{if((DK.cx(table.y(),"datasets")&&DK.cx(column,"DATAMODELID"))||(DK.cx(table.y(),"searchjobs")&&DK.cx(column,"sid"))){k(RSi.c);return new Rvh(Rvh.XX.d,-1);}}
catch(Exception){}return null;
}
}}
