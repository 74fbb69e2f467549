/*
 * Backs the catalog list. LoadCatalog fills the shared Config.Categories cache from ProductService
 * on first use and flattens it into Categories, giving one row per product or one row for a
 * category without products, while flags tell the view whether to show the list or the empty
 * state. The loaded command collapses the list's groups and reveals it, and the tap command turns
 * a tapped row into a "SelectItem" message carrying the product id. IsLoading is cleared by
 * whichever of LoadCatalog and OnListViewLoaded finishes last, with CatalogOpacity as the sign
 * that the list view is ready.
 */
using talreZa.Commerce.App.Common;
using talreZa.Commerce.App.Models;
using talreZa.Commerce.App.Services;
using talreZa.Commerce.App.Views;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.ListView;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using ItemTappedEventArgs = Syncfusion.Maui.ListView.ItemTappedEventArgs;

namespace talreZa.Commerce.App.ViewModels
{
    public class CatalogViewModel : BaseViewModel
    {
        bool _isCatalogHasItem;
        bool _isCatalogHasNoItem;
        bool _isDisplayCatalogList;
        bool _catalogLoaded;
        /// <summary>
        /// 0 keeps the list hidden; OnListViewLoaded sets it to 1 once the list view is ready.
        /// </summary>
        int _catalogOpacity;
        ObservableCollection<CategoryViewModel> _categories;

        Command<ItemTappedEventArgs> _tapCommand;
        Command<SfListView> _loadedCommand;

        #region Property
        public bool IsCatalogHasItem
        {
            get { return _isCatalogHasItem; }
            set { SetProperty(ref _isCatalogHasItem, value); }
        }

        public bool IsCatalogHasNoItem
        {
            get { return _isCatalogHasNoItem; }
            set { SetProperty(ref _isCatalogHasNoItem, value); }
        }

        public bool IsDisplayCatalogList
        {
            get { return _isDisplayCatalogList; }
            set { SetProperty(ref _isDisplayCatalogList, value); }
        }

        public bool CatalogLoaded
        {
            get { return _catalogLoaded; }
            set { SetProperty(ref _catalogLoaded, value); }
        }

        public int CatalogOpacity
        {
            get { return _catalogOpacity; }
            set { SetProperty(ref _catalogOpacity, value); }
        }

        public ObservableCollection<CategoryViewModel> Categories
        {
            get { return _categories; }
            set { SetProperty(ref _categories, value); }
        }

        public ICommand SelectItemCommand { get; set; }

        /// <summary>
        /// The setter raises no change notification, so bindings only see the command assigned in
        /// the constructor.
        /// </summary>
        public Command<ItemTappedEventArgs> TapCommand
        {
            get => _tapCommand;
            protected set
            {
                _tapCommand = value;
            }
        }

        /// <summary>
        /// Like TapCommand, this is assigned once in the constructor without a change notification.
        /// </summary>
        public Command<SfListView> LoadedCommand
        {
            get => _loadedCommand;
            protected set
            {
                _loadedCommand = value;
            }
        }

        public CatalogViewModel()
        {
            IsXpress = true;
            TapCommand = new Command<ItemTappedEventArgs>(OnTapped);
            LoadedCommand = new Command<SfListView>(OnListViewLoaded);


            // Stays false until OnListViewLoaded has run.
            CatalogLoaded = false;
        }

