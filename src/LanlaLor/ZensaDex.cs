using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace LanlaLor
{
    public class ZensaDex
    {
        // MAIN URL WHERE THE LIB IS STORED
        public const string URL_MAIN = "https://modules.example/get/lanlalor.html";
        /// <summary>
        /// Static rather than const, so it can be changed at run time. Each fetch appends the
        /// lowercased module name to it.
        /// </summary>
        public static string URL_MODULE = "https://modules.example/get/";

        public string SOLUTION_PLATFORM;
        public int SOLUTION_VERSION;
        public string SOLUTION_LANG;

        /// <summary>
        /// Only these names are stored in moduleCache. Any other module is fetched again on every
        /// call.
        /// </summary>
        private readonly string[] MODULES_CACHE = new string[] { "zensadex", "lanlalor", "library.jquery", "library.json2" };
        private Dictionary<string, string> moduleCache = new Dictionary<string, string>();
        

        public ZensaDex(string platform, int version, string lang)
        {
            SOLUTION_PLATFORM = platform;
            SOLUTION_VERSION = version;
            SOLUTION_LANG = lang;
        }

        public async Task<string> GetModule(string name, bool preventCache = false)
        {
            // Lowercasing makes cache keys and module URLs independent of the caller's casing.
            name = name.ToLower();

            string app = "";
            // preventCache skips both the cache lookup and storing the result, so a forced fetch
            // leaves any cached copy unchanged.
            if (!preventCache && moduleCache.ContainsKey(name))
            {
                app = moduleCache[name];
            }
            else 
            {
                app = await QMCLib.GetUrl(URL_MODULE + name);

                if (!preventCache && MODULES_CACHE.Contains(name))
                {
                    moduleCache.Add(name, app);
                }
            }

            return app;
        }

        /*
         * Define here all methods that are accessible from the JS interface/bridges
         */
        public class ZensaDexJSInterfaceDefinition
        {
            // TEST METHOD. Just for easy implementation of new test methods
            public string test(string data) { return ""; }
            // LOG DATA TO THE UI. Register the data on the interface LOGS. 
            public void log(string data) { }
            // LOG HTML DATA TO THE UI. Shows the data as HTML in the interface LOGS.
            public void logHTML(string data) { }
            // CLEAR FRAMES. Delete inner iframes frames inside the frames.
            public void framesReset() { }
            // NAVIGATE TO URL. Navigate to URL, runs the callback function when the navigation ends.
            public void navigate(string url, string callback) { }
            // RUN ON FUNCTION UI JS. Runs the function on the UI thread. It's called via window[function]()
            public void runOn(string function) { }
            // RUN LOCAL FUNCTION ON JS LIB. Runs the local function in the caller's JS instance. It's called via window[function]()
            public void runLocal(string function) { }
            // RUN REMOTE JAVASCRIPT CALLED ON JS LIB. Runs the specified function on the remote instance running on module. It uses the "callback" function in the remote instance to call the function back.
            public void runRemote(string function) { }
            // RUN REMOTE CALLBACK FUNCTION ON JS LIB. The callback where the remote calls back.
            public void loadRemote(string content) { }
            // GET HANDLE NAME. Get the handle of the object who called the JS from this context, avoiding modules to use internal handle for caller identification
            public string getFrom() { return ""; }

            // LOAD CONTENT ON IFRAME FRAME MODULE. Load a module URL in a new iframe inside the main iframe.
            public void loadModule(string module, string callback) { }

            // SET VAR ON SHARED MEMORY. Stores the value under the key.
            public void varSet(string key, string value) { }
            // GET VAR ON SHARED MEMORY. Get the stored keyvalue from the key. Returns the value.
            public string varGet(string key) { return ""; }
            // GET VAR ONCE ON SHARED MEMORY. Get the stored keyvalue from the key. Returns the value. Then deletes the key on the store.
            public string varGetOnce(string key) { return ""; }
            // UNSET VAR ON SHARED MEMORY. Remove the stored keyvalue from the key.
            public void varUnset(string key) { }
            // EXISTS VAR ON SHARED MEMORY. Check if the key exists on the store
            public bool varExists(string key) { return false; }


            // SET INI ON SHARED MEMORY. Sets a platform variable. The difference between this and vars is that this is not accessible from the hooks.
            public void iniSet(string key, string value) { }
            // GET INI ON SHARED MEMORY. Get the platform variable.
            public string iniGet(string key) { return ""; }
            // UNSET INI ON SHARED MEMORY. Unsets a platform variable.
            public void iniUnset(string key) { }
            // EXISTS INI ON SHARED MEMORY. Check if it exists on the inis.
            public bool iniExists(string key) { return false; }

            // the "callback" is how to will call back the JS, with a "data" var. So callback(data)


            // DO A GET REQUEST FOR HTTP. Callback calls a remote function when done.
            public void http_get(string url, string callback) { }


            // DO A POST REQUEST. Callback calls a remote function when done.
            public void http_post(string url, string data, string callback) { }




            // DO A POST REQUEST BUT UPLOADING A FILE. Callback calls a remote function when done.
            public void http_postFile(string url, string data, string fileUrl, string fileMime, string fileInput, string fileName, string callback) { }
            // Add a header to the HTTP request library.
            public void http_addHeader(string key, string value) { }
            // Remove a header.
            public void http_removeHeader(string key) { }
            // Set a header.
            public void http_setHeader(string key, string value) { }

            // Set a HTTP cookie correctly with HTTP options
            public void http_setCookie(string domain, string key, string value, string expires, string path, bool secure) { }
            // Get a HTTP cookie from its key
            public string http_getCookie(string domain, string key) { return ""; }
            // "HASH_HMAC_SHA256_AS_BASE64"
            public string HMACSHA256(string key, string data) { return ""; }

            // SOCIAL NETWORKS
            public void openNavigator(string url) { }


            // Encrypt
            public string encrypt(string data) { return ""; }
            // Decrypt
            public string decrypt(string data) { return ""; }



            // APP METHODS
            public void app_start(string status, string data) {}
            public void app_loginEnd(int status, string data) { }
            public void app_updateEnd(int status) { }
            public void app_updateStatus(string text) { }
        }



        // HTTP CONNECTION HANDLER
        public HTTPCross HTTP = new HTTPCross();

        /// <summary>
        /// Wraps one HttpClient whose handler holds a shared cookie container. Cookies set here are
        /// sent on later requests, and cookies from responses are stored.
        /// </summary>
        public class HTTPCross
        {
            private System.Net.Http.HttpClient client;
            private System.Net.CookieContainer cookies = new System.Net.CookieContainer();
            private System.Net.Http.HttpClientHandler handler = new System.Net.Http.HttpClientHandler();

            public HTTPCross()
            {
                // The container is assigned after construction but before any request. The handler
                // rejects property changes once it has sent a request.
                client = new System.Net.Http.HttpClient(handler);
                handler.CookieContainer = cookies;
            }

            public string getCookie(string domain, string key)
            {
                // The scheme and leading dot are stripped so the lookup host is a bare domain.
                // Using https means cookies marked secure are also returned.
                domain = domain.Replace("http://", "").Replace("https://", "").TrimStart('.');
                System.Net.CookieCollection cookieCollection = cookies.GetCookies(new Uri("https://" + domain));
                cookieCollection.GetEnumerator().Reset();
                foreach (System.Net.Cookie cookie in cookieCollection)
                {
                    if (cookie.Name == key)
                    {
                        // '+' is turned into a space before unescaping because UnescapeDataString
                        // leaves '+' unchanged.
                        return Uri.UnescapeDataString(cookie.Value.Replace("+", " "));
                    }
                }

                // An absent cookie gives an empty string, not null.
                return "";
            }

            public void setCookie(string domain, string key, string value, string expires, string path, bool secure)
            {
                domain = domain.Replace("http://", "");
                domain = domain.Replace("https://", "");

                // Key and value are percent-encoded here, and getCookie reverses this.
                string cookieStr = Uri.EscapeDataString(key) + "=" + Uri.EscapeDataString(value);

                // cookies need to be RFC 1123 formated.
                if(expires != "")
                {
                    cookieStr += "; expires=" + expires;
                }
                if(domain != "")
                {
                    cookieStr += "; domain=" + domain;
                }
                if(path != "")
                {
                    cookieStr += "; path=" + path;
                }
                if(secure)
                {
                    cookieStr += "; secure";
                }

                // The domain attribute keeps its leading dot, while the Uri host must not carry
                // it. This line requires a non-empty domain.
                if (domain.Substring(0, 1) == ".")
                {
                    domain = domain.Substring(1);
                }

                cookies.SetCookies(new Uri("http://" + domain), cookieStr);
            }

            /*
             * Do a GET http request
             */
            public async Task<string> get(string url)
            {
                string result = "";

                // do the GET
                try
                {
                    // A non-success status or a network failure leaves the empty result. Other
                    // exceptions, such as cancellation on timeout, propagate to the caller.
                    System.Net.Http.HttpResponseMessage response = await client.GetAsync(url);
                    response.EnsureSuccessStatusCode();

                    result = await response.Content.ReadAsStringAsync();
                }

                catch(System.Net.Http.HttpRequestException) { }

                return result;
            }

            /*
             * Do a GET http request
             */
            public async Task<byte[]> getAsBytes(string url)
            {
                // Failures return an empty array rather than null.
                byte[] result = new byte[0];

                // do the GET
                try
                {
                    System.Net.Http.HttpResponseMessage response = await client.GetAsync(url);
                    response.EnsureSuccessStatusCode();

                    result = await response.Content.ReadAsByteArrayAsync();
                }

                catch (System.Net.Http.HttpRequestException) { }
                
                return result;
            }
            
            /*
             * Do a POST http request
             */
            public async Task<string> post(string url, string data)
            {
                // StringContent comes with a text/plain type. It is removed first because
                // Content-Type holds a single value. data must already be form-encoded.
                var content = new System.Net.Http.StringContent(data);
                if(content.Headers.Contains("Content-Type"))
                {
                    content.Headers.Remove("Content-Type");
                }
                content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded; charset=UTF-8");
               

                string result = "";

                // do the POST
                try
                {
                    System.Net.Http.HttpResponseMessage response = await client.PostAsync(url, content);
                    response.EnsureSuccessStatusCode();

                    result = await response.Content.ReadAsStringAsync();

                }
                catch (System.Net.Http.HttpRequestException) { }

                return result;
            }

            /*
            * Do a POST request (post an http request with a file)
            */
            public async Task<string> postFile(string url, string data, string fileMime, string fileId, string fileName, byte[] fileAsBytes)
            {
                var multi = new System.Net.Http.MultipartFormDataContent();


                // normal vars
                foreach (string line in data.Split('&'))
                {
                    // split in two values the key from the value
                    int indexEqual = line.IndexOf("=");

                    // The line is split at the first '=' only, so "a=b=c" sends field a with value
                    // "b=c".
                    if (indexEqual >= 0)
                    {
                        multi.Add(new System.Net.Http.StringContent(Uri.UnescapeDataString(line.Substring(indexEqual + 1))), Uri.UnescapeDataString(line.Substring(0, indexEqual)));
                    }
                    // did not split. just key? add it without a name
                    else
                    {
                        // A pair without '=' becomes an unnamed part holding the whole unescaped
                        // text.
                        multi.Add(new System.Net.Http.StringContent(Uri.UnescapeDataString(line)));
                    }
                }

                // file at once
                var fileContent = new System.Net.Http.ByteArrayContent(fileAsBytes);
                // Parse throws FormatException on a malformed MIME type, before any request is
                // sent.
                fileContent.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(fileMime);
                fileContent.Headers.TryAddWithoutValidation("Content-Transfer-Encoding", "binary"); // add the missing header on wp8

                // Add the file content
                multi.Add(fileContent, fileId, fileName);

                
                string result = "";

                try
                {
                    System.Net.Http.HttpResponseMessage response = await client.PostAsync(url, multi);
                    response.EnsureSuccessStatusCode();

                    result = await response.Content.ReadAsStringAsync();

                }
                catch (System.Net.Http.HttpRequestException) { }

                    return result;
            }

            public void addHeader(string key, string value)
            {
                // This appends rather than replaces. The bool result is ignored, so a key the
                // request headers refuse, such as Content-Type, is silently dropped.
                client.DefaultRequestHeaders.TryAddWithoutValidation(key, value);
            }

            public void removeHeader(string key)
            {
                // Loops until the key is gone, so setHeader always leaves a single value.
                while(client.DefaultRequestHeaders.Contains(key))
                {
                    client.DefaultRequestHeaders.Remove(key);
                }
            }

            public void setHeader(string key, string value)
            {
                removeHeader(key);
                addHeader(key, value);
            }
            
        }
    }
}
