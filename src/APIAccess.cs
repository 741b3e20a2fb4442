/*
 * Sends HTTP requests to the address in Uri and returns the raw reply text, and reads the meta
 * block of a JSON reply. Callers set Uri, then call GetResponse for a GET or PostAction for a
 * POST, and pass the text to GetMetaResponse.
 */
using System;
using System.IO;
using System.Net;
using FourSquare.Domain.Entities;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace FourSquare.Core
{
    public class APIAccess
    {

        public string Uri { get;set;}

        /// <summary>
        /// Static, so one value redirects every instance: both request methods swap the standard
        /// API base in Uri for this host.
        /// </summary>
        public static string Host { get; set; } = "https://api.foursquare.com";

        public string PostAction()
        {
            // The reply body is read fully and returned as text; parameters travel in the query
            // string of Uri.
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(this.Uri.Replace("https://api.foursquare.com", Host));
            webRequest.Method = "POST";
            webRequest.PreAuthenticate = true;
            webRequest.ContentType = "application/x-www-form-urlencoded";
            webRequest.UserAgent = "Mozilla/5.0 (iPhone; U; CPU like Mac OS X; en) AppleWebKit/420+ (KHTML, like Gecko) Version/3.0 Mobile/1C10 Safari/419.3";
            string body = "";
            
            
            using (MemoryStream ms = new MemoryStream())
            {
                using (StreamWriter sw = new StreamWriter(webRequest.GetRequestStream()))
                {
                    sw.Write(body);
                    sw.Close();
                }
            }
            using (StreamReader reader = new StreamReader(webRequest.GetResponse().GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        public string GetResponse()
        {
            WebRequest webRequest = WebRequest.Create(this.Uri.Replace("https://api.foursquare.com", Host));
            WebResponse webResponse = webRequest.GetResponse();
            string result = "";
            using (Stream dataStream = webResponse.GetResponseStream())
            {
                using (StreamReader reader = new StreamReader(dataStream))
                {
                    result = reader.ReadToEnd();
                }
            }
            return result;
        }

        /// <summary>
        /// Only the top-level meta property is deserialized; the rest of the reply is left for the
        /// caller.
        /// </summary>
        public Meta GetMetaResponse(string result)
        {
            JToken root = JToken.Parse(result);
            JToken meta = root.SelectToken("meta");
            Meta _meta=JsonConvert.DeserializeObject<Meta>(meta.ToString());
            return _meta;
        }
    }
}
