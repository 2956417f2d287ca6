/*
 * Registers two settings sets built from the haG.w defaults: OnStart, which also lists Tables,
 * Views and Columns, and a plain OnUse.
 */
using bn230O;

namespace bn230O
{
	internal sealed class haS : SkD
	{
		public override void hY()
		{
			SZj startSettings = new SZj();
			haG.w(startSettings);
			startSettings.O(SZX.g, new string[]
			{
				"Tables",
				"Views",
				"Columns"
			});
			this.F("OnStart", startSettings);
			SZj useSettings = new SZj();
			haG.w(useSettings);
			this.F("OnUse", useSettings);
		}

		protected internal override string hZ()
		{
			string result = this.fd().gd("GetColumnsMetadata");
			return result;
		}
	}
}
