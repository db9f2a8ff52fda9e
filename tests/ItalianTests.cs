using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Core;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts the sites' stand-in on a free loopback port and makes it the proxy of every request.
    /// </summary>
    public class SitesFixture : IDisposable
    {
        /// <summary>
        /// Port 0 lets the operating system choose a free loopback port, so test runs do not clash
        /// over a fixed port.
        /// </summary>
        readonly WebApplication sites = Sites.Server.Build(new[] { "--urls", "http://127.0.0.1:0" });

        public SitesFixture()
        {
            // The constructor cannot await, so it blocks until the server is listening.
            sites.StartAsync().Wait();
            // This is read after the start so that Urls holds the port actually bound rather than
            // 0; HttpClient.DefaultProxy is static, so this affects the whole test process.
            HttpClient.DefaultProxy = new WebProxy(sites.Urls.First());
        }

        public void Dispose()
        {
            sites.StopAsync().Wait();
        }
    }

    /// <summary>
    /// xUnit creates one SitesFixture before this class's first test, shares it across all of them,
    /// and disposes it after the last.
    /// </summary>
    public class ItalianTests : IClassFixture<SitesFixture>
    {
        readonly IPlugin plugin = new Italian.Italian();

        /// <summary>
        /// Builds the record the same way the example host does: one-element arrays under
        /// "director" and "year".
        /// </summary>
        static Synopsis Film(string title, string director, string year)
        {
            var scheda = new Synopsis { OriginalName = title };
            scheda.Values["director"] = new[] { director };
            scheda.Values["year"] = new[] { year };
            return scheda;
        }

        [Fact]
        public void LabelsKeepTheTablePlaceholders()
        {
            Assert.Equal("Italian", plugin.PluginName);
            Assert.Equal("Visualizza _MENU_ risultati", plugin.sLengthMenu);
            Assert.Equal("Risultati da _START_ a _END_ di _TOTAL_", plugin.sInfo);
            Assert.Equal("filtrati da _MAX_ totali", plugin.sInfoFiltered);
        }

        /// <summary>
        /// In each row, the host in the expected poster address is the site the row expects to
        /// supply the film.
        /// </summary>
        [Theory]
        [InlineData("the matrix", "Wachowski", "2000", "Matrix", "Un pirata informatico", "http://www.filmtv.it/imgbank/matrix.jpg")]
        [InlineData("The Good, the Bad", "Leone", "1966", "Il buono, il brutto, il cattivo", "Tre pistoleri", "http://www.filmscoop.it/locandine/buono.jpg")]
        [InlineData("Inception", "Nolan", "2010", "Inception", "Un ladro", "http://www.comingsoon.it/imgdb/inception.jpg")]
        [InlineData("Sen to Chihiro", "Miyazaki", "2001", "La città incantata", "Una bambina", "http://www.mymovies.it/filmclub/chihiro.jpg")]
        public void FindsAFilmOnEachSite(string title, string director, string year, string name, string plot, string poster)
        {
            var scheda = Film(title, director, year);
            Assert.True(plugin.GetDescription(ref scheda));
            Assert.Equal(name, scheda.Name);
            // Only the plot's opening words are compared.
            Assert.StartsWith(plot, scheda.Values["description"][0]);
            Assert.Equal(poster, scheda.Image.Address);
        }

        [Theory]
        [InlineData("Nuovo Cinema Paradiso", "Tornatore", "1988", "Un regista")]
        [InlineData("La vita è bella", "Benigni", "1997", "Un padre")]
        [InlineData("Il sorpasso", "Risi", "1962", "Un fanfarone")]
        [InlineData("La dolce vita", "Fellini", "1960", "Un giornalista")]
        public void AFilmPageWithoutAPosterStillGivesThePlot(string title, string director, string year, string plot)
        {
            var scheda = Film(title, director, year);
            Assert.True(plugin.GetDescription(ref scheda));
            Assert.StartsWith(plot, scheda.Values["description"][0]);
            // No poster was found, so SetImage was never called and Address stays null.
            Assert.Null(scheda.Image.Address);
        }

        [Fact]
        public void AFilmPageWithoutAPlotPassesToTheNextSite()
        {
            var scheda = Film("Le fabuleux destin d'Amélie Poulain", "Jeunet", "2001");
            Assert.True(plugin.GetDescription(ref scheda));
            Assert.StartsWith("Una giovane cameriera", scheda.Values["description"][0]);
            Assert.Equal("http://www.filmscoop.it/locandine/amelie.jpg", scheda.Image.Address);
        }

        [Fact]
        public void APosterAlreadySetIsKept()
        {
            var scheda = Film("Inception", "Nolan", "2010");
            // This poster is set before the lookup, and the lookup must not replace it.
            scheda.Image.SetImage("http://example.org/poster.jpg");
            Assert.True(plugin.GetDescription(ref scheda));
            Assert.Equal("http://example.org/poster.jpg", scheda.Image.Address);
        }

        [Fact]
        public void NAForDirectorAndYearDoesNotFilter()
        {
            // "NA" is the value the example host passes when a director or year is missing.
            var scheda = Film("Inception", "NA", "NA");
            Assert.True(plugin.GetDescription(ref scheda));
            Assert.Equal("Inception", scheda.Name);
        }

        [Fact]
        public void AFilmNoSiteHasLeavesTheRecordUntouched()
        {
            // The year 1990 is meant to match no film, so the lookup must return false and leave
            // the name, values and poster as they were.
            var scheda = Film("The Matrix", "Wachowski", "1990");
            scheda.Name = "Matrix";
            Assert.False(plugin.GetDescription(ref scheda));
            Assert.Equal("Matrix", scheda.Name);
            Assert.False(scheda.Values.ContainsKey("description"));
            Assert.Null(scheda.Image.Address);
        }
    }
}
