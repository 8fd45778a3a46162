/*
 * Checks Helper.IsValidYoutubeLink against link shapes it must accept and ones it must refuse.
 * Each test is a list of independent assertions, and the first link that fails stops that test.
 */
using Free_Youtube_Downloader.Classes;
using Xunit;

namespace Free_Youtube_Downloader.Tests
{
    public class HelperTests
    {
        [Fact]
        public void AcceptsWatchShortEmbedAndSchemelessLinks()
        {
            Assert.True(Helper.IsValidYoutubeLink("https://www.youtube.com/watch?v=abc123"));
            Assert.True(Helper.IsValidYoutubeLink("youtu.be/abc123"));
            // A protocol-relative link on the m subdomain, whose id holds a hyphen and an
            // underscore.
            Assert.True(Helper.IsValidYoutubeLink("//m.youtube.com/embed/abc-_1"));
            Assert.True(Helper.IsValidYoutubeLink("http://youtube.com/v/abc123?t=10"));
        }

        [Fact]
        public void RefusesEmptyOtherSitesOtherSchemesAndLinksWithoutAnId()
        {
            Assert.False(Helper.IsValidYoutubeLink(""));
            Assert.False(Helper.IsValidYoutubeLink("https://vimeo.com/123"));
            Assert.False(Helper.IsValidYoutubeLink("ftp://youtube.com/watch?v=abc123"));
            Assert.False(Helper.IsValidYoutubeLink("https://www.youtube.com/"));
            // A space inside the id is enough to refuse the link.
            Assert.False(Helper.IsValidYoutubeLink("https://www.youtube.com/watch?v=abc 123"));
        }
    }
}
