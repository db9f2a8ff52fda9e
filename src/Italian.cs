/*
 * Fetches an Italian plot summary, title and poster for a film, and supplies the fixed Italian
 * labels for the list table and the film detail page. GetDescription tries filmtv.it,
 * filmscoop.it, comingsoon.it and mymovies.it in that order. Each try runs a search built from the
 * same encoded title, director and year, follows the first hit to its detail page and reads the
 * plot there. The first site whose detail page has a plot fills in the Synopsis passed by ref and
 * ends the search. The label properties only return constant strings.
 */
using System;
using System.Web;
using System.Text;
using System.Text.RegularExpressions;
using Core;
using HtmlAgilityPack;

namespace Italian
{
    /// <summary>
    /// Looks a film up on four Italian film sites, and supplies the Italian labels for the list
    /// table and the film detail page.
    /// </summary>
    public class Italian : IPlugin
    {
        /// <summary>
        /// Reads the keys "director" and "year" from scheda.Values, so both must exist with at
        /// least one element, where "NA" stands for unknown and becomes an empty search field.
        /// Nothing is written to scheda until a site's plot node is found. A match then replaces
        /// the description and Name, but it sets the poster only while scheda.Image.Address is
        /// still null.
        /// </summary>
        public bool GetDescription(ref Synopsis scheda)
        {
            HtmlDocument htmlDoc = null;
            HtmlNode node = null;
            var url = "";
            // The title is URL-encoded in the system default code page, and the Replace makes sure
            // any apostrophe goes out as %27.
            var name = HttpUtility.UrlEncode(scheda.OriginalName, Encoding.Default).Replace("'", "%27");
            var director = HttpUtility.UrlEncode(scheda.Values["director"][0] != "NA" ? scheda.Values["director"][0] : "", Encoding.Default).Replace("'", "%27");
            var year = scheda.Values["year"][0] != "NA" ? scheda.Values["year"][0] : "";
            // Only filmtv.it takes a year range, widened one year each side: a year of "1988"
            // gives anno_da=1987 and anno_a=1989. Any year other than "NA" must parse as an
            // integer, or int.Parse throws.
            var year_small = year != "" ? (int.Parse(year) - 1).ToString() : "";
            var year_big = year != "" ? (int.Parse(year) + 1).ToString() : "";

            url = "http://www.filmtv.it/cerca.php?titolo=" + name + "&regia=" + director + "&anno_da=" + year_small + "&anno_a=" + year_big;
            htmlDoc = Parser.LoadHtml(url + "?", Encoding.Default);

            // Only the first search result is used. If it is missing, or its page has no plot
            // paragraph, control falls through to the next site.
            node = htmlDoc.DocumentNode.SelectSingleNode("//div[@id='results']//div[@class='box']//div[@class='thumb']//a");
            if (node != null)
            {
                // The result link is relative to the site, so the host is put in front of it.
                url = "http://www.filmtv.it" + node.Attributes["href"].Value;
                htmlDoc = Parser.LoadHtml(url + "?", Encoding.Default);
                node = htmlDoc.DocumentNode.SelectSingleNode("//p[@class='trama']");
                if (node != null)
                {
                    scheda.Values["description"] = new string[]{ node.InnerText.Trim() };
                    // The poster is set only if none exists yet and the page has one, but the
                    // description and name are always overwritten by the matching site.
                    node = htmlDoc.DocumentNode.SelectSingleNode("//div[@id='filmScheda_sx']//a//img");
                    if (scheda.Image.Address == null && node != null)
                    {
                        scheda.Image.SetImage(node.Attributes["src"].Value);
                    }
                    scheda.Name = htmlDoc.DocumentNode.SelectSingleNode("//h1[@itemprop='name']").InnerText;
                    // The non-greedy pattern removes every parenthesised part before entities are
                    // decoded, so "Nuovo Cinema Paradiso (1988)" becomes "Nuovo Cinema Paradiso".
                    // Parentheses written as entities are only decoded after this step, so they
                    // stay in the name.
                    scheda.Name = HttpUtility.HtmlDecode(Regex.Replace(scheda.Name, @"\((.*?)\)", "").Trim());
                    return true;
                }
            }

            // Unlike the first site, this search sends the exact year and sorts results by title.
            url = "http://www.filmscoop.it/ricerca/risultati.asp?to=" + name + "&r=" + director + "&an=" + year + "&o=Titolo";
            htmlDoc = Parser.LoadHtml(url, Encoding.Default);

            node = htmlDoc.DocumentNode.SelectSingleNode("//div[@id='Recensioni']//table//tr//td//a[@class='nodecoration']");
            if (node != null)
            {
                url = "http://www.filmscoop.it" + node.Attributes["href"].Value;
                htmlDoc = Parser.LoadHtml(url + "?", Encoding.Default);
                // The plot is the paragraph that follows an h2 inside the SchedaFilm block.
                node = htmlDoc.DocumentNode.SelectSingleNode("//div[@id='SchedaFilm']//h2//following-sibling::p");
                if (node != null)
                {
                    scheda.Values["description"] = new string[] { node.InnerText.Trim() };
                    node = htmlDoc.DocumentNode.SelectSingleNode("//div[@id='SchedaFilm']//div[@class='loc']//img");
                    if (scheda.Image.Address == null && node != null)
                    {
                        // This site gives a relative image path, so the host is added to it.
                        scheda.Image.SetImage("http://www.filmscoop.it" + node.Attributes["src"].Value);
                    }
                    scheda.Name = htmlDoc.DocumentNode.SelectSingleNode("//h1[@class='TitoloFilmUpper']//a").InnerText;
                    scheda.Name = HttpUtility.HtmlDecode(Regex.Replace(scheda.Name, @"\((.*?)\)", "").Trim());
                    // The first letter is upper-cased: "la vita è bella" becomes "La vita è
                    // bella".
                    scheda.Name = Char.ToUpper(scheda.Name[0]) + scheda.Name.Substring(1);
                    return true;
                }
            }

            url = "http://www.comingsoon.it/Film/Database/?titoloFilm=" + name + "&anno=" + year + "&regiaFilm=" + director;
            htmlDoc = Parser.LoadHtml(url, Encoding.Default);

            node = htmlDoc.DocumentNode.SelectSingleNode("//div[@id='BoxFilm']//div[@class='Text']//a");
            if (node != null)
            {
                url = "http://www.comingsoon.it/" + node.Attributes["href"].Value;
                htmlDoc = Parser.LoadHtml(url + "?", Encoding.Default);
                // The plot is taken as the last child of the node right after the hidden "vociFilm
                // isHide" block. It depends on that block being present and on the sibling order
                // of the page.
                node = htmlDoc.DocumentNode.SelectSingleNode("//div[@id='schedaFilm']//div[@class='vociFilm isHide']").NextSibling.LastChild;
                if (node != null)
                {
                    scheda.Values["description"] = new string[]{ node.InnerText.Trim() };
                    node = htmlDoc.DocumentNode.SelectSingleNode("//div[@id='schedaFilm']//a//img");
                    if (scheda.Image.Address == null && node != null)
                    {
                        scheda.Image.SetImage(node.Attributes["src"].Value);
                    }
                    scheda.Name = htmlDoc.DocumentNode.SelectSingleNode("//h1[@class='titoloFilm fs26']").InnerText;
                    scheda.Name = HttpUtility.HtmlDecode(Regex.Replace(scheda.Name, @"\((.*?)\)", "").Trim());
                    return true;
                }
            }

            // The search is by original title. The submit pair repeats the search form's button so
            // that the query has the form's full shape.
            url = "http://www.mymovies.it/database/ricerca/avanzata/?titolo_orig=" + name + "&regista=" + director + "&anno_prod=" + year + "&submit=Inizia+ricerca+%BB";
            htmlDoc = Parser.LoadHtml(url, Encoding.Default);

            // The contains() test skips links that do not go to a review page
            // ("recensione.asp?id=").
            node = htmlDoc.DocumentNode.SelectSingleNode("//div[@class='linkblu']//a[contains(@href, 'recensione.asp?id=')]");
            if (node != null)
            {
                // Unlike the other sites, this link is used as it is, with no host added.
                url = node.Attributes["href"].Value;
                htmlDoc = Parser.LoadHtml(url, Encoding.Default);
                node = htmlDoc.DocumentNode.SelectSingleNode("//div[@id='recensione']//tr//td//p");
                if (node != null)
                {
                    scheda.Values["description"] = new string[]{ node.InnerText.Trim() };
                    node = htmlDoc.DocumentNode.SelectSingleNode("//div[@id='recensione']//tr//td//img");
                    if (scheda.Image.Address == null && node != null)
                    {
                        scheda.Image.SetImage(node.Attributes["src"].Value);
                    }
                    scheda.Name = htmlDoc.DocumentNode.SelectSingleNode("//div[@class='struttura']//h1").InnerText;
                    scheda.Name = HttpUtility.HtmlDecode(Regex.Replace(scheda.Name, @"\((.*?)\)", "").Trim());
                    return true;
                }
            }
            // No site gave a plot, so scheda is left exactly as it came in.
            return false;
        }

