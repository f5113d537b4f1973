/*
 * Decides whether a card's answer is an HTML document and lists the multimedia references in HTML
 * answers by parsing them with HtmlHelper; plain-text answers yield no references.
 */
using Common;
using Database;
using System.Collections.Generic;
using System.Linq;

namespace CardboxLearning
{
    public static class RecordCardExtensions
    {
        /// <summary>
        /// A null card or an empty answer gives false. Otherwise the answer must both start with
        /// "&lt;!DOCTYPE" and contain "&lt;/html&gt;", so "&lt;html&gt;&lt;body/&gt;&lt;/html&gt;"
        /// is false because the prefix is missing.
        /// </summary>
        public static bool IsHtmlContent(this RecordCard @this)
        {
            // RecordCard uses HTML-code?
            if (@this == null || string.IsNullOrEmpty(@this.Answer) || !@this.Answer.StartsWith(@"<!DOCTYPE") || !@this.Answer.Contains(@"</html>"))
            {
                return false;
            }

            return true;
        }

        public static IEnumerable<string> GetMultimediaReferences(this RecordCard @this)
        {
            if (!@this.IsHtmlContent())
            {
                return new List<string>();
            }

            var helper = new HtmlHelper();
            helper.Load(@this.Answer);

            return helper.MultimediaReferences.ToList();
        }
    }
}
