namespace BralaNix.Helper
{
    /// <summary>
    /// Gives the base address of the platform's bundled web pages.
    /// </summary>
    public interface IWebViewService
    {
        string Get();
    }
}
