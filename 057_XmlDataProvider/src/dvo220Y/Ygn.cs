/*
 * Tracks paging state across a run of requests and maps it onto request inputs. The constructor
 * picks one paging kind from the input keys and records, through GetLocation, where each named
 * value lives. uHJ loads the incoming rows@next value into offset or nextValue, and uHM then
 * writes that offset, page number, token or next URL into the outgoing request, so uHJ must run
 * first for each request. rp registers the output mappings that capture the next value and any
 * has-more flag, uHI derives rows@next as rows are produced, and uHD reports whether another page
 * should follow. pageSize is static, so every instance shares it.
 */
namespace dvo220Y {
	using System;

	internal sealed class Ygn {
		/// <summary>
		/// Query name of the offset, page-number or token parameter; for the next-URL kind uHM
		/// fills it with the base URI on first use.
		/// </summary>
		private string paramName;
		/// <summary>
		/// Path of the token or next-page URL in the response, from pagetokenpath or pageurlpath.
		/// </summary>
		private string outputPath;
		private string pageSizeParam;
		/// <summary>
		/// Token or next URL taken from rows@next by uHJ and applied by uHM.
		/// </summary>
		private string nextValue;
		private string hasMorePath;
		/// <summary>
		/// Current offset or page number for the request being built, set by uHJ.
		/// </summary>
		private int offset;
		private int startOffset;
		/// <summary>
		/// Rows counted by uHI since the last uHJ reset, compared against pageSize.
		/// </summary>
		private int rowCount;
		/// <summary>
		/// Positive skip passed to the constructor, else 0.
		/// </summary>
		private int initialOffset;
		/// <summary>
		/// Positive row limit passed to the constructor, else 0, so it is never negative.
		/// </summary>
		private int maxRows;
		/// <summary>
		/// Location codes from GetLocation: 1 for "/" or "$." paths, 3 for "header:", 2 for "{", 0
		/// otherwise.
		/// </summary>
		private int paramLocation;
		private int pageSizeLocation;
		private int hasMoreLocation;

		/// <summary>
		/// Returns the paging kind chosen by Initialize: 4 for pageurlpath, 1 for pageoffsetparam,
		/// 3 for pagenumberparam, 2 for pagetokenpath, 0 when none applies.
		/// </summary>
		public int uuu() {
			int type = this.pagingType;
			return type;
		}
		/// <summary>
		/// When a has-more path is set, reads the flag from that key for header locations, or from
		/// the mapped hasmorepages column otherwise. A Jve.eu result of false clears rows@next and
		/// returns false. Jsn thrown while reading is ignored, and the decision then falls to the
		/// paging kind.
		/// </summary>
		public bool uHD(eWP input) {
			bool result;
			bool flag = Jve.Nj(this.hasMorePath);

			if(!flag) {
				try {
					flag = !(hasMoreLocation == 3);

					if(!flag) {
						flag = Jve.eu(input.aa(this.hasMorePath), true);

						if(!flag) {
							input.vC("rows@next", (string) null);

							return false;
						}
					} else {
						flag = Jve.eu(input.aa("hasmorepages"), true);

						if(!flag) {
							input.vC("rows@next", (string) null);

							return false;
						}
					}
				} catch(Jsn) {
				}
			}

			flag = !(this.pagingType == 4);

			if(!flag) {
				// A next-URL kind continues by itself only when its URL comes from a response
				// header.
				result = paramLocation == 3;
			} else {
				// Offset and page-number kinds default to continuing; token kind and no paging
				// return false here.
				result = this.pagingType == 1 || this.pagingType == 3;
			}

			return result;
		}

		/// <summary>
		/// 0 until Initialize selects a paging kind.
		/// </summary>
		private int pagingType = 0;

		/// <summary>
		/// Initialize must run first, because ResolveLocations reads paramName, outputPath and
		/// pageSizeParam, which Initialize sets.
		/// </summary>
		public Ygn(eWP input, int rowLimit, int skip) {
			Initialize(input, rowLimit, skip);
			ResolveLocations();
		}

