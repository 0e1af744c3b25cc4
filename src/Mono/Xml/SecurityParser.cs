using System;
using System.Security;
using System.Xml;
using System.Xml.Linq;

namespace Mono.Xml {
	/// <summary>
	/// Reads an XML text into a tree of SecurityElement, rooted at the document's element.
	/// </summary>
	class SecurityParser {
		SecurityElement root;

		/// <summary>
		/// XML that is not well formed throws SmallXmlParserException with its line and column.
		/// </summary>
		public void LoadXml (string xml)
		{
			XElement element;
			try {
				element = XDocument.Parse (xml, LoadOptions.SetLineInfo).Root;
			} catch (XmlException e) {
				throw new SmallXmlParserException (e.Message, e.LineNumber, e.LinePosition);
			}
			root = ToElement (element);
		}

		public SecurityElement ToXml ()
		{
			return root;
		}

		static SecurityElement ToElement (XElement element)
		{
			SecurityElement result = new SecurityElement (element.Name.LocalName);
			foreach (XAttribute attribute in element.Attributes ())
				result.AddAttribute (attribute.Name.LocalName, SecurityElement.Escape (attribute.Value));
			foreach (XElement child in element.Elements ())
				result.AddChild (ToElement (child));
			return result;
		}
	}
}
