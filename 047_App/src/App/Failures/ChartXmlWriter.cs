/*
 * Rebuilds a chart part's XML from parse events. OnStartElement and OnEndElement override
 * XmlElementHandler and track the parser's position in an integer state. They store the fragments
 * returned by g() and the formula text returned by h() for chart-level elements, the plot area's
 * parts, the chart-type element and each series. Each series goes into a SeriesWriter, which keeps
 * its literal fragments and registers each c:f formula with the shared FormulaEngine through
 * AddChart. ToXml runs after parsing and writes the stored fragments in a fixed order. It splices
 * the rebuilt series into the chart-type element and asks the engine again for each formula
 * through GetChartFormula.
 */
using System;

namespace App.Failures
{
	internal class ChartXmlWriter : XmlElementHandler
	{
		/// <summary>
		/// Holds one series reference: the tag it was read under, its formula, and the string
		/// AddChart returned for it; only the tag name and the formula are used by WriteTo.
		/// </summary>
		internal sealed class FormulaReference
		{
			private string formula;

			/// <summary>
			/// String returned by FormulaEngine.AddChart for this formula; WriteReference passes it
			/// back to GetChartFormula to get the formula that is written.
			/// </summary>
			private string cachedValue;

			private string tagName;

			public string GetFormula()
			{
				return this.formula;
			}

			public string GetCachedValue()
			{
				return this.cachedValue;
			}

			public void SetFormula(string value)
			{
				this.formula = value;
			}

			public void SetCachedValue(string value)
			{
				this.cachedValue = value;
			}

			public void SetTagName(string value)
			{
				this.tagName = value;
			}

			public void WriteTo(XmlBuilder builder)
			{
				// The args put tagName in slots 0 and 2 and the formula in slot 1, so the c:f
				// element sits between an opening and closing tag of the same name, such as
				// c:numRef; the cached value is never part of the output.
				string format = "<{0}> <c:f>{1}</c:f> </{2}>";
				string[] args = new string[3];
				args[0] = this.tagName;
				args[1] = this.formula;
				args[2] = this.tagName;
				builder.Bn(CellUtil.x(format, args));
			}
		}

		/// <summary>
		/// Collects one c:ser element. ChartXmlWriter's end-tag handling calls the Set methods with
		/// fragments and flags, AddReference registers formulas, and WriteXml writes everything
		/// back in its own fixed order. One instance is made per ser start tag and kept in
		/// seriesList until ToXml.
		/// </summary>
		internal sealed class SeriesWriter
		{
			/// <summary>
			/// Fragments for the series' simple children, each passed to Bn by WriteXml exactly as
			/// received.
			/// </summary>
			private string idxXml;

			private string orderXml;

			private string spPrXml;

			private string markerXml;

			private string invertIfNegativeXml;

			private string pictureOptionsXml;

			private string explosionXml;

			private string dPtXml;

			private string dLblsXml;

			private string trendlineXml;

			private string errBarsXml;

			private string smoothXml;

			private string shapeXml;

			private string bubbleSizeXml;

			private string bubble3DXml;

			private string txValueXml;

			private string catNumLitXml;

			private string catStrLitXml;

			private string valLitXml;

			private string xValNumLitXml;

			private string xValStrLitXml;

			private string yValLitXml;

			/// <summary>
			/// Set when the tx, val, cat, xVal or yVal start tag is seen; they decide whether
			/// WriteXml writes that wrapper at all, even when no reference or literal was stored
			/// inside it.
			/// </summary>
			private bool hasTx;

			private bool hasVal;

			private bool hasCat;

			private bool hasXVal;

			private bool hasYVal;

			/// <summary>
			/// Shared with the owning ChartXmlWriter and used twice: at parse time by AddChart and
			/// at write time by GetChartFormula.
			/// </summary>
			private FormulaEngine engine;

			/// <summary>
			/// Formula references keyed by slot name, such as catNumRef or xValStrRef;
			/// WriteReference looks them up by the same keys.
			/// </summary>
			private CommentMap<string, ChartXmlWriter.FormulaReference> references;

