/*
 * Shape of an error body: a message, an error flag and untyped details.
 */
namespace BralaNix.Models.RestResponse
{
    public class ErrorResponseModel
    {
        public string message { get; set; }
        public bool isError { get; set; }
        public object detail { get; set; }
        public object errors { get; set; }
    }
}
