namespace BralaNix.Helper
{
    /// <summary>
    /// Ends the app; each platform implements it.
    /// </summary>
    public interface ICloseApplication
    {
        void CloseApp();
    }
}
