/*
 * Rebuilds a chart part's XML from element start and end events: Wt and WP are called for each
 * element, and the integer state records whether the parser is inside the chart, its plot area, a
 * series, or one of a series' name, category, value, X or Y blocks. End events store the value of
 * q() in different places by element and state: top-level chart children in document order,
 * plot-area pieces in their own fields and lists, and each series' parts in a So object. Data
 * references become SR objects kept under a role key, each with a name obtained from the shared
 * WSl helper. After the events, O() reassembles a c:chartSpace document, regenerating each
 * collected series and asking the helper for each written reference's range.
 */
using System;
namespace rxo220u
{
	/// <summary>
	/// An instance carries state between events: the state field and currentSeries persist from one
	/// Wt/WP call to the next, so calls must arrive in document order. O() reads whatever has been
	/// collected up to that point.
	/// </summary>
	internal class WcG: WcO
	{
		/// <summary>图表子元素名称集合</summary>
		private cup elementNames;
		/// <summary>图表部分的XML</summary>
		private cup elementXmls;
		/// <summary>图表系列集合对象</summary>
		private cup seriesList;
		/// <summary>数值坐标节点XML</summary>
		private cup valueAxes;
		/// <summary>分类坐标节点XML</summary>
		private cup categoryAxes;
		/// <summary>时间坐标节点XML</summary>
		private cup dateAxes;
		/// <summary>系列坐标节点XML</summary>
		private cup seriesAxes;
		/// <summary>打印节点XML</summary>
		private string printSettingsXml;
		/// <summary>标题节点XML</summary>
		private string titleXml;
		/// <summary>绘图区布局XML</summary>
		private string layoutXml;
		/// <summary>数据表节点XML</summary>
		private string dataTableXml;
		/// <summary>绘图区样式XML</summary>
		private string plotAreaShapeXml;
		/// <summary>图表类别及选项XML</summary>
		private string chartTypeXml;
		/// <summary>系列XML似有格式</summary>
		private string seriesFormatXml;
		/// <summary>数据语言XML</summary>
		private string languageXml;
		/// <summary>生成图表XML格式的坐标状态</summary>
		private int state = 0;
		/// <summary>一个系列对象</summary>
		private WcG.So currentSeries;
		/// <summary>图表工具类对象</summary>
		private WSl chartHelper;
		/// <summary>构造函数</summary>
		/// <param name="helper">图表工具类对象</param>
		public WcG(WSl helper)
		{
			// All seven collections start empty so the loops in O() run zero times when a chart
			// has no axes or series; the string fields stay null until their end tags arrive.
			this.elementNames = new cup();
			this.elementXmls = new cup();
			this.seriesList = new cup();
			this.valueAxes = new cup();
			this.categoryAxes = new cup();
			this.dateAxes = new cup();
			this.seriesAxes = new cup();
			// The same helper is handed to every So created in Wt, so names recorded while parsing
			// and ranges looked up while writing come from one object.
			this.chartHelper = helper;
		}

		/// <summary>获取标题节点XML</summary>
		public string G()
		{
			string value = this.titleXml;
			return value;
		}

		/// <summary>设置标题节点XML</summary>
		/// <param name="value">标题节点</param>
		public void G(string value)
		{
			this.titleXml = value;
		}

		/// <summary>获取系列似有格式XML</summary>
		public string T()
		{
			string value = this.seriesFormatXml;
			return value;
		}

		/// <summary>设置系列似有格式XML</summary>
		/// <param name="value">系列似有格式XML</param>
		public void T(string value)
		{
			this.seriesFormatXml = value;
		}

