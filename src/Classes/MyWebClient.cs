/*
 * Supplies a web client with a request timeout, plus classes whose property names match the keys
 * of playlist-style JSON: a root object holding a list of entries.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;
namespace Free_Youtube_Downloader.Classes
{
    public class MyWebClient:WebClient
    {
        protected override WebRequest GetWebRequest(Uri uri)
        {
            WebRequest w = base.GetWebRequest(uri);
            // 5000 ms: any request built through this client gives up after 5 seconds.
            w.Timeout = 5000; //Set timeout
            return w;
        }
    }

    public class Entry
    {
        public string title { get; set; }
        public string id { get; set; }
        public string ie_key { get; set; }
        public string _type { get; set; }
        public string url { get; set; }
    }

    public class RootObject
    {
        public string extractor_key { get; set; }
        public string extractor { get; set; }
        public string webpage_url_basename { get; set; }
        public string title { get; set; }
        public List<Entry> entries { get; set; }
        public string webpage_url { get; set; }
        public string _type { get; set; }
        public string id { get; set; }
    }
}
