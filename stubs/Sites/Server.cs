// Stands in for the four Italian film sites that the plug-in searches (www.filmtv.it, www.filmscoop.it,
// www.comingsoon.it, www.mymovies.it): a web server that the plug-in reaches as its HTTP proxy, which
// answers as the site named in each request's Host, from the films of catalogue.tsv.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Sites
{
    public static class Server
    {
        // For each site: the search parameters for title, director, first and last year; a search hit;
        // a film page; its plot. {0} is the film's line in the catalogue, {1} to {6} its columns after
        // the site, with the plot in its element and the poster in an img, or empty where there is none.
        static readonly Dictionary<string, string[]> Shapes = new Dictionary<string, string[]>
        {
            ["www.filmtv.it"] = new[] { "titolo", "regia", "anno_da", "anno_a",
                "<div id='results'><div class='box'><div class='thumb'><a href='/film/{0}/'>{2}</a></div></div></div>",
                "<h1 itemprop='name'>{2} ({4})</h1>{5}<div id='filmScheda_sx'><a>{6}</a></div>",
                "<p class='trama'>{0}</p>" },
            ["www.filmscoop.it"] = new[] { "to", "r", "an", "an",
                "<div id='Recensioni'><table><tr><td><a class='nodecoration' href='/film/{0}/'>{2}</a></td></tr></table></div>",
                "<h1 class='TitoloFilmUpper'><a>{2}</a></h1><div id='SchedaFilm'><h2>Trama</h2>{5}<div class='loc'>{6}</div></div>",
                "<p>{0}</p>" },
            ["www.comingsoon.it"] = new[] { "titoloFilm", "regiaFilm", "anno", "anno",
                "<div id='BoxFilm'><div class='Text'><a href='film/{0}/'>{2}</a></div></div>",
                "<h1 class='titoloFilm fs26'>{2}</h1><div id='schedaFilm'><a>{6}</a><div class='vociFilm isHide'></div><div>{5}</div></div>",
                "<p>{0}</p>" },
            ["www.mymovies.it"] = new[] { "titolo_orig", "regista", "anno_prod", "anno_prod",
                "<div class='linkblu'><a href='http://www.mymovies.it/film/recensione.asp?id={0}'>{2}</a></div>",
                "<div class='struttura'><h1>{2}</h1></div><div id='recensione'><table><tr><td>{6}{5}</td></tr></table></div>",
                "<p>{0}</p>" },
        };

        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        public static WebApplication Build(string[] args)
        {
            var films = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "catalogue.tsv")).Select(line => line.Split('\t')).ToList();
            var app = WebApplication.Create(args);
            app.Run(context =>
            {
                context.Response.ContentType = "text/html; charset=utf-8";
                var site = context.Request.Host.Host;
                if (!Shapes.TryGetValue(site, out var shape))
                {
                    context.Response.StatusCode = 404;
                    return context.Response.WriteAsync("No such site");
                }
                var page = Regex.Match(context.Request.Path + context.Request.QueryString, @"^/film/(recensione\.asp\?id=)?(\d+)");
                if (page.Success)
                {
                    var line = int.Parse(page.Groups[2].Value);
                    if (line >= films.Count || films[line][0] != site)
                    {
                        context.Response.StatusCode = 404;
                        return context.Response.WriteAsync("No such film");
                    }
                    return context.Response.WriteAsync(Html(shape[5], shape, films, line));
                }
                var query = context.Request.Query;
                var from = Year(query[shape[2]]);
                var to = Year(query[shape[3]]);
                var hits = Enumerable.Range(0, films.Count).Where(i => films[i][0] == site
                    && films[i][1].Contains(query[shape[0]].ToString(), StringComparison.OrdinalIgnoreCase)
                    && films[i][3].Contains(query[shape[1]].ToString(), StringComparison.OrdinalIgnoreCase)
                    && (from == null || int.Parse(films[i][4]) >= from)
                    && (to == null || int.Parse(films[i][4]) <= to));
                return context.Response.WriteAsync(string.Concat(hits.Select(i => Html(shape[4], shape, films, i))));
            });
            return app;
        }

        static string Html(string template, string[] shape, List<string[]> films, int line)
        {
            var film = films[line].Select(value => value.Replace("&", "&amp;").Replace("<", "&lt;")).ToArray();
            var plot = film[5] != "" ? string.Format(shape[6], film[5]) : "";
            var poster = film[6] != "" ? "<img src='" + film[6] + "'>" : "";
            return string.Format(template, line, film[1], film[2], film[3], film[4], plot, poster);
        }

        // A year bound is read by its leading digits, so "2000?" is 2000; none leaves it open.
        static int? Year(string value)
        {
            var digits = Regex.Match(value ?? "", @"^\d+").Value;
            return digits != "" ? int.Parse(digits) : null;
        }
    }
}
