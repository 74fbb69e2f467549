/*
 * Plain holder for one tab's title, page name and visibility flag. The two strings start empty
 * rather than null, and visibility starts false.
 */
namespace talreZa.Commerce.App.ViewModels
{
    public class TabItem
    {
        private string _title = string.Empty;
        private string _pageName = string.Empty;
        private bool _isVisible;

        public string Title { get => _title; set => _title = value; }
        public string PageName { get => _pageName; set => _pageName = value; }        
        public bool IsVisible { get => _isVisible; set => _isVisible = value; }

        public TabItem()
        {

        }
    }
}