			public SeriesWriter(FormulaEngine engine)
			{
				this.engine = engine;
				this.references = new CommentMap<string, ChartXmlWriter.FormulaReference>();
				this.hasTx = false;
				this.hasVal = false;
				this.hasCat = false;
				this.hasXVal = false;
				this.hasYVal = false;
			}

			public void SetIdx(string value)
			{
				this.idxXml = value;
			}

			public void SetOrder(string value)
			{
				this.orderXml = value;
			}

			public void SetSpPr(string value)
			{
				this.spPrXml = value;
			}

			public void SetMarker(string value)
			{
				this.markerXml = value;
			}

			public void SetInvertIfNegative(string value)
			{
				this.invertIfNegativeXml = value;
			}

			public void SetPictureOptions(string value)
			{
				this.pictureOptionsXml = value;
			}

			public void SetExplosion(string value)
			{
				this.explosionXml = value;
			}

			public void SetDPt(string value)
			{
				this.dPtXml = value;
			}

			public void SetDLbls(string value)
			{
				this.dLblsXml = value;
			}

			public void SetTrendline(string value)
			{
				this.trendlineXml = value;
			}

			public void SetErrBars(string value)
			{
				this.errBarsXml = value;
			}

			public void SetSmooth(string value)
			{
				this.smoothXml = value;
			}

			public void SetShape(string value)
			{
				this.shapeXml = value;
			}

			public void SetBubbleSize(string value)
			{
				this.bubbleSizeXml = value;
			}

			public void SetBubble3D(string value)
			{
				this.bubble3DXml = value;
			}

			/// <summary>
			/// Stores the v fragment read directly under tx; WriteXml places it after the tx
			/// reference.
			/// </summary>
			public void SetVal(string value)
			{
				this.txValueXml = value;
			}

			public void SetNumLit(string value)
			{
				this.catNumLitXml = value;
			}

			public void SetStrLit(string value)
			{
				this.catStrLitXml = value;
			}

			public void SetXValLit(string value)
			{
				this.valLitXml = value;
			}

			public void SetYValLit(string value)
			{
				this.xValStrLitXml = value;
			}

			public void SetYVal(string value)
			{
				this.yValLitXml = value;
			}

			public void SetHasTx(bool value)
			{
				this.hasTx = value;
			}

			public void SetHasVal(bool value)
			{
				this.hasVal = value;
			}

			public void SetHasCat(bool value)
			{
				this.hasCat = value;
			}

			public void SetHasXVal(bool value)
			{
				this.hasXVal = value;
			}

			public void SetHasYVal(bool value)
			{
				this.hasYVal = value;
			}

			/// <summary>
			/// Called when an f element ends inside a reference. The formula goes to the engine at
			/// once, and the returned string is what WriteReference later turns back into a
			/// formula.
			/// </summary>
			public void AddReference(string key, string tagName, string formula)
			{
				ChartXmlWriter.FormulaReference reference = new ChartXmlWriter.FormulaReference();
				reference.SetFormula(formula);
				reference.SetTagName(tagName);
				string cached = this.engine.AddChart(reference.GetFormula());
				reference.SetCachedValue(cached);
				this.references.w(key, reference);
			}

