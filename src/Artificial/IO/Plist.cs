/*
 * Reads an XML property list into a string-keyed dictionary, with Load requiring a root plist
 * element holding a dict. Parse pairs key and value elements, and ParseValue maps each value to a
 * .NET object, recursing through Parse for nested dicts and ParseArray for arrays.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace Artificial.IO {
	public class PList : Dictionary <string, object> {

		public PList () { }
		
		public PList (string file) {
			Load(file);
		}

		/// <summary>
		/// Clears first so entries from an earlier load never remain; DTDs are ignored and no
		/// resolver is set, so no external resource is fetched.
		/// </summary>
		public void Load (string file) {
			this.Clear();
			
			var settings = new XmlReaderSettings();
			settings.DtdProcessing = DtdProcessing.Ignore;
			settings.XmlResolver = null;
			XDocument doc;
			using (var reader = XmlReader.Create(file, settings)) {
				doc = XDocument.Load(reader);
			}
			var el = doc.Element("plist");
			var dict = el.Element("dict");
			
			var els = dict.Elements();
			
			Parse (this, els);
		}
		
		/// <summary>
		/// Elements are read in pairs, the first's text as key and the next as value; a repeated
		/// key keeps the later value and an unpaired last element is dropped.
		/// </summary>
		void Parse (PList dict, IEnumerable <XElement> elements) {
			
			XElement key = null;
			XElement val = null;
			
			foreach (var el in elements) {
				if (key == null) key = el;
				else {
					val = el;
					dict[key.Value] = ParseValue(val);
					key = null;
					val = null;
				}
			}
		}
		
		List <object> ParseArray (IEnumerable <XElement> elements) {
			List <object> list = new List<object>();
			
			foreach (var val in elements) {
				object o = ParseValue(val);
				list.Add(o);
			}
			
			return list;
		}
		
		object ParseValue (XElement val) {
			
			switch (val.Name.ToString()) {
				
				case "string":
					return val.Value;
					
				// Invariant culture keeps parsing locale-independent, so "1.5" as a real gives
				// 1.5f everywhere; an integer outside Int32 range throws.
				case "integer":
					return int.Parse(val.Value, CultureInfo.InvariantCulture);
					
				case "real":
					return float.Parse(val.Value, CultureInfo.InvariantCulture);
					
				case "true":
					return true;
					
				case "false":
					return false;
					
				case "dict":
					PList subDict = new PList();
					Parse (subDict, val.Elements());
					return subDict;
					
				case "array":
					List <object> list = ParseArray (val.Elements());
					return list;
					
				default:
					throw new ArgumentException ("Unsupported");
			}
		}
	}
}
