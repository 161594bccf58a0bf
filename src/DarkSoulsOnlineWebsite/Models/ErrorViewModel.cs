/*
 * Carries the request id to the error view, which shows it only when it is non-empty.
 */
namespace DarkSoulsOnlineWebsite.Models
{
    public class ErrorViewModel
    {
        public string? RequestId { get; set; }

        public bool ShowRequestId => !string.IsNullOrEmpty(RequestId);
    }
}
