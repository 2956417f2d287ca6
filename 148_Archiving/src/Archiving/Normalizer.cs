/*
 * Builds and runs the ordered list of normalization steps for one statement. Normalize rebuilds
 * the step list from the NormalizationRules flags through RegisterRules, and the order of its
 * checks is the order in which the steps run. AddRule maps each RuleKind to a step object, and all
 * steps share this normalizer's context and error list. Each step's V call changes the statement
 * in place, so later steps see earlier output. When RewriteVisitor.n is set, the statement is
 * printed before the first step and after each step, tagged with a per-thread call count.
 */
namespace Archiving {
internal sealed class Normalizer {
	private readonly NormalizationRules rules;
	private readonly ItemList2<System.Exception> errors;
	private readonly IVisitContext context;
	/// <summary>
	/// Replaced on each Normalize call; the initializer only matters before the first call.
	/// </summary>
	private ItemList2<ApplyRuleBase> steps = new ItemList2<ApplyRuleBase>();
	
	public Normalizer(NormalizationRules a, IVisitContext c, ItemList2<System.Exception> d) {
		this.rules = a;
		this.errors = d;
		this.context = c;
	}

	/// <summary>
	/// Kept per thread, so concurrent normalizations number their trace blocks independently; it
	/// advances only while tracing is on.
	/// </summary>
	[System.ThreadStatic]
	private static int normalizationCount = 0;
	/// <summary>
	/// Steps are registered on every call into a fresh list, so each call runs each step once.
	/// </summary>
	public void Normalize(SqlStatement2 a) {
		this.steps = new ItemList2<ApplyRuleBase>();
		this.RegisterRules(this.rules);
		// c stays 0 unless tracing was on at entry, so per-step lines printed after the flag is
		// switched on mid-run show normalization 0.
		var c = 0;
		// Computed once, so every trace line of this call prints the same value in its Thread Id
		// field.
		var d = StringUtil.Wl();
		ApplyRuleBase f;
		bool g = RewriteVisitor.n;
		if (g) {
			c = normalizationCount;
			c++;
			normalizationCount = c;
			System.Console.Out.WriteLine("***** Entering normalization " + c + " (Thread Id: " + d + ") *****");
			System.Console.Out.WriteLine(a.ToString());
		}
		using (ItemEnumerator<ApplyRuleBase> j = this.steps.GetEnumerator()) {
			while (j.MoveNext()) {
				f = j.Current;
				// A step's exception is not caught here; it leaves the loop, and the using block
				// still disposes the enumerator.
				f.V(a);
				// The flag is read again after every step, so tracing can start or stop partway
				// through a run.
				g = RewriteVisitor.n;
				if (g) {
					System.Console.Out.WriteLine("***** After <" + f.V() + ">  (Normalization: " + c + "; Thread Id: " + d + ") *****");
					System.Console.Out.WriteLine(a.ToString());
				}
			}

		}
		g = RewriteVisitor.n;
		if (g) {
			System.Console.Out.WriteLine("***** Exiting normalization " + c + " (Thread Id: " + d + ") *****\r\n");
		}
	}
	/// <summary>
	/// Reads the flags in a fixed order and appends the matching kinds, which fixes the run order;
	/// a flag that is false adds nothing.
	/// </summary>
	private void RegisterRules(NormalizationRules a) {
		// Only the first set flag among q, f, P and G adds a step: with q and P both set, only yF
		// is registered.
		var c = !a.q();
		if (!c) {
			this.AddRule(RuleKind.yF);
		} else {
			c = !a.f();
			if (!c) {
				this.AddRule(RuleKind.yB);
			} else {
				c = !a.P();
				if (!c) {
					this.AddRule(RuleKind.yx);
				} else {
					c = !a.G();
					if (!c) {
						this.AddRule(RuleKind.yt);
					}
				}
			}
		}
		// From here every flag is tested on its own, so any combination of the following steps can
		// be registered together.
		c = !a.mN();
		if (!c) {
			this.AddRule(RuleKind.zG);
		}
		c = !a.y();
		if (!c) {
			this.AddRule(RuleKind.yc);
		}
		c = !a.mX();
		if (!c) {
			this.AddRule(RuleKind.zI);
		}
		c = !a.mD();
		if (!c) {
			this.AddRule(RuleKind.zH);
		}
		c = !a.A();
		if (!c) {
			this.AddRule(RuleKind.zd);
		}
		c = !a.t();
		if (!c) {
			this.AddRule(RuleKind.zp);
		}
		c = !a.mW();
		if (!c) {
			this.AddRule(RuleKind.zq);
		}
		c = !a.mv();
		if (!c) {
			this.AddRule(RuleKind.zm);
		}
		c = !a.mO();
		if (!c) {
			this.AddRule(RuleKind.zt);
		}
		c = !a.mU();
		if (!c) {
			this.AddRule(RuleKind.zW);
		}
		c = !a.L();
		if (!c) {
			this.AddRule(RuleKind.yA);
		}
		c = !a.mf();
		if (!c) {
			this.AddRule(RuleKind.zf);
		}
		c = !a.me();
		if (!c) {
			this.AddRule(RuleKind.zA);
		}
		c = !a.mk();
		if (!c) {
			this.AddRule(RuleKind.zo);
		}
		c = !a.e();
		if (!c) {
			this.AddRule(RuleKind.yy);
		}
		c = !a.mO();
		if (!c) {
			this.AddRule(RuleKind.zt);
		}
		c = !a.mm();
		if (!c) {
			this.AddRule(RuleKind.zC);
		}
		c = !a.mP();
		if (!c) {
			this.AddRule(RuleKind.zZ);
		}
		c = !a.mc();
		if (!c) {
			this.AddRule(RuleKind.zN);
		}
		c = !a.mS();
		if (!c) {
			this.AddRule(RuleKind.zO);
		}
		c = !a.mH();
		if (!c) {
			this.AddRule(RuleKind.zP);
		}
		c = !a.my();
		if (!c) {
			this.AddRule(RuleKind.zQ);
		}
		c = !a.mA();
		if (!c) {
			this.AddRule(RuleKind.zR);
		}
		c = !a.mB();
		if (!c) {
			this.AddRule(RuleKind.zS);
		}
		c = !a.mt();
		if (!c) {
			this.AddRule(RuleKind.zma);
		}
		c = !a.mG();
		if (!c) {
			this.AddRule(RuleKind.zmh);
		}
		c = !a.H();
		if (!c) {
			this.AddRule(RuleKind.yL);
		}
		// zk registers ColumnRewriteRule, which runs after every step registered above it and
		// before those below.
		c = !a.mi();
		if (!c) {
			this.AddRule(RuleKind.zk);
		}
		c = !a.j();
		if (!c) {
			this.AddRule(RuleKind.yC);
		}
		c = !a.O();
		if (!c) {
			this.AddRule(RuleKind.yH);
		}
		c = !a.c();
		if (!c) {
			this.AddRule(RuleKind.yI);
		}
		c = !a.Z();
		if (!c) {
			this.AddRule(RuleKind.zX);
		}
		c = !a.mR();
		if (!c) {
			this.AddRule(RuleKind.zY);
		}
		c = !a.mq();
		if (!c) {
			this.AddRule(RuleKind.yaa);
		}
		c = !a.D();
		if (!c) {
			this.AddRule(RuleKind.yK);
		}
		c = !a.X();
		if (!c) {
			this.AddRule(RuleKind.yO);
		}
		c = !a.mL();
		if (!c) {
			this.AddRule(RuleKind.zr);
		}
		c = !a.mj();
		if (!c) {
			this.AddRule(RuleKind.zs);
		}
		c = !a.mZ();
		if (!c) {
			this.AddRule(RuleKind.yw);
		}
		c = !a.kq();
		if (!c) {
			this.AddRule(RuleKind.ze);
		}
		c = !a.kP();
		if (!c) {
			this.AddRule(RuleKind.zg);
		}
		c = !a.kG();
		if (!c) {
			this.AddRule(RuleKind.zmc);
		}
		c = !a.kf();
		if (!c) {
			this.AddRule(RuleKind.zmf);
		}
		c = !a.U();
		if (!c) {
			this.AddRule(RuleKind.yN);
		}
		c = !a.ke();
		if (!c) {
			this.AddRule(RuleKind.zqb);
		}
		c = !a.kL();
		if (!c) {
			this.AddRule(RuleKind.zqc);
		}
		c = !a.kj();
		if (!c) {
			this.AddRule(RuleKind.zqd);
		}
		c = !a.kO();
		if (!c) {
			this.AddRule(RuleKind.zqe);
		}
	}
	/// <summary>
	/// Creates the step object for a kind and appends it. iNE, ibE and ibr each serve several kinds
	/// and, like iyE and iGr, receive the kind itself. iNT is built for zr and zs with FFN.m or
	/// FFN.d. A kind with no case adds nothing.
	/// </summary>
	private void AddRule(RuleKind a) {
		RuleKind c = a;
		switch (c) {
		case RuleKind.yF:
		case RuleKind.yB:
		case RuleKind.yx:
		case RuleKind.yt:
			// At most one of these four kinds reaches here per call, because RegisterRules picks
			// them with an else-if chain.
			this.steps.Add(new iNE(a, this.context, this.errors));
			break;
		case RuleKind.yy:
			this.steps.Add(new iyE(a, this.context, this.errors));
			break;
		case RuleKind.yA:
			this.steps.Add(new iGy(this.context, this.errors));
			break;
		case RuleKind.yC:
			this.steps.Add(new iGb(this.context, this.errors));
			break;
		case RuleKind.yH:
			this.steps.Add(new ibh(this.context, this.errors));
			break;
		case RuleKind.yI:
			this.steps.Add(new iGN(this.context, this.errors));
			break;
		case RuleKind.yN:
			this.steps.Add(new ibG(this.context, this.errors));
			break;
		case RuleKind.yK:
			this.steps.Add(new iNW(this.context, this.errors));
			break;
		case RuleKind.yO:
			this.steps.Add(new iyh(this.context, this.errors));
			break;
		case RuleKind.yL:
			this.steps.Add(new iGG(this.context, this.errors));
			break;
		case RuleKind.yc:
			this.steps.Add(new iNl(this.context, this.errors));
			break;
		case RuleKind.zd:
			this.steps.Add(new iGk(this.context, this.errors));
			break;
		case RuleKind.zp:
			this.steps.Add(new ibb(this.context, this.errors));
			break;
		case RuleKind.zX:
			this.steps.Add(new iGi(this.context, this.errors));
			break;
		case RuleKind.zY:
			this.steps.Add(new iNd(this.context, this.errors));
			break;
		case RuleKind.zC:
			this.steps.Add(new iGE(this.context, this.errors));
			break;
		case RuleKind.zmc:
			this.steps.Add(new iGl(this.context, this.errors));
			break;
		case RuleKind.zo:
			this.steps.Add(new iNC(this.context, this.errors));
			break;
		case RuleKind.zq:
			this.steps.Add(new iNJ(this.context, this.errors));
			break;
		case RuleKind.zZ:
			this.steps.Add(new iGM(this.context, this.errors));
			break;
		case RuleKind.zmh:
			this.steps.Add(new iGJ(this.context, this.errors));
			break;
		case RuleKind.zk:
			this.steps.Add(new ColumnRewriteRule(this.context, this.errors));
			break;
		case RuleKind.zm:
			this.steps.Add(new iGq(this.context, this.errors));
			break;
		case RuleKind.zmf:
			this.steps.Add(new iNV(this.context, this.errors));
			break;
		case RuleKind.zA:
			this.steps.Add(new ibO(this.context, this.errors));
			break;
		case RuleKind.zf:
			this.steps.Add(new iby(this.context, this.errors));
			break;
		case RuleKind.zr:
			// zr and zs share the iNT class and differ only in the kind and the FFN value passed.
			this.steps.Add(new iNT(RuleKind.zr, this.context, this.errors, FFN.m));
			break;
		case RuleKind.zs:
			this.steps.Add(new iNT(RuleKind.zs, this.context, this.errors, FFN.d));
			break;
		case RuleKind.zt:
			// ExceptionCollectingRule collects walk errors into the same errors list that every
			// other step receives.
			this.steps.Add(new ExceptionCollectingRule(this.context, this.errors));
			break;
		case RuleKind.zW:
			this.steps.Add(new iyT(this.context, this.errors));
			break;
		case RuleKind.yaa:
			this.steps.Add(new StatementExecutor2(this.context, this.errors));
			break;
		case RuleKind.zG:
			this.steps.Add(new iGC(this.context, this.errors));
			break;
		case RuleKind.zH:
			this.steps.Add(new iNi(this.context, this.errors));
			break;
		case RuleKind.zI:
			this.steps.Add(new iaq(this.context, this.errors));
			break;
		case RuleKind.zN:
		case RuleKind.zO:
		case RuleKind.zP:
			this.steps.Add(new ibE(this.context, this.errors, a));
			break;
		case RuleKind.zQ:
		case RuleKind.zR:
		case RuleKind.zS:
			this.steps.Add(new ibr(this.context, this.errors, a));
			break;
		case RuleKind.zma:
			this.steps.Add(new iGr(this.context, this.errors, a));
			break;
		// iGs is built without the context; it receives only the error list.
		case RuleKind.yw:
			this.steps.Add(new iGs(this.errors));
			break;
		case RuleKind.ze:
			this.steps.Add(new iba(this.context, this.errors));
			break;
		case RuleKind.zg:
			this.steps.Add(new ias(this.context, this.errors));
			break;
		case RuleKind.zqb:
			this.steps.Add(new ibT(this.context, this.errors));
			break;
		case RuleKind.zqc:
			this.steps.Add(new ibJ(this.context, this.errors));
			break;
		case RuleKind.zqd:
			this.steps.Add(new iGW(this.context, this.errors));
			break;
		case RuleKind.zqe:
			this.steps.Add(new iNr(this.context, this.errors));
			break;
		}
	}
}
}