		/// <summary>开始解析元素</summary>
		/// <param name="namespaceUri">命名空间</param>
		/// <param name="localName">本地标签</param>
		/// <param name="qualifiedName">qName全命标签</param>
		protected internal override void Wt(string namespaceUri, string localName, string qualifiedName, bool flag)
		{
			// Top-level chart children are matched first, by name alone and without checking
			// state. Each one calls Y() on start, and its end in WP stores q(). printSettings is
			// in this list but not in WP's matching list, so its end is stored in its own field
			// and written after c:chart.
			bool j = !localName.Equals("title") && !localName.Equals("autoTitleDeleted") && !localName.Equals("pivotFmts") && !localName.Equals("view3D") && !localName.Equals("floor") && !localName.Equals("sideWall") && !localName.Equals("backWall") && !localName.Equals("legend") && !localName.Equals("plotVisOnly") && !localName.Equals("disBlanksAs") && !localName.Equals("showDLblsOverMax") && !localName.Equals("printSettings");
			if (!j)
			{
				this.Y();
			}
			else if (localName.Equals("chart"))
			{
				// State 1 means inside c:chart; WP sets 0 again when c:chart ends.
				this.state = 1;
			}
			else if (localName.Equals("plotArea"))
			{
				// State 2 means inside plotArea. The ends of layout, the axes, dTable and spPr are
				// stored only in this state, so the same names met inside a series (state 3 or
				// higher) do not reach the plot-area fields.
				this.state = 2;
			}
			else if (localName.Equals("layout") || localName.Equals("valAx") || localName.Equals("catAx") || localName.Equals("dateAx") || localName.Equals("serAx") || localName.Equals("dTable") || localName.Equals("spPr"))
			{
				this.Y();
			}
			else if (localName.Equals("areaChart") || localName.Equals("area3DChart") || localName.Equals("lineChart") || localName.Equals("line3DChart") || localName.Equals("stockChart") || localName.Equals("radarChart") || localName.Equals("scatterChart") || localName.Equals("pieChart") || localName.Equals("pie3DChart") || localName.Equals("doughnutChart") || localName.Equals("barChart") || localName.Equals("bar3DChart") || localName.Equals("ofPieChart") || localName.Equals("surfaceChart") || localName.Equals("surface3DChart") || localName.Equals("bubbleChart"))
			{
				// The whole chart-type element, series included, is stored when it ends; O() later
				// keeps only the text before its first series and after its last one.
				this.Y();
			}
			else if (localName.Equals("ser"))
			{
				// A series begins: state 3 and a fresh So. Its parts land in this object until the
				// ser end adds it to seriesList. Example trace: ser (3), cat (6), strRef (9), the
				// f end records catStrRef, strRef end back to 6, cat end back to 3, ser end back
				// to 2.
				this.state = 3;
				this.currentSeries = new WcG.So(this.chartHelper);
			}
			else if (localName.Equals("idx") || localName.Equals("order") || localName.Equals("spPr") || localName.Equals("marker") || localName.Equals("invertIfNegative") || localName.Equals("pictureOptions") || localName.Equals("explosion") || localName.Equals("dPt") || localName.Equals("dLbls") || localName.Equals("trendline") || localName.Equals("errBars") || localName.Equals("smooth") || localName.Equals("shape") || localName.Equals("bubble") || localName.Equals("bubbleSize") || localName.Equals("bubble3D"))
			{
				this.Y();
			}
			else if (localName.Equals("tx"))
			{
				// Entering a data block sets its state and marks the block present on the series,
				// so Vg writes the wrapper even if nothing inside is captured. The block states
				// are tx 4, cat 6, val 10, xVal 11 and yVal 15.
				this.state = 4;
				this.currentSeries.Vd(true);
			}
			else if (localName.Equals("cat"))
			{
				this.state = 6;
				this.currentSeries.VE(true);
			}
			else if (localName.Equals("val"))
			{
				this.state = 10;
				this.currentSeries.Vr(true);
			}
			else if (localName.Equals("xVal"))
			{
				this.state = 11;
				this.currentSeries.Va(true);
			}
			else if (localName.Equals("yVal"))
			{
				this.state = 15;
				this.currentSeries.Vl(true);
			}
			else if (localName.Equals("numRef"))
			{
				// Reference elements move the state by their kind only under cat (6) and xVal
				// (11): numRef gives 8 or 13, strRef gives 9 or 14 (or 5 under tx), and
				// multiLvlStrRef gives 7 or 12. Under val (10) and yVal (15), numRef leaves the
				// state alone, so their f ends are still recognized by 10 and 15.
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
				// v, numLit and strLit only call Y() on start. What their end stores, if anything,
				// depends on the state in WP.
				this.Y();
			}
			else if (localName.Equals("lang"))
			{
				this.Y();
			}
		}

