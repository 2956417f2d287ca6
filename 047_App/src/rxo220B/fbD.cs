using System;
using System.IO;

using CoreUtil = rxo220B.pEG;

namespace rxo220B
{
	internal class fbD : fbt
	{
		#region Private Fields

		private fbh workbook;
		private RoC charts;
		private fba relationships;
		private RoC anchorNames;
		private RoC anchorContents;
		private RoC pictures;
		private RoE<string> reservedList;

		#endregion

		#region Constructor/Destructor

		public fbD(fbh wbk)
		{
			workbook = wbk;
			charts = new RoC();
			relationships = new fba();
			anchorNames = new RoC();
			anchorContents = new RoC();
			pictures = new RoC();
            reservedList = new RoE<string>();
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Removes all charts, relationships and pictures from the drawing
		/// </summary>
		public void b()
		{
			charts.Clear();
			relationships.W();
			anchorNames.Clear();
			anchorContents.Clear();
			pictures.Clear();
			reservedList.Clear();
		}

		/// <summary>
		/// Does this drawing hold any chart or picture?
		/// </summary>
		public bool k()
		{
			bool rtnBol = A() > 0 || pictures.Y() > 0;
			return rtnBol;
		}

		/// <summary>
		/// Get the chart number in the drawing
		/// </summary>
		public int A()
		{
			int rtnInt = charts.Y();
			return rtnInt;
		}

		/// <summary>
		/// Get the chart with the index
		/// </summary>
		public fbp b(int index)
		{
			fbp rtnCart = (fbp)charts.h(index);
			return rtnCart;
		}

		/// <summary>
		/// Get the drawing content of worksheet
		/// </summary>
		public string O()
		{
			RRb strBdr = new RRb();

			//1. The xml declaration and start element
			strBdr.dU(GetXmlHeader());

			//2. The drawing chart content
			for (int i = 0; i < anchorNames.Y(); i++)
			{
				strBdr.dU((String)anchorContents.h(i));
			}

			//3. The end element
			strBdr.dU(GetXmlFooter());
			String rtnStr = strBdr.ToString();
			return rtnStr;
		}

		/// <summary>
		/// Get the relationships content of the drawing
		/// </summary>
		public string D()
		{
			RRb strBdr = new RRb();

			//1. The xml declaration and start element
			strBdr.dU("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
			strBdr.dU("<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">");

			//2. Add all charts
			for (int i = 0; i < charts.Y(); i++)
			{
				fbp curCart = (fbp)charts.h(i);
				strBdr.dU(fbE.u("<Relationship Id=\"{0}\" Target=\"../charts/{1}\" Type=\"{2}\"/>",
					curCart.l(), curCart.C(),
                    "http://schemas.openxmlformats.org/officeDocument/2006/relationships/chart"));
			}

			//3. Add this single drawing picture
			int imgNum = relationships.I();
			for (int i = 0; i < imgNum; i++)
			{
				String tgtName = relationships.A(i, 10);
				if (!CoreUtil.ry(tgtName))
				{
					String relID = relationships.W(i);
					strBdr.dU(fbE.u("<Relationship Id=\"{0}\" Target=\"{1}\" Type=\"{2}\"/>",
						relID, relationships.j(relID),
                        "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image"));
				}
			}

			//4. The end element
			strBdr.dU("</Relationships>");
			String rtnStr = strBdr.ToString();
			return rtnStr;
		}

		/// <summary>
		/// Load the drawing content from Stream
		/// </summary>
		public void O(fbG inStrm, String tgtFile)
		{
			//1. First set the relationship file
			relationships.e(inStrm.C(tgtFile));
			int imgNum = relationships.I();
			fbi wbkRoot = workbook.u().k();

			//2. Create the charts object list
			for (int i = 0; i < imgNum; i++)
			{
				String tgtName = relationships.A(i, 9);
				if (!CoreUtil.ry(tgtName))
				{
					tgtName = "xl/charts" + tgtName.Substring(tgtName.LastIndexOf("/"));
					if (inStrm.X(tgtName))
					{
						fbp newCart = new fbp(wbkRoot);
						newCart.e(inStrm.C(tgtName));
						newCart.I(tgtName.Substring(tgtName.LastIndexOf("/") + 1));
						newCart.M(relationships.W(i));
						charts.Add(newCart);
					}
					continue;
				}
				//The image
				tgtName = relationships.A(i, 10);
				if (!CoreUtil.ry(tgtName))
				{
					tgtName = "xl/media/" + tgtName.Substring(tgtName.LastIndexOf("/") + 1);
					workbook.u().TO().A(inStrm, tgtName);
				}
			}
		}

		/// <summary>
		/// Copy the picture at the source anchor of this drawing into the target drawing
		/// </summary>
		/// <param name="toDrw">The target drawing</param>
		/// <param name="toWbkBse">The target anchor</param>
		/// <param name="oriTgtRag">The source anchor</param>
		public void I(fbD toDrw, fDh toWbkBse, fDh oriTgtRag)
		{
			#region Continue checking

			fbD.PictureAnchor oriChtObj = FindPicture(oriTgtRag);
			if (null == oriChtObj) 
			{
				return;
			}

			#endregion

			#region Start copy the chart data

			fbD.PictureAnchor tgtChtObj = new fbD.PictureAnchor();
			tgtChtObj.O((String)anchorContents.h(oriChtObj.Index));

			//1.1 Copy the relationship with image
			if (!Object.ReferenceEquals(this, toDrw))
			{
				String oriRltID = tgtChtObj.j();
				String oriRltTp = relationships.P(oriRltID);
				String oriTgtUrl = relationships.j(oriRltID);
				if (oriRltTp.Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/image"))
				{
					String tgtRltID = null;
					for (int i = 0; i < toDrw.relationships.I(); i++)
					{
						String curRltID = toDrw.relationships.W(i);
						String curTgtUrl = toDrw.relationships.j(curRltID);
						if (oriTgtUrl.Equals(curTgtUrl))
						{
							tgtRltID = curRltID;
							break;
						}
					}
					if (null == tgtRltID)
					{
						tgtRltID = NewRelationshipId(toDrw);
						toDrw.relationships.N(tgtRltID, oriRltTp, oriTgtUrl);
					}
					tgtChtObj.l(tgtRltID);
				}
			}

			//1.2 Update the anchor in the drawing with the target anchor
			String tgtDrwAnc = tgtChtObj.R(oriChtObj, toWbkBse);
			tgtChtObj.O(tgtDrwAnc);

			//2. Add the anchor to the target drawing
			String oriAncNam = (String)anchorNames.h(oriChtObj.Index);
			toDrw.anchorNames.Add(oriAncNam);
			toDrw.anchorContents.Add(tgtDrwAnc);
			tgtChtObj.Index = toDrw.anchorNames.Y() - 1;
			tgtChtObj.D();
			toDrw.pictures.Add(tgtChtObj);

			#endregion
		}

		/// <summary>
		/// Whether a picture is placed at the anchor
		/// </summary>
		public bool k(fDh inAnchor)
		{
			bool rtnBol = !(null == FindPicture(inAnchor));
			return rtnBol;
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// The method for Start element.
		/// </summary>
		protected internal override void KE(String uri, String elementName, String qName, bool isEmptyElement)
		{
			if (elementName.Equals("twoCellAnchor") || elementName.Equals("oneCellAnchor")
				|| elementName.Equals("absoluteAnchor"))
			{
				t();
			}
		}

		/// <summary>
		/// The method for end element.
		/// </summary>
		protected internal override void Kf(String uri, String elementName, String qName, bool isEmptyElement)
		{
			if (elementName.Equals("twoCellAnchor") || elementName.Equals("oneCellAnchor")
				|| elementName.Equals("absoluteAnchor"))
			{
				anchorNames.Add(elementName);
				anchorContents.Add(v());

				if (elementName.Equals("twoCellAnchor")
					|| elementName.Equals("oneCellAnchor"))
				{
					int i = anchorNames.Y() - 1;
					fbD.PictureAnchor iamgStt = new fbD.PictureAnchor();
					iamgStt.O((String)anchorContents.h(i));
					if (iamgStt.Y())
					{
						//anchor has child element
						iamgStt.Index = i;
						iamgStt.D();
						pictures.Add(iamgStt);
					}
				}
			}
		}

		#endregion

		#region Helper Methods

		private fbD.PictureAnchor FindPicture(fDh inAnchor)
		{
			for (int i = 0; i < pictures.Y(); i++)
			{
				fbD.PictureAnchor curStt = (fbD.PictureAnchor)pictures.h(i);
				if (curStt.R(inAnchor))
				{
					return curStt;
				}
			}
			return null;
		}

		private static String GetXmlHeader()
		{
			String rtnStr = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\n"
				+ "<xdr:wsDr xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:xdr=\"http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing\">";
			return rtnStr;
		}

		private static string GetXmlFooter()
		{
			string rtnStr = "</xdr:wsDr>";
			return rtnStr;
		}

		private static string NewRelationshipId(fbD csDrw)
        {
			int rltNo = -1;
			for (int i = 0; i < csDrw.relationships.I(); i++)
			{
				String rltID = csDrw.relationships.W(i);
				int curNo = int.Parse(rltID.Replace("rId", ""));
				if (curNo > rltNo)
				{
					rltNo = curNo;
				}
			}
			String rtnStr = "rId" + (++rltNo);
			return rtnStr;
		}

		//Define the class can locate the drawing object
		private sealed class PictureAnchor : pDo
		{
			#region Private Fields

			public int Index;

			private int fromCol = 0, fromRow = 0, toCol = 0, toRow = 0;
			private bool hasPicture = false;
			private String fromColPath = null, fromRowPath = null, toColPath = null,
                toRowPath = null, blipPath = null;

			private lxi<fbD.AttributeItem> attributes;
			private RoE<String> pathStack;
			private pDR xpath = null;		//the XPath Object

			#endregion

			#region Constructor/Destructor

			public PictureAnchor()
			{
			}

			#endregion

			#region Public Methods

			public void O(String xmlStr)
			{
				pathStack = new RoE<string>();
				xpath = new pDR(this, new Object());
				xpath.Vh("CacheContent=false");
				xpath.F(true);
				xpath.Vh("CheckPendingException=false");
				xpath.Vq(fbD.GetXmlHeader() + xmlStr + fbD.GetXmlFooter());
			}

			public void D()
			{
				if (xpath != null)
				{
					xpath.Dispose(); xpath = null;
				}
			}

			public bool R(fDh sheAca)
			{
				bool rtnBol;
				if (sheAca.M())
				{
					rtnBol = fromCol == sheAca.h && fromRow == sheAca.A;
				}
				else if (sheAca.n == 0)
				{
					rtnBol = fromCol >= sheAca.h && fromCol <= sheAca.U
						&& fromRow >= sheAca.A && fromRow <= sheAca.X;
				}
				else
				{
					rtnBol = false;
				}
				return rtnBol;
			}

			/// <summary>
			/// The image relationship ID
			/// </summary>
			public string j()
			{
				if (xpath == null || blipPath == null || !xpath.VW(blipPath))
				{
					return null;
				}
				xpath.VF(blipPath);
				attributes = new lxi<fbD.AttributeItem>();
				for (int i = 0; i < xpath.t(); i++)
				{
					String preStr = xpath.I(i);
					String vriNam = xpath.q(i);
					String wRkStr = xpath.C(i);
					String strVal = xpath.l(i);
					attributes.Add(new AttributeItem(preStr, vriNam, wRkStr, strVal));
				}
				for (int i = 0; i < attributes.wd(); i++)
				{
					AttributeItem kOut = attributes.wa(i);
					if (kOut.LocalName.Equals("embed"))
					{
						return kOut.Value;
					}
				}
				return null;
			}

			public void l(String newVal)
			{
				if (xpath == null || blipPath == null || !xpath.VW(blipPath))
				{
					return;
				}
				bool upFlg = false;
				for (int i = 0; i < this.attributes.wd(); i++)
				{
					AttributeItem kOut = this.attributes.wa(i);
					if (kOut.LocalName.Equals("embed"))
					{
						//1.1 Update value if founded
						upFlg = true;
						kOut.Prefix = "r";
						kOut.LocalName = "embed";
						kOut.NamespaceUri = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
						kOut.Value = newVal;
						break;
					}
				}

				if (!upFlg)
				{
					//2.1 Create new attribute
					this.attributes.Add(new AttributeItem("r", "embed", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", newVal));
				}
			}

			public string R(PictureAnchor orgObj, fDh wbkAca)
			{
				if (xpath == null)
				{
					return "";
				}
				RRb wrcStr = new RRb();
				xpath.VF("");
				xpath.VF(xpath.Y() + "/[1]");
				String anrTgn = xpath.P();
				//1. The element tag name
				wrcStr.dU("<").dU(anrTgn);
				//2. The element attributes
				for (int i = 0; i < xpath.W(); i++)
				{
					String strNam = xpath.O(i);
					if (strNam.Equals("a") || strNam.Equals("xdr"))
					{
						continue;
					}
					wrcStr.dU(" ").dU(strNam).dU("=\"").
						dU(xpath.h(i)).dU("\"");
				}
				for (int i = 0; i < xpath.t(); i++)
				{
					wrcStr.dU(" ");
					if (!CoreUtil.ry(xpath.I(i)))
					{
						//1.1.1 Colon
						wrcStr.dU(xpath.I(i)).dU(":");
					}
					wrcStr.dU(xpath.q(i)).dU("=\"").dU(xpath.l(i)).dU("\"");
				}
				wrcStr.dU(">");
				//3. New content
				WriteChildren(wrcStr, 1, orgObj, wbkAca);
				wrcStr.dU("</").dU(anrTgn).dU(">");
				String rtnStr = wrcStr.ToString();
				return rtnStr;
			}

			/// <summary>
			/// Get whether has child element
			/// </summary>
			public bool Y()
			{
				bool rtnBol = hasPicture;
				return rtnBol;
			}

			#endregion

			#region Event Handler

			/// <summary>
			/// Start document
			/// </summary>
			public void np(String rowTxt)
			{
			}

			/// <summary>
			/// End document
			/// </summary>
			public void nQ(String rowTxt)
			{
			}

			public void JT(String rowTxt, string elmStr, String tagTxt, bool useCnt)
			{
				pathStack.Add(tagTxt);
				if (elmStr.Equals("pic"))
				{
					//the content has picture child element
					hasPicture = true;
				}
			}

			public void Js(String rowTxt, string elmStr, string tagTxt, bool useCnt)
			{
				try
				{
					String pthStr;
					// 1. The blip
					if (elmStr.Equals("blip"))
					{
						// 1.1 Mark the string of relationship ID
						blipPath = CurrentPath();
					}
					// 2. The position element
					if (elmStr.Equals("col"))
					{
						pthStr = xpath.X();
						if (pthStr.Equals("xdr:from"))
						{
							// 2.1 Get the from column
							fromCol = int.Parse(xpath.I());
							fromColPath = CurrentPath();
						}
						else if (pthStr.Equals("xdr:to"))
						{
							// 2.2 Get the to column
							toCol = int.Parse(xpath.I());
							toColPath = CurrentPath();
						}
					}
					else if (elmStr.Equals("row"))
					{
						pthStr = xpath.X();
						if (pthStr.Equals("xdr:from"))
						{
							// 3.1 Get the from row
							fromRow = int.Parse(xpath.I());
							this.fromRowPath = CurrentPath();
						}
						else if (pthStr.Equals("xdr:to"))
						{
							// 3.2 Get the to row
							toRow = int.Parse(xpath.I());
							toRowPath = CurrentPath();
						}
					}
				}
				finally
				{
					pathStack.X(pathStack.e() - 1);
				}
			}

			public void nm(string rowTxt)
			{
			}

			public void Kn(int cntInt, string chrStr)
			{
			}

			/// <summary>
			/// Enter the processing instruction
			/// </summary>
			public void Kr(String prcTyp, String[] rowTxt)
			{
			}

			public void nn(String nmaStr)
			{
			}

			public void nr(String nmaStr)
			{
			}

			public void ng(String wrkInt)
			{
			}

			public void Kg(String wrkInt, string crrHnd)
			{
			}

			public void KU(String schMap, String topCrr)
			{
			}

			#endregion

			#region Helper Methods

			private void WriteChildren(RRb swb, int calCnt, fbD.PictureAnchor outStt, fDh wbkAca)
			{
				String lclNam = this.xpath.Y();
				String strCur = lclNam + "/[" + calCnt + "]";
				if (!this.xpath.VW(strCur))
				{
					//No more child content, exit.
					return;
				}
				//3.
				this.xpath.VF(strCur);
				String keyNam = this.xpath.P();
				//3.1 The element tag name
				swb.dU("<").dU(keyNam);
				//3.2 The element attributes, new content
				strCur = this.xpath.Y();
				if (strCur.Equals(this.blipPath) && null != this.attributes)
				{
					for (int i = 0; i < this.attributes.wd(); i++)
					{
						swb.dU(" ");
						AttributeItem kOut = this.attributes.wa(i);
						if (!CoreUtil.ry(kOut.Prefix))
						{
							//3.2.1 Colon
							swb.dU(kOut.Prefix).dU(":");
						}
						swb.dU(kOut.LocalName).dU("=\"").dU(kOut.Value).dU("\"");
					}
				}
				else
				{
					for (int i = 0; i < this.xpath.t(); i++)
					{
						swb.dU(" ");
						if (!CoreUtil.ry(this.xpath.I(i)))
						{
							//3.2.1 Colon
							swb.dU(this.xpath.I(i)).dU(":");
						}
						swb.dU(this.xpath.q(i)).dU("=\"").dU(this.xpath.l(i)).dU("\"");
					}
				}
				swb.dU(">");
				//3.3 The element content
				this.WriteContent(swb, strCur, outStt, wbkAca);
				//4. Child content
				this.WriteChildren(swb, 1, outStt, wbkAca);
				//5. The element end
				swb.dU("</").dU(keyNam).dU(">");
				//6. Back to the parent element
				this.xpath.VF(lclNam);
				//7. Next content
				this.WriteChildren(swb, ++calCnt, outStt, wbkAca);
			}

			private void WriteContent(RRb swb, String strCur, fbD.PictureAnchor outStt,
				fDh wbkAca)
			{
				if (strCur.Equals(outStt.fromColPath))
				{
					//1. Calculate the shift col num
					int mvtNum = wbkAca.h - outStt.fromCol;
					if (0 != mvtNum)
					{
						//Shifted
						fromCol = wbkAca.h;
						swb.dU(wbkAca.h);
					}
					else
					{
						swb.dU(fromCol);
					}
				}
				else if (strCur.Equals(outStt.fromRowPath))
				{
					//2. Calculate the shift row num
					int mvtNum = wbkAca.A - outStt.fromRow;
					if (0 != mvtNum)
					{
						//Shifted
						fromRow = wbkAca.A;
						swb.dU(wbkAca.A);
					}
					else
					{
						swb.dU(fromRow);
					}
				}
				else if (strCur.Equals(outStt.toColPath))
				{
					//3. Calculate the shift col num
					int mvtNum = wbkAca.h - outStt.fromCol;
					if (0 != mvtNum)
					{
						//Shifted
						swb.dU(this.toCol + mvtNum);
					}
					else
					{
						swb.dU(this.toCol);
					}
				}
				else if (strCur.Equals(outStt.toRowPath))
				{
					//4. Calculate the shift row num
					int mvtNum = wbkAca.A - outStt.fromRow;
					if (0 != mvtNum)
					{
						//Shifted
						swb.dU(this.toRow + mvtNum);
					}
					else
					{
						swb.dU(this.toRow);
					}
				}
				else
				{
					swb.dU(xpath.I());
				}
			}//End WriteContent Method

			private string CurrentPath()
			{
				RRb swb = new RRb();
				for (int i = 0; i < this.pathStack.e(); i++)
				{
					swb.dU("/").dU(this.pathStack.Y(i));
				}
				string rtnStr = swb.ToString();
				return rtnStr;
			}

			#endregion
		}//End PictureAnchor Class

		/// <summary>
		/// Define the structure
		/// </summary>
		private sealed class AttributeItem
		{
			public String Prefix;
			public String LocalName;
			public String NamespaceUri;
			public String Value;

			public AttributeItem(String pre, String nam, String wRk, String val)
			{
				Prefix = pre; LocalName = nam; NamespaceUri = wRk; Value = val;
			}
		}

		#endregion
	}//End fbD Class
}//End Namespace
