/*
 * Holds one lazily created, process-wide table that maps each MultimediaType to an ElementInfo,
 * which carries an HTML template, a MIME regex and path strings. The private constructor fills in
 * four entries (Document, Image, Audio and Video), and RegisterElementInfo can add or replace
 * entries later. Callers look entries up by type, by name or by MIME type, or enumerate them. The
 * MIME lookups build a Regex from each entry's MimePattern on every call, so the type that matches
 * depends on those patterns.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;

namespace Common
{
    public class ElementRepository : IEnumerable<ElementInfo>
    {
        /// <summary>
        /// Stays null until Instance is first read; that read creates it.
        /// </summary>
        private static ElementRepository instance;

        public static ElementRepository Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ElementRepository();
                }
                return instance;
            }
        }

        /// <summary>
        /// Keyed by type, so each type has at most one ElementInfo; every query reads from this
        /// dictionary.
        /// </summary>
        private IDictionary<MultimediaType, ElementInfo> elementInfos;


        /// <summary>
        /// Uses the indexer setter, so a type that is already registered has its entry replaced
        /// instead of throwing.
        /// </summary>
        public void RegisterElementInfo(MultimediaType multimediaType, ElementInfo elementInfo)
        {
            elementInfos[multimediaType] = elementInfo;
        }

        public IEnumerator<ElementInfo> GetEnumerator()
        {
            foreach (var elementInfo in ElementInfos)
            {
                yield return elementInfo;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            foreach (var elementInfo in ElementInfos)
            {
                yield return elementInfo;
            }
        }

        /// <summary>
        /// Returns null for a type that has no entry instead of throwing KeyNotFoundException.
        /// </summary>
        public ElementInfo this[MultimediaType multimediaType]
        {
            get
            {
                if (elementInfos.ContainsKey(multimediaType))
                {
                    return elementInfos[multimediaType];
                }
                else return null;
            }
        }

        public IEnumerable<ElementInfo> ElementInfos
        {
            get
            {
                return elementInfos.Values;
            }
        }

        public IEnumerable<string> Names
        {
            get
            {
                return ElementInfos.Select(ei => ei.Name);
            }
        }

        /// <summary>
        /// Throws both when no entry has the name and when several do, because any count other than
        /// one fails the check.
        /// </summary>
        public ElementInfo FromName(string name)
        {
            var matches = ElementInfos.Where(ei => ei.Name == name);
            // Count() runs the Where filter once, and FirstOrDefault below runs it again.
            if (matches.Count() != 1)
            {
                throw new InvalidOperationException("Name of Element not unique.");
            }
            return matches.FirstOrDefault();
        }

        /// <summary>
        /// True only if the file exists and the MimePattern of the entry for the given type matches
        /// the content type that MimeTypes reports for the file; entries for other types are
        /// skipped.
        /// </summary>
        public bool IsOneOf(string file, MultimediaType multimediaType)
        {
            if (! System.IO.File.Exists(file))
            {
                return false;
            }
            var mediatype = MimeTypes.GetContentType(file);
            foreach (var item in elementInfos)
            {
                Regex regex = new Regex(item.Value.MimePattern);
                if (multimediaType == item.Key && regex.IsMatch(mediatype))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The first entry in dictionary enumeration order whose pattern matches wins; for example,
        /// "video/mp4" matches only "^video.*$" among the built-in patterns.
        /// </summary>
        public MultimediaType? ConvertFrom(string mimeType)
        {
            foreach (var item in elementInfos)
            {
                Regex regex = new Regex(item.Value.MimePattern);
                if (regex.IsMatch(mimeType))
                {
                    return item.Key;
                }
            }
            // When no pattern matches, the result is the enum cast of -1, not null.
            return (MultimediaType)(-1);
        }

        /// <summary>
        /// Audio sets no HeightPath or WidthPath, and Document sets no WidthPath or TypePath.
        /// </summary>
        private ElementRepository()
        {
            elementInfos = new Dictionary<MultimediaType, ElementInfo>()
            { 
                { 
                    MultimediaType.Document, 
                    new ElementInfo()
                    {
                        Template="<iframe width=\"100%\" height=\"100%\" ></iframe>",
                        MimePattern="^(.*pdf)$",
                        SourcePath = "/@src",
                        BackupPath = "/#text",
                        HeightPath="/@height"
                    } 
                },
                { 
                    MultimediaType.Image, 
                    new ElementInfo()
                    {
                        Template = "<img />",
                        MimePattern="^image.*$",
                        SourcePath = "/@src",
                        BackupPath = "/@alt",
                        HeightPath="/@height",
                        WidthPath="/@width",

                    } 
                },
                { 
                    MultimediaType.Audio, 
                    new ElementInfo()
                    {
                        Template = "<audio controls><source></source></audio>",
                        MimePattern="^audio.*$",
                        SourcePath = "/source/@src",
                        BackupPath = "/#text",
                        TypePath = "/source/@type",

                    } 
                },
                { 
                    MultimediaType.Video, 
                    new ElementInfo()
                    {
                        Template = "<video controls><source></source></video>",
                        MimePattern= "^video.*$",
                        SourcePath = "/source/@src",
                        BackupPath = "/#text",
                        TypePath = "/source/@type",
                        HeightPath="/@height",
                        WidthPath="/@width"
                    } 
                }
            };
        } 
    }
}
