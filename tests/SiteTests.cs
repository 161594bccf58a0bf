using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace DarkSoulsOnlineWebsite.Tests
{
    public class SiteTests
    {
        static readonly HttpClient client;

        static SiteTests()
        {
            int port = SqlServer.Server.Start(0, Path.Combine(AppContext.BaseDirectory, "data.sql"));
            Environment.SetEnvironmentVariable("db", $"Data Source=127.0.0.1,{port}");
            client = new WebApplicationFactory<Program>().CreateClient();
        }

        /// <summary>
        /// Swaps two columns of every row; a second swap restores them.
        /// </summary>
        static void Swap(string table, string column)
        {
            DB.GetDataTable($"UPDATE dbo.{table} SET name = {column}, {column} = name");
        }

        [Fact]
        public async Task HomePageShowsTheMenuFromTheDatabase()
        {
            string page = await client.GetStringAsync("/");

            Assert.Contains("<a class=\"nav-link\" href=\"https://forum.example/\">Forum</a>", page);
            Assert.Contains("<a class=\"nav-link\" href=\"/Home/Rules\">Rules</a>", page);
            Assert.Contains("<a class=\"dropdown-item\" href=\"https://one.example/\">", page);
            Assert.Contains("<a class=\"dropdown-item\" href=\"https://two.example/\">", page);
            Assert.DoesNotContain("Hidden", page);
            string stylesheet = Regex.Match(page, "href=\"(/css/stylesheet\\.css\\?v=[^\"]+)\"").Groups[1].Value;
            HttpResponseMessage response = await client.GetAsync(stylesheet);
            Assert.Equal("text/css", response.Content.Headers.ContentType!.MediaType);
        }

        [Fact]
        public async Task ChangedMenuRowShowsAfterRefresh()
        {
            Swap("topmenu", "links");
            try
            {
                Cache.RefreshCache();
                Assert.Contains("<a class=\"nav-link\" href=\"Forum\">https://forum.example/</a>", await client.GetStringAsync("/"));
            }
            finally
            {
                Swap("topmenu", "links");
                Cache.RefreshCache();
            }
        }

        [Fact]
        public void RefreshThrowsWhenASettingIsMissing()
        {
            Swap("settings", "value");
            try
            {
                Assert.Throws<IndexOutOfRangeException>(Cache.RefreshCache);
                // The minutely refresh meets the same missing setting and the site keeps running.
                Thread.Sleep(1000 * 61);
            }
            finally
            {
                Swap("settings", "value");
                Cache.RefreshCache();
            }
        }

        [Fact]
        public async Task PagesShowTheirValuesFromTheDatabase()
        {
            Dictionary<string, string[]> pages = new Dictionary<string, string[]>
            {
                ["/Home/Start"] = new[] { "https://t.example/ds3", "https://t.example/ds2", "https://h.example/ds3", "https://h.example/ds2", "https://p.example/patch" },
                ["/Home/Rules"] = new[] { "Rule one&#xA;Rule two" },
                ["/Home/Help"] = new[] { "<td>Item A</td><td>DS3 A</td><td>DS2 A</td>", "<td>Item B</td><td>DS3 B</td><td>DS2 B</td>" },
                ["/Home/Donate"] = new[] { "https://donate.example/Velnolia" },
                ["/Home/Source"] = new[] { "href=\"https://s.example/source\"" },
            };
            foreach (KeyValuePair<string, string[]> page in pages)
            {
                string html = await client.GetStringAsync(page.Key);
                foreach (string value in page.Value)
                {
                    Assert.Contains(value, html);
                }
            }
        }

        [Fact]
        public async Task ErrorPageShowsItsRequestIdAndIsNotStored()
        {
            HttpResponseMessage response = await client.GetAsync("/Home/Error");

            Assert.True(response.Headers.CacheControl!.NoStore);
            Assert.Matches("Request ID: <code>[^<]+</code>", await response.Content.ReadAsStringAsync());
        }
    }
}
