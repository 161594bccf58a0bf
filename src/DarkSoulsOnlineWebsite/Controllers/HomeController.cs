/*
 * Serves the site's pages. Every action except Error returns its same-named view with no model.
 * Error gives its view a request id and is the handler Program sets up outside development.
 */
using DarkSoulsOnlineWebsite.Models;
using Microsoft.AspNetCore.Mvc;
using System.Diagnostics;

namespace DarkSoulsOnlineWebsite.Controllers
{
    public class HomeController : Controller
    {
        public IActionResult Index()
        {
            return View();
        }

        public IActionResult Start()
        {
            return View();
        }

        public IActionResult Rules()
        {
            return View();
        }

        public IActionResult Help()
        {
            return View();
        }

        public IActionResult Donate()
        {
            return View();
        }

        public IActionResult Source()
        {
            return View();
        }
        
        [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
        public IActionResult Error()
        {
            // Uses the ambient Activity's id when tracing is active, or else the request's trace
            // identifier, so RequestId is normally non-empty.
            return View(new ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier });
        }
    }
}
