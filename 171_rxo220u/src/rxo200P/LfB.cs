/*
 * Reads chart XML through a callback handler and writes it back out as a chart-space XML document,
 * passing series data references through a resolver on the way. eWH keeps a list of open elements
 * that the start and end callbacks wG and wP maintain. Content callbacks route d.o() to the
 * innermost element, and when an element marked with J() closes, its collected content is handed
 * to its parent. eWO overrides the wC and wM hooks with a numeric state machine that decides which
 * elements to mark and where to store their captured markup when they close. After parsing,
 * calling t() assembles the output from those stored pieces and from the ChartSeries objects built
 * for each series.
 */
using System;

using System.Data.Common;

namespace rxo200P
{
	/// <summary>
	/// Base handler that holds the open-element list and the eRZ instance d; wC and wM are left
	/// empty so a subclass can react to element starts and ends.
	/// </summary>
	internal class eWH : eiq, eig
	{
		/// <summary>
		/// Open elements, innermost at index I()-1. wG adds an entry and wP removes the one at
		/// I()-1, so V, W(string), r, J and p check I() &gt; 0 before reading the innermost entry.
		/// </summary>
		private ePU elements = new ePU();
		/// <summary>
		/// Copied into the option string passed to d in X, so a change made through A only takes
		/// effect if it happens before X runs.
		/// </summary>
		private bool checkPendingException = true;
		/// <summary>
		/// Set when d.yd("space") equals preserve as an element opens, and cleared at every element
		/// end; Tx forwards content only while it is set.
		/// </summary>
		protected internal bool eea = false;
		protected internal eRZ d = null;

		/// <summary>
		/// Every callback here reads d, so d is built and configured before a.s(this) and a.xq()
		/// are called, in that order.
		/// </summary>
		public virtual void X(eee a)
		{
			// Each X call replaces d, so nothing held by a previous d carries over into a new run.
			d = new eRZ(this, new Object());
			d.t("CacheContent=false");
			d.Po(false);
            d.s(true);
            d.Ps(false);
			d.o(true);

			if(checkPendingException)d.t("CheckPendingException=true");
			else d.t("CheckPendingException=false");

			a.s(this);
			a.xq();
		}

        public void A(bool a) { checkPendingException = a; }

		public string e(string n){
			string v = d.yd(n);
			return v;
		}

		/// <summary>
		/// V, W(string) and r each read a different value from the innermost open element and
		/// return an empty string when no element is open.
		/// </summary>
		public string V(){
			string v;
			if(elements.I() > 0){
				eWZ o = (eWZ) elements.g(elements.I()-1);
				v = o.Q();
			}else v = "";
			return v;
		}

		public string W(string n){
			string v;
			if(elements.I() > 0){
				eWZ o = (eWZ) elements.g(elements.I()-1);
				v = o.c(n);
			}else v = "";
			return v;
		}

		public string r(){
			string v;
			if(elements.I() > 0){
				eWZ o = (eWZ) elements.g(elements.I()-1);
				v = o.n();
			}else v = "";
			return v;
		}

		/// <summary>
		/// Returns the d built by X; it is null until X has run.
		/// </summary>
		public eRZ W() { return d; }

		/// <summary>
		/// Hooks called by wG after the new entry is added and by wP before the entry is removed,
		/// so inside them V and r read the element that is starting or ending.
		/// </summary>
		protected internal virtual void wC(string n, string log, string l, bool bl) {}
		protected internal virtual void wM(string n, string log, string l, bool bl) {}
		/// <summary>
		/// Except GE, which does nothing, and Tx, which is gated on eea, each of these callbacks
		/// ignores its arguments and calls p.
		/// </summary>
		public virtual void Tv(string i){ p(); }
		public void Tu(string i){ p(); }
		public void TT(string i){ p(); }
		public void GE(int id, string n) {}
		public void Ex(string i, string[] a){ p(); }
		public void Tx(string i){ if(eea)p(); }
		public void TS(string i){ p(); }
		public void Tj(string i){ p(); }
		public void ES(string i, string c){ p(); }
		public void Ej(string i, string c){ p(); }