			/// <summary>
			/// Writes the series in a fixed order, whatever order its children had in the source:
			/// idx and order first, then tx, the formatting fragments, and cat, val, xVal and yVal,
			/// and last smooth, shape and the bubble fragments. Each fragment guarded by
			/// StringUtil2.TU is written only when TU returns false.
			/// </summary>
			public void WriteXml(XmlBuilder builder)
			{
				builder.Bn("<c:ser>");
				if (!StringUtil2.TU(this.idxXml))
				{
					builder.Bn(this.idxXml);
				}
				if (!StringUtil2.TU(this.orderXml))
				{
					builder.Bn(this.orderXml);
				}
				if (this.hasTx)
				{
					builder.Bn("<c:tx>");
					this.WriteReference("txStrRef", builder);
					if (!StringUtil2.TU(this.txValueXml))
					{
						builder.Bn(this.txValueXml);
					}
					builder.Bn("</c:tx>");
				}
				// spPr is gated on txValueXml as well as on spPrXml, both checked through TU.
				if (!StringUtil2.TU(this.txValueXml))
				{
					if (!StringUtil2.TU(this.spPrXml))
					{
						builder.Bn(this.spPrXml);
					}
				}
				if (!StringUtil2.TU(this.markerXml))
				{
					builder.Bn(this.markerXml);
				}
				if (!StringUtil2.TU(this.invertIfNegativeXml))
				{
					builder.Bn(this.invertIfNegativeXml);
				}
				if (!StringUtil2.TU(this.pictureOptionsXml))
				{
					builder.Bn(this.pictureOptionsXml);
				}
				if (!StringUtil2.TU(this.explosionXml))
				{
					builder.Bn(this.explosionXml);
				}
				if (!StringUtil2.TU(this.dPtXml))
				{
					builder.Bn(this.dPtXml);
				}
				if (!StringUtil2.TU(this.dLblsXml))
				{
					builder.Bn(this.dLblsXml);
				}
				if (!StringUtil2.TU(this.trendlineXml))
				{
					builder.Bn(this.trendlineXml);
				}
				if (!StringUtil2.TU(this.errBarsXml))
				{
					builder.Bn(this.errBarsXml);
				}
				// Up to three category references may be written, in this order: multi-level,
				// numeric, string. Each is followed by its literal where one was stored.
				// WriteReference writes nothing for a key that was never added.
				if (this.hasCat)
				{
					builder.Bn("<c:cat>");
					this.WriteReference("catMulRef", builder);
					this.WriteReference("catNumRef", builder);
					if (!StringUtil2.TU(this.catNumLitXml))
					{
						builder.Bn(this.catNumLitXml);
					}
					this.WriteReference("catStrRef", builder);
					if (!StringUtil2.TU(this.catStrLitXml))
					{
						builder.Bn(this.catStrLitXml);
					}
					builder.Bn("</c:cat>");
				}
				if (this.hasVal)
				{
					builder.Bn("<c:val>");
					this.WriteReference("valNumRef", builder);
					if (!StringUtil2.TU(this.valLitXml))
					{
						builder.Bn(this.valLitXml);
					}
					builder.Bn("</c:val>");
				}
				// Same layout as the category block: multi-level, numeric and string references
				// for the x values, each followed by its literal.
				if (this.hasXVal)
				{
					builder.Bn("<c:xVal>");
					this.WriteReference("xValMulRef", builder);
					this.WriteReference("xValNumRef", builder);
					if (!StringUtil2.TU(this.xValNumLitXml))
					{
						builder.Bn(this.xValNumLitXml);
					}
					this.WriteReference("xValStrRef", builder);
					if (!StringUtil2.TU(this.xValStrLitXml))
					{
						builder.Bn(this.xValStrLitXml);
					}
					builder.Bn("</c:xVal>");
				}
				if (this.hasYVal)
				{
					builder.Bn("<c:yVal>");
					this.WriteReference("yValNumRef", builder);
					if (!StringUtil2.TU(this.yValLitXml))
					{
						builder.Bn(this.yValLitXml);
					}
					builder.Bn("</c:yVal>");
				}
				if (!StringUtil2.TU(this.smoothXml))
				{
					builder.Bn(this.smoothXml);
				}
				if (!StringUtil2.TU(this.shapeXml))
				{
					builder.Bn(this.shapeXml);
				}
				if (!StringUtil2.TU(this.bubbleSizeXml))
				{
					builder.Bn(this.bubbleSizeXml);
				}
				if (!StringUtil2.TU(this.bubble3DXml))
				{
					builder.Bn(this.bubble3DXml);
				}
				builder.Bn("</c:ser>");
			}

