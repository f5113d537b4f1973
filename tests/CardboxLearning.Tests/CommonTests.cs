/*
 * Tests for the shared helpers in Common. HtmlHelper parses an answer page, sorts its media
 * sources into numbered references, temp files, relative files and local files, and rewrites the
 * page. ElementRepository maps content types and element names to media kinds, and its ElementInfo
 * templates build single elements. Cache, EnumData, EnumMetaData and GenericProxy are tested on
 * their own. Every HtmlHelper test builds a fresh helper through Load. The element templates come
 * from ElementRepository.Instance, so a test must reset a template before using it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common;
using Microsoft.CSharp.RuntimeBinder;
using Xunit;

// ElementRepository is one shared catalogue whose entries HtmlHelper moves through; tests run one
// after the other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CardboxLearning.Tests
{
    public class CommonTests
    {
        /// <summary>
        /// The page holds one source of each kind: "#1" (image) and "#3" (audio) as numbered
        /// references, an absolute temp path whose alt is "#2", and a relative tinymce path. It
        /// also has a script, a stylesheet link and an icon link, so the strip test can tell the
        /// two kinds of link apart.
        /// </summary>
        private const string Page =
            "<!DOCTYPE html><html><head><title>Answer</title><script>alert(1)</script>" +
            "<link rel=\"stylesheet\" href=\"old.css\"><link rel=\"icon\" href=\"i.ico\"></head><body>" +
            "<p><img src=\"#1\" alt=\"#1\"></p><p><audio controls><source src=\"#3\" type=\"audio/mpeg\"></source>#3</audio></p>" +
            "<p><img src=\"C:/temp/x.png\" alt=\"#2\"></p><p><img src=\"tinymce/pic.png\" alt=\"\"></p></body></html>";

        /// <summary>
        /// Reset is called before Load, so each test starts from the helper's reset state and not
        /// from whatever the previous page left.
        /// </summary>
        private static HtmlHelper Load(string html)
        {
            var helper = new HtmlHelper();
            helper.Reset();
            helper.Load(html);
            return helper;
        }

        [Fact]
        public void HtmlHelperSortsMediaByTheirSources()
        {
            var helper = Load(Page);
            // Only src values count as references: "#2" appears just as an alt, so the lowest
            // unused number, "#2", is still free.
            Assert.Equal(new[] { "#1", "#3" }, helper.MultimediaReferences.ToList());
            Assert.Equal("#2", helper.FreeReference);
            Assert.Equal(new[] { "C:/temp/x.png" }, helper.TempMultimediaFiles.ToList());
            Assert.Equal(new[] { "tinymce/pic.png" }, helper.RelativeMultimediaFiles.ToList());
        }

        [Fact]
        public void HtmlHelperListsLocalFilesAndRefusesMissingOnes()
        {
            using (var folder = new TempFolder())
            {
                // The path is given forward slashes so that the src written into the page and the
                // entry LocalMultimediaFiles returns are the same string.
                var picture = folder.File("a.png").Replace('\\', '/');
                File.WriteAllBytes(picture, new byte[] { 1 });
                Assert.Equal(new[] { picture }, Load("<html><body><img src=\"" + picture + "\"></body></html>").LocalMultimediaFiles.ToList());

                var missing = Load("<html><body><img src=\"" + folder.File("b.png") + "\"></body></html>");
                // A src naming a file that does not exist makes the listing throw instead of
                // skipping the entry; ToList sits inside the lambda so the whole enumeration runs
                // under Assert.Throws.
                Assert.Throws<FileNotFoundException>(() => missing.LocalMultimediaFiles.ToList());
            }
        }

        [Fact]
        public void HtmlHelperRewritesSourcesWhileEnumerating()
        {
            var helper = Load(Page);
            // Src and Type set inside the loop apply to the element the enumeration is on: "#1"
            // becomes "blob1.bin" and the audio source "#3" becomes "blob3.bin" with type
            // "application/x".
            foreach (var reference in helper.MultimediaReferences)
            {
                helper.Src = "blob" + reference.Substring(1) + ".bin";
                helper.Type = "application/x";
            }
            var html = helper.ToString();
            Assert.Contains("<img src=\"blob1.bin\" alt=\"#1\">", html);
            Assert.Contains("<source src=\"blob3.bin\" type=\"application/x\">", html);
            // With "#1", "#2" and "#3" all used as sources again, the lowest free number becomes
            // "#4".
            Assert.Equal("#4", Load(html.Replace("blob1.bin", "#1").Replace("tinymce/pic.png", "#2").Replace("blob3.bin", "#3")).FreeReference);
        }

        [Fact]
        public void HtmlHelperReplacesScriptsAndStylesheets()
        {
            var helper = Load(Page);
            // StripStylesheet removes only the stylesheet link; the icon link "i.ico" survives.
            // Each insert then lands before "</head>" in call order, the options are wrapped in
            // MathJax.Hub.Config(...), and the empty options call adds nothing after the
            // stylesheet.
            helper.StripScripts();
            helper.StripStylesheet();
            helper.InsertCdn("MathJax/MathJax.js");
            helper.InsertMathjaxOptions("{a:1}");
            helper.InsertStylesheet("typo.css");
            helper.InsertMathjaxOptions("");
            var html = helper.ToString();

            Assert.DoesNotContain("alert", html);
            Assert.DoesNotContain("old.css", html);
            Assert.Contains("i.ico", html);
            Assert.Contains("<script type=\"text/javascript\" src=\"MathJax/MathJax.js\"></script><script type=\"text/x-mathjax-config\">MathJax.Hub.Config({a:1});</script><link rel=\"stylesheet\" href=\"typo.css\"></head>", html);
        }

        [Fact]
        public void HtmlHelperAppendsDroppedMediaToTheBody()
        {
            var helper = Load("<html><body><p>text</p></body></html>");
            // The dropped fragment is wrapped in its own paragraph and placed at the end of the
            // body, after the existing content.
            helper.AppendMultimedia("<img src=\"c.png\">");
            Assert.Equal("<html><body><p>text</p><p><img src=\"c.png\"></p></body></html>", helper.ToString());
        }

        [Fact]
        public void ElementRepositoryMatchesContentTypesToMediaKinds()
        {
            var repository = ElementRepository.Instance;
            // Content types map by kind: image/png to Image, application/pdf to Document,
            // video/mp4 to Video; an unknown type yields -1 rather than throwing.
            Assert.Equal(MultimediaType.Image, repository.ConvertFrom("image/png"));
            Assert.Equal(MultimediaType.Document, repository.ConvertFrom("application/pdf"));
            Assert.Equal(MultimediaType.Video, repository.ConvertFrom("video/mp4"));
            Assert.Equal((MultimediaType)(-1), repository.ConvertFrom("text/plain"));
            // FromName returns the same template instance as the indexer, while a name with no
            // template (span) throws InvalidOperationException.
            Assert.Same(repository[MultimediaType.Audio], repository.FromName("audio"));
            Assert.Throws<InvalidOperationException>(() => repository.FromName("span"));

            using (var folder = new TempFolder())
            {
                File.WriteAllBytes(folder.File("a.png"), new byte[] { 1 });
                Assert.True(repository.IsOneOf(folder.File("a.png"), MultimediaType.Image));
                Assert.False(repository.IsOneOf(folder.File("a.png"), MultimediaType.Video));
                // IsOneOf needs an existing file of the given kind; a missing file gives false,
                // not an exception.
                Assert.False(repository.IsOneOf(folder.File("missing.png"), MultimediaType.Image));
            }
        }

        [Fact]
        public void ElementInfoBuildsAnElementFromItsTemplate()
        {
            var video = ElementRepository.Instance[MultimediaType.Video];
            // The template is the shared repository instance, so it is reset before its properties
            // are set.
            video.Reset();
            video.Source = "v.mp4";
            video.Type = "video/mp4";
            video.Width = 120.7;
            // Width is truncated, not rounded: 120.7 is written as "120".
            Assert.Equal("<video controls=\"\" width=\"120\"><source src=\"v.mp4\" type=\"video/mp4\"></video>", video.ToString());
            video.Reset();
            Assert.Equal("", video.Source);
        }

        [Fact]
        public void CacheAsksTheProviderOnlyOnAMiss()
        {
            var cache = new Cache<string, string>();
            int calls = 0;
            // The provider counts its calls, so the test can show that a hit skips it.
            Func<string, string> provider = key => { calls++; return key + "!"; };

            Assert.Equal("a!", cache.Get("a", provider));
            Assert.Equal("a!", cache.Get("a", provider));
            Assert.Equal(1, calls);

            cache.Invalidate("a");
            // Invalidating a null key is accepted without an exception.
            cache.Invalidate(null);
            cache.Get("a", provider);
            Assert.Equal(2, calls);

            cache.InvalidateAll();
            // The indexer only reads the cache: after InvalidateAll it throws KeyNotFoundException
            // instead of calling a provider.
            Assert.Throws<KeyNotFoundException>(() => cache["a"]);
        }

        /// <summary>
        /// Builds one EnumData per enum value, all sharing one EnumMetaData. List is assigned after
        /// the items exist, so each item can reach its siblings through the metadata.
        /// </summary>
        private static List<EnumData> Items(Type type, int value)
        {
            var metaData = new EnumMetaData(type) { DefinedValue = value };
            var items = Enum.GetValues(type).Cast<int>().Select(v => new EnumData(v, metaData)).ToList();
            metaData.List = items;
            return items;
        }

        [Fact]
        public void EnumDataChecksAndClearsFlags()
        {
            // Toolbars holds a 0 value and a -1 value, which act as "none" and "all". With
            // Undo|Lists set, neither of them counts as checked.
            var items = Items(typeof(Toolbars), (int)(Toolbars.Undo | Toolbars.Lists));
            var none = items.Single(i => i.CurrentValue == 0);
            var undo = items.Single(i => i.CurrentValue == (int)Toolbars.Undo);
            var fonts = items.Single(i => i.CurrentValue == (int)Toolbars.Fonts);
            var all = items.Single(i => i.CurrentValue == -1);

            Assert.True(undo.IsFlags);
            Assert.True(undo.IsChecked);
            Assert.False(fonts.IsChecked);
            Assert.False(none.IsChecked);
            Assert.False(all.IsChecked);

            // Checking sets a bit and unchecking clears one: Undo|Lists plus Fonts minus Undo
            // gives Fonts|Lists.
            fonts.IsChecked = true;
            undo.IsChecked = false;
            Assert.Equal((int)(Toolbars.Fonts | Toolbars.Lists), undo.EnumMetaData.DefinedValue);

            // Checking the 0 item clears every flag, and unchecking it sets the value to -1, so
            // "all" and every single flag then read as checked.
            none.IsChecked = true;
            Assert.Equal(0, undo.EnumMetaData.DefinedValue);
            Assert.True(none.IsChecked);

            none.IsChecked = false;
            Assert.True(all.IsChecked);
            Assert.True(fonts.IsChecked);
        }

        public class Card
        {
            public string Question { get; set; }
        }

        [Fact]
        public void GenericProxyForwardsKnownMembersAndRefusesUnknownOnes()
        {
            // The proxy wraps the Card type dynamically. Question is a real property, so it
            // round-trips, while Answer does not exist on Card, so the binder throws.
            dynamic proxy = new GenericProxy(typeof(Card));
            proxy.Question = "Q";
            Assert.Equal("Q", proxy.Question);
            Assert.Throws<RuntimeBinderException>(() => proxy.Answer = "A");
        }

        [Fact]
        public void EnumDataOfAPlainEnumKeepsOneValue()
        {
            var items = Items(typeof(UIMode), (int)UIMode.Learning);
            var testing = items.Single(i => i.CurrentValue == (int)UIMode.Testing);

            // For a plain enum, unchecking has no effect on the value. Checking replaces the
            // value, so Learning then reads as unchecked.
            testing.IsChecked = false;
            Assert.Equal((int)UIMode.Learning, testing.EnumMetaData.DefinedValue);

            testing.IsChecked = true;
            Assert.True(testing.IsChecked);
            Assert.False(items.Single(i => i.CurrentValue == (int)UIMode.Learning).IsChecked);
            Assert.Equal("Testing", testing.Name);
        }
    }
}