		/// <summary>
		/// Start callback. Any prefix up to the first colon is dropped, so c:ser reaches the hooks
		/// as ser. The new entry receives the parent's t() value through r, the same call J uses to
		/// mark an element, so marking passes down to nested elements.
		/// </summary>
		public void wG(string namespaceURI, string localName, string qualifiedName, bool hasAttr)
		{
			 bool hn = false;
			 int index = localName.IndexOf(":");
			 if(index >= 0)
			 localName = eAg.lT(localName, index+1);
			 if(elements.I() > 0){
				 eWZ o = (eWZ) elements.g(elements.I()-1);
				 hn = o.t();
			 }
			 eWZ ob = new eWZ(localName);
			 ob.r(hn);
			 ob.g(d.Dh());
			 ob.l(d.o());
			 elements.Add(ob);
			 // This check runs before wC, and eea stays set only until the next element end clears
			 // it.
			 if(d.yd("space").Equals("preserve")) eea = true;
			 wC(namespaceURI, localName, qualifiedName, hasAttr);
		}

		/// <summary>
		/// End callback. It calls k(d.o()) on the closing entry, runs wM while that entry is still
		/// innermost, and then removes it. If the parent's t() is true, the closing element's n()
		/// is passed to the parent with I, so captured content accumulates upward.
		/// </summary>
		public void wP(string namespaceURI, string localName, string qualifiedName, bool hasAttr)
		{
			 // Cleared on every end, including a nested child's end, so preserve handling does not
			 // last past the first close inside the element.
			 eea = false;

			 int index = localName.IndexOf(":");
			 if(index >= 0)
			 localName = eAg.lT(localName, index+1);

		   // Relies on a matching wG having added an entry, since no I() > 0 check is made here.
		   eWZ ob = (eWZ) elements.g(elements.I()-1);
		   ob.k(d.o());

		   // wM must run before the removal below, because the overrides read the closing element
		   // through r and V.
		   wM(namespaceURI, localName, qualifiedName, hasAttr);
		   elements.A(elements.I()-1);

		   // Example: with <a><b/></a> and a marked, closing b passes b's n() into a.
		   if(elements.I() > 0){
			  eWZ p = (eWZ) elements.g(elements.I()-1);
			  if(p.t()) p.I(ob.n());
		   }
		}

		/// <summary>
		/// Marks the innermost open element by calling r(true) on it; wG and wP read that mark back
		/// through t(). Does nothing when no element is open.
		/// </summary>
		public void J()
		{
			if(elements.I() > 0){
				eWZ p = (eWZ) elements.g(elements.I()-1);
				p.r(true);
			}
		}

		/// <summary>
		/// With no element open, d.o() is still called and its result is dropped; otherwise the
		/// result is passed to the innermost entry's I.
		/// </summary>
		private void p()
		{
			if(elements.I() == 0){
				d.o();
			}else{
			  eWZ o = (eWZ) elements.g(elements.I()-1);
              o.I(d.o());
			}
		}

		public void Tz(string i){ d.ys(i); }
	}


	/// <summary>
	/// Chart-specific handler. The fields hold captured markup per chart part. state tracks
	/// position: 0 outside chart, 1 in chart, 2 in plotArea, 3 in a series, and 4 to 15 inside tx,
	/// cat, val, xVal or yVal and their reference children.
	/// </summary>
	internal sealed class eWO : eWH
	{
		/// <summary>
		/// partNames and partContents are parallel lists in document order; plotArea is recorded
		/// with a null content entry because t() rebuilds it.
		/// </summary>
		private ePU partNames = null;
		private ePU partContents = null;
		private ePU seriesList = null;
		private ePU valueAxes = null;
		private ePU categoryAxes = null;
		private ePU dateAxes = null;
		private ePU seriesAxes = null;

		private string printSettings = null;
		private string name = null;
		private string layout = null;
		private string dataTable = null;
		private string shapeProperties = null;
		private string chartTypeXml = null;
		private string value = null;

		private string language = null;
		private ChartSeries currentSeries = null;
		/// <summary>
		/// Handed to each ChartSeries, which runs every formula through its r and d calls.
		/// </summary>
		private eWA resolver = null;
		private int state = 0;

		public eWO(eWA a)
		{
			partNames = new ePU();
			partContents = new ePU();
			seriesList = new ePU();
			valueAxes = new ePU();
			categoryAxes = new ePU();
			dateAxes = new ePU();
			seriesAxes = new ePU();
			resolver = a;
		}

