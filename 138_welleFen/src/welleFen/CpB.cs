/*
 * Reads the attributes of an info keyword node into description, keywords, title, treatas, url and
 * properties. It then renders them, together with the node's CHB child blocks, as an rsb:info XML
 * string that is loaded into the CpN returned by I(). pl runs the context's e() hook and stores
 * the node's cgl value in the context's blw field.
 */
using System;
namespace welleFen {
		sealed class CpB : CRC {
		private CjV node;
		private string description = "";
		private CpN response = null;
		private string keywords = "";
		private string title = "";
		private string treatAs = "list";
		private string url = "";
		private string properties = "";
		public CpB(CjV keywordNode) { node = keywordNode; CpK.r(node.b()); 
			Cis iterator = node.cgg.s();
	while (iterator.Vk()) { CjX attribute = (CjX)iterator.pz();
					 
					// desc, title and url match by case-sensitive prefix. treatas and keywords
					// match only by case-insensitive equality, and prop by case-insensitive
					// prefix. Any other attribute stops construction with a CRG.
					string name = attribute.s();string value = attribute.v();if (name.StartsWith("desc")) {
						description = value;
						} else if (name.StartsWith("title")) {
						title = value;
						} else if (name.StartsWith("url")) {
						url = value;
						} else if (name.ToLower().Equals("treatas")) {
						treatAs = value;
						} else if (name.ToLower().Equals("keywords")) {
						keywords = value;
						} else if (name.ToLower().StartsWith("prop")) {
						properties = value;
						} else throw new CRG("rsb:info", "Attribute " + name + " is not recognized by Info keyword.", node); 
						}
				try { string xml = "<rsb:info description=\"" + description + "\" keywords=\"" + keywords + "\" title=\"" + title + "\" treatas=\"" + treatAs + "\" url=\"" + url + "\" properties=\"" + properties + "\">"; Cid children = node.s();iterator = children.s();
	while (iterator.Vk()) { CjV child = (CjV)iterator.pz();
					 
					// Only children carrying a CHB block add markup; r is set to true on each
					// block before x(null) renders it.
					if (child.Q is CHB) { CHB block = (CHB)child.Q; block.r = true; xml += block.x(null); }
				}xml += "</rsb:info>";response = new CpN(CUN.j(node.W.chm));response.K(xml); } catch(CRt exc) { throw new CRG("rsb:info", exc.T(), node); }; }
		public void pl(Cpl context) { 
			context.e();context.Qo(node.cgl); 
			}
		public CpN I() { CpN result = response; return result; } } }
