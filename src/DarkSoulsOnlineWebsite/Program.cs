/*
 * Starts the web app and keeps a process-wide in-memory copy of database content. Before the host
 * is built, Main fills Cache synchronously through DB, and then a background thread refreshes it
 * every minute; pages are served by conventional controller routing. Cache fields are static and
 * are read without locks, and RefreshCache replaces them one at a time. A reader in the middle of
 * a refresh may therefore see some fields from the new load and some from the old.
 */
using System.Data;
using System.Data.SqlClient;

namespace DarkSoulsOnlineWebsite
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);

            // Add services to the container.
            builder.Services.AddControllersWithViews();

            // This runs before Build, so a database error during this first load is not caught and
            // stops startup.
            Cache.StartBackgroundCacheRefresher();

            var app = builder.Build();

            // Configure the HTTP request pipeline.
            if (!app.Environment.IsDevelopment())
            {
                // Outside development, unhandled exceptions re-execute the request at
                // HomeController.Error.
                app.UseExceptionHandler("/Home/Error");
            }
            app.UseStaticFiles();

            app.UseRouting();

            app.UseAuthorization();

            app.MapControllerRoute(
                name: "default",
                pattern: "{controller=Home}/{action=Index}/{id?}");

            app.Run();
        }
    }

    public static class DB
    {
        /// <summary>
        /// Runs the query text as-is against the connection string in the db environment variable
        /// and returns every row. Fill opens and closes the connection itself, and the using blocks
        /// dispose all three objects even if Fill throws.
        /// </summary>
        public static DataTable GetDataTable(string query)
        {
            DataTable table = new DataTable();
            using (SqlConnection sqlConnection = new SqlConnection(Environment.GetEnvironmentVariable("db")))
            using (SqlCommand sqlCommand = new SqlCommand(query, sqlConnection))
            using (SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand))
            {
                sqlDataAdapter.Fill(table);
            }

            return table;
        }
    }

    public static class Cache
    {
        public static DataTable helps;
        public static DataTable topmenu;
        public static string ds3linkTorrent;
        public static string ds2linkTorrent;
        public static string ds3linkHttp;
        public static string ds2linkHttp;
        public static string patchLink;
        public static string sourceCodeLink;
        public static string rules;

        public static void RefreshCache()
        {
            Console.WriteLine("Updating cache!");
            helps = DB.GetDataTable($"SELECT id, item, ds3name, ds2name FROM velnolia_help.dbo.items");
            topmenu = DB.GetDataTable($"SELECT id, type, name, links FROM velnolia_help.dbo.topmenu");
            // Rows[0] throws when the setting row is missing, and the cast throws when its value
            // is NULL. Either one aborts the rest of this refresh, which leaves the later fields
            // at their previous values.
            ds3linkTorrent = (string)DB.GetDataTable("SELECT [value] FROM velnolia_help.dbo.settings WHERE name = 'ds3linkTorrent'").Rows[0]["value"];
            ds2linkTorrent = (string)DB.GetDataTable("SELECT [value] FROM velnolia_help.dbo.settings WHERE name = 'ds2linkTorrent'").Rows[0]["value"];
            ds3linkHttp = (string)DB.GetDataTable("SELECT [value] FROM velnolia_help.dbo.settings WHERE name = 'ds3linkHttp'").Rows[0]["value"];
            ds2linkHttp = (string)DB.GetDataTable("SELECT [value] FROM velnolia_help.dbo.settings WHERE name = 'ds2linkHttp'").Rows[0]["value"];
            patchLink = (string)DB.GetDataTable("SELECT [value] FROM velnolia_help.dbo.settings WHERE name = 'patchLink'").Rows[0]["value"];
            sourceCodeLink = (string)DB.GetDataTable("SELECT [value] FROM velnolia_help.dbo.settings WHERE name = 'sourceCodeLink'").Rows[0]["value"];
            rules = (string)DB.GetDataTable("SELECT [text] FROM velnolia_help.dbo.texts WHERE name = 'rules'").Rows[0]["text"];
        }

        public static void StartBackgroundCacheRefresher()
        {
            RefreshCache();
            // The loop never ends; IsBackground lets the process exit without joining it. An
            // exception in RefreshCache is written out and the next minute tries again.
            new Thread(() =>
            {
                for(;; )
                {
                    // Sleeping before the refresh avoids repeating the load just done
                    // synchronously, so the period is one minute plus however long RefreshCache
                    // takes.
                    Thread.Sleep(1000 * 60);
                    try
                    {
                        RefreshCache();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
            }) { IsBackground = true }.Start();
        }
    }
}
