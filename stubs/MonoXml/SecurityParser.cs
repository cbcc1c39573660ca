// Stand-in for Mono.Xml.SecurityParser (Mono's small XML reader): only the members the game calls.
// .NET's SecurityElement.FromString parses nothing (it returns null), so System.Xml reads the text
// and the tree is built from SecurityElements.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Text;
using System.Xml;

namespace Mono.Xml
{
    /// <summary>Reads an XML text into a System.Security.SecurityElement tree.</summary>
    public class SecurityParser
    {
        private SecurityElement root;

        /// <summary>Parses the text; malformed XML throws XmlException.</summary>
        public void LoadXml(string xml)
        {
            var settings = new XmlReaderSettings
            {
                IgnoreComments = true,
                IgnoreProcessingInstructions = true,
                IgnoreWhitespace = true,
                DtdProcessing = DtdProcessing.Ignore,
            };
            root = null;
            var open = new Stack<SecurityElement>();
            var text = new Stack<StringBuilder>();
            using (XmlReader r = XmlReader.Create(new StringReader(xml.TrimStart('\uFEFF')), settings))
            {
                while (r.Read())
                {
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            var e = new SecurityElement(r.Name);
                            for (bool more = r.MoveToFirstAttribute(); more; more = r.MoveToNextAttribute())
                                e.AddAttribute(r.Name, SecurityElement.Escape(r.Value));
                            r.MoveToElement();
                            if (open.Count > 0) open.Peek().AddChild(e);
                            else root = e;
                            if (!r.IsEmptyElement)
                            {
                                open.Push(e);
                                text.Push(new StringBuilder());
                            }
                            break;
                        case XmlNodeType.Text:
                        case XmlNodeType.CDATA:
                        case XmlNodeType.SignificantWhitespace:
                            if (text.Count > 0) text.Peek().Append(r.Value);
                            break;
                        case XmlNodeType.EndElement:
                            string t = text.Pop().ToString();
                            SecurityElement done = open.Pop();
                            if (t.Length > 0) done.Text = SecurityElement.Escape(t);
                            break;
                    }
                }
            }
        }

        public SecurityElement ToXml()
        {
            return root;
        }
    }
}
