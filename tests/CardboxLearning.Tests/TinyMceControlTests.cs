/*
 * Feeds the StateMachine a run of navigations and records the page type and back permission it
 * reports after each.
 */
using System;
using TinyMceControlBase;
using Xunit;

namespace CardboxLearning.Tests
{
    public class TinyMceControlTests
    {
        [Fact]
        public void StateMachineTellsThePagesApartAndAllowsGoingBackFromUserPages()
        {
            var machine = new StateMachine { ContentDocument = "Answer.htm", EditorDocument = "tinymce.htm" };
            var pages = new[]
            {
                "file:///C:/Program/Answer.htm", "https://example.org/page", "https://example.org/next",
                "file:///C:/Program/answer.htm", "file:///C:/Program/tinymce.htm", "file:///C:/Program/other.htm",
            };
            var seen = "";
            foreach (var page in pages)
            {
                machine.OnNavigated(new Uri(page));
                seen += machine.PageType + (machine.CanGoBack ? "+ " : " ");
            }
            // Lower-case answer.htm still counts as Content, so names match case-insensitively;
            // every other page, local or web, is User, and only User pages allow going back.
            Assert.Equal("Content User+ User+ Content Editor User+ ", seen);
        }
    }
}
