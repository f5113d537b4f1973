/*
 * Turns vocabulary XML into card data. Each vocable element yields one card: the question is its
 * foreign-language side and the answer its native side, told apart by the lang attribute of its
 * side elements. Text is taken from each side's repr element, stripped of hyphens and trimmed, and
 * a few extra pieces are appended depending on the side. When a downloader is given, the foreign
 * side's pron url is fetched as sound. Results are produced lazily, so XML access and downloads
 * happen only as the caller enumerates.
 */
namespace DataExchange
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    public class LeoDictionaryHelper
    {
        public LeoDictionaryHelper(string nativeLanguageId, string foreignLanguageId, IDownloader downloader)
        {
            this.nativeLanguageId = nativeLanguageId;
            this.foreignLanguageId = foreignLanguageId;
            this.downloader = downloader;
        }
        /// <summary>
        /// The file is loaded when this is called, so load errors surface here, but cards are built
        /// only as the result is enumerated.
        /// </summary>
        public IEnumerable<CardDataEventArgs> GetCardData(string file)
        {
            XDocument document = XDocument.Load(file);
            return GetCardData(document);
        }
        public IEnumerable<CardDataEventArgs> GetCardData(XDocument xmlDocument)
        {
            // Only cycle elements under a cyclelisting element are read, in document order.
            var lessons =
                from category in xmlDocument.Root.Descendants("cyclelisting")
                from lesson in category.Descendants("cycle")
                select lesson;

            foreach (XElement lesson in lessons)
            {
                foreach (CardDataEventArgs args in GetCardData(lesson))
                    yield return args;
            }
        }
        public IEnumerable<CardDataEventArgs> GetCardData(XElement lesson)
        {
            foreach (XElement vocable in lesson.Descendants("vocable"))
            {
                XElement foreignSide = GetSide(vocable, foreignLanguageId);

                string question = GetVocable(foreignSide);
                string url = GetUrl(foreignSide);
                byte[] sound = null;
                try
                {
                    // Nothing is downloaded without a downloader, or when the side has no pron
                    // element, because GetUrl then returns an empty string.
                    if (downloader != null && !string.IsNullOrEmpty(url))
                        sound = downloader.DownloadData(url);

                }
                catch (Exception)
                {
                    // Sound unavailable, continue without
                }
                string answer = GetVocable(GetSide(vocable, nativeLanguageId));

                yield return new CardDataEventArgs(question, answer, sound);
            }
        }

        private XElement GetSide(XElement vocable, string lang)
        {
            // Returns the first side whose lang attribute equals the id, or null when none does.
            return (from s in vocable.Descendants("side")
                    where (string)s.Attribute("lang") == lang
                    select s).FirstOrDefault();
        }
        /// <summary>
        /// The first direct text node of repr is always used; when repr has none, the text of its
        /// italic child is used instead.
        /// </summary>
        private string GetVocable(XElement side)
        {
            XElement repr = side.Element("repr");
            List<XText> vocables = repr.Nodes().OfType<XText>().ToList();
            bool hasSubscript = repr.Descendants("sup").FirstOrDefault() != null;

            List<string> components = new List<string>();
            string vocable;
            if (vocables.Count >= 1)
            {
                vocable = vocables[0].Value;
            }
            else
            {
                vocable = repr.Element("i").Value;
            }
            vocable = vocable.Replace("-", "");
            vocable = vocable.Trim();
            components.Add(vocable);
            // On the native side, a second text node is added only when repr also contains a sup
            // element.
            if ((string)side.Attribute("lang") == nativeLanguageId && (vocables.Count > 1 && hasSubscript))
            {
                // German verb with auxiliary
                vocable = vocables[1].Value;
                vocable = vocable.Replace("-", "");
                vocable = vocable.Trim();
                if (!string.IsNullOrEmpty(vocable))
                {
                    components.Add(vocable);
                }
            }
            // On the foreign side, a second text node is always added, and the first italic
            // element is appended as a qualifier in parentheses unless it already starts with '['
            // or '('. For example, the text nodes "to look " and " up" with the italic text "sth."
            // give "to look up (sth.)".
            if ((string)side.Attribute("lang") == foreignLanguageId)
            {
                if (vocables.Count > 1)
                {
                    // English two-word phrase
                    vocable = vocables[1].Value;
                    vocable = vocable.Replace("-", "");
                    vocable = vocable.Trim();
                    if (!string.IsNullOrEmpty(vocable))
                    {
                        components.Add(vocable);
                    }
                }
                XElement qualifier = repr.Descendants("i").FirstOrDefault();
                vocable = null;
                if (qualifier != null)
                {
                    vocable = qualifier.Value.Trim();
                }
                if (!string.IsNullOrEmpty(vocable))
                {
                    if (vocable[0] != '[' && vocable[0] != '(')
                    {
                        vocable = "(" + vocable + ")";
                    }
                    components.Add(vocable);
                }
            }
            // Parts are joined with single spaces. Empty extra parts were skipped earlier, but the
            // first part is kept even when it is empty.
            return string.Join(" ", components);
        }
        private string GetUrl(XElement side)
        {
            // Any pron element below the side counts. A pron without a url attribute yields null,
            // which the caller treats like an empty string.
            XElement pron = side.Descendants("pron").FirstOrDefault();
            if (pron == null)
                return "";
            return (string)pron.Attribute("url");
        }

        private string nativeLanguageId;
        private string foreignLanguageId;
        private IDownloader downloader;
    }
}
