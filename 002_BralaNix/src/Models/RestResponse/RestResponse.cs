/*
 * Outcome of one WebServices call: body text, its length, a fixed content type and the status.
 */
namespace BralaNix.Models.RestResponse
{
    public class RestResponse
    {
        public string content_type { get; set; }
        public long content_length { get; set; }
        public int status_code { get; set; }
        public string response_body { get; set; }
        public string ErrorMessage { get; set; }

    }
}