		/// <summary>结束解析元素</summary>
		/// <param name="namespaceUri">命名空间</param>
		/// <param name="localName">本地标签</param>
		/// <param name="qualifiedName">qName全命标签</param>
		protected internal override void WP(string namespaceUri, string localName, string qualifiedName, bool flag)
		{
			// Same name list as in Wt, without printSettings. Each end appends the name and q() to
			// two parallel collections, where index i in one matches index i in the other, so O()
			// writes them back in their original order.
			bool j = !localName.Equals("title") && !localName.Equals("autoTitleDeleted") && !localName.Equals("pivotFmts") && !localName.Equals("view3D") && !localName.Equals("floor") && !localName.Equals("sideWall") && !localName.Equals("backWall") && !localName.Equals("legend") && !localName.Equals("plotVisOnly") && !localName.Equals("disBlanksAs") && !localName.Equals("showDLblsOverMax");
			if (!j)
			{
				this.elementNames.Add(localName);
				this.elementXmls.Add(this.q());
			}
			else if (localName.Equals("printSettings"))
			{
				// Kept apart from the ordered children because O() writes it after closing
				// c:chart, outside the chart element.
				this.printSettingsXml = this.q();
			}
			else if (localName.Equals("chart"))
			{
				this.state = 0;
			}
			else if (localName.Equals("plotArea"))
			{
				// plotArea is recorded with a null placeholder in elementXmls. O() recognizes the
				// name and rebuilds the plot area at that position, which keeps its place among
				// title, legend and the other children. The state falls back to 1.
				this.elementNames.Add(localName);
				this.elementXmls.Add(null);
				this.state = 1;
			}
			else if (localName.Equals("layout"))
			{
				// This state-2 guard, and the guards on the axis and dTable branches below, keep
				// only plot-area-level ends. Each axis kind goes into its own list and may repeat,
				// while layout and dTable hold one value, with a later one replacing an earlier
				// one.
				if (this.state == 2)
				{
					this.layoutXml = this.q();
				}
			}
			else if (localName.Equals("valAx"))
			{
				if (this.state == 2)
				{
					this.valueAxes.Add(this.q());
				}
			}
			else if (localName.Equals("catAx"))
			{
				if (this.state == 2)
				{
					this.categoryAxes.Add(this.q());
				}
			}
			else if (localName.Equals("dateAx"))
			{
				if (this.state == 2)
				{
					this.dateAxes.Add(this.q());
				}
			}
			else if (localName.Equals("serAx"))
			{
				if (this.state == 2)
				{
					this.seriesAxes.Add(this.q());
				}
			}
			else if (localName.Equals("dTable"))
			{
				if (this.state == 2)
				{
					this.dataTableXml = this.q();
				}
			}
			else if (localName.Equals("spPr") && this.state == 2)
			{
				this.plotAreaShapeXml = this.q();
			}
			else if (localName.Equals("areaChart") || localName.Equals("area3DChart") || localName.Equals("lineChart") || localName.Equals("line3DChart") || localName.Equals("stockChart") || localName.Equals("radarChart") || localName.Equals("scatterChart") || localName.Equals("pieChart") || localName.Equals("pie3DChart") || localName.Equals("doughnutChart") || localName.Equals("barChart") || localName.Equals("bar3DChart") || localName.Equals("ofPieChart") || localName.Equals("surfaceChart") || localName.Equals("surface3DChart") || localName.Equals("bubbleChart"))
			{
				// One field holds the chart-type element, so a later chart-type element replaces
				// an earlier one. seriesList is filled independently of this field.
				this.chartTypeXml = this.q();
			}
			else if (localName.Equals("ser"))
			{
				// The finished series is appended in parse order, and the state returns to the
				// plot area.
				this.seriesList.Add(this.currentSeries);
				this.currentSeries = null;
				this.state = 2;
			}
			else if (localName.Equals("idx"))
			{
				// Series-level ends from idx through bubble3D are stored only in state 3, that is,
				// directly under ser and not inside tx, cat or the other data blocks. Each setter
				// overwrites one field, so a repeated element such as dPt keeps only its last
				// occurrence.
				if (this.state == 3)
				{
					this.currentSeries.O(this.q());
				}
			}
			else if (localName.Equals("order"))
			{
				if (this.state == 3)
				{
					this.currentSeries.V(this.q());
				}
			}
			else if (localName.Equals("spPr"))
			{
				if (this.state == 3)
				{
					this.currentSeries.j(this.q());
				}
			}
			else if (localName.Equals("marker"))
			{
				if (this.state == 3)
				{
					this.currentSeries.x(this.q());
				}
			}
			else if (localName.Equals("invertIfNegative"))
			{
				if (this.state == 3)
				{
					this.currentSeries.K(this.q());
				}
			}
			else if (localName.Equals("pictureOptions"))
			{
				if (this.state == 3)
				{
					this.currentSeries.d(this.q());
				}
			}
			else if (localName.Equals("explosion"))
			{
				if (this.state == 3)
				{
					this.currentSeries.E(this.q());
				}
			}
			else if (localName.Equals("dPt"))
			{
				if (this.state == 3)
				{
					this.currentSeries.l(this.q());
				}
			}
			else if (localName.Equals("dLbls"))
			{
				if (this.state == 3)
				{
					this.currentSeries.m(this.q());
				}
			}
			else if (localName.Equals("trendline"))
			{
				if (this.state == 3)
				{
					this.currentSeries.i(this.q());
				}
			}
			else if (localName.Equals("errBars"))
			{
				if (this.state == 3)
				{
					this.currentSeries.b(this.q());
				}
			}
			else if (localName.Equals("smooth"))
			{
				if (this.state == 3)
				{
					this.currentSeries.Y(this.q());
				}
			}
			else if (localName.Equals("shape"))
			{
				if (this.state == 3)
				{
					this.currentSeries.n(this.q());
				}
			}
			else if (localName.Equals("bubbleSize"))
			{
				if (this.state == 3)
				{
					this.currentSeries.p(this.q());
				}
			}
			else if (localName.Equals("bubble3D"))
			{
				if (this.state == 3)
				{
					this.currentSeries.f(this.q());
				}
			}
			else if (localName.Equals("tx") || localName.Equals("cat") || localName.Equals("val") || localName.Equals("xVal") || localName.Equals("yVal"))
			{
				// Closing any of the five data blocks returns to plain series state 3, whatever
				// inner state was left.
				this.state = 3;
			}
			else if (localName.Equals("numRef"))
			{
				// Closing a reference undoes its start transition (8 to 6, 13 to 11, and so on),
				// so a later reference or literal in the same block is matched against the block's
				// own state.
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
				// A v in state 4 sits directly under tx and is the literal series name; a v inside
				// tx's strRef (state 5) is not stored.
				if (this.state == 4)
				{
					this.currentSeries.z(this.q());
				}
			}
			else if (localName.Equals("numLit"))
			{
				// numLit under cat's multiLvlStrRef (7) goes to the category-number field. Under
				// val (10) and under xVal's numRef (13) it goes to Vj, the val literal field.
				// Under yVal (15) it goes to VK.
				if (this.state == 7)
				{
					this.currentSeries.VO(this.q());
				}
				else if (this.state == 10)
				{
					this.currentSeries.Vj(this.q());
				}
				else if (this.state == 13)
				{
					this.currentSeries.Vj(this.q());
				}
				else if (this.state == 15)
				{
					this.currentSeries.VK(this.q());
				}
			}
			else if (localName.Equals("strLit"))
			{
				// strLit is kept only under cat's strRef (9) or xVal's strRef (14).
				if (this.state == 9)
				{
					this.currentSeries.VV(this.q());
				}
				else if (this.state == 14)
				{
					this.currentSeries.Vx(this.q());
				}
			}
			else if (localName.Equals("f"))
			{
				// The state identifies which reference in which block this f belongs to. It picks
				// the key and wrapper name passed to w, with R() as the range. For example, f
				// under val's numRef is state 10, giving key "valNumRef" and wrapper "c:numRef";
				// Vg later asks for the same keys by name.
				if (this.state == 5)
				{
					this.currentSeries.w("txStrRef", "c:strRef", this.R());
				}
				else if (this.state == 7)
				{
					this.currentSeries.w("catMulRef", "c:multiLvlStrRef", this.R());
				}
				else if (this.state == 8)
				{
					this.currentSeries.w("catNumRef", "c:numRef", this.R());
				}
				else if (this.state == 9)
				{
					this.currentSeries.w("catStrRef", "c:strRef", this.R());
				}
				else if (this.state == 10)
				{
					this.currentSeries.w("valNumRef", "c:numRef", this.R());
				}
				else if (this.state == 12)
				{
					this.currentSeries.w("xValMulRef", "c:multiLvlStrRef", this.R());
				}
				else if (this.state == 13)
				{
					this.currentSeries.w("xValNumRef", "c:numRef", this.R());
				}
				else if (this.state == 14)
				{
					this.currentSeries.w("xValStrRef", "c:strRef", this.R());
				}
				else if (this.state == 15)
				{
					this.currentSeries.w("yValNumRef", "c:numRef", this.R());
				}
			}
			else if (localName.Equals("lang"))
			{
				// lang is stored whenever it ends, in any state; O() writes it before c:chart.
				this.languageXml = this.q();
			}
		}