		/// <summary>
		/// Picks the paging kind in fixed priority: pageurlpath, then pageoffsetparam, then
		/// pagenumberparam, then pagetokenpath. Each kind validates its own inputs and throws Jsn
		/// on bad combinations.
		/// </summary>
		private void Initialize(eWP input, int rowLimit, int skip) {
			string[] offsetParts, pageParts;
			bool flag = rowLimit <= 0;

			if(!flag) {
				maxRows = rowLimit;
			} else {
				maxRows = 0;
			}

			flag = skip <= 0;

			if(!flag) {
				this.initialOffset = skip;
			} else {
				this.initialOffset = 0;
			}

			flag = Jve.Nj(input.aa("hasmorepath"));

			if(!flag) {
				this.hasMorePath = input.aa("hasmorepath");
				hasMoreLocation = GetLocation(this.hasMorePath);
			}

			flag = Jve.Nj(input.aa("pageurlpath"));

			if(!flag) {
				this.pagingType = 4;
				outputPath = input.aa("pageurlpath");
				flag = Jve.Nj(input.aa("pagesize"));

				if(!flag) {
					flag = Jve.Nj(input.aa("pagesizeparam"));

					if(!flag) {
						// For the next-URL kind, pageSize is read only when both pagesize and
						// pagesizeparam pass the check.
						pageSize = Jve.eD(input.aa("pagesize"), 0);
						this.pageSizeParam = input.aa("pagesizeparam");
					}
				}
			} else {
				flag = Jve.Nj(input.aa("pageoffsetparam"));

				if(!flag) {
					this.pagingType = 1;
					// The first ";" piece is the parameter name and an optional second piece is
					// the start offset, so "start;1" gives name "start" and startOffset 1.
					offsetParts = Jve.Ko(input.aa("pageoffsetparam"), ";");
					paramName = offsetParts[0];
					flag = offsetParts.Length <= 1;

					if(!flag) {
						this.startOffset = Jve.eD(offsetParts[1], 1);
					} else {
						this.startOffset = 0;
					}

					this.pageSizeParam = input.aa("pagesizeparam");
					pageSize = Jve.eD(input.aa("pagesize"), 0);
					// Caps the page size at the row limit when a size parameter is sent: pagesize
					// 500 with rowLimit 100 becomes 100.
					flag = maxRows <= 0 || pageSize <= maxRows || Jve.Nj(this.pageSizeParam);

					if(!flag) {
						pageSize = maxRows;
					}

					flag = !(pageSize == 0);

					if(!flag) {
						throw new Jsn("PagingInfo", "pagesize must be set to an integer greater than 0 representing the page size if pageoffsetparam is set.");
					}

					flag = paramName.Length >= 1;

					if(!flag) {
						throw new Jsn("PagingInfo", "pageoffsetparam must be the name of the api query parameter for specifying the offset.");
					}
				} else {
					flag = Jve.Nj(input.aa("pagenumberparam"));

					if(!flag) {
						this.pagingType = 3;
						pageParts = Jve.Ko(input.aa("pagenumberparam"), ";");
						paramName = pageParts[0];
						flag = pageParts.Length <= 1;

						if(!flag) {
							this.startOffset = Jve.eD(pageParts[1], 1);
						} else {
							// Page numbers start at 1 unless a second ";" piece says otherwise,
							// whereas offsets start at 0.
							this.startOffset = 1;
						}

						this.pageSizeParam = input.aa("pagesizeparam");
						pageSize = Jve.eD(input.aa("pagesize"), 0);
						flag = Jve.Nj(this.pageSizeParam) || pageSize != 0;

						if(!flag) {
							throw new Jsn("PagingInfo", "pagesize must be set to the desired page size if pagesizeparam is set.");
						}
					} else {
						flag = Jve.Nj(input.aa("pagetokenpath"));

						if(!flag) {
							flag = !Jve.Nj(input.aa("pagetokenparam"));

							if(!flag) {
								throw new Jsn("PagingInfo", "pagetokenpath must be accompanied by pagetokenparam which specifies the query parameter name of the paging token input.");
							}

							this.pagingType = 2;
							paramName = input.aa("pagetokenparam");
							outputPath = input.aa("pagetokenpath");
							flag = paramName.Length >= 1;

							if(!flag) {
								throw new Jsn("PagingInfo", "pagetokenparam must contain the query parameter name of the page token input.");
							}

							flag = outputPath.Length >= 1;

							if(!flag) {
								throw new Jsn("PagingInfo", "pagetokenpath must contain the xpath of the paging token output.");
							}
						} else {
							// With neither token input, pagingType stays 0; a lone pagetokenparam
							// is rejected.
							flag = Jve.Nj(input.aa("pagetokenparam")) || !Jve.Nj(input.aa("pagetokenpath"));

							if(!flag) {
								throw new Jsn("PagingInfo", "pagetokenparam must be accompanied by pagetokenpath which specifies the xpath of the paging token output.");
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Prefix tests run in order, so a path starting with "/" or "$." is 1 before the "header:"
		/// test is reached.
		/// </summary>
		private int GetLocation(string path) {
			int location;
			bool flag = !path.StartsWith("/") && !path.StartsWith("$.");

			if(!flag) {
				location = 1;
			} else {
				flag = !path.StartsWith("header:");

				if(!flag) {
					location = 3;
				} else {
					flag = !path.StartsWith("{");

					if(!flag) {
						location = 2;
					} else {
						location = 0;
					}
				}
			}

			return location;
		}
		/// <summary>
		/// With no paging, all location fields keep their default of 0.
		/// </summary>
		private void ResolveLocations() {
			bool flag = !(this.pagingType == 0);

			if(!flag) {
				return;
			}

			// For the next-URL kind paramName is still unset here, so paramLocation comes from
			// outputPath.
			flag = Jve.Nj(paramName);

			if(!flag) {
				paramLocation = GetLocation(paramName);
			} else {
				flag = Jve.Nj(outputPath);

				if(!flag) {
					paramLocation = GetLocation(outputPath);
				}
			}

			flag = Jve.Nj(this.pageSizeParam);

			if(!flag) {
				this.pageSizeLocation = GetLocation(this.pageSizeParam);
			}
		}
		/// <summary>
		/// With column mapping, a token path starting with "/" is mapped as an element and any
		/// other path as a row column aliased rows@next. Without it, the token path and any
		/// non-header has-more path are always element-mapped.
		/// </summary>
		private void MapTokenOutput(eWP input, bool columnMapping) {
			bool flag;
			flag = !columnMapping;

			if(!flag) {
				flag = !outputPath.StartsWith("/");

				if(!flag) {
					input.vC("elementmappath#", outputPath);
					input.vC("elementmapname#", "rows@next");
				} else {
					input.vC("rowcolumnmapname#", "rows@next");
					input.vC("rowcolumnmapalias#", outputPath);
				}

				flag = Jve.Nj(this.hasMorePath);

				if(!flag) {

					switch(hasMoreLocation) {
						case 3 :
							input.vC("pushresponseheader#", egR.F(this.hasMorePath, 7));

							break;

						case 1 :
							input.vC("elementmappath#", this.hasMorePath);
							input.vC("elementmapname#", "hasmorepages");

							break;

						default :
							input.vC("rowcolumnmapname#", "hasmorepages");
							input.vC("rowcolumnmapalias#", this.hasMorePath);

							break;
					}
				}

				return;
			}

			input.vC("elementmappath#", outputPath);
			input.vC("elementmapname#", "rows@next");
			flag = Jve.Nj(this.hasMorePath);

			if(!flag) {
				int location = hasMoreLocation;

				if(location != 3) {
				} else {
					input.vC("pushresponseheader#", egR.F(this.hasMorePath, 7));

					return;
				}

				input.vC("elementmappath#", this.hasMorePath);
				input.vC("elementmapname#", "hasmorepages");
			}
		}
		/// <summary>
		/// Header and "/"-style has-more paths are mapped the same way in both modes; only other
		/// locations depend on columnMapping.
		/// </summary>
		private void MapHasMoreOutput(eWP input, bool columnMapping) {
			bool flag = Jve.Nj(this.hasMorePath);

			if(!flag) {
				switch(hasMoreLocation) {
					case 3 :
						input.vC("pushresponseheader#", egR.F(this.hasMorePath, 7));

						return;

					case 1 :
						input.vC("elementmappath#", this.hasMorePath);
						input.vC("elementmapname#", "hasmorepages");

						return;
				}

				flag = !columnMapping;

				if(!flag) {
					input.vC("rowcolumnmapname#", "hasmorepages");
					input.vC("rowcolumnmapalias#", this.hasMorePath);
				} else {
					input.vC("elementmappath#", this.hasMorePath);
					input.vC("elementmapname#", "hasmorepages");
				}

				return;
			}

			return;
		}
		/// <summary>
		/// Registers how the next value and has-more flag are read from responses, by paging kind;
		/// f selects column mapping. Offset and page-number kinds need only the has-more flag,
		/// since uHI computes their next value.
		/// </summary>
		public void rp(eWP c, bool f) {
			int type = this.pagingType;
			bool flag;

			switch(type) {
				case 2 :
					flag = !Jve.Nj(outputPath);

					if(!flag) {
						throw new Jsn("PagingInfo", "The path to the paging token has not been set. This is set via pagetokenout for the rows@next attribute.");
					}

					MapTokenOutput(c, f);

					break;

				case 1 :
					MapHasMoreOutput(c, f);

					break;

				case 3 :
					MapHasMoreOutput(c, f);

					break;

				case 4 :
					flag = !Jve.Nj(outputPath);

					if(!flag) {
						throw new Jsn("PagingInfo", "The path to the next page url has not been set. This is set via pageurlpath for the rows@next attribute.");
					}

					// A next-URL path with location 1 is read from the response content; any other
					// location is pushed as a response header and read later by uHI.
					flag = !(paramLocation == 1);

					if(!flag) {
						MapTokenOutput(c, f);
					} else {
						c.vC("pushresponseheader#", egR.F(outputPath, 7));
						MapHasMoreOutput(c, f);
					}

					break;
			}
		}
		/// <summary>
		/// Each piece Jve.JQ yields is tested with Jve.Jg for a rel next marker in either quote
		/// style. On a hit, the text before the marker is kept and the loop stops; without one,
		/// link ends as the last piece. A URL is then pulled out by two regexes tried in turn.
		/// </summary>
		private string ExtractNextLink(string header) {
			bool flag = !Jve.Nj(header);

			if(!flag) {
				return "";
			}

			string[] parts = Jve.JQ(header, true, ',');
			string link = "";

			foreach(string part in parts) {
				flag = !Jve.Jg(part, "; rel=\"next\"", false);

				if(!flag) {
					link = egR.e(part, 0, part.IndexOf("; rel=\"next\""));

					break;
				}

				flag = !Jve.Jg(part, "; rel='next'", false);

				if(!flag) {
					link = egR.e(part, 0, part.IndexOf("; rel='next'"));

					break;
				}

				link = part;
			}

			flag = !Jve.Nj(link);

			if(!flag) {
				return "";
			}

			string found = "";
			string[] patterns = new string[2];
			// Absolute http or https URLs are tried first and paths starting with "/" second;
			// angle brackets are outside both character classes, so they never appear in the
			// result.
			patterns[0] = "((https?)://[-a-zA-Z0-9+&@#/%?=~_|!:,.;]*[-a-zA-Z0-9+&@#/%=~_|])";
			patterns[1] = "(/[-a-zA-Z0-9+&@#/%?=~_|!:,.;]*[-a-zA-Z0-9+&@#/%=~_|])";

			foreach(string pattern in patterns) {
				System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(pattern);

				// When several matches occur, the last one wins.
				foreach(System.Text.RegularExpressions.Match match in regex.Matches(link)) {
					found = match.ToString();
				}

				flag = Jve.Nj(found);

				if(!flag) {
					return found;
				}
			}

			return found;
		}
		/// <summary>
		/// Sets rows@next for the next request from the rows produced so far, by paging kind.
		/// </summary>
		public void uHI(eWP c) {
			string nextLink;
			int type = this.pagingType;
			bool flag;

			switch(type) {
				case 2 :
					throw new Jsn("HttpadoPager", "SetOutputOffset is not used  with TOKEN type ");
				case 1 :
					rowCount++;
					// Because maxRows is never negative, the right-hand part reduces to maxRows
					// set and pageSize equal to the rows still allowed. Example: pageSize 100,
					// offset 0, 100 rows counted gives rows@next 100, unless maxRows is 100 with
					// no skip.
					flag = rowCount < pageSize || maxRows != 0 && (maxRows <= 0 || pageSize == maxRows - offset - this.initialOffset);

					if(!flag) {
						c.vC("rows@next", Jve.Nd(offset + pageSize));
					}

					break;

				case 3 :
					flag = pageSize <= 0;

					if(!flag) {
						rowCount++;
						flag = rowCount < pageSize;

						if(!flag) {
							c.vC("rows@next", Jve.Nd(offset + 1));
						}
					} else {
						// Without a page size, page number offset+1 is written only when rows@next
						// still satisfies Jve.Nj, so it is set once per page.
						flag = !Jve.Nj(c.aa("rows@next"));

						if(!flag) {
							c.vC("rows@next", Jve.Nd(offset + 1));
						}
					}

					break;

				case 4 :
					flag = paramLocation == 3;

					if(!flag) {
						throw new Jsn("HttpadoPager", "SetOutputOffset is not used  with URL type passed via body");
					}

					// outputPath names the header entry that rp pushed for this kind.
					nextLink = ExtractNextLink(c.aa(outputPath));
					flag = Jve.Nj(nextLink);

					if(!flag) {
						c.vC("rows@next", nextLink);
					}

					break;
			}
		}
		/// <summary>
		/// Loads the value passed in rows@next and resets the row counter for the new page.
		/// </summary>
		public void uHJ(goQ c) {
			int type = this.pagingType;

			switch(type) {
				case 2 :
					nextValue = c.av("rows@next");

					break;

				case 1 :
					offset = Jve.eD(c.av("rows@next"), this.initialOffset);

					// An offset of 0 with a positive start offset is moved to the start: "start;1"
					// turns 0 into 1.
					bool flag = offset != 0 || !(this.startOffset > 0);

					if(!flag) {
						offset = this.startOffset;
					}

					rowCount = 0;

					break;

				case 3 :
					offset = Jve.eD(c.av("rows@next"), this.startOffset);
					rowCount = 0;

					break;

				case 4 :
					nextValue = c.av("rows@next");

					break;
			}
		}
		/// <summary>
		/// Location 0 adds a query name/value pair and location 1 goes through Ynk.b; any other
		/// location throws Jsn.
		/// </summary>
		private void AddParameter(eWP input, string name, string value, int location, int valueType) {
			int selected = location;

			switch(selected) {
				case 0 :
					bool flag = Jve.Nj(name);

					if(!flag) {
						input.vC("paramname#", name);
						input.vC("paramvalue#", value);
					}

					break;

				case 1 :
					Ynk.b(input, name, value, valueType);

					break;

				default :
					throw new Jsn("httpadopager", string.Concat("Paging location of ", location, " not supported."));
			}
		}
		/// <summary>
		/// locations drives the loop, and index picks the matching entries from the parallel names,
		/// values and valueTypes lists. Location-1 entries are collected and passed together in one
		/// Ynk.i call after the loop.
		/// </summary>
		private void AddParameters(eWP input, egW<string> names, egW<string> values, egW<int> locations, egW<int> valueTypes) {
			int index = -1;
			bool hasBodyParams = false;
			egW<string> bodyNames = new egW<string>();
			egW<string> bodyValues = new egW<string>();
			egW<int> bodyTypes = new egW<int>();
			bool flag;

			foreach(int location in locations) {
				index++;

				switch(location) {
					case 0 :
						flag = Jve.Nj(names.Y(index));

						if(!flag) {
							input.vC("paramname#", names.Y(index));
							input.vC("paramvalue#", values.Y(index));
						}

						break;

					case 1 :
						hasBodyParams = true;
						bodyNames.Add(names.Y(index));
						bodyValues.Add(values.Y(index));
						bodyTypes.Add(valueTypes.Y(index));

						break;

					default :
						throw new Jsn("httpadopager", string.Concat("Paging location of ", location, " not supported."));
				}
			}

			flag = !hasBodyParams;

			if(!flag) {
				Ynk.i(input, bodyNames, bodyValues, bodyTypes);
			}
		}
		/// <summary>
		/// Writes the current paging values into the outgoing request c, using the state uHJ
		/// stored.
		/// </summary>
		public void uHM(eWP c) {
			egW<string> names, values;
			egW<int> locations, valueTypes;
			string uri;
			int type = this.pagingType;
			bool flag;

			switch(type) {
				case 0 :
					break;

				case 2 :
					flag = Jve.Nj(nextValue);

					if(!flag) {
						// Nothing is added on the first request, before any token has been
						// received.
						AddParameter(c, paramName, nextValue, paramLocation, JLe<JLi>.l);
					}

					break;

				case 1 :
					// With a page-size parameter, offset and size go through AddParameters so that
					// location-1 entries are combined.
					flag = Jve.Nj(this.pageSizeParam);

					if(!flag) {
						names = new egW<string>();
						names.Add(paramName);
						values = new egW<string>();
						values.Add(Jve.Nd(offset));
						locations = new egW<int>();
						locations.Add(paramLocation);
						valueTypes = new egW<int>();
						valueTypes.Add(JLe<JLi>.p);
						names.Add(this.pageSizeParam);
						values.Add(Jve.Nd(pageSize));
						locations.Add(this.pageSizeLocation);
						valueTypes.Add(JLe<JLi>.p);
						this.AddParameters(c, names, values, locations, valueTypes);
					} else {
						AddParameter(c, paramName, Jve.Nd(offset), paramLocation, JLe<JLi>.p);
					}

					break;

				case 3 :
					flag = Jve.Nj(this.pageSizeParam);

					if(!flag) {
						names = new egW<string>();
						names.Add(paramName);
						values = new egW<string>();
						values.Add(Jve.Nd(offset));
						locations = new egW<int>();
						locations.Add(paramLocation);
						valueTypes = new egW<int>();
						valueTypes.Add(JLe<JLi>.p);
						names.Add(this.pageSizeParam);
						values.Add(Jve.Nd(pageSize));
						locations.Add(this.pageSizeLocation);
						valueTypes.Add(JLe<JLi>.p);
						this.AddParameters(c, names, values, locations, valueTypes);
					} else {
						AddParameter(c, paramName, Jve.Nd(offset), paramLocation, JLe<JLi>.p);
					}

					break;

				case 4 :
					// A null nextValue marks the first request, which only adds the page-size
					// parameter.
					flag = nextValue == null;

					if(!flag) {
						// The base URI is worked out once and kept in paramName for later pages.
						flag = !(paramName == null);

						if(!flag) {
							flag = Jve.Nj(c.aa("baseuri"));

							if(!flag) {
								paramName = c.aa("baseuri");
							} else {
								uri = c.aa("uri");
								paramName = Jve.Kr(uri, true);
							}
						}

						// A next URL that already starts with the base is used as given; otherwise
						// Jve.er combines the two, and a failure becomes a Jsn naming both values.
						flag = nextValue.StartsWith(paramName) || Jve.JJ(nextValue, "", true) || Jve.JJ(nextValue, "", true);

						if(!flag) {
							try {
								nextValue = Jve.er(paramName, nextValue);
							} catch(System.Exception) {
								throw new Jsn("httpadopager", "failed to combine the base URL of " + paramName + " with the next page URL " + nextValue);
							}
						}

						c.vC("uri", nextValue);
						// On later pages, the size parameter is re-sent only for locations other
						// than 0 and 2, since a query-located size is assumed carried by the next
						// URL.
						flag = Jve.Nj(this.pageSizeParam) || this.pageSizeLocation == 0 || this.pageSizeLocation == 2;

						if(!flag) {
							AddParameter(c, this.pageSizeParam, Jve.Nd(pageSize), this.pageSizeLocation, JLe<JLi>.p);
						}
					} else {
						flag = pageSize <= 0;

						if(!flag) {
							flag = Jve.Nj(this.pageSizeParam);

							if(!flag) {
								AddParameter(c, this.pageSizeParam, Jve.Nd(pageSize), this.pageSizeLocation, JLe<JLi>.p);
							}
						}
					}

					break;
			}
		}

		/// <summary>
		/// Static and shared by all instances; Initialize assigns it only on some paths and
		/// otherwise leaves the last stored value.
		/// </summary>
		private static int pageSize = 0;
	}
}
