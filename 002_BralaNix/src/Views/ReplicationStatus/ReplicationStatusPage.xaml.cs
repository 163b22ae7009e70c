/*
 * Shows replication status: the constructor stamps today's date on a label and binds a new view
 * model, and each appearance reloads its replication list on a background thread. Any load failure
 * is reported through a popup. Only the first back press navigates.
 */
using System;
using System.Threading.Tasks;
using BralaNix.Helper;
using BralaNix.ViewModels.Replication;
using BralaNix.Views.PopUp;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BralaNix.Views.ReplicationStatus
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReplicationStatusPage : ContentPage
    {
        /// <summary>
        /// False until the first back press, after which OnBackButtonPressed consumes every later
        /// press.
        /// </summary>
        private bool IsTap = false;
        private ReplicationViewModel viewModel;
        public ReplicationStatusPage()
        {
            var selectedDate = DateTime.Now.ToString("MMM dd, yyyy");
           
            InitializeComponent();
            CurrentDateLabel.Text = "as of " + selectedDate;
            BindingContext = viewModel = new ReplicationViewModel();

        }

        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                if (viewModel != null)
                {
                    // Awaiting Task.Run lets an exception from GetReplicationlist reach the catch
                    // below.
                    await Task.Run(async () =>
                    {
                        await viewModel.GetReplicationlist();
                    });
                }
              
            }
            catch (Exception ex)
            {
                var popupPage = new UserDialogsPopUpPage("Notification_Icon", "Unable to process your request.", "OK");
                await PopupNavigation.Instance.PushAsync(popupPage);
            }
         
           
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the press; returning false allows the default back
            // navigation.
            if (IsTap)
            { return true; }
            IsTap = true;
            return false;

        }
    }
}