		/// <summary>生成图表XML格式</summary>
		/// <returns>图表XML格式</returns>
		public string O()
		{
			// The output order is fixed: the XML declaration, c:chartSpace declaring the a, c and
			// r namespaces, lang, c:chart with its recorded children, printSettings, and then the
			// closing tag.
			ckS builder = new ckS();
			builder.Mg("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
			builder.Mg("<c:chartSpace xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:c=\"http://schemas.openxmlformats.org/drawingml/2006/chart\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">");
			bool flag = pO.YF(this.languageXml);
			if (!flag)
			{
				builder.Mg(this.languageXml);
			}
			builder.Mg("<c:chart>");
			// The recorded children are walked in parse order. Any name other than plotArea writes
			// its stored XML, while the plotArea placeholder triggers the rebuild below.
			for (int index = 0; index < this.elementNames.O(); index++)
			{
				flag = !this.elementNames.C(index).Equals("plotArea");
				if (flag)
				{
					builder.Mg((string)this.elementXmls.C(index));
				}
				else
				{
					builder.Mg("<c:plotArea>");
					flag = pO.YF(this.layoutXml);
					if (!flag)
					{
						builder.Mg(this.layoutXml);
					}
					flag = pO.YF(this.chartTypeXml);
					if (!flag)
					{
						// The chart-type element is split around its series. The first piece runs
						// from 0 to the first "<c:ser>", each So then writes its regenerated ser,
						// and the last piece starts 8 characters (the length of "</c:ser>") after
						// the last "</c:ser>". Example: with "<c:ser>" at 30 and the last
						// "</c:ser>" at 400, the bounds are 0..30 and 408..Length. If the text has
						// no series, IndexOf gives -1 and the second start becomes 7.
						builder.Mg(cuZ.m(this.chartTypeXml, 0, this.chartTypeXml.IndexOf("<c:ser>")));
						for (int i = 0; i < this.seriesList.O(); i++)
						{
							WcG.So series = (WcG.So)this.seriesList.C(i);
							series.Vg(builder);
						}
						builder.Mg(cuZ.m(this.chartTypeXml, this.chartTypeXml.LastIndexOf("</c:ser>") + 8, this.chartTypeXml.Length));
					}
					// Axes follow the chart type, grouped by kind in the order value, category,
					// date, series, and each kind in parse order.
					flag = this.valueAxes.O() > 0;
					if (flag)
					{
						for (int i = 0; i < this.valueAxes.O(); i++)
						{
							builder.Mg((string)this.valueAxes.C(i));
						}
					}
					flag = this.categoryAxes.O() > 0;
					if (flag)
					{
						for (int i = 0; i < this.categoryAxes.O(); i++)
						{
							builder.Mg((string)this.categoryAxes.C(i));
						}
					}
					flag = this.dateAxes.O() > 0;
					if (flag)
					{
						for (int i = 0; i < this.dateAxes.O(); i++)
						{
							builder.Mg((string)this.dateAxes.C(i));
						}
					}
					flag = this.seriesAxes.O() > 0;
					if (flag)
					{
						for (int i = 0; i < this.seriesAxes.O(); i++)
						{
							builder.Mg((string)this.seriesAxes.C(i));
						}
					}
					// dTable and then the plot-area spPr are the last pieces before the plot area
					// closes.
					flag = pO.YF(this.dataTableXml);
					if (!flag)
					{
						builder.Mg(this.dataTableXml);
					}
					flag = pO.YF(this.plotAreaShapeXml);
					if (!flag)
					{
						builder.Mg(this.plotAreaShapeXml);
					}
					builder.Mg("</c:plotArea>");
				}
			}
			builder.Mg("</c:chart>");
			// printSettings goes after </c:chart>, so it stays a direct child of c:chartSpace.
			flag = pO.YF(this.printSettingsXml);
			if (!flag)
			{
				builder.Mg(this.printSettingsXml);
			}
			builder.Mg("</c:chartSpace>");
			string result = builder.ToString();
			return result;
		}

		/// <summary>系列对象</summary>
		internal sealed class So
		{
			/// <summary>系列idx节点XML</summary>
			private string idxXml;
			/// <summary>系列编号节点XML</summary>
			private string orderXml;
			/// <summary>系列样式节点XML</summary>
			private string shapePropertiesXml;
			/// <summary>系列数据标记节点XML</summary>
			private string markerXml;
			/// <summary>系列负值反转节点XML</summary>
			private string invertIfNegativeXml;
			/// <summary>系列图片选项节点XML</summary>
			private string pictureOptionsXml;
			/// <summary>系列分离程度节点XML</summary>
			private string explosionXml;
			/// <summary>系列点数据节点XML</summary>
			private string dataPointXml;
			/// <summary>系列数据标志节点XML</summary>
			private string dataLabelsXml;
			/// <summary>系列趋势线节点XML</summary>
			private string trendlineXml;
			/// <summary>系列误差线节点XML</summary>
			private string errorBarsXml;
			/// <summary>系列平滑节点XML</summary>
			private string smoothXml;
			/// <summary>系列形状节点XML</summary>
			private string shapeXml;
			/// <summary>气泡数据集节点XML</summary>
			private string bubbleSizeXml;
			/// <summary>气泡三维节点XML</summary>
			private string bubble3DXml;
			/// <summary>系列名称值节点XML</summary>
			private string textValueXml;
			/// <summary>分类数值字面量节点XML</summary>
			private string categoryNumberLiteralXml;
			/// <summary>分类字符串字面量节点XML</summary>
			private string categoryStringLiteralXml;
			/// <summary>数值节点XML</summary>
			private string valueLiteralXml;
			/// <summary>X值数值字面量节点XML</summary>
			private string xValueNumberLiteralXml;
			/// <summary>X值字符串字面量节点XML</summary>
			private string xValueStringLiteralXml;
			/// <summary>Y值数值字面量节点XML</summary>
			private string yValueLiteralXml;
			/// <summary>系列名称节点存在标志</summary>
			private bool hasText;
			/// <summary>数值节点存在标志</summary>
			private bool hasValues;
			/// <summary>分类节点存在标志</summary>
			private bool hasCategories;
			/// <summary>X值节点存在标志</summary>
			private bool hasXValues;
			/// <summary>Y值节点存在标志</summary>
			private bool hasYValues;
			/// <summary>图表工具类对象</summary>
			private WSl chartHelper;
			/// <summary>系列引用集合</summary>
			private WQZ<string, WcG.SR> references;
			/// <summary>构造函数</summary>
			/// <param name="helper">图表工具类对象</param>
			public So(WSl helper)
			{
				// The reference map starts empty and all five block flags start false, so a series
				// whose events never opened tx, cat, val, xVal or yVal gets none of those wrappers
				// from Vg.
				this.chartHelper = helper;
				this.references = new WQZ<string, WcG.SR>();
				this.hasText = false;
				this.hasValues = false;
				this.hasCategories = false;
				this.hasXValues = false;
				this.hasYValues = false;
			}

			/// <summary>设置idx节点XML</summary>
			/// <param name="value">系列idx节点XML</param>
			public void O(string value)
			{
				// Each setter below stores one fragment handed over by WP. Vg writes a fragment
				// only after checking it with pO.YF, and a second call to the same setter replaces
				// the first value.
				this.idxXml = value;
			}

			/// <summary>设置编号节点XML</summary>
			/// <param name="value">系列编号节点XML</param>
			public void V(string value)
			{
				this.orderXml = value;
			}

			/// <summary>设置系列样式节点XML</summary>
			/// <param name="value">系列样式节点XML</param>
			public void j(string value)
			{
				this.shapePropertiesXml = value;
			}

			/// <summary>设置系列数据标记节点XML</summary>
			/// <param name="value">系列数据标记节点XML</param>
			public void x(string value)
			{
				this.markerXml = value;
			}

			/// <summary>设置系列负值反转节点XML</summary>
			/// <param name="value">系列负值反转节点XML</param>
			public void K(string value)
			{
				this.invertIfNegativeXml = value;
			}

			/// <summary>设置系列图片选项节点XML</summary>
			/// <param name="value">系列图片选项节点XML</param>
			public void d(string value)
			{
				this.pictureOptionsXml = value;
			}

			/// <summary>设置系列分离程度节点XML</summary>
			/// <param name="value">系列分离程度节点XML</param>
			public void E(string value)
			{
				this.explosionXml = value;
			}

			/// <summary>设置系列点数据节点XML</summary>
			/// <param name="value">系列点数据节点XML</param>
			public void l(string value)
			{
				this.dataPointXml = value;
			}

			/// <summary>设置系列数据标志节点XML</summary>
			/// <param name="value">系列数据标志节点XML</param>
			public void m(string value)
			{
				this.dataLabelsXml = value;
			}

			/// <summary>设置系列趋势线节点XML</summary>
			/// <param name="value">系列趋势线节点XML</param>
			public void i(string value)
			{
				this.trendlineXml = value;
			}

			/// <summary>设置系列误差线节点XML</summary>
			/// <param name="value">系列误差线节点XML</param>
			public void b(string value)
			{
				this.errorBarsXml = value;
			}

			/// <summary>设置系列平滑节点XML</summary>
			/// <param name="value">系列平滑节点XML</param>
			public void Y(string value)
			{
				this.smoothXml = value;
			}

			/// <summary>设置系列形状节点XML</summary>
			/// <param name="value">系列形状节点XML</param>
			public void n(string value)
			{
				this.shapeXml = value;
			}

			/// <summary>设置气泡数据集节点XML</summary>
			/// <param name="value">气泡数据集</param>
			public void p(string value)
			{
				this.bubbleSizeXml = value;
			}

			/// <summary>设置气泡三维节点XML</summary>
			/// <param name="value">气泡三维节点XML</param>
			public void f(string value)
			{
				this.bubble3DXml = value;
			}

			/// <summary>设置系列名称值节点XML</summary>
			/// <param name="value">系列名称值节点XML</param>
			public void z(string value)
			{
				this.textValueXml = value;
			}

			/// <summary>设置分类数值字面量节点XML</summary>
			/// <param name="value">分类数值字面量节点XML</param>
			public void VO(string value)
			{
				this.categoryNumberLiteralXml = value;
			}

			/// <summary>设置分类字符串字面量节点XML</summary>
			/// <param name="value">分类字符串字面量节点XML</param>
			public void VV(string value)
			{
				this.categoryStringLiteralXml = value;
			}

			/// <summary>设置数值节点XML</summary>
			/// <param name="value">数值节点XML</param>
			public void Vj(string value)
			{
				this.valueLiteralXml = value;
			}

			/// <summary>设置X值字符串字面量节点XML</summary>
			/// <param name="value">X值字符串字面量节点XML</param>
			public void Vx(string value)
			{
				this.xValueStringLiteralXml = value;
			}

			/// <summary>设置Y值数值字面量节点XML</summary>
			/// <param name="value">Y值数值字面量节点XML</param>
			public void VK(string value)
			{
				this.yValueLiteralXml = value;
			}

			/// <summary>设置系列名称节点存在标志</summary>
			/// <param name="value">系列名称节点存在标志</param>
			public void Vd(bool value)
			{
				// These flags are set by Wt when a block starts. They decide whether Vg writes the
				// block's wrapper, independent of whether any reference or literal inside was
				// captured.
				this.hasText = value;
			}

			/// <summary>设置数值节点存在标志</summary>
			/// <param name="value">数值节点存在标志</param>
			public void Vr(bool value)
			{
				this.hasValues = value;
			}

			/// <summary>设置分类节点存在标志</summary>
			/// <param name="value">分类节点存在标志</param>
			public void VE(bool value)
			{
				this.hasCategories = value;
			}

			/// <summary>设置X值节点存在标志</summary>
			/// <param name="value">X值节点存在标志</param>
			public void Va(bool value)
			{
				this.hasXValues = value;
			}

			/// <summary>设置Y值节点存在标志</summary>
			/// <param name="value">Y值节点存在标志</param>
			public void Vl(bool value)
			{
				this.hasYValues = value;
			}

			/// <summary>系列节点引用增加</summary>
			/// <param name="key">分节点名称的键</param>
			/// <param name="elementName">分节点名称</param>
			/// <param name="range">单元格地址范围</param>
			public void w(string key, string elementName, string range)
			{
				// The parsed range and wrapper name go into a new SR. The helper's n is applied to
				// that range and the result is kept as the reference's name. The entry is stored
				// under the role key that f looks up during output.
				WcG.SR reference = new WcG.SR();
				reference.O(range);
				reference.j(elementName);
				string workAreaName = this.chartHelper.n(reference.R());
				reference.V(workAreaName);
				this.references.i(key, reference);
			}

			/// <summary>生成图表系列XML格式</summary>
			/// <param name="builder">系列XML格式</param>
			public void Vg(ckS builder)
			{
				// The write order is fixed and independent of parse order: idx, order, tx, spPr,
				// marker, invertIfNegative, pictureOptions, explosion, dPt, dLbls, trendline,
				// errBars, cat, val, xVal, yVal, smooth, shape, bubbleSize, bubble3D.
				builder.Mg("<c:ser>");
				bool empty = pO.YF(this.idxXml);
				if (!empty)
				{
					builder.Mg(this.idxXml);
				}
				empty = pO.YF(this.orderXml);
				if (!empty)
				{
					builder.Mg(this.orderXml);
				}
				empty = !this.hasText;
				if (!empty)
				{
					// Inside tx, the string reference is written before the literal name value.
					builder.Mg("<c:tx>");
					this.f("txStrRef", builder);
					empty = pO.YF(this.textValueXml);
					if (!empty)
					{
						builder.Mg(this.textValueXml);
					}
					builder.Mg("</c:tx>");
				}
				empty = pO.YF(this.shapePropertiesXml);
				if (!empty)
				{
					builder.Mg(this.shapePropertiesXml);
				}
				empty = pO.YF(this.markerXml);
				if (!empty)
				{
					builder.Mg(this.markerXml);
				}
				empty = pO.YF(this.invertIfNegativeXml);
				if (!empty)
				{
					builder.Mg(this.invertIfNegativeXml);
				}
				empty = pO.YF(this.pictureOptionsXml);
				if (!empty)
				{
					builder.Mg(this.pictureOptionsXml);
				}
				empty = pO.YF(this.explosionXml);
				if (!empty)
				{
					builder.Mg(this.explosionXml);
				}
				empty = pO.YF(this.dataPointXml);
				if (!empty)
				{
					builder.Mg(this.dataPointXml);
				}
				empty = pO.YF(this.dataLabelsXml);
				if (!empty)
				{
					builder.Mg(this.dataLabelsXml);
				}
				empty = pO.YF(this.trendlineXml);
				if (!empty)
				{
					builder.Mg(this.trendlineXml);
				}
				empty = pO.YF(this.errorBarsXml);
				if (!empty)
				{
					builder.Mg(this.errorBarsXml);
				}
				empty = !this.hasCategories;
				if (!empty)
				{
					// Within cat the order is multi-level reference, number reference, number
					// literal, string reference, string literal. Each reference appears only if WP
					// recorded its key for this series.
					builder.Mg("<c:cat>");
					this.f("catMulRef", builder);
					this.f("catNumRef", builder);
					empty = pO.YF(this.categoryNumberLiteralXml);
					if (!empty)
					{
						builder.Mg(this.categoryNumberLiteralXml);
					}
					this.f("catStrRef", builder);
					empty = pO.YF(this.categoryStringLiteralXml);
					if (!empty)
					{
						builder.Mg(this.categoryStringLiteralXml);
					}
					builder.Mg("</c:cat>");
				}
				empty = !this.hasValues;
				if (!empty)
				{
					// The value block has one reference key, valNumRef, followed by the literal
					// stored by Vj.
					builder.Mg("<c:val>");
					this.f("valNumRef", builder);
					empty = pO.YF(this.valueLiteralXml);
					if (!empty)
					{
						builder.Mg(this.valueLiteralXml);
					}
					builder.Mg("</c:val>");
				}
				empty = !this.hasXValues;
				if (!empty)
				{
					// xVal follows the same pattern as cat with its own keys. The number-literal
					// slot reads xValueNumberLiteralXml, while xVal numLit ends are handed to Vj.
					builder.Mg("<c:xVal>");
					this.f("xValMulRef", builder);
					this.f("xValNumRef", builder);
					empty = pO.YF(this.xValueNumberLiteralXml);
					if (!empty)
					{
						builder.Mg(this.xValueNumberLiteralXml);
					}
					this.f("xValStrRef", builder);
					empty = pO.YF(this.xValueStringLiteralXml);
					if (!empty)
					{
						builder.Mg(this.xValueStringLiteralXml);
					}
					builder.Mg("</c:xVal>");
				}
				empty = !this.hasYValues;
				if (!empty)
				{
					// yVal writes its number reference and then the literal stored by VK.
					builder.Mg("<c:yVal>");
					this.f("yValNumRef", builder);
					empty = pO.YF(this.yValueLiteralXml);
					if (!empty)
					{
						builder.Mg(this.yValueLiteralXml);
					}
					builder.Mg("</c:yVal>");
				}
				empty = pO.YF(this.smoothXml);
				if (!empty)
				{
					builder.Mg(this.smoothXml);
				}
				empty = pO.YF(this.shapeXml);
				if (!empty)
				{
					builder.Mg(this.shapeXml);
				}
				empty = pO.YF(this.bubbleSizeXml);
				if (!empty)
				{
					builder.Mg(this.bubbleSizeXml);
				}
				empty = pO.YF(this.bubble3DXml);
				if (!empty)
				{
					builder.Mg(this.bubble3DXml);
				}
				builder.Mg("</c:ser>");
			}

			/// <summary>添加系列XML中的节点XML格式</summary>
			/// <param name="key">XML中的节点标满始标签名称</param>
			/// <param name="builder">StringBuilder对象</param>
			public void f(string key, ckS builder)
			{
				// When the key is absent, or maps to null, nothing is written, which leaves the
				// block wrapper with only its literals. When a reference is found, its range is
				// first replaced by the helper's G applied to the stored name. The output range
				// therefore comes from that name rather than from the parsed text, and each call
				// to Vg repeats the lookup.
				bool missing = !this.references.A(key);
				WcG.SR reference;
				if (!missing)
				{
					reference = this.references.S(key);
					missing = reference == null;
					if (!missing)
					{
						string workAreaName = reference.p();
						reference.O(this.chartHelper.G(workAreaName));
						reference.x(builder);
					}
				}
			}
		}

		/// <summary>系列值结构体</summary>
		internal sealed class SR
		{
			/// <summary>系列值地址范围</summary>
			private string rangeAddress;
			/// <summary>系列值工作区名称</summary>
			private string workAreaName;
			/// <summary>节点值的开始名称</summary>
			private string elementName;
			/// <summary>获取系列值地址范围</summary>
			/// <returns>系列值地址范围</returns>
			public string R()
			{
				string value = this.rangeAddress;
				return value;
			}

			/// <summary>获取系列值工作区名称</summary>
			/// <returns>系列值工作区名称</returns>
			public string p()
			{
				string value = this.workAreaName;
				return value;
			}

			/// <summary>设置系列值地址范围</summary>
			/// <param name="value">系列值地址范围</param>
			public void O(string value)
			{
				this.rangeAddress = value;
			}

			/// <summary>设置系列值工作区名称</summary>
			/// <param name="value">系列值工作区名称</param>
			public void V(string value)
			{
				this.workAreaName = value;
			}

			/// <summary>设置节点值的开始名称</summary>
			/// <param name="value">系列值的开始名称</param>
			public void j(string value)
			{
				this.elementName = value;
			}

			/// <summary>生成系列值XML</summary>
			/// <param name="builder">Stringbuilder对象引用</param>
			public void x(ckS builder)
			{
				ckS target = builder;
				// args[0] and args[2] both take elementName, so the opening and closing tag names
				// match, and args[1] puts the range inside c:f. With elementName "c:numRef", the
				// range sits between <c:numRef> and </c:numRef>, with spaces between the tags.
				string format = "<{0}> <c:f>{1}</c:f> </{2}>";
				string[] args = new string[3];
				args[0] = this.elementName;
				args[1] = this.rangeAddress;
				args[2] = this.elementName;
				target.Mg(WSd.A(format, args));
			}
		}
	}
}