		public void n(string v) { name = v; }
		public string W() { string v = name; return v; }

		public void F(string v) { value = v; }
		public string g() { string v = value; return v; }

		/// <summary>
		/// On a start, elements whose markup should be kept are marked with J, and container
		/// elements move state.
		/// </summary>
		protected internal override void wC(string namespaceURI, string localName, string qualifiedName, bool hasAttr)
		{
			// Example: c:ser, then c:cat, then c:strRef moves state to 3, then 6, then 9, so an f
			// inside becomes catStrRef in wM. numRef and strRef change state only under cat, xVal
			// or tx; under val and yVal the state stays 10 or 15.
			if(localName.Equals("title") || localName.Equals("autoTitleDeleted")
				|| localName.Equals("pivotFmts") || localName.Equals("view3D") || localName.Equals("floor")
				|| localName.Equals("sideWall") || localName.Equals("backWall") || localName.Equals("legend")
				|| localName.Equals("plotVisOnly") || localName.Equals("disBlanksAs")
				|| localName.Equals("showDLblsOverMax") || localName.Equals("printSettings")) J();
			else if(localName.Equals("chart")) state = 1;
			else if(localName.Equals("plotArea")) state = 2;
			else if(localName.Equals("layout") || localName.Equals("valAx") || localName.Equals("catAx")
				|| localName.Equals("dateAx") || localName.Equals("serAx") || localName.Equals("dTable")
				|| localName.Equals("spPr")) J();
			else if(localName.Equals("areaChart") || localName.Equals("area3DChart") || localName.Equals("lineChart")
				|| localName.Equals("line3DChart") || localName.Equals("stockChart") || localName.Equals("radarChart")
				|| localName.Equals("scatterChart") || localName.Equals("pieChart") || localName.Equals("pie3DChart")
				|| localName.Equals("doughnutChart") || localName.Equals("barChart") || localName.Equals("bar3DChart")
				|| localName.Equals("ofPieChart") || localName.Equals("surfaceChart")
				|| localName.Equals("surface3DChart") || localName.Equals("bubbleChart")) J();
			else if(localName.Equals("ser")){ state = 3; currentSeries =  new ChartSeries(resolver); }
			else if(localName.Equals("idx")
				|| localName.Equals("order") || localName.Equals("spPr") || localName.Equals("marker")
				|| localName.Equals("invertIfNegative") || localName.Equals("pictureOptions")
				|| localName.Equals("explosion") || localName.Equals("dPt") || localName.Equals("dLbls")
				|| localName.Equals("trendline") || localName.Equals("errBars") || localName.Equals("smooth")
				|| localName.Equals("shape") || localName.Equals("bubble") || localName.Equals("bubbleSize")
				|| localName.Equals("bubble3D")) J();
			else if(localName.Equals("tx")){ state = 4; currentSeries.SetHasText(true); }
			else if(localName.Equals("cat")){ state = 6; currentSeries.SetHasCategories(true); }
			else if(localName.Equals("val")){ state = 10; currentSeries.SetHasValues(true); }
			else if(localName.Equals("xVal")){ state = 11; currentSeries.SetHasXValues(true); }
			else if(localName.Equals("yVal")){ state = 15; currentSeries.SetHasYValues(true); }
			else if(localName.Equals("numRef")){ if(state == 6) state=8; else if(state == 11) state=13; }
			else if(localName.Equals("strRef")){ if(state == 6) state=9; else if(state == 11) state=14; else if(state == 4) state=5; }
			else if(localName.Equals("multiLvlStrRef")){ if(state == 6) state=7; else if(state == 11) state=12; }
			else if(localName.Equals("v") || localName.Equals("numLit") || localName.Equals("strLit")) J();
			else if(localName.Equals("lang")) J();
		}