			/// <summary>
			/// Missing keys and null entries produce no output. Before writing, the formula is
			/// replaced by what GetChartFormula returns for the cached string, so the output
			/// follows the engine at write time rather than the text read from the source. The
			/// replaced formula also stays on the stored reference.
			/// </summary>
			public void WriteReference(string key, XmlBuilder builder)
			{
				if (this.references.q(key))
				{
					ChartXmlWriter.FormulaReference reference = this.references.b(key);
					if (reference != null)
					{
						string cached = reference.GetCachedValue();
						reference.SetFormula(this.engine.GetChartFormula(cached));
						reference.WriteTo(builder);
					}
				}
			}
		}

		/// <summary>
		/// Names of chart-level children in the order their end tags arrived; elementXml holds the
		/// matching fragment at the same index. plotArea is recorded with a null fragment and only
		/// marks a position for ToXml.
		/// </summary>
		private ObjectList elementNames;

		private ObjectList elementXml;

		/// <summary>
		/// Finished SeriesWriter objects in source order; ToXml splices them into the chart-type
		/// element.
		/// </summary>
		private ObjectList seriesList;

		/// <summary>
		/// Axis fragments are grouped by kind. ToXml writes all value axes, then category, date and
		/// series axes, so the source's interleaving of axis kinds is not kept.
		/// </summary>
		private ObjectList valueAxes;

		private ObjectList categoryAxes;

		private ObjectList dateAxes;

		private ObjectList seriesAxes;

		private string printSettingsXml;

		private string title;

		private string layoutXml;

		private string dataTableXml;

		private string plotAreaShapeXml;

		/// <summary>
		/// The whole chart-type element as returned by g(), series included; when several
		/// chart-type elements end, only the last one is kept.
		/// </summary>
		private string chartTypeXml;

		private string caption;

		private string languageXml;

		private ChartXmlWriter.SeriesWriter currentSeries;

		private FormulaEngine engine;

		/// <summary>
		/// Parse position: 0 outside chart, 1 chart, 2 plotArea, 3 ser, 4 tx, 5 tx/strRef, 6 cat, 7
		/// cat/multiLvlStrRef, 8 cat/numRef, 9 cat/strRef, 10 val, 11 xVal, 12 xVal/multiLvlStrRef,
		/// 13 xVal/numRef, 14 xVal/strRef, 15 yVal. End tags read it to decide where a fragment
		/// belongs, so start and end branches must move it in matching pairs.
		/// </summary>
		private int state = 0;

		/// <summary>
		/// The lists start empty, and the engine is handed to every SeriesWriter created during
		/// parsing.
		/// </summary>
		public ChartXmlWriter(FormulaEngine engine)
		{
			this.elementNames = new ObjectList();
			this.elementXml = new ObjectList();
			this.seriesList = new ObjectList();
			this.valueAxes = new ObjectList();
			this.categoryAxes = new ObjectList();
			this.dateAxes = new ObjectList();
			this.seriesAxes = new ObjectList();
			this.engine = engine;
		}

		public void SetTitle(string value)
		{
			this.title = value;
		}

		public string GetTitle()
		{
			return this.title;
		}

		public void SetCaption(string value)
		{
			this.caption = value;
		}

		public string GetCaption()
		{
			return this.caption;
		}

