using System;
//custom using


namespace rxo200P
{
	class WgP
	{
		string sheetName;
		Wgi cursor;
		WgH header;

		WqT io;
		WqR options;

		iTX<Wge> columns;
		bool initialized = false;
		bool explicitName = false;
		string range = "";

		public WgP(string name, WqT sheetIO, WqR sheetOptions, bool containsExplicitName)
		{
			io = sheetIO;
			options = sheetOptions;
			sheetName = name;
			explicitName = containsExplicitName;
		}

		public string g()
		{
			string name=sheetName;
			return name;
		}

		public void I(string newRange)
		{
			range = newRange;
			initialized = false;
		}

		public string c()
		{
			string result = range;
			return result;
		}

		public Wgi k()
		{
			EnsureInit();
			Wgi result = cursor;
			return result;
		}

		public void Y()
		{
			EnsureInit();

			io.Ox(sheetName);	// explicitly set worksheet I/O

			cursor.vR( cursor.q.M ); // go home

			cursor.vD( cursor.q.i ); // reset cursor
		}

		public iTX<Wge> n()
		{
			EnsureInit();
			if (columns == null)
			{
				//cache column info for future use
				columns = new iTX<Wge>();
				header.vD( header.q.i );
				header.vR( header.q.M );

				//get column headers and types
				//can't compartmentalize the header.vq() stuff because it moves the cursor, so... 
				do
				{
					columns.Add(ReadColumn(header, options.n == 0));
				} while(header.vq());

				if (options.n > 0)
				{
					//guess column types
					string[] chTypes = GuessColumnTypes(columns, options.n, !options.f);
					for (int i = 0; i < chTypes.Length; i++)
					{
						columns.e(i).r = chTypes[i];
					}
				}
			}

			iTX<Wge> result = columns;
			return result;
		}

		public int o(string cell)
		{
			int index=header.d(cell);
			
			return index;
		}

		Wge ReadColumn(WgH source, bool asString)
		{
			Wge column = new Wge();
			column.Y = source.vM();
			column.e = source.vC();
			column.r = asString ? "string" : source.vb();
			column.O = source.va(column.r);
			if (column.O != null) column.O = column.O.Trim();
			column.F = source.g(source.vC());
			return column;
		}

		string[] GuessColumnTypes(iTX<Wge> known, int sampleRows, bool seed)
		{
			string[] h = new string[known.c()];

			if (seed)
			{
				for (int i = 0; i < h.Length; i++)
				{
					h[i] = known.e(i).r;
				}
			}

			int cv;
			int it;

			cursor.vD( cursor.q.i ); //reset cursor
			cursor.vR( cursor.q.M );
			cv = cursor.vM();	//determines when to increment SEEN
			int seen = 0;
			do {
				string value = cursor.va("string");
				if (value != null)
				{
					string type = cursor.vb();
					if (cv != cursor.vM()) 
					{
						//we are on a different row now, increment SEEN
						seen++;
					}
					cv = cursor.vM();	//determines when to increment SEEN
					it = cursor.vC() - cursor.q.i;
					if (LF.Sk(h[it]))
					{
						//no type yet, store the first one.
						h[it] = type;
					}
					else if (!LF.CY(h[it], type))
					{
						//this datatype doesn't compare to our current hypothesis.
						h[it] = "string";		//do not discriminate
					}
				}
			}while(cursor.vq() && seen < sampleRows);

			for (int i=0;i<h.Length;i++ ){
				if (h[i] == null) {
					h[i] = "string";//no insight, assume string and get it over with
				}
			}
			
			string[] result = h;
			return result;
		}

		void EnsureInit()
		{
			if (!initialized) {
				Init();
				initialized = true;
			}
		}

		void Init()
		{
			if (!explicitName)	{
				io.Ox(sheetName);
			}
			bool useHeader = options.f;
			if (options.k.ContainsKey(sheetName)) {
				useHeader = options.k.F(sheetName);
			}
			string sAxis = options.u;
			if (options.did.ContainsKey(sheetName)) {
				sAxis = options.did.F(sheetName);
			}
			bool bAxisIsVertical = LF.CY(sAxis, "vertical");

			Wqs bounds;
			if (LF.Sk(options.die)) {
				bounds = Wqs.l(io.va());
			}else{
				Wqs configured = Wqs.l(options.die);
				Wqs used = Wqs.l(io.va());
				if (configured.M == -1) {
					configured.M = used.M;
				}
				if (configured.h == -1) {
					configured.h = used.h;
				}
				bounds = configured;
			}
			if (!LF.Sk(range)) {
				bounds = WqU.F(Wqs.l(range), bounds);
			}

			if (bAxisIsVertical)
			{
				cursor = new WgO(io, bounds);
			}
			else
			{
				cursor = new WgA(io, bounds);
			}
			header = new WgH(cursor, useHeader, bAxisIsVertical);
			if (useHeader) {
				cursor = new WgW(cursor);		//cell ranges shift to 'header'
			}
		}
	}
}
