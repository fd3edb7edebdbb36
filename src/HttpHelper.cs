/*
 * Sends blocking HTTP POST and GET requests and converts between dictionaries and URL-encoded form
 * strings. Both requests use an HttpWebRequest with a 10-second timeout and read the whole reply
 * as UTF-8 through ReadResponse. Any exception, including a timeout or an error status that
 * GetResponse throws for, becomes an empty string, so callers cannot tell a failure from an empty
 * reply.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

namespace RennoDor
{
    /// <summary>
    /// Http 请求（表单提交），任何失败都返回空字符串
    /// </summary>
    public class HttpHelper
    {
        public static string HttpPost(string url, string data)
        {
            // Same as the three-argument overload, with no extra headers.
            return HttpPost(url, data, null);
        }

        public static string HttpPost(string url, string data, Dictionary<string, string> headers)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.Timeout = 10000;
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> header in headers)
                    {
                        // The indexer adds or replaces a header. Headers that HttpWebRequest keeps
                        // as properties, such as Host or Content-Length, throw here and end in the
                        // empty-string result.
                        request.Headers[header.Key] = header.Value;
                    }
                }
                byte[] body = Encoding.UTF8.GetBytes(data);
                // ContentLength is the UTF-8 byte count, not the character count: "a=中" is 3
                // characters but 5 bytes.
                request.ContentLength = body.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
                return ReadResponse(request);
            }
            catch
            {
                return "";
            }
        }

        //data 作为查询字符串
        public static string HttpGet(string url, string data)
        {
            try
            {
                // An empty data string leaves the URL unchanged. Otherwise data is joined with &
                // when the URL already has a query, so "/p?x=1" with "y=2" becomes "/p?x=1&y=2",
                // and with ? otherwise.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(data == "" ? url : url + (url.Contains("?") ? "&" : "?") + data);
                request.Method = "GET";
                request.Timeout = 10000;
                return ReadResponse(request);
            }
            catch
            {
                return "";
            }
        }

        private static string ReadResponse(HttpWebRequest request)
        {
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        // {k: v, k2: v2} => "k=v&k2=v2"
        public static string ParseToString(Dictionary<string, string> param)
        {
            // Keys and values are encoded separately, so {"a b": "1&2"} becomes "a+b=1%262", and
            // an empty dictionary gives an empty string.
            return string.Join("&", param.Select(kv => HttpUtility.UrlEncode(kv.Key) + "=" + HttpUtility.UrlEncode(kv.Value)));
        }

        // "k=v&k2=v2" => {k: v, k2: v2}
        public static Dictionary<string, string> ParseToDictionary(string data)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            // Empty segments from leading, trailing or doubled & are skipped. Only the first =
            // splits a pair, so "a=1=2&&b" gives {a: "1=2", b: ""}, and a repeated key keeps its
            // last value.
            foreach (string pair in data.Trim().Split('&'))
            {
                if (pair == "")
                {
                    continue;
                }
                int index = pair.IndexOf('=');
                string key = index < 0 ? pair : pair.Substring(0, index);
                result[HttpUtility.UrlDecode(key)] = index < 0 ? "" : HttpUtility.UrlDecode(pair.Substring(index + 1));
            }
            return result;
        }
    }
}
