using System;

namespace ProviderMetadata
{
	internal class RepeatElementHandler : JsonWriterBase
		{
		private bool PushObjects = false;
		private bool PushObjectsWithValues = false;
		private bool PushArrays = false;
		private NameValueMap RowProperties = new NameValueMap();
		private String LastPushedPath = "";
		
		public RepeatElementHandler(ActionContext c) : base(c)
			{
			}

		public override void HZ(ParamList<String> _includeNames)
			{
			base.HZ(_includeNames);
			
			dmt.Clear(); // '*' effectively
			
			RowProperties = new NameValueMap();
			RowProperties.G("repeatelement", (object) 0);
			}
		
		public void ParseCollectionModes(System.String _value)
			{
			PushObjects = false;
			PushObjectsWithValues = false;
			PushArrays = false;
			
			if (_value == null)
				{
				// no change
				}
			else
				{
				System.String[] flagparts = StringUtil.ka(_value.ToUpper(), ",");
				for (var index = 0; index < flagparts.Length; ++index)
					{
					System.String eachFlag = flagparts[index];
					
					if (eachFlag.Equals("OBJECTS"))
						{
						PushObjects = true;
						PushObjectsWithValues = false;
						}
					else if (eachFlag.Equals("OBJECTSWITHVALUES"))
						{
						PushObjectsWithValues = true;
						PushObjects = false;
						}
					else if (eachFlag.Equals("ARRAYS"))
						{
						PushArrays = true;
						}
					}
				}
			}

		public override void vu(System.String _text)
			{
			return ;
			}
		
		public override void Hm(System.String _text)
			{
			int uppop;
			if (this.v != null)
				{
				// previous event generated an unexpected exception
				}
			else
				{
				try
					{
					base.Hm(_text);
					
					if ((dmu == ElementPaths.O) && (base.H.f() == 1))
						{
						PushCurrentPath();
						}
					else if (p)
						{
						uppop = (base.H.f() - 2);
						
						if (base.H.z(uppop).Equals("["))
							{
							// the object being fired was inside an array, so fire it as a distinct row
							PushCurrentPath();
							}
						else if (PushObjects)
							{
							PushCurrentPath();
							}
						}
					else if (dnl && PushArrays)
						{
						PushCurrentPath();
						}
					}
				catch (System.Exception ex)
					{
					this.v = ex;
					}
				}
			}

		public override void vg(System.String _text)
			{
			int uppop;
			System.String value_Renamed;
			if (this.v != null)
				{
				// previous event generated an unexpected exception
				}
			else
				{
				try
					{
					base.vg(_text);
					if (PushObjectsWithValues && (base.H.P() > 1))
						{
						uppop = (base.H.f() - 2);
						if ((uppop >= 0) && (base.H.z(uppop).Equals("[") || base.H.z(uppop).Equals("{")))
							{
							value_Renamed = dnc.ToString();
							if (!this.LastPushedPath.Equals(value_Renamed))
								{
								// to prevent duplicate results, the same context is not pushed twice in a row
								PushRow(value_Renamed);
								}
							this.LastPushedPath = value_Renamed;
							}
						}
					}
				catch (System.Exception ex)
					{
					this.v = ex;
					}
				}
			}

		protected internal override void Oc(System.String _value)
			{
			}

		private void PushCurrentPath()
			{
			PushRow(dnc.ToString());
			}
		
		/// <summary>
		/// Creates a row at the specified context path.
		/// </summary>
		/// <param name="_path">the location in the document context to push a row for
		/// </param>
		private void PushRow(String _path)
			{
			RowList paths = new RowList();
			paths.Add(_path);
			
			HttpRequest row = dnj.gN();
			row.gc(true);
			row.gW(paths);
			row.gk(RowProperties);
			
			if (dnk == null)
				{
				dnj.gH();
				}
			else
				{
				dnk.HI(dnj);
				}
			}
		}
}
