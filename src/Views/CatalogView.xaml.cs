/*
 * Groups category records by their category name in a Syncfusion list view and, when the catalog
 * is loaded, collapses every other group as a new group starts to expand. The constructor sets up
 * grouping; LoadCatalog fills the list from the view model and hooks the expanding handler, so the
 * collapse behaviour starts only after loading.
 */
namespace talreZa.Commerce.App.Views;

using talreZa.Commerce.App.ViewModels;
using Syncfusion.Maui.DataSource;
using Syncfusion.Maui.DataSource.Extensions;
using Syncfusion.Maui.ListView;
using System.Threading.Tasks;

public partial class CatalogView : ContentView
{
    /// <summary>
    /// Key of the last group this handler expanded; expanding that same key again skips the
    /// collapse pass.
    /// </summary>
    private GroupResult? _expandedGroup;

    public CatalogView()
	{
		InitializeComponent();

        InitializeGroupDescriptor();
	}

    public void InitializeGroupDescriptor()
    {            
        // The check stops repeated calls from adding a second CategoryName descriptor.
        if (!catalog.DataSource.GroupDescriptors.Any(x => x.PropertyName == "CategoryName"))
         {
             catalog.DataSource.GroupDescriptors.Add(new GroupDescriptor()
             {
                 PropertyName = "CategoryName",
                 KeySelector = (object record) =>
                 {
                     var item = (record as CategoryViewModel);
                     return item.CategoryName;
                 }
             });
         }
    }

    public async Task LoadCatalog()
    {
        // When the setting is off, nothing loads and no handler is attached.
        if (Models.Settings.EnableXpressOrdering)
        {
            await (BindingContext as CatalogViewModel).LoadCatalog();
            catalog.ItemsSource = (BindingContext as CatalogViewModel).Categories;
            catalog.GroupExpanding += Catalog_GroupExpanding;
        }        
    }

    private void Catalog_GroupExpanding(object sender, GroupExpandCollapseChangingEventArgs e)
    {
        if (e.Groups.Count > 0)
        {
            GroupResult grpExpanded = e.Groups[0];
            // Expanding the recorded group again changes nothing.
            if (_expandedGroup == null || grpExpanded.Key != _expandedGroup.Key)
            {
                foreach (GroupResult grp in catalog.DataSource.Groups)
                {
                    if (grpExpanded.Key != grp.Key)
                    {
                        catalog.CollapseGroup(grp);
                    }
                }
         
                _expandedGroup = grpExpanded;
                catalog.ExpandGroup(_expandedGroup);
            }
        }
    }
}
