/*
 * Wraps one HtmlAgilityPack document: Load parses markup, several methods edit the head and body
 * (removing scripts and stylesheets, adding script, stylesheet and MathJax config elements,
 * appending paragraphs), and ToString serializes the result. GetMultimediaNodes walks the
 * multimedia elements and makes each match the current one in the shared multimediaNode and
 * elementInfo fields. Type, Src and Reference read and write that current element, so they only
 * act on a node while such a walk is paused on it. The listing properties and FreeReference all
 * build on this walk and sort sources by prefix.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Common
{
    public class HtmlHelper
    {
        /// <summary>
        /// Cursor of a multimedia walk: the current node and its repository entry, set per node by
        /// GetMultimediaNodes and cleared by Reset.
        /// </summary>
        private HtmlNode multimediaNode = null;
        private ElementInfo elementInfo = null;       
        private HtmlDocument document;

        #region Constructors

        public HtmlHelper()
        {
            document = new HtmlDocument();
            document.OptionOutputAsXml = false;
        }

        #endregion

        #region Public function

        public void Load(string html)
        {
            // Replaces the parsed content; every other method works on whatever was last loaded.
            document.LoadHtml(html);
        }

        public void Reset()
        {
            elementInfo = null;
            multimediaNode = null;
            // Besides clearing the cursor, calls Reset on every repository entry.
            foreach (var info in ElementRepository.Instance)
                info.Reset();
        }

        public void StripScripts()
        {
            // ToList copies the matches first, so removing nodes does not change the tree while
            // Descendants is still being enumerated.
            var nodes = document.DocumentNode.Descendants("script").ToList();
            foreach (var node in nodes)
                node.Remove();
        }

        public void InsertMathjaxOptions(string options)
        {
            // Null or empty options add nothing; otherwise the text is placed verbatim inside the
            // MathJax.Hub.Config call.
            if (string.IsNullOrEmpty(options))
                return;

            HtmlNode node = document.CreateElement("script");
            node.SetAttributeValue("type", "text/x-mathjax-config");
            string data = string.Format("MathJax.Hub.Config({0});", options);

            node.InnerHtml = data;
            // First throws if the document has no head element; InsertCdn and InsertStylesheet
            // behave the same way.
            document.DocumentNode.Descendants("head").First().AppendChild(node);
        }

        public void InsertCdn(string cdn)
        {
            HtmlNode node = document.CreateElement("script");
            node.SetAttributeValue("type", "text/javascript");
            node.SetAttributeValue("src", cdn);
            document.DocumentNode.Descendants("head").First().AppendChild(node);
        }            

        public void StripStylesheet()
        {
            // Only link elements whose rel is exactly "stylesheet" are removed.
            var nodes = (from HtmlNode nd in document.
                DocumentNode.Descendants("link") where
                 nd.GetAttributeValue("rel", "") == "stylesheet" select nd).ToList();

            foreach (var node in nodes)
                node.Remove();
        }

        public void InsertStylesheet(string cssFile)
        {
            var node = document.CreateElement("link");
            node.SetAttributeValue("rel", "stylesheet");
            node.SetAttributeValue("href", cssFile);
            document.DocumentNode.Descendants("head").First().AppendChild(node);      
        }

        public void SetBodyAttribute(string attribute, string value)
        {
            // Unlike the head inserts, a missing body is ignored here.
            var node = document.DocumentNode.Descendants("body").FirstOrDefault();
            if (node != null) node.SetAttributeValue(attribute, value);
        }

        public IEnumerable<HtmlNode> GetMultimediaNodes(Func<HtmlNode, bool> predicate)
        {
            var list = ElementRepository.Instance.Names.ToList();
            var result = from node in document.DocumentNode.Descendants()
                         where list.Contains(node.Name) select node;

            var savedMultimediaNode = multimediaNode;
            var savedElementInfo = elementInfo;

            // The query is lazy, so nodes are matched as the caller pulls them. For each node the
            // entry selects it and the predicate runs. While the iterator is paused at yield, the
            // caller's Src, Type or Reference calls act on this node. DeselectNode then restores
            // whatever SelectNode returned.
            foreach (var node in result)
            {
                multimediaNode = node;
                elementInfo = ElementRepository.Instance.FromName(node.Name);

                var previousNode = elementInfo.SelectNode(node);
                if (predicate(node)) yield return node;
                elementInfo.DeselectNode(previousNode);
            }

            // The cursor saved before the loop is put back once the loop finishes, so an outer
            // walk keeps its current node.
            multimediaNode = savedMultimediaNode;
            elementInfo = savedElementInfo;
        }

        public IEnumerable<string> GetMultimediaNodes(Func<string, bool> predicate)
        {
            Func<HtmlNode, bool> anyNode = node => true;
            // Src is read inside the lazy Select while the walk is paused on the node, so it gives
            // that node's source.
            Func<HtmlNode, string> toSrc = node => Src;

            return GetMultimediaNodes(anyNode).Select(toSrc).Where(src => predicate(src));
        }

        public IEnumerable<string> LocalMultimediaFiles
        {
            get
            {
                Func<HtmlNode, bool> isLocalFile = node =>
                {
                    string src = Src;
                    // A source is local when neither src nor Reference starts with "#" and src has
                    // no "file:" or "tinymce" prefix.
                    return !src.StartsWith("#") && !Reference.StartsWith("#") && !src.StartsWith("file:") && !src.StartsWith("tinymce");
                };

                Func<HtmlNode, string> toSrc = node => Src;
                foreach(string src in GetMultimediaNodes(isLocalFile).Select(toSrc))
                {
                    // Each local source is checked on disk as it is yielded; a missing file throws
                    // FileNotFoundException carrying only its file name.
                    if (!File.Exists(src))
                        throw new FileNotFoundException("The Multimedia file was not found", Path.GetFileName(src));

                    yield return src;
                }
            }
        }

        public IEnumerable<string> MultimediaReferences
        {
            get
            {
                Func<string, bool> isReference = src => src.StartsWith("#");
                return GetMultimediaNodes(isReference);
            }
        }

        public IEnumerable<string> RelativeMultimediaFiles
        {
            get
            {
                Func<string, bool> isRelativeFile = src => src.StartsWith("file:") || src.StartsWith("tinymce");
                return GetMultimediaNodes(isRelativeFile);
            }
        }

        public IEnumerable<string> TempMultimediaFiles
        {
            get
            {
                Func<HtmlNode, bool> isTempFile = node =>
               {
                   string src = Src;
                   // A source is temporary when src is not a reference but Reference is, e.g. src
                   // "a.png" with Reference "#2".
                   return !src.StartsWith("#") && Reference.StartsWith("#");
               };

                Func<HtmlNode, string> toSrc = node => elementInfo.Source;
                return GetMultimediaNodes(isTempFile).Select(toSrc);
            }
        }
        
        public string FreeReference
        {
            get
            {
                var references = MultimediaReferences.ToList();
                // Tries "#1" through "#10" in order and returns the first unused one, e.g. with #1
                // and #2 taken it returns "#3"; if all ten are taken it returns "#1".
                for (int i = 1; i <= 10; i++)
                {
                    string reference = string.Format("#{0}", i);
                    if (!references.Contains(reference)) return reference;
                }
                return "#1";
            }
        }

        /// <summary>
        /// Type, Src and Reference forward to the current walk entry; while elementInfo is null, as
        /// after Reset, they throw NullReferenceException.
        /// </summary>
        public string Type
        {
            get { return elementInfo.Type; }
            set { elementInfo.Type = value; }
        }

        public string Src
        {
            get { return elementInfo.Source; }
            set { elementInfo.Source = value; }
        }

        public string Reference
        {
            get { return elementInfo.Backup; }
            set { elementInfo.Backup = value; }
        }

        public void AppendMultimedia(string multimedia)
        {
            var node = document.DocumentNode.Descendants("body").First();
            var para = document.CreateElement("p");
            node.AppendChild(para);
            // The markup string is parsed into the paragraph's children; First throws if there is
            // no body.
            para.InnerHtml = multimedia;
        }

        public override string ToString()
        {
            // Since the constructor turned OptionOutputAsXml off, Save writes the tree as HTML.
            StringWriter writer = new StringWriter();
            document.Save(writer);
            return writer.ToString();
        }

        #endregion        
    }
}
