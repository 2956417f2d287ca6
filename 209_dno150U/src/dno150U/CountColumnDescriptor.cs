using System;
using System.Data.SqlTypes;
#if NET35 || NET40 || NET45
#endif

namespace dno150U {
	// DataSource Descriptor
	internal sealed class CountColumnDescriptor : gX {
		bool useUniqueIdentifier;
		public CountColumnDescriptor(string name, string dataType, int length, int scale, bool useIdentifier) : base(name, dataType, length, scale) { useUniqueIdentifier = useIdentifier;}
		public override string l(PbT context, mO column, string[] args, string[] extra) {
			string identifier, variableName;
			if (useUniqueIdentifier) {
				identifier = sZ.P(column);
				variableName = context.Gz(identifier);
			} else
				variableName = context.Gz(column.f.ToLower());
			return variableName;
		}
		public override bool pq()          {return true;}
		public override bool pK()
		{
			bool ret = useUniqueIdentifier;
			return ret;
		}
	}
}