		/// <summary>
		/// On an end, a marked element's collected markup is read with r() while it is still
		/// innermost, then filed by name and current state.
		/// </summary>
		protected internal override void wM(string namespaceURI, string localName, string qualifiedName, bool hasAttr)
		{
			// Checks for state 2 keep layout, axis, table and shape markup only inside plotArea
			// and outside any series. Checks for state 3 apply series settings only to the current
			// series. Closing a container returns state one level out, so ser gives 2 and plotArea
			// gives 1.
			if(localName.Equals("title") || localName.Equals("autoTitleDeleted")
			|| localName.Equals("pivotFmts") || localName.Equals("view3D") || localName.Equals("floor")
				|| localName.Equals("sideWall") || localName.Equals("backWall") || localName.Equals("legend")
				|| localName.Equals("plotVisOnly") || localName.Equals("disBlanksAs")
			|| localName.Equals("showDLblsOverMax")){partNames.Add(localName); partContents.Add(r());}
			else if(localName.Equals("printSettings")) printSettings = r();
			else if(localName.Equals("chart")) state = 0;
			else if(localName.Equals("plotArea")){ partNames.Add(localName); partContents.Add(null); state = 1; }
			else if(localName.Equals("layout")){ if(state == 2)layout = r(); }
			else if(localName.Equals("valAx")){ if(state == 2) valueAxes.Add(r()); }
			else if(localName.Equals("catAx")){ if(state == 2) categoryAxes.Add(r()); }
			else if(localName.Equals("dateAx")){ if(state == 2) dateAxes.Add(r()); }
			else if(localName.Equals("serAx")){ if(state == 2) seriesAxes.Add(r()); }
			else if(localName.Equals("dTable")){ if(state == 2) dataTable = r(); }
			else if(localName.Equals("spPr")){ if(state == 2) shapeProperties = r(); }
			else if(localName.Equals("areaChart") || localName.Equals("area3DChart") || localName.Equals("lineChart")
				|| localName.Equals("line3DChart") || localName.Equals("stockChart") || localName.Equals("radarChart")
				|| localName.Equals("scatterChart") || localName.Equals("pieChart") || localName.Equals("pie3DChart")
				|| localName.Equals("doughnutChart") || localName.Equals("barChart") || localName.Equals("bar3DChart")
				|| localName.Equals("ofPieChart") || localName.Equals("surfaceChart")
				|| localName.Equals("surface3DChart") || localName.Equals("bubbleChart")) chartTypeXml = r();
			else if(localName.Equals("ser")){ seriesList.Add(currentSeries); currentSeries = null; state = 2; }
			else if(localName.Equals("idx")){ if(state == 3) currentSeries.SetIndex(r()); }
			else if(localName.Equals("order")){ if(state == 3) currentSeries.SetOrder(r()); }
			else if(localName.Equals("spPr")){ if(state == 3) currentSeries.SetShapeProperties(r()); }
			else if(localName.Equals("marker")){ if(state == 3) currentSeries.SetMarker(r()); }
			else if(localName.Equals("invertIfNegative")){ if(state == 3) currentSeries.SetInvertIfNegative(r()); }
			else if(localName.Equals("pictureOptions")){ if(state == 3) currentSeries.SetPictureOptions(r()); }
			else if(localName.Equals("explosion")){ if(state == 3) currentSeries.SetExplosion(r()); }
			else if(localName.Equals("dPt")){ if(state == 3) currentSeries.SetDataPoint(r()); }
			else if(localName.Equals("dLbls")){ if(state == 3) currentSeries.SetDataLabels(r()); }
			else if(localName.Equals("trendline")){ if(state == 3) currentSeries.SetTrendline(r()); }
			else if(localName.Equals("errBars")){ if(state == 3) currentSeries.SetErrorBars(r()); }
			else if(localName.Equals("smooth")){ if(state == 3) currentSeries.SetSmooth(r()); }
			else if(localName.Equals("shape")){ if(state == 3) currentSeries.SetShape(r()); }
			else if(localName.Equals("bubbleSize")){ if(state == 3) currentSeries.SetBubbleSize(r()); }
			else if(localName.Equals("bubble3D")){ if(state == 3) currentSeries.SetBubble3D(r()); }
			else if(localName.Equals("tx") || localName.Equals("cat") || localName.Equals("val")
			|| localName.Equals("xVal") || localName.Equals("yVal")) state = 3;
			else if(localName.Equals("numRef")){ if(state == 8) state=6; else if(state == 13) state=11; }
			else if(localName.Equals("strRef")){ if(state == 9) state=6; else if(state == 14) state=11; else if(state == 5) state=4; }
			else if(localName.Equals("multiLvlStrRef")){ if(state == 7) state=6; else if(state == 12) state=11; }
			else if(localName.Equals("v")){ if(state == 4) currentSeries.SetTextValue(r()); }
			else if(localName.Equals("numLit")){ if(state == 7) currentSeries.SetCategoryNumberLiteral(r()); else if(state == 10) currentSeries.SetValueNumberLiteral(r()); else if(state == 13) currentSeries.SetValueNumberLiteral(r()); else if(state == 15) currentSeries.SetYNumberLiteral(r()); }
			else if(localName.Equals("strLit")){ if(state == 9) currentSeries.SetCategoryStringLiteral(r()); else if(state == 14) currentSeries.SetXStringLiteral(r()); }
			else if(localName.Equals("f")){
			  // The formula comes from V() on the f element itself, not from r(). The role names
			  // here must match the ones ChartSeries.WriteTo looks up. Example: in state 8 (cat,
			  // then numRef) the formula is stored under catNumRef with element name c:numRef. An
			  // f in any other state is ignored.
			  if(state == 5) currentSeries.AddReference("txStrRef", "c:strRef", V());
			  else if(state == 7) currentSeries.AddReference("catMulRef", "c:multiLvlStrRef", V());
			  else if(state == 8) currentSeries.AddReference("catNumRef", "c:numRef", V());
			  else if(state == 9) currentSeries.AddReference("catStrRef", "c:strRef", V());
			  else if(state == 10) currentSeries.AddReference("valNumRef", "c:numRef", V());
			  else if(state == 12) {currentSeries.AddReference("xValMulRef", "c:multiLvlStrRef", V());}
			  else if(state == 13) {currentSeries.AddReference("xValNumRef", "c:numRef", V());}
			  else if(state == 14) {currentSeries.AddReference("xValStrRef", "c:strRef", V());}
			  else if(state == 15) currentSeries.AddReference("yValNumRef", "c:numRef", V());
			}
			else if(localName.Equals("lang")) language = r();
		}