        /// <summary>
        /// The name under which this plugin is identified.
        /// </summary>
        public string PluginName
        {
            get { return "Italian"; }
        }

        /// <summary>
        /// The properties from here to sProcessing label the film list table: its column headers,
        /// paging buttons, search box and status messages.
        /// </summary>
        public string sName
        {
            get { return "Nome"; }
        }

        public string sGenre
        {
            get { return "Genere"; }
        }

        public string sYear
        {
            get { return "Anno"; }
        }

        public string sRating
        {
            get { return "Voto"; }
        }

        public string sInsertDate
        {
            get { return "Data Inserimento"; }
        }

        public string sSize
        {
            get { return "Dimensione"; }
        }

        /// <summary>
        /// _MENU_ is a placeholder kept as literal text for the table renderer to replace with the
        /// page-size selector.
        /// </summary>
        public string sLengthMenu
        {
            get { return "Visualizza _MENU_ risultati"; }
        }

        public string sSearch
        {
            get { return "Cerca"; }
        }

        public string sInfo
        {
            // _START_, _END_ and _TOTAL_ stay untranslated as tokens for the row range and the
            // total count.
            get { return "Risultati da _START_ a _END_ di _TOTAL_"; }
        }

        /// <summary>
        /// A fixed text for when there are no rows, so no tokens are needed.
        /// </summary>
        public string sInfoEmpty
        {
            get { return "Risultati da 0 a 0 di 0"; }
        }

