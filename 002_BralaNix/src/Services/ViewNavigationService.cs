using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BralaNix.Services
{
    /// <summary>
    /// Keeps the page types by name and pushes new pages onto the navigation page that
    /// SetRootPage made last.
    /// </summary>
    public class ViewNavigationService : INavigationService
    {
        readonly Dictionary<string, Type> pagesByKey = new Dictionary<string, Type>();
        NavigationPage navigationPage;

        public void Configure(string pageKey, Type pageType)
        {
            // App configures the pages on every start, so a key may come again.
            pagesByKey[pageKey] = pageType;
        }

        public Page SetRootPage(string rootPageKey)
        {
            navigationPage = new NavigationPage(CreatePage(rootPageKey));
            return navigationPage;
        }

        public Task NavigateAsync(string pageKey, bool animated)
        {
            return navigationPage.PushAsync(CreatePage(pageKey), animated);
        }

        public Task NavigateAsync(string pageKey, object parameter, bool animated)
        {
            return navigationPage.PushAsync(CreatePage(pageKey, parameter), animated);
        }

        public Task GoBack()
        {
            return navigationPage.PopAsync();
        }

        Page CreatePage(string pageKey, params object[] parameters)
        {
            if (!pagesByKey.TryGetValue(pageKey, out Type pageType))
                throw new ArgumentException("No such page: " + pageKey, nameof(pageKey));
            return (Page)Activator.CreateInstance(pageType, parameters);
        }
    }
}
