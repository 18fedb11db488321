/*
 * Tests ZensaDex module loading and its HTTPCross client against EchoServer. The server numbers
 * every answer, so two equal answers show that the second came from a cache, while different
 * answers show that a new request was made. Header and cookie tests send requests and read back
 * the echoed request lines.
 */
using System.Text;
using Xunit;

namespace LanlaLor.Tests
{
    public class ZensaDexTests
    {
        /// <summary>
        /// xUnit makes a new test class instance for each test, so each test takes http from its
        /// own new ZensaDex.
        /// </summary>
        private readonly ZensaDex.HTTPCross http = new ZensaDex("tests", 1, "en").HTTP;

        [Fact]
        public async Task GetModuleCachesOnlyTheCoreModules()
        {
            // URL_MODULE is static and is set before construction; the module name follows "get/"
            // in the requested path.
            ZensaDex.URL_MODULE = EchoServer.Url + "get/";
            var zensaDex = new ZensaDex("tests", 1, "en");

            string core = await zensaDex.GetModule("zensadex");
            Assert.Contains(" GET /get/zensadex\n", core);
            // A different casing of the core name returns the same text, with the same request
            // number, so the cached copy is found.
            Assert.Equal(core, await zensaDex.GetModule("ZensaDex"));
            Assert.NotEqual(core, await zensaDex.GetModule("zensadex", preventCache: true));

            // Other modules are fetched again on each call, so each fetch has a new request
            // number.
            string other = await zensaDex.GetModule("other");
            Assert.NotEqual(other, await zensaDex.GetModule("other"));
        }

        [Fact]
        public async Task GetGivesTheTextOrBytesAndNothingOnAnErrorStatus()
        {
            Assert.Contains(" GET /page\n", await http.get(EchoServer.Url + "page"));
            Assert.Contains(" GET /bytes\n", Encoding.UTF8.GetString(await http.getAsBytes(EchoServer.Url + "bytes")));

            // A 404 status yields an empty string and a 500 an empty byte array, not the echoed
            // text.
            Assert.Equal("", await http.get(EchoServer.Url + "missing?status=404"));
            Assert.Empty(await http.getAsBytes(EchoServer.Url + "missing?status=500"));
        }

        [Fact]
        public async Task PostSendsTheBodyAsAForm()
        {
            string seen = await http.post(EchoServer.Url + "form", "a=1&b=x%20y");

            Assert.Contains(" POST /form\n", seen);
            Assert.Contains("Content-Type: application/x-www-form-urlencoded; charset=UTF-8\n", seen);
            // The body arrives unchanged after the blank line the echo puts after the headers.
            Assert.EndsWith("\n\na=1&b=x%20y", seen);
        }

        [Fact]
        public async Task PostFileSendsTheFieldsAndTheFileAsMultipart()
        {
            // The arguments are the URL, the form fields, the file's content type, its field name,
            // its file name and its bytes.
            string seen = await http.postFile(EchoServer.Url + "upload", "a=1&b=x%20y", "image/png", "picture", "p.png", Encoding.ASCII.GetBytes("PNG-BYTES"));

            Assert.Contains("Content-Type: multipart/form-data; boundary=", seen);
            Assert.Contains("name=a\r\n\r\n1\r\n", seen);
            // The field values are sent decoded, so x%20y becomes "x y".
            Assert.Contains("name=b\r\n\r\nx y\r\n", seen);
            Assert.Contains("Content-Type: image/png\r\n", seen);
            Assert.Contains("name=picture; filename=p.png", seen);
            Assert.Contains("\r\n\r\nPNG-BYTES\r\n", seen);
        }

        [Fact]
        public async Task HeadersAreAddedSetAndRemoved()
        {
            http.addHeader("X-App", "one");
            http.addHeader("X-App", "two");
            // Two adds keep both values, and the request carries them as one comma-separated
            // header.
            Assert.Contains("X-App: one, two\n", await http.get(EchoServer.Url));

            // setHeader replaces both earlier values.
            http.setHeader("X-App", "three");
            Assert.Contains("X-App: three\n", await http.get(EchoServer.Url));

            http.removeHeader("X-App");
            Assert.DoesNotContain("X-App", await http.get(EchoServer.Url));
        }

        [Fact]
        public async Task CookiesAreSetReadBackAndSent()
        {
            // The value is stored as "a b", read back as "a b" and sent as a%20b.
            http.setCookie("127.0.0.1", "user", "a b", "", "/", false);
            Assert.Equal("a b", http.getCookie("127.0.0.1", "user"));
            Assert.Contains("Cookie: user=a%20b\n", await http.get(EchoServer.Url));

            // The query is escaped so that "session=s1; path=/" reaches the server as one value;
            // the Set-Cookie sent back lands in the client's cookies.
            await http.get(EchoServer.Url + "?cookie=" + Uri.EscapeDataString("session=s1; path=/"));
            Assert.Equal("s1", http.getCookie("127.0.0.1", "session"));

            http.setCookie("127.0.0.1", "token", "t1", "", "/", true);
            Assert.Equal("t1", http.getCookie("127.0.0.1", "token"));

            http.setCookie(".example.com", "site", "s", "", "/", false);
            Assert.Equal("s", http.getCookie(".example.com", "site"));
            Assert.Equal("s", http.getCookie("http://example.com", "site"));
        }
    }
}