		/// <summary>
		/// A start tag either calls b() for an element whose fragment is taken at its end tag, or
		/// moves state inward for a container element. The first matching branch wins, so a name
		/// listed in an earlier branch never reaches a later one.
		/// </summary>
		protected internal override void OnStartElement(string uri, string localName, string qualifiedName, bool isEmpty)
		{
			if (localName.Equals("title") || localName.Equals("autoTitleDeleted") || localName.Equals("pivotFmts") || localName.Equals("view3D") || localName.Equals("floor") || localName.Equals("sideWall") || localName.Equals("backWall") || localName.Equals("legend") || localName.Equals("plotVisOnly") || localName.Equals("disBlanksAs") || localName.Equals("showDLblsOverMax") || localName.Equals("printSettings"))
			{
				this.b();
			}
			else if (localName.Equals("chart"))
			{
				this.state = 1;
			}
			else if (localName.Equals("plotArea"))
			{
				this.state = 2;
			}
			else if (localName.Equals("layout") || localName.Equals("valAx") || localName.Equals("catAx") || localName.Equals("dateAx") || localName.Equals("serAx") || localName.Equals("dTable") || localName.Equals("spPr"))
			{
				this.b();
			}
			else if (localName.Equals("areaChart") || localName.Equals("area3DChart") || localName.Equals("lineChart") || localName.Equals("line3DChart") || localName.Equals("stockChart") || localName.Equals("radarChart") || localName.Equals("scatterChart") || localName.Equals("pieChart") || localName.Equals("pie3DChart") || localName.Equals("doughnutChart") || localName.Equals("barChart") || localName.Equals("bar3DChart") || localName.Equals("ofPieChart") || localName.Equals("surfaceChart") || localName.Equals("surface3DChart") || localName.Equals("bubbleChart"))
			{
				this.b();
			}
			else if (localName.Equals("ser"))
			{
				// Later branches for tx, cat, val, xVal, yVal and the f, v and literal end tags
				// write into this instance.
				this.state = 3;
				this.currentSeries = new ChartXmlWriter.SeriesWriter(this.engine);
			}
			else if (localName.Equals("idx") || localName.Equals("order") || localName.Equals("spPr") || localName.Equals("marker") || localName.Equals("invertIfNegative") || localName.Equals("pictureOptions") || localName.Equals("explosion") || localName.Equals("dPt") || localName.Equals("dLbls") || localName.Equals("trendline") || localName.Equals("errBars") || localName.Equals("smooth") || localName.Equals("shape") || localName.Equals("bubble") || localName.Equals("bubbleSize") || localName.Equals("bubble3D"))
			{
				this.b();
			}
			else if (localName.Equals("tx"))
			{
				this.state = 4;
				this.currentSeries.SetHasTx(true);
			}
			else if (localName.Equals("cat"))
			{
				this.state = 6;
				this.currentSeries.SetHasCat(true);
			}
			else if (localName.Equals("val"))
			{
				this.state = 10;
				this.currentSeries.SetHasVal(true);
			}
			else if (localName.Equals("xVal"))
			{
				this.state = 11;
				this.currentSeries.SetHasXVal(true);
			}
			else if (localName.Equals("yVal"))
			{
				this.state = 15;
				this.currentSeries.SetHasYVal(true);
			}
			else if (localName.Equals("numRef"))
			{
				if (this.state == 6)
				{
					this.state = 8;
				}
				else if (this.state == 11)
				{
					this.state = 13;
				}
			}
			else if (localName.Equals("strRef"))
			{
				if (this.state == 6)
				{
					this.state = 9;
				}
				else if (this.state == 11)
				{
					this.state = 14;
				}
				else if (this.state == 4)
				{
					this.state = 5;
				}
			}
			else if (localName.Equals("multiLvlStrRef"))
			{
				if (this.state == 6)
				{
					this.state = 7;
				}
				else if (this.state == 11)
				{
					this.state = 12;
				}
			}
			else if (localName.Equals("v") || localName.Equals("numLit") || localName.Equals("strLit"))
			{
				this.b();
			}
			else if (localName.Equals("lang"))
			{
				this.b();
			}
		}

