/*
 * Exercises the JPTools.Utils helpers: GET and JSON POST against a TestServer, unzipping over an
 * existing folder, and parsing a set count of integers from a comma-separated string. The HTTP
 * tests read back what the server received or returned, so both directions are checked.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using JPTools;
using Newtonsoft.Json.Linq;
using Xunit;

namespace JalsaVan.Tests
{
    public class UtilsTests
    {
        /// <summary>
        /// PostJson deserializes the reply into this type; its Token property matches the key in
        /// the server's reply.
        /// </summary>
        private class TokenReply
        {
            public string Token { get; set; }
        }

        [Fact]
        public void WebRequestGetReturnsReplyOrError()
        {
            // The handler answers /missing with a 404 and otherwise echoes the query string after
            // a non-ASCII prefix, which checks that the UTF-8 reply is decoded intact.
            using (TestServer server = new TestServer((context, body) =>
            {
                if (context.Request.Url.AbsolutePath == "/missing")
                {
                    context.Response.StatusCode = 404;
                    return "gone";
                }
                return "结果:" + context.Request.Url.Query;
            }))
            {
                string msg;
                // On success the reply body comes back in msg, here the prefix followed by ?id=7.
                Assert.True(Utils.WebRequest_Get(server.Url + "result?id=7", 10, true, out msg));
                Assert.Equal("结果:?id=7", msg);

                // A 404 status makes the call return false with the status code in msg.
                Assert.False(Utils.WebRequest_Get(server.Url + "missing", out msg));
                Assert.Contains("404", msg);
            }

            string closedMsg;
            // FreePort gives a port nothing listens on, so the connection fails and an error
            // message must still be set.
            Assert.False(Utils.WebRequest_Get("http://127.0.0.1:" + TestServer.FreePort() + "/", out closedMsg));
            Assert.False(string.IsNullOrEmpty(closedMsg));
        }

        [Fact]
        public void PostJsonSendsJsonAndReadsReply()
        {
            string received = null;
            using (TestServer server = new TestServer((context, body) =>
            {
                // The method and the body are joined by one space, so Substring(5) below removes
                // exactly "POST " and leaves the JSON body.
                received = context.Request.HttpMethod + " " + body;
                return "{\"Token\":\"t-1\"}";
            }))
            {
                TokenReply reply = Utils.PostJson<TokenReply>(server.Url + "token", new { username = "doc", password = "pw" });

                Assert.Equal("t-1", reply.Token);
                Assert.StartsWith("POST ", received);
                JObject sent = JObject.Parse(received.Substring(5));
                Assert.Equal("doc", (string)sent["username"]);
                Assert.Equal("pw", (string)sent["password"]);
            }
        }

        [Fact]
        public void UnZipOverwritesAndListsRelativePaths()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string zip = dir + ".zip";
            // The archive holds an explicit lib/ directory entry plus two files, each containing
            // "new " and its own name.
            using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            {
                archive.CreateEntry("lib/");
                foreach (string name in new[] { "a.txt", "lib/b.dll" })
                {
                    using (StreamWriter writer = new StreamWriter(archive.CreateEntry(name).Open()))
                    {
                        writer.Write("new " + name);
                    }
                }
            }
            Directory.CreateDirectory(dir);
            // A stale a.txt checks that extraction overwrites existing files.
            File.WriteAllText(Path.Combine(dir, "a.txt"), "old");

            string fileList = "", msg = "";
            Assert.True(Utils.UnZip(zip, dir, ref fileList, ref msg));

            // The list joins the archive-relative file paths with |, in entry order, and leaves
            // out the directory entry.
            Assert.Equal("a.txt|lib/b.dll", fileList);
            Assert.Equal("new a.txt", File.ReadAllText(Path.Combine(dir, "a.txt")));
            Assert.Equal("new lib/b.dll", File.ReadAllText(Path.Combine(dir, "lib", "b.dll")));

            // A missing archive returns false with the error in msg instead of throwing.
            Assert.False(Utils.UnZip(zip + ".none", dir, ref fileList, ref msg));
            Assert.NotEqual("", msg);
        }

        [Fact]
        public void ParseIntArrayNeedsExactlyNWholeNumbers()
        {
            // Spaces after commas are accepted when exactly four numbers are given for a count of
            // four.
            Assert.Equal(new[] { 10, 20, 300, 40 }, Utils.ParseIntArray("10, 20,300,40", 4));
            // Three values for a count of four, or a value that is not a number, throw
            // FormatException.
            Assert.Throws<FormatException>(() => Utils.ParseIntArray("10,20,300", 4));
            Assert.Throws<FormatException>(() => Utils.ParseIntArray("10,20,x,40", 4));
        }
    }
}
