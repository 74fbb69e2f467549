/*
 * Wraps one SpecialsViewModel, created at construction, and forwards loading to it.
 */
namespace talreZa.Commerce.App.ViewModels
{
    public class SpecialMainPageViewModel : BaseViewModel
    {
        private SpecialsViewModel _specialsViewModel = default;

        public SpecialsViewModel SpecialsViewModel
        {
            get { return _specialsViewModel; }
            set => SetProperty(ref _specialsViewModel, value);
        }

        public SpecialMainPageViewModel()
        {
            this.SpecialsViewModel = new SpecialsViewModel();
        }

        public void LoadSpecials()
        {
            this.SpecialsViewModel.Active = true;
            // When Config.NewSpecial is set, the old HTML is cleared before the reload, after
            // Active has been raised.
            if (Common.Config.NewSpecial) {
                this.SpecialsViewModel.HtmlSource.Html = string.Empty;
            }
            this.SpecialsViewModel.LoadSpecials();
        }
    }
}