		/// <summary>
		/// An end tag takes the fragment from g() or the formula text from h(). It files the value
		/// by localName and state, then undoes the state moves made by OnStartElement.
		/// </summary>
		protected internal override void OnEndElement(string uri, string localName, string qualifiedName, bool isEmpty)
		{
			// These chart-level children are stored with their names, so ToXml replays them in
			// arrival order around the plot area.
			if (localName.Equals("title") || localName.Equals("autoTitleDeleted") || localName.Equals("pivotFmts") || localName.Equals("view3D") || localName.Equals("floor") || localName.Equals("sideWall") || localName.Equals("backWall") || localName.Equals("legend") || localName.Equals("plotVisOnly") || localName.Equals("disBlanksAs") || localName.Equals("showDLblsOverMax"))
			{
				this.elementNames.Add(localName);
				this.elementXml.Add(this.g());
			}
			else if (localName.Equals("printSettings"))
			{
				// Kept apart from the replayed list because ToXml writes it after the closing
				// c:chart.
				this.printSettingsXml = this.g();
			}
			else if (localName.Equals("chart"))
			{
				this.state = 0;
			}
			else if (localName.Equals("plotArea"))
			{
				// Records the plot area's position among the chart-level children; its content is
				// rebuilt from separate fields in ToXml.
				this.elementNames.Add(localName);
				this.elementXml.Add(null);
				this.state = 1;
			}
			else if (localName.Equals("layout"))
			{
				// Only a layout directly inside the plot area (state 2) is kept. A layout ending
				// inside a title stays at state 1 and is dropped.
				if (this.state == 2)
				{
					this.layoutXml = this.g();
				}
			}
			else if (localName.Equals("valAx"))
			{
				if (this.state == 2)
				{
					this.valueAxes.Add(this.g());
				}
			}
			else if (localName.Equals("catAx"))
			{
				if (this.state == 2)
				{
					this.categoryAxes.Add(this.g());
				}
			}
			else if (localName.Equals("dateAx"))
			{
				if (this.state == 2)
				{
					this.dateAxes.Add(this.g());
				}
			}
			else if (localName.Equals("serAx"))
			{
				if (this.state == 2)
				{
					this.seriesAxes.Add(this.g());
				}
			}
			else if (localName.Equals("dTable"))
			{
				if (this.state == 2)
				{
					this.dataTableXml = this.g();
				}
			}
			else if (localName.Equals("spPr"))
			{
				// This is the first branch that matches spPr, so it handles spPr ending in every
				// state; only the plot area's own spPr, at state 2, is stored.
				if (this.state == 2)
				{
					this.plotAreaShapeXml = this.g();
				}
			}
			else if (localName.Equals("areaChart") || localName.Equals("area3DChart") || localName.Equals("lineChart") || localName.Equals("line3DChart") || localName.Equals("stockChart") || localName.Equals("radarChart") || localName.Equals("scatterChart") || localName.Equals("pieChart") || localName.Equals("pie3DChart") || localName.Equals("doughnutChart") || localName.Equals("barChart") || localName.Equals("bar3DChart") || localName.Equals("ofPieChart") || localName.Equals("surfaceChart") || localName.Equals("surface3DChart") || localName.Equals("bubbleChart"))
			{
				this.chartTypeXml = this.g();
			}
			else if (localName.Equals("ser"))
			{
				// The finished series joins seriesList and the state returns to plot area;
				// currentSeries stays null until the next ser start tag.
				this.seriesList.Add(this.currentSeries);
				this.currentSeries = null;
				this.state = 2;
			}
			else if (localName.Equals("idx"))
			{
				if (this.state == 3)
				{
					this.currentSeries.SetIdx(this.g());
				}
			}
			else if (localName.Equals("order"))
			{
				if (this.state == 3)
				{
					this.currentSeries.SetOrder(this.g());
				}
			}
			else if (localName.Equals("spPr"))
			{
				if (this.state == 3)
				{
					this.currentSeries.SetSpPr(this.g());
				}
			}
			else if (localName.Equals("marker"))
			{
				if (this.state == 3)
				{
					this.currentSeries.SetMarker(this.g());
				}
			}
			else if (localName.Equals("invertIfNegative"))
			{
				if (this.state == 3)
				{
					this.currentSeries.SetInvertIfNegative(this.g());
				}
			}
			else if (localName.Equals("pictureOptions"))
			{
				if (this.state == 3)
				{
					this.currentSeries.SetPictureOptions(this.g());
				}
			}
			else if (localName.Equals("explosion"))
			{
				if (this.state == 3)
				{
					this.currentSeries.SetExplosion(this.g());
				}
			}
			else if (localName.Equals("dPt"))
			{
				if (this.state == 3)
				{
					this.currentSeries.SetDPt(this.g());
				}
			}
			else if (localName.Equals("dLbls"))
			{
				if (this.state == 3)
				{
					this.currentSeries.SetDLbls(this.g());
				}
			}
			else if (localName.Equals("trendline"))
			{
				if (this.state == 3)
				{
					this.currentSeries.SetTrendline(this.g());
				}
			}
			else if (localName.Equals("errBars"))
			{
				if (this.state == 3)
				{
					this.currentSeries.SetErrBars(this.g());
				}
			}
			else if (localName.Equals("smooth"))
			{
				if (this.state == 3)
				{
					this.currentSeries.SetSmooth(this.g());
				}
			}
			else if (localName.Equals("shape"))
			{
				if (this.state == 3)
				{
					this.currentSeries.SetShape(this.g());
				}
			}
			else if (localName.Equals("bubbleSize"))
			{
				if (this.state == 3)
				{
					this.currentSeries.SetBubbleSize(this.g());
				}
			}
			else if (localName.Equals("bubble3D"))
			{
				if (this.state == 3)
				{
					this.currentSeries.SetBubble3D(this.g());
				}
			}
			else if (localName.Equals("tx") || localName.Equals("cat") || localName.Equals("val") || localName.Equals("xVal") || localName.Equals("yVal"))
			{
				// All five data containers return to series state; any nested reference state was
				// already unwound by its own end tag.
				this.state = 3;
			}
			else if (localName.Equals("numRef"))
			{
				if (this.state == 8)
				{
					this.state = 6;
				}
				else if (this.state == 13)
				{
					this.state = 11;
				}
			}
			else if (localName.Equals("strRef"))
			{
				if (this.state == 9)
				{
					this.state = 6;
				}
				else if (this.state == 14)
				{
					this.state = 11;
				}
				else if (this.state == 5)
				{
					this.state = 4;
				}
			}
			else if (localName.Equals("multiLvlStrRef"))
			{
				if (this.state == 7)
				{
					this.state = 6;
				}
				else if (this.state == 12)
				{
					this.state = 11;
				}
			}
			else if (localName.Equals("v"))
			{
				// Only a v directly under tx, at state 4, is stored; a v inside tx/strRef ends at
				// state 5 and is not stored.
				if (this.state == 4)
				{
					this.currentSeries.SetVal(this.g());
				}
			}
			else if (localName.Equals("numLit"))
			{
				if (this.state == 7)
				{
					this.currentSeries.SetNumLit(this.g());
				}
				else if (this.state == 10)
				{
					this.currentSeries.SetXValLit(this.g());
				}
				else if (this.state == 13)
				{
					this.currentSeries.SetXValLit(this.g());
				}
				else if (this.state == 15)
				{
					this.currentSeries.SetYVal(this.g());
				}
			}
			else if (localName.Equals("strLit"))
			{
				if (this.state == 9)
				{
					this.currentSeries.SetStrLit(this.g());
				}
				else if (this.state == 14)
				{
					this.currentSeries.SetYValLit(this.g());
				}
			}
			else if (localName.Equals("f"))
			{
				if (this.state == 5)
				{
					this.currentSeries.AddReference("txStrRef", "c:strRef", this.h());
				}
				else if (this.state == 7)
				{
					this.currentSeries.AddReference("catMulRef", "c:multiLvlStrRef", this.h());
				}
				else if (this.state == 8)
				{
					this.currentSeries.AddReference("catNumRef", "c:numRef", this.h());
				}
				else if (this.state == 9)
				{
					this.currentSeries.AddReference("catStrRef", "c:strRef", this.h());
				}
				else if (this.state == 10)
				{
					this.currentSeries.AddReference("valNumRef", "c:numRef", this.h());
				}
				else if (this.state == 12)
				{
					this.currentSeries.AddReference("xValMulRef", "c:multiLvlStrRef", this.h());
				}
				else if (this.state == 13)
				{
					this.currentSeries.AddReference("xValNumRef", "c:numRef", this.h());
				}
				else if (this.state == 14)
				{
					this.currentSeries.AddReference("xValStrRef", "c:strRef", this.h());
				}
				else if (this.state == 15)
				{
					this.currentSeries.AddReference("yValNumRef", "c:numRef", this.h());
				}
			}
			else if (localName.Equals("lang"))
			{
				// ToXml writes this before the opening c:chart.
				this.languageXml = this.g();
			}
		}

