using System.Threading.Tasks;

namespace BralaNix.Services
{
    /// <summary>
    /// Opens pages by the names registered with Configure.
    /// </summary>
    public interface INavigationService
    {
        void Configure(string pageKey, System.Type pageType);
        Task NavigateAsync(string pageKey, bool animated);
        Task NavigateAsync(string pageKey, object parameter, bool animated);
        Task GoBack();
    }
}
