/*
 * Fetches a URL over HTTP, reads the body as UTF-8 text and parses it as JSON to return the
 * children of its "data" token. GetData relies on GetString, which counts web failures in a
 * counter that every instance shares. A successful read resets that counter. The tenth failure in
 * a row raises LsJsonWebserviceException in place of the WebException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace MileDex
{
    public class LsJsonWebservice
    {
        /// <summary>
        /// Static, so failures against different URLs add up together.
        /// </summary>
        private static int i_ErrorCounter = 0; //Bei 10 Versuchen, Verbindung aufzubauen, wird eine LsJsonWebserviceException geworfen
        private string m_sWebserviceUrl;

        public LsJsonWebservice(string sUrl)
        {
            m_sWebserviceUrl = sUrl;
        }

        public string GetString()
        {
            if (String.IsNullOrEmpty(m_sWebserviceUrl))
            {
                // No request is made here, and GetData turns this empty result into null.
                return String.Empty;
            }
            var httpWebRequest = WebRequest.Create(m_sWebserviceUrl);

            try
            {
                
                var httpResponse = httpWebRequest.GetResponse();
                using (Stream stream = httpResponse.GetResponseStream())
                {
                    StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                    String responseString = reader.ReadToEnd();
                    i_ErrorCounter = 0;
                    return responseString;
                }
            }
            catch (WebException exception)
            {
                i_ErrorCounter++;
                // For example, after nine failures the tenth takes the counter to 10 and throws
                // the custom exception; earlier failures rethrow the original WebException below.
                if (i_ErrorCounter >= 10)
                {
                    throw new LsJsonWebserviceException();
                }
                var httpResponse = exception.Response;
                if (httpResponse != null)
                {
                    // The error response body is read to its end and dropped before rethrowing.
                    using (Stream stream = httpResponse.GetResponseStream())
                    {
                        StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                        reader.ReadToEnd();
                        
                    }
                }
                throw;
            }
        }

        public List<JToken> GetData() //data ist das gleichnamige root-Element  des Ls-Json-Formats
        {
            var json = GetString();
            if (!String.IsNullOrEmpty(json))
            {
                var root = JObject.Parse(json);
                var data = root.SelectToken("data");
                // ToList enumerates the token's children: the elements of an array, or the
                // properties of an object.
                return data.ToList();
            }
            else return null;
        }
    }
}
