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
            }
            finally
            {
                Swap("settings", "value");
                Cache.RefreshCache();
            }
        }
    }
}