        public string sInfoFiltered
        {
            // _MAX_ is the count before filtering, added after sInfo when a search narrows the
            // rows.
            get { return "filtrati da _MAX_ totali"; }
        }

        public string sFirst
        {
            get { return "Inizio"; }
        }

        public string sPrevious
        {
            get { return "Indietro"; }
        }

        public string sNext
        {
            get { return "Avanti"; }
        }

        public string sLast
        {
            get { return "Fine"; }
        }

        public string sEmptyTable
        {
            get { return "Database vuoto"; }
        }

        public string sZeroRecords
        {
            get { return "Nessun risultato risponde ai criteri di ricerca impostati"; }
        }

        public string sLoadingRecords
        {
            get { return "Caricando"; }
        }

        public string sProcessing
        {
            get { return "Attendere Prego"; }
        }

        /// <summary>
        /// The properties from here to the end label the film detail page. sSchedaGenre and
        /// sSchedaYear repeat the table's "Genere" and "Anno", but they are kept separate so each
        /// page can change on its own.
        /// </summary>
        public string sSchedaTitle
        {
            get { return "Scheda e Trama del Film"; }
        }

        public string sSchedaRating
        {
            get { return "Valutazione"; }
        }

        public string sSchedaDescription
        {
            get { return "Trama del Film"; }
        }

        public string sSchedaOriginalTitle
        {
            get { return "Titolo Originale"; }
        }

        public string sSchedaDatePublished
        {
            // The label for the cinema release date, as distinct from sSchedaYear.
            get { return "Uscita Cinema"; }
        }

        public string sSchedaGenre
        {
            get { return "Genere"; }
        }

        public string sSchedaDirector
        {
            get { return "Regia"; }
        }

        public string sSchedaCreator
        {
            get { return "Sceneggiatura"; }
        }

        public string sSchedaActors
        {
            get { return "Attori"; }
        }

        public string sSchedaCountry
        {
            get { return "Paese"; }
        }

        public string sSchedaYear
        {
            get { return "Anno"; }
        }

        public string sSchedaDuration
        {
            // The label for the running time on the detail page.
            get { return "Durata"; }
        }
    }
}