		/// <summary>
		/// Call after the whole part has been parsed. Chart-level children are replayed in their
		/// recorded order. At the plotArea marker the plot area is rebuilt from its layout, the
		/// chart type with its series, the axes, the data table and the shape, in that order.
		/// </summary>
		public string ToXml()
		{
			XmlBuilder builder = new XmlBuilder();
			builder.Bn("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
			builder.Bn("<c:chartSpace xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:c=\"http://schemas.openxmlformats.org/drawingml/2006/chart\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">");
			if (!StringUtil2.TU(this.languageXml))
			{
				builder.Bn(this.languageXml);
			}
			builder.Bn("<c:chart>");
			for (int index = 0; index < this.elementNames.O(); index++)
			{
				if (this.elementNames.a(index).Equals("plotArea"))
				{
					builder.Bn("<c:plotArea>");
					if (!StringUtil2.TU(this.layoutXml))
					{
						builder.Bn(this.layoutXml);
					}
					if (!StringUtil2.TU(this.chartTypeXml))
					{
						// N gets the range from 0 to the first <c:ser>; every series is then
						// written, and N gets the range from just past the last </c:ser> to the
						// end. The + 8 is the length of "</c:ser>". Example: in
						// "<c:pieChart><c:ser>A</c:ser><c:y/></c:pieChart>", IndexOf gives 12 and
						// LastIndexOf gives 20, so the tail range starts at 28, where "<c:y/>"
						// begins.
						builder.Bn(PathUtil.N(this.chartTypeXml, 0, this.chartTypeXml.IndexOf("<c:ser>")));
						for (int seriesIndex = 0; seriesIndex < this.seriesList.O(); seriesIndex++)
						{
							ChartXmlWriter.SeriesWriter series = (ChartXmlWriter.SeriesWriter)this.seriesList.a(seriesIndex);
							series.WriteXml(builder);
						}
						builder.Bn(PathUtil.N(this.chartTypeXml, this.chartTypeXml.LastIndexOf("</c:ser>") + 8, this.chartTypeXml.Length));
					}
					if (this.valueAxes.O() > 0)
					{
						for (int axisIndex = 0; axisIndex < this.valueAxes.O(); axisIndex++)
						{
							builder.Bn((string)this.valueAxes.a(axisIndex));
						}
					}
					if (this.categoryAxes.O() > 0)
					{
						for (int axisIndex = 0; axisIndex < this.categoryAxes.O(); axisIndex++)
						{
							builder.Bn((string)this.categoryAxes.a(axisIndex));
						}
					}
					if (this.dateAxes.O() > 0)
					{
						for (int axisIndex = 0; axisIndex < this.dateAxes.O(); axisIndex++)
						{
							builder.Bn((string)this.dateAxes.a(axisIndex));
						}
					}
					if (this.seriesAxes.O() > 0)
					{
						for (int axisIndex = 0; axisIndex < this.seriesAxes.O(); axisIndex++)
						{
							builder.Bn((string)this.seriesAxes.a(axisIndex));
						}
					}
					if (!StringUtil2.TU(this.dataTableXml))
					{
						builder.Bn(this.dataTableXml);
					}
					if (!StringUtil2.TU(this.plotAreaShapeXml))
					{
						builder.Bn(this.plotAreaShapeXml);
					}
					builder.Bn("</c:plotArea>");
				}
				else
				{
					// Every other recorded child is written back as the fragment stored at its end
					// tag.
					builder.Bn((string)this.elementXml.a(index));
				}
			}
			builder.Bn("</c:chart>");
			// printSettings goes after c:chart but still inside c:chartSpace.
			if (!StringUtil2.TU(this.printSettingsXml))
			{
				builder.Bn(this.printSettingsXml);
			}
			builder.Bn("</c:chartSpace>");
			return builder.ToString();
		}
	}
}
