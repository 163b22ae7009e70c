/*
 * Binds a new PacePageViewModel, reloads its pace list in the background on each appearance, and
 * lets only the first back press navigate.
 */
using BralaNix.ViewModels.PacePage;
using Xamarin.Forms;

namespace BralaNix.Views.Pace
{
    public partial class PacePage : ContentPage
    {

        bool IsTap = false;
        PacePageViewModel vm;
        public PacePage()
        {
            InitializeComponent();
            BindingContext = vm = new PacePageViewModel();
            // Set once at construction, so a page shown again later keeps its original date.
            lblDate.Text = "as of " + System.DateTime.Now.ToString("MMM dd, yyyy");

        }


        protected async override void OnAppearing()
        {
            base.OnAppearing();
            if (vm != null)
            {
                // OnAppearing is async void, so the page displays before GetPaceList finishes.
                await System.Threading.Tasks.Task.Run(async () =>
                {
                    await vm.GetPaceList();
                });
            }

        }


        protected override bool OnBackButtonPressed()
        {
            // IsTap is never reset, so every later back press is swallowed.
            if (IsTap == true) return true;
            else
            {
                IsTap = true;
                return false;
            }
        }
    }
}
