/*
 * Ties an AsZ component to an optional AHQ listener and adds UseConnection, AcceptData and
 * DataToSend handling to od. Lw and qV reach the listener only while the AAD field n is null,
 * whereas YL is always forwarded.
 */
namespace renreVex {
		using System.Data.Odbc;

		internal class ADw : AsZ
		{
				AHQ listener;
				internal ADw(object target,object parent):base(parent)
				{
						// Any other target leaves listener null, so every callback is dropped.
						if(target is AHQ)
								listener=(AHQ)target;
				}
				protected override string qc()
				{
						string result;
						result="";
						return result;
				}
				protected override void qp()
				{
						base.qp();
						// Axl.C runs after base.qp here but before base.qA below, with feq in
						// mirrored argument positions. Nothing happens when fei and fej are both
						// 0.
						if(fei!=0 || fej!=0)
								Axl.C(null,feq,ref fek,fei,ref fel,fej);
				}
				protected override void qA()
				{
						if(fei!=0 || fej!=0)
								Axl.C(feq,null,ref fek,fei,ref fel,fej);
						base.qA();
				}
				protected internal override string od(AlQ setting)
				{
						byte[] data;
						string result;
						if(setting.C("UseConnection"))
						{
								if(setting.l())
										result=string.Concat((this.b()));
								else
								{
										this.U(setting.O());
										result="";
								}
						}
						else
						if(setting.C("AcceptData"))
						{
								if(setting.l())
										result=string.Concat((this.hX()));
								else
								{
										this.Cq(setting.O());
										result="";
								}
						}
						else
						if(setting.C("DataToSend") && !setting.l())
						{
								data=Als.tv(setting.U());
								this.C(data);
								result="";
						}
						else
								result=base.od(setting);
						return result;
				}
				public override void Lw(byte[] buffer,string text,int code)
				{
						if(this.listener!=null && ((AAD)this).n==null)
								this.listener.h(buffer,text,code);
				}
				public override void YL(int code,string text)
				{
						if(this.listener!=null)
								this.listener.h(code,text);
				}
				public override void qV()
				{
						if(this.listener!=null && ((AAD)this).n==null)
								this.listener.h();
				}
		}
}