		/// <summary>
		/// Output order is the declaration, the chartSpace root with its three namespace prefixes,
		/// language if captured, each recorded part in document order, and then printSettings after
		/// chart. plotArea is the only part rebuilt rather than copied.
		/// </summary>
		public string t()
		{
		  HFe sb = new HFe();

		  sb.zj("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
		  sb.zj("<c:chartSpace xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:c=\"http://schemas.openxmlformats.org/drawingml/2006/chart\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">");
      if(!eAg.lS(language)) sb.zj(language);
      sb.zj("<c:chart>");
			// partNames and partContents are read with the same index i.
			for(int i = 0; i < this.partNames.I(); i++){
				if(this.partNames.g(i).Equals("plotArea")){
				  sb.zj("<c:plotArea>");
				  if(!eAg.lS(layout))sb.zj(layout);
				  if(!eAg.lS(chartTypeXml)){
					// The captured chart-type markup is split around its series: the part before
					// the first <c:ser>, each ChartSeries rewritten, then the part after the last
					// </c:ser> (8 is that tag's length). Example: for
					// <c:barChart><c:ser>A</c:ser><c:axId/></c:barChart>, A is replaced and
					// <c:axId/></c:barChart> follows. This relies on the markup containing both
					// tags.
					sb.zj(eAg.Y(chartTypeXml, 0, chartTypeXml.IndexOf("<c:ser>")));
					for(int f = 0; f < this.seriesList.I(); f++){
					  ChartSeries series = (ChartSeries) seriesList.g(f); series.WriteTo(sb);
					}
					sb.zj(eAg.Y(chartTypeXml, chartTypeXml.LastIndexOf("</c:ser>")+8, chartTypeXml.Length));
				  }
				  // Axes follow the chart type grouped as value, category, date and series axes,
				  // each group in document order, however they were interleaved in the input.
				  if(valueAxes.I() > 0){
					for(int f = 0; f < this.valueAxes.I(); f++) sb.zj((string)valueAxes.g(f));
				  }
				  if(this.categoryAxes.I() > 0){
					for(int f = 0; f < this.categoryAxes.I(); f++) sb.zj((string)this.categoryAxes.g(f));
				  }
				  if(dateAxes.I() > 0){
					for(int f = 0; f < this.dateAxes.I(); f++) sb.zj((string)this.dateAxes.g(f));
				  }
				  if(seriesAxes.I() > 0){
					for(int f = 0; f < this.seriesAxes.I(); f++) sb.zj((string)this.seriesAxes.g(f));
				  }
				  if(!eAg.lS(dataTable)) sb.zj(dataTable);
				  if(!eAg.lS(shapeProperties))sb.zj(shapeProperties);
				  sb.zj("</c:plotArea>");
				}else sb.zj((string)this.partContents.g(i));
			}
			sb.zj("</c:chart>");
			if(!eAg.lS(printSettings)) sb.zj(printSettings);
			sb.zj("</c:chartSpace>");
			string v = sb.V();
			return v;
		}

		/// <summary>
		/// One series: raw markup for each optional child, flags for which data blocks appeared,
		/// and data references keyed by role names such as catNumRef.
		/// </summary>
		internal sealed class ChartSeries
		{
			private string index = null;
			private string order = null;
			private string shapeProperties = null;
			private string marker = null;
			private string invertIfNegative = null;
			private string pictureOptions = null;
			private string explosion = null;
			private string dataPoint = null;
			private string dataLabels = null;
			private string trendline = null;
			private string errorBars = null;
			private string smooth = null;
			private string shape = null;
			private string bubbleSize = null;
			private string bubble3D = null;
			private string textValue = null;
			private string categoryNumberLiteral = null;
			private string categoryStringLiteral = null;
			private string valueNumberLiteral = null;
			private string xNumberLiteral = null;
			private string xStringLiteral = null;
			private string yNumberLiteral = null;
			private bool hasText = false;
			private bool hasValues = false;
			private bool hasCategories = false;
			private bool hasXValues = false;
			private bool hasYValues = false;
			private eWA resolver = null;
			private ejj<string, SeriesReference> references = null;

			public ChartSeries(eWA a) { resolver = a; references = new ejj<string, SeriesReference>(); }

			public void SetIndex(string v) { index = v; }
			public void SetOrder(string v) { order = v; }
			public void SetShapeProperties(string v) { shapeProperties = v; }
			public void SetMarker(string v) { marker = v; }
			public void SetInvertIfNegative(string v) { invertIfNegative = v; }
			public void SetPictureOptions(string v) { pictureOptions = v; }
			public void SetExplosion(string v) { explosion = v; }
			public void SetDataPoint(string v) { dataPoint = v; }
			public void SetDataLabels(string v) { dataLabels = v; }
			public void SetTrendline(string v) { trendline = v; }
			public void SetErrorBars(string v) { errorBars = v; }
			public void SetSmooth(string v) { smooth = v; }
			public void SetShape(string v) { shape = v; }
			public void SetBubbleSize(string v) { bubbleSize = v; }
			public void SetBubble3D(string v) { bubble3D = v; }
			public void SetTextValue(string v) { textValue = v; }
			public void SetCategoryNumberLiteral(string v) { categoryNumberLiteral = v; }
			public void SetCategoryStringLiteral(string v) { categoryStringLiteral = v; }
			public void SetValueNumberLiteral(string v) { valueNumberLiteral = v; }
			public void SetXStringLiteral(string v) { xStringLiteral = v; }
			public void SetYNumberLiteral(string v) { yNumberLiteral = v; }
			public void SetHasText(bool v) { hasText = v; }
			public void SetHasValues(bool v) { hasValues = v; }
			public void SetHasCategories(bool v) { hasCategories = v; }
			public void SetHasXValues(bool v) { hasXValues = v; }
			public void SetHasYValues(bool v) { hasYValues = v; }

			/// <summary>
			/// Stores the formula and element name, then stores resolver.r(formula) as the
			/// reference's key. WriteReference later replaces the formula with resolver.d of that
			/// key, so the written formula is whatever d returns.
			/// </summary>
			public void AddReference(string key, string elementName, string formula)
			{
				SeriesReference a = new SeriesReference();
				a.SetFormula(formula);
				a.SetElementName(elementName);
				string y = resolver.r(a.GetFormula());
				a.SetKey(y);
				references.c(key, a);
			}

			/// <summary>
			/// Writes the children in a fixed order: idx and order, the text block, formatting
			/// settings, then cat, val, xVal and yVal, then smooth, shape and bubble settings. A
			/// data block appears only if its flag was set at the matching start tag, and within a
			/// block each reference role appears only if it was recorded.
			/// </summary>
			public void WriteTo(HFe sb)
			{
			  sb.zj("<c:ser>");
			  if(!eAg.lS(index))sb.zj(index);
			  if(!eAg.lS(order))sb.zj(order);

			  if(hasText){
			  sb.zj("");
				WriteReference("txStrRef", sb);
				if(!eAg.lS(textValue))sb.zj(textValue);
				sb.zj("");
			  }
			  if(!eAg.lS(textValue)){
			  if(!eAg.lS(shapeProperties))sb.zj(shapeProperties);
			  }
			  if(!eAg.lS(marker))sb.zj(marker);
			  if(!eAg.lS(invertIfNegative))sb.zj(invertIfNegative);
			  if(!eAg.lS(pictureOptions))sb.zj(pictureOptions);
			  if(!eAg.lS(explosion))sb.zj(explosion);
			  if(!eAg.lS(dataPoint))sb.zj(dataPoint);
			  if(!eAg.lS(dataLabels))sb.zj(dataLabels);
			  if(!eAg.lS(trendline))sb.zj(trendline);
			  if(!eAg.lS(errorBars))sb.zj(errorBars);

			  // Multi-level, number and string references are tried in that order, each followed
			  // by its literal where present.
			  if(hasCategories){
				sb.zj("<c:cat>");
				  WriteReference("catMulRef", sb);
				  WriteReference("catNumRef", sb);
				  if(!eAg.lS(categoryNumberLiteral))sb.zj(categoryNumberLiteral);
				  WriteReference("catStrRef", sb);
				  if(!eAg.lS(categoryStringLiteral))sb.zj(categoryStringLiteral);
				sb.zj("</c:cat>");
			  }
			  if(hasValues){
				sb.zj("<c:val>");
				  WriteReference("valNumRef", sb);
				  if(!eAg.lS(valueNumberLiteral))sb.zj(valueNumberLiteral);
				sb.zj("</c:val>");
			  }

			  if(hasXValues){
				sb.zj("<c:xVal>");
				  WriteReference("xValMulRef", sb);
				  WriteReference("xValNumRef", sb);
				  if(!eAg.lS(xNumberLiteral))sb.zj(xNumberLiteral);
				  WriteReference("xValStrRef", sb);
				  if(!eAg.lS(xStringLiteral))sb.zj(xStringLiteral);
				sb.zj("</c:xVal>");
			  }
			  if(hasYValues){
				sb.zj("<c:yVal>");
				  WriteReference("yValNumRef", sb);
				  if(!eAg.lS(yNumberLiteral))sb.zj(yNumberLiteral);
				sb.zj("</c:yVal>");
			  }

			  if(!eAg.lS(smooth))sb.zj(smooth);
			  if(!eAg.lS(shape)) sb.zj(shape);
			  if(!eAg.lS(bubbleSize)) sb.zj(bubbleSize);
			  if(!eAg.lS(bubble3D)) sb.zj(bubble3D);
			  sb.zj("</c:ser>");
			}

			/// <summary>
			/// Does nothing when the role was never recorded or maps to null. Otherwise it
			/// overwrites the stored formula before writing, so each call repeats the resolver.d
			/// lookup on the same key.
			/// </summary>
			public void WriteReference(string key, HFe sb)
			{
			  if(references.U(key)){
				SeriesReference a = references.t(key);
				if(a != null){
				 string storedKey = a.GetKey();
				 a.SetFormula(resolver.d(storedKey));
				 a.WriteTo(sb);
				}
			  }
			}

		}

		/// <summary>
		/// One data reference: the wrapping element name, its formula, and the key produced by the
		/// resolver.
		/// </summary>
		internal sealed class SeriesReference
		{
			private string formula = null;
			private string key = null;
			private string elementName = null;
			public string GetFormula() { string v = formula; return v; }
			public string GetKey() { string v = key; return v; }
			public void SetFormula(string v) { formula = v; }
			public void SetKey(string v) { key = v; }
			public void SetElementName(string v) { elementName = v; }

			/// <summary>
			/// The element name fills both the {0} and {2} slots of the pattern, so the opening and
			/// closing tags match.
			/// </summary>
			public void WriteTo(HFe b)
			{
				b.zj( eWX.h("<{0}> <c:f>{1}</c:f> </{2}>", new string[] { elementName, formula, elementName }));
			}
		}

	}
}
