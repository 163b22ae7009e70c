/*
 * Page code-behind that, each time the page appears, takes its PacePageViewModel from
 * BindingContext and awaits GetPaceList.
 */
using System;
using BralaNix.Services;
using BralaNix.ViewModels.DashBoard;
using BralaNix.ViewModels.LogIn;
using BralaNix.ViewModels.PacePage;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BralaNix.Views.PacePage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PacePage : ContentPage
    {
        PacePageViewModel pacePageViewModel;
        public PacePage()
        {
            InitializeComponent();
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            #region bind viewdata with contentpage
            if (BindingContext != null)
            {
                pacePageViewModel = (BindingContext as PacePageViewModel);
            }
            #endregion

            // Runs on every appearance, including a return from another page, so the pace list is
            // fetched again each time.
            await pacePageViewModel.GetPaceList();

        }
    }
}
