/*
 * Page code-behind that, each time the page appears, takes its ReplicationViewModel from
 * BindingContext and awaits GetReplicationlist.
 */
using System;
using BralaNix.Models.ReplicationStatus;
using BralaNix.ViewModels.Replication;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BralaNix.Views.Replication
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReplicationPage : ContentPage
    {
        ReplicationViewModel replicationViewModel;
        public ReplicationPage()
        {
            InitializeComponent();
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            #region bind viewdata with contentpage
            if (BindingContext != null)
            {
                replicationViewModel = (BindingContext as ReplicationViewModel);
            }
            #endregion

            // Runs on every appearance, so the replication list is requested again whenever the
            // page is shown.
            await replicationViewModel.GetReplicationlist();



        }
    }
}
