// Stands in for the host program's Core library: only the members that the plug-in and the example call.
using System.Collections.Generic;
using System.Text;
using HtmlAgilityPack;

namespace Core
{
    /// <summary>
    /// What the host loads and calls: the film lookup, the plug-in's name and its labels.
    /// </summary>
    public interface IPlugin
    {
        bool GetDescription(ref Synopsis scheda);
        string PluginName { get; }
        string sName { get; }
        string sGenre { get; }
        string sYear { get; }
        string sRating { get; }
        string sInsertDate { get; }
        string sSize { get; }
        string sLengthMenu { get; }
        string sSearch { get; }
        string sInfo { get; }
        string sInfoEmpty { get; }
        string sInfoFiltered { get; }
        string sFirst { get; }
        string sPrevious { get; }
        string sNext { get; }
        string sLast { get; }
        string sEmptyTable { get; }
        string sZeroRecords { get; }
        string sLoadingRecords { get; }
        string sProcessing { get; }
        string sSchedaTitle { get; }
        string sSchedaRating { get; }
        string sSchedaDescription { get; }
        string sSchedaOriginalTitle { get; }
        string sSchedaDatePublished { get; }
        string sSchedaGenre { get; }
        string sSchedaDirector { get; }
        string sSchedaCreator { get; }
        string sSchedaActors { get; }
        string sSchedaCountry { get; }
        string sSchedaYear { get; }
        string sSchedaDuration { get; }
    }

    /// <summary>
    /// The film record that the host hands to the plug-in.
    /// </summary>
    public class Synopsis
    {
        public string Name { get; set; }
        public string OriginalName { get; set; }
        public Dictionary<string, string[]> Values { get; } = new Dictionary<string, string[]>();
        public Image Image { get; } = new Image();
    }

    /// <summary>
    /// The film's poster; Address stays null until one is set.
    /// </summary>
    public class Image
    {
        public string Address { get; private set; }

        public void SetImage(string address)
        {
            Address = address;
        }
    }

    public static class Parser
    {
        public static HtmlDocument LoadHtml(string url, Encoding encoding)
        {
            return new HtmlWeb { OverrideEncoding = encoding }.Load(url);
        }
    }
}