        public async Task LoadCatalog()
        {
            // Busy only while an open store's catalogue is loaded; nothing loads while it is closed.
            IsBusy = !Settings.StoreClosed;
            // When the store is closed nothing is fetched: Categories ends empty, the no-item
            // state shows and IsBusy is already false.
            IsLoading = true;
            IsDisplayCatalogList = false;
            IsCatalogHasNoItem = Settings.StoreClosed;
            IsCatalogHasItem = !Settings.StoreClosed;
            Categories = new ObservableCollection<CategoryViewModel>();

            if (!Settings.StoreClosed)
            {
                // Categories are fetched only when the shared cache is empty. A null or empty
                // result leaves the cache unset, so the next call fetches again.
                if (Config.Categories == null || Config.Categories.Count == 0)
                {
                    var items = await ProductService.Instance.GetCategories();
                    if (items != null && items.Count > 0)
                    {
                        Config.IsCategoryAvailable = true;
                        Config.Categories = new System.Collections.ObjectModel.ObservableCollection<Category>();
                        foreach (var item in items)
                        {
                            Config.Categories.Add(item);
                        }
                    }
                }
                if (Config.Categories != null && Config.Categories.Count > 0) // Check again if global categories is still null
                {
                    IsCatalogHasItem = true;
                    IsCatalogHasNoItem = false;
                    foreach (var parent in Config.Categories)
                    {
                        if (parent.Products.Count > 0)
                        {       
                            foreach (var product in parent.Products)
                            {
                                // Each product becomes its own row tagged with its parent
                                // category. Price is formatted to two decimals, so an
                                // OriginalPrice of 4.5 gives "$4.50".
                                var catVM = new CategoryViewModel()
                                {
                                    CategoryId = parent.CategoryID,
                                    CategoryName = parent.CategoryName,                                
                                    ProductId = product.ID,
                                    ProductName = product.Description,                                
                                    Price = "$" + string.Format("{0:0.00}", product.OriginalPrice)
                                };
                                Categories.Add(catVM);
                            }
                        }
                        else
                        {
                            // A category without products still gets one row so that its group
                            // appears; ProductId stays 0, and ProductName and Price stay null.
                            var catVM = new CategoryViewModel()
                            {
                                CategoryId = parent.CategoryID,
                                CategoryName = parent.CategoryName
                            };
                            Categories.Add(catVM);
                        }
                    }
                }
                else
                {
                    IsCatalogHasNoItem = true;
                    IsCatalogHasItem = false;
                }
                IsBusy = false;
                // IsBusy was just cleared, so this is equal to IsCatalogHasItem.
                IsDisplayCatalogList = (IsCatalogHasItem && !IsBusy);
            }
            // If the list view has not loaded yet, IsLoading stays true and OnListViewLoaded
            // clears it instead.
            if (CatalogOpacity == 1)
                IsLoading = false;
        }


        public void ExecuteSelectItemCommand(string productId)
        {
            // Broadcast through MessagingCenter. Subscribers receive the id only if they register
            // with CatalogViewModel as the sender type, string as the argument type and the
            // "SelectItem" key.
            MessagingCenter.Send<CatalogViewModel, string>(this, "SelectItem", productId);
        }

        /// <summary>
        /// When an item is tapped, sends the selected product id.
        /// </summary>
        /// <param name="eventArgs"></param>
        public void OnTapped(ItemTappedEventArgs eventArgs)
        {
            // Runs on the main thread after a one-second delay. Rows that are not a
            // CategoryViewModel are ignored, and a category-only row sends "0" because its
            // ProductId is 0.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(1000);
                if (eventArgs.DataItem != null && eventArgs.DataItem is CategoryViewModel)
                {
                    CategoryViewModel topLevel = eventArgs.DataItem as CategoryViewModel;
                    if (topLevel != null)
                    {
                        ExecuteSelectItemCommand(topLevel.ProductId.ToString());
                    }
                }
            });
        }

        /// <summary>
        /// On List view is loaded, collapse all groups and show the catalog.
        /// </summary>
        /// <param name="listView"></param>
        public void OnListViewLoaded(SfListView listView)
        {
            // After a one-second delay on the main thread, this collapses every group and then
            // makes the list visible and marks loading as done, whether or not LoadCatalog has
            // finished.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(1000);
                listView.CollapseAll();
                CatalogOpacity = 1;
                IsLoading = false;
                CatalogLoaded = true;
            });
        }
        #endregion
   
    }

    #region ViewModels
    /// <summary>
    /// A flat row for the catalog list: the category fields are set on every row, and the product
    /// fields only on product rows.
    /// </summary>
    public class CategoryViewModel
    {
        public CategoryViewModel()
        {
            // Starts empty rather than null; LoadCatalog does not fill it.
            SubCategories = new ObservableCollection<CategoryViewModel>();
        }

        public int CategoryId { get; set; }

        public string CategoryName { get; set; }

        public ObservableCollection<CategoryViewModel> SubCategories { get; set; }

        public int ProductId { get; set; }

        public string ProductName { get; set; }

        public string Price { get; set; }
    }

    /// <summary>
    /// A plain holder for a product's id, name and price text.
    /// </summary>
    public class ProductViewModel
    {
        public int Id { get; set; }

        public string ProductName { get; set; }

        public string Price { get; set; }
    }
    #endregion
}
