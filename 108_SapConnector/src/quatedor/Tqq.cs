/*
 * Item named "_about" that holds a fixed list of attribute names. KA gives values for five of
 * them: nodeid from wY, sno, approot and appbin from the request, and env from TEE. When the
 * source is null, KA returns an empty string. Any other name, including ec2nodeid and
 * ec2instanceid, yields null, and Kd drops it. Writes are ignored.
 */
namespace quatedor
{
	 sealed class Tqq : TqY
	{
		private TrV request = null;
		public string R = "*";
		internal ObjectList K = new ObjectList();
		public Tqq(TrV owner)
		{
			V = "_about";
			request = owner;
			K.Add("nodeid");
			K.Add("ec2nodeid");
			K.Add("ec2instanceid");
			K.Add("sno");
			K.Add("approot");
			K.Add("appbin");
			K.Add("env");
		}
		public override TqC Kt(string pattern, bool flag)
		{
			Tqq copy = new Tqq(request);
			copy.R = pattern;
			TqC result = copy;
			return result;
		}
		public override string KA(string name, bool flag)
		{
			string value;
			if(TOh.e(name, "nodeid") == true)
			{
				value = wY.e() == null ? "" : wY.e();
			}else if(TOh.e(name, "sno") == true)
			{
				value = request.K.O == null ? "" : request.K.O;
			}else if(TOh.e(name, "approot") == true)
			{
				value = request.K.w == null ? "" : request.K.w;
			}else if(TOh.e(name, "appbin") == true)
			{
				value = request.K.E == null ? "" : request.K.E;
			}else if(TOh.e(name, "env") == true)
			{
				value = TEE.r == null ? "" : TEE.r;
			}
			else
			{
				value = null;
			}
			return value;
		}
		public override ObjectList Kb(string pattern, bool flag)
		{
			ObjectList names;
			if(pattern == null)
			{
				pattern = "*";
			}
			// The pattern is not applied, and the shared list K itself is returned, so callers
			// that change it change this item's names.
			names = K;
			return names;
		}
		/// <summary>
		/// Left empty, so Is and KW accept writes silently, and KW reports them as successful.
		/// </summary>
		public override void Kz(string name, string value)
		{}
	}
}
