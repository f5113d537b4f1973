/*
 * Wraps an HTML snippet template parsed with HtmlAgilityPack, and reads or writes values inside it
 * through slash-separated paths. Setting Template loads the snippet. The indexers then resolve
 * paths against either a selected foreign node or the first top-level node of the loaded document.
 * Source, Backup, Type, Height and Width each route through the single-argument indexer using
 * their own path property. Edits accumulate in the parsed document until Reset reloads the
 * template and clears the foreign node, and ToString serializes the current state.
 */
using System;
using HtmlAgilityPack;
using System.IO;

namespace Common
{
    public class ElementInfo
    {
        string template;        
        string mimePattern;
        HtmlDocument htmlDocument;
        /// <summary>
        /// When this is non-null, it replaces the document root as the target of the
        /// single-argument indexer and of every property built on it.
        /// </summary>
        HtmlNode foreignNode;
        public ElementInfo()
        {
            htmlDocument = new HtmlDocument();            
            // The Type, Height and Width paths start empty, which makes their accessors do
            // nothing. SourcePath and BackupPath start null and must be set before Source or
            // Backup is used, because Split on a null path throws.
            TypePath = string.Empty;                        
            HeightPath = string.Empty;
            WidthPath = string.Empty;
        }        

        public string Template 
        { 
            private get { return template; }
            set
            {
                template = value;
                // Each assignment reparses the snippet, which discards edits made to the previous
                // document.
                htmlDocument.LoadHtml(value);
            }
        }

        public void Reset()
        {
            // Reset choice of foreign node
            DeselectNode(null);
            // Reload template
            htmlDocument.LoadHtml(Template);        
        }

        public string MimePattern
        {
            get { return mimePattern; }
            set 
            {
                if (value != mimePattern) 
                {
                    mimePattern = value; 
                }                
            }
        }
        /// <summary>
        /// Selected node is supplemented with a foreign node, if foreign node is selected until "DeselectNode"
        /// </summary>
        /// <param name="htmlNode"></param>
        /// <returns>Previous foreign node</returns>
        public HtmlNode SelectNode(HtmlNode htmlNode)
        {
            // Returning the previous node lets a caller restore it later by passing it to
            // DeselectNode.
            HtmlNode previousNode = foreignNode;
            foreignNode = htmlNode;
            return previousNode;
        }
        public void DeselectNode(HtmlNode htmlNode)
        {
            foreignNode = htmlNode;
        }
        public string GetContent(HtmlNode node, string xPath)
        {
            if (node == null) return string.Empty;
            var parts = xPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var part in parts)
            {
                switch (part[0])
                {
                    case '#': return node.InnerText;
                    case '@': return node.GetAttributeValue(part.Substring(1), "");                    
                    default:
                        node = node.Element(part);
                        break;
                }
                if (node == null) break;                    
            }
            return "";            
        }
        public void SetContent(HtmlNode node, string xPath, string value)
        {
            if (node == null) return;
            // Unlike GetContent, a '#' or '@' segment does not end the walk: later segments keep
            // applying to the same node. A missing element stops the walk silently.
            var parts = xPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var part in parts)
            {
                switch (part[0])
                {
                    case '#': SetTextNode(node, value); break;
                    case '@': node.SetAttributeValue(part.Substring(1), value); break;                    
                    default: 
                        node = node.Element(part);
                        break;
                }
                if (node == null) break;                    
            }                        
        }
        public string this[string xPath]
        {
            // The document node's first child serves as the root, so the template should begin
            // directly with its element.
            get { return GetContent(foreignNode ?? htmlDocument.DocumentNode.FirstChild, xPath); }
            set { SetContent(foreignNode ?? htmlDocument.DocumentNode.FirstChild, xPath, value); }
        }
        public string this[HtmlNode foreignNode, string xPath]
        {
            get { return GetContent(foreignNode, xPath); }
            set { SetContent(foreignNode, xPath, value); }
        }

        public string Name
        { 
            get { return htmlDocument.DocumentNode.FirstChild.Name; }
        }

        public string SourcePath { get; set; }
        public string Source
        {
            get { return this[SourcePath]; }
            set { this[SourcePath] = value; }
        }

        public string BackupPath { get; set; }
        public string Backup
        {
            get { return this[BackupPath]; }
            set { this[BackupPath] = value; }
        }
        
        public string TypePath { get; set; }
        public string Type
        {
            get { return this[TypePath]; }
            set { this[TypePath] = value; }
        }

        public string HeightPath { get; set; }
        public bool HasHeight { get { return !string.IsNullOrEmpty(HeightPath); } }
        public double Height
        {
            // The cast truncates toward zero, so 12.7 is written as "12". With an empty path, the
            // write does nothing.
            set { this[HeightPath] = ((int)value).ToString(); }
        }
        public string WidthPath { get; set; }
        public bool HasWidth { get { return !string.IsNullOrEmpty(WidthPath); } }
        public double Width
        {
            set { this[WidthPath] = ((int)value).ToString(); }
        }
        public bool HasDimension { get { return (HasWidth || HasHeight); } }
        public override string ToString()
        {
            StringWriter writer = new StringWriter();
            htmlDocument.Save(writer);
            return writer.ToString();
        }
        private void SetTextNode(HtmlNode node, string text)
        {
            // The first existing text child has its content replaced. Otherwise a new text node is
            // prepended, so the text comes before any child elements.
            var textNode = node.Element("#text") as HtmlTextNode;
            if(textNode != null)
            {
                textNode.InnerHtml = text;
                return;
            }
            textNode = htmlDocument.CreateTextNode(text);
            node.PrependChild(textNode);
        }
    }
}
