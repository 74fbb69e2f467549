/*
 * Drives a product-order screen that shows a product's variants (Items) in one Syncfusion list and
 * the selected variant's condiments in another. A variant can be selected by a tap, by a list item
 * appearing with its Selected flag set, or by the next/previous commands. Each of these rebuilds
 * CondimentGroups as one flat row per condiment, resizes the condiment list, copies the variant's
 * quantity and broadcasts "ProductChange" with the item id. Tapping a condiment toggles it, keeps
 * the item's SelectedCondiment list in step (one choice per group unless the group allows several)
 * and broadcasts the recomputed item total. The Loaded commands must run first, because later
 * handlers use the list views they capture.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;

using talreZa.Commerce.App.Common;
using talreZa.Commerce.App.Models;
using talreZa.Commerce.App.Services;
using talreZa.Commerce.App.ViewModels;

using Syncfusion.Maui.ListView;

using ItemTappedEventArgs = Syncfusion.Maui.ListView.ItemTappedEventArgs;

namespace talreZa.Commerce.App.ViewModels
{
    public class ProductOrderViewModel : BaseViewModel
    {
        #region Private Variables Section

        private ObservableRangeCollection<Models.Item> _items;
        private Models.Item _selectedItem;
        private ObservableRangeCollection<CondimentGroupViewModel> _condimentGroups;

        /// <summary>
        /// Starts at 1 and is overwritten with the item's own Quantity whenever a variant is
        /// loaded.
        /// </summary>
        private int _quantity = 1;

        /// <summary>
        /// Default height used until a variant with condiments sets it from the row count; when
        /// there are no condiment rows the last value stays.
        /// </summary>
        private double _condimentListHeight = 300;

        private bool _isQuantityVisible;

        private int _itemHeight;

        private double _productDescriptionHeight = 40;

        private bool _updateMode;

        private ObservableCollection<int> _quantities;

        private bool _isCondimentExist;
        private bool _useNavigationButton;
        private bool _startScroll;
        private bool _isProductImageVisible = true;
        private string _selectedProductImageUrl = string.Empty;
        private int _counterDraggingScroll;
        private bool _isMultiSKU;

        private Command<SfListView> _loadedCommand;
        private Command<ItemTappedEventArgs> _tapCommand;
        private Command<ItemAppearingEventArgs> _itemAppearingCommand;
        private Command<ItemTappedEventArgs> _condimentTapCommand;
        private Command<SfListView> _condimentLoadedCommand;
        private Command<ScrollStateChangedEventArgs> _itemScrolledCommand;
        private SfListView _condimentListView;
        private SfListView _productListView;
        /// <summary>
        /// Last non-zero horizontal offset seen by Scrollview_Scrolled; the next offset is compared
        /// with it to pick the swipe direction.
        /// </summary>
        private double _previousOffset;
        /// <summary>
        /// Direction read by ExecuteScroll; the navigation commands set it, and so does a swipe.
        /// </summary>
        private bool _isScrollToRight = false;
        /// <summary>
        /// Computed from the product list's displayed items but then used to index Items, so both
        /// must be in the same order.
        /// </summary>
        private int _selectedItemIndex;
        private bool _scrollInitiated;
        private double _productListHeight = 300;

        #endregion Private Variables Section

        #region Public Properties Section

        public ObservableRangeCollection<Models.Item> Items
        {
            get => _items;
            set => SetProperty(ref _items, value);
        }

        public ObservableRangeCollection<CondimentGroupViewModel> CondimentGroups
        {
            get => _condimentGroups;
            set => SetProperty(ref _condimentGroups, value);
        }

        public Models.Item SelectedItem
        {
            get => _selectedItem;
            set => SetProperty(ref _selectedItem, value);
        }

        public double CondimentListHeight
        {
            get => _condimentListHeight;
            set => SetProperty(ref _condimentListHeight, value);
        }

        public double ProductListHeight
        {
            get => _productListHeight;
            set => SetProperty(ref _productListHeight, value);
        }

        public bool IsQuantityVisible
        {
            get => _isQuantityVisible;
            set => SetProperty(ref _isQuantityVisible, value);
        }

        public int Quantity
        {
            get => _quantity;
            set => SetProperty(ref _quantity, value);
        }

        public bool UpdateMode
        {
            get => _updateMode;
            set => SetProperty(ref _updateMode, value);
        }

        public int ItemHeight
        {
            get => _itemHeight;
            set => SetProperty(ref _itemHeight, value);
        }

        public ObservableCollection<int> Quantities
        {
            get => _quantities;
            set => SetProperty(ref _quantities, value);
        }

        /// <summary>
        /// The command properties below are assigned once in the constructor and raise no change
        /// notification, so replacing one later would not reach bindings that already exist.
        /// </summary>
        public Command<SfListView>? LoadedCommand
        {
            get => _loadedCommand;
            protected set => _loadedCommand = value;
        }

        public Command<ItemTappedEventArgs>? TapCommand
        {
            get => _tapCommand;
            protected set => _tapCommand = value;
        }

        public Command<ItemAppearingEventArgs>? ItemAppearingCommand
        {
            get => _itemAppearingCommand;
            protected set => _itemAppearingCommand = value;
        }

        public Command<ItemTappedEventArgs>? CondimentTapCommand
        {
            get => _condimentTapCommand;
            protected set => _condimentTapCommand = value;
        }

        public Command<SfListView>? CondimentLoadedCommand
        {
            get => _condimentLoadedCommand;
            protected set => _condimentLoadedCommand = value;
        }

        public Command<ScrollStateChangedEventArgs>? ItemScrolledCommand
        {
            get => _itemScrolledCommand;
            protected set => _itemScrolledCommand = value;
        }

        /// <summary>
        /// Captured by OnCondimentListViewLoaded; OnCondimentTapped uses its SelectedItems to clear
        /// earlier choices in a single-choice group.
        /// </summary>
        public SfListView CondimentListView
        {
            get => _condimentListView;
            set => SetProperty(ref _condimentListView, value);
        }

        /// <summary>
        /// Captured by OnListViewLoaded; ExecuteScroll and Scrollview_Scrolled read its displayed
        /// items, then select and scroll it, so it must be set before they run.
        /// </summary>
        public SfListView ProductListView
        {
            get => _productListView;
            set => SetProperty(ref _productListView, value);
        }

        public double PreviousOffset
        {
            get => _previousOffset;
            set => SetProperty(ref _previousOffset, value);
        }

        public bool IsScrollToRight
        {
            get => _isScrollToRight;

            set => SetProperty(ref _isScrollToRight, value);
        }

        public int SelectedItemIndex
        {
            get => _selectedItemIndex;
            set => SetProperty(ref _selectedItemIndex, value);
        }

        public bool ScrollInitiated
        {
            get => _scrollInitiated;
            set => SetProperty(ref _scrollInitiated, value);
        }

        /// <summary>
        /// Set to true, a swipe may move the selection once;
        /// Scrollview_Scrolled clears it after one move.
        /// </summary>
        public bool StartScroll
        {
            get => _startScroll;
            set => SetProperty(ref _startScroll, value);
        }

        public bool IsCondimentExist
        {
            get => _isCondimentExist;
            set => SetProperty(ref _isCondimentExist, value);
        }

        /// <summary>
        /// True only while a next/previous command is running ExecuteScroll; the commands reset it
        /// to false right after.
        /// </summary>
        public bool UseNavigationButton
        {
            get => _useNavigationButton;
            set => SetProperty(ref _useNavigationButton, value);
        }

        /// <summary>
        /// True when there is more than one variant; computed in OnListViewLoaded from the Items
        /// count at that moment.
        /// </summary>
        public bool IsMultiSKU 
        {
            get => _isMultiSKU;
            set => SetProperty(ref _isMultiSKU, value);
        }

        public bool IsProductImageVisible
        {
            get => _isProductImageVisible;
            set => SetProperty(ref _isProductImageVisible, value);
        }

        public string SelectedProductImageUrl
        {
            get => _selectedProductImageUrl;
            set => SetProperty(ref _selectedProductImageUrl, value);
        }

        public ICommand ShowQuantityCommand { get; set; }
        public ICommand ScrollNextItem { get; set; }
        public ICommand ScrollPreviousItem { get; set; }

        #endregion Public Properties Section

        #region Constructor Section

        public ProductOrderViewModel()
        {
            // Collections are created here so the handlers can Clear, AddRange and ReplaceRange on
            // them without null checks.
            Items = new ObservableRangeCollection<Models.Item>();

            CondimentGroups = new ObservableRangeCollection<CondimentGroupViewModel>();

            LoadedCommand = new Command<SfListView>(OnListViewLoaded);

            TapCommand = new Command<ItemTappedEventArgs>(OnTapped);

            CondimentTapCommand = new Command<ItemTappedEventArgs>(OnCondimentTapped);

            CondimentLoadedCommand = new Command<SfListView>(OnCondimentListViewLoaded);

            ItemAppearingCommand = new Command<ItemAppearingEventArgs>(OnProductItemAppearing);

            ItemHeight = 50;

            Quantities = new ObservableCollection<int>();

            // Quantity choices run from 1 to 50 inclusive.
            for (int i = 1; i <= 50; i++)
            {
                Quantities.Add(i);
            }

            // Only shows the quantity picker; CondimentChanged hides it again when the variant
            // changes.
            ShowQuantityCommand = new Command(param =>
            {
                IsQuantityVisible = true;
            });

            // The navigation flag is raised only for the synchronous run of ExecuteScroll, so
            // anything reacting to UseNavigationButton sees true and then false around the variant
            // switch.
            ScrollNextItem = new Command(() =>
            {
                UseNavigationButton = true;
                IsScrollToRight = true;
                ExecuteScroll();
                UseNavigationButton = false;
            });

            ScrollPreviousItem = new Command(() =>
            {
                UseNavigationButton = true;
                IsScrollToRight = false;
                ExecuteScroll();
                UseNavigationButton = false;
            });
        }

        #endregion Constructor Section

        #region Public Methods Section

        /// <summary>
        /// Stores the product list and records whether there are several variants. If the list's
        /// source is an ObservableCollection of items, it selects the first item already flagged
        /// Selected and loads that item's condiments; if none is flagged, nothing is selected here.
        /// </summary>
        public void OnListViewLoaded(SfListView listView)
        {
            ProductListView = listView;

            IsMultiSKU = Items.Count > 1;

            if (listView.ItemsSource is ObservableCollection<Models.Item>)
            {
                ObservableCollection<Models.Item> collection = listView.ItemsSource as ObservableCollection<Models.Item>;
                if (collection != null && collection.Count > 0)
                {
                    var item = collection.FirstOrDefault(x => x.Selected == true);
                    if (item != null)
                    {
                        listView.SelectedItem = item;
                        LoadCondiment(item);
                    }
                }
            }

            // Runs whether or not a flagged item was found, passing the list to the
            // IPlatformMethods implementation resolved through DependencyService.
            DependencyService.Get<IPlatformMethods>().DisableScrolling(listView);
        }

        /// <summary>
        /// A tap makes the item SelectedItem, shows its image and rebuilds its condiments; taps on
        /// anything that is not an Item are ignored, and no item's Selected flag is changed here.
        /// </summary>
        public void OnTapped(ItemTappedEventArgs eventArgs)
        {
            if (eventArgs.DataItem != null && eventArgs.DataItem is Models.Item)
            {
                Models.Item item = eventArgs.DataItem as Models.Item;
                SelectedItem = item;
                SelectedProductImageUrl = item.ImageUrl;
                LoadCondiment(item);
            }
        }

        /// <summary>
        /// Rebuilds the condiment rows for the given variant, copying each condiment's Selected
        /// flag into its row; a null argument does nothing, not even the ProductChange message.
        /// </summary>
        public void LoadCondiment(Models.Item selected)
        {
            if (selected != null)
            {
                SelectedItem = selected;

                IsCondimentExist = (selected.CondimentGroups != null && selected.CondimentGroups.Count > 0) ? true : false;

                Quantity = selected.Quantity;

                List<CondimentGroupViewModel> items = new List<CondimentGroupViewModel>();

                #region Condiment Items

                if (selected.CondimentGroups != null && selected.CondimentGroups.Count > 0)
                {
                    foreach (var condimentGroup in selected.CondimentGroups)
                    {
                        // Each condiment becomes one row that repeats its group's id, description
                        // and multiple-choice flag, so the list is flat rather than nested.
                        foreach (var condiment in condimentGroup.Condiments)
                        {
                            // A price of 1.5 gives the caption "$1.50"; zero or negative prices
                            // give an empty caption.
                            var condimentViewModel = new CondimentGroupViewModel
                            {
                                UID = condiment.UID,
                                CondimentGroupID = condimentGroup.CondimentGroupID,
                                IsMultiple = condimentGroup.IsMultipleOption,
                                Description = condimentGroup.Description,
                                CondimentId = condiment.CondimentID,
                                CondimentDescription = condiment.Description,
                                IsChargeable = condiment.IsChargeable,
                                PLUId = condiment.PLUID,
                                PriceCaption = condiment.Price > 0 ? "$" + string.Format("{0:0.00}", condiment.Price) : string.Empty,
                                Price = condiment.Price,
                                Selected = condiment.Selected
                            };

                            items.Add(condimentViewModel);

                            // Condiments already flagged Selected are also added to the item's
                            // SelectedCondiment list. They are matched on group id and condiment
                            // id, so loading the same item twice adds no duplicates.
                            if (condiment.Selected)
                            {
                                var selectedCondiment = new CondimentItem
                                {
                                    UID = condimentViewModel.UID,
                                    CondimentGroupId = condimentViewModel.CondimentGroupID.ToString(),
                                    CondimentID = condimentViewModel.CondimentId,
                                    Description = condimentViewModel.CondimentDescription,
                                    Price = condimentViewModel.Price,
                                    PriceCaption = condimentViewModel.PriceCaption,
                                    PLUID = condimentViewModel.PLUId,
                                };

                                if (!SelectedItem.SelectedCondiment.Any(x => x.CondimentGroupId == selectedCondiment.CondimentGroupId && x.CondimentID == selectedCondiment.CondimentID))
                                {
                                    SelectedItem.SelectedCondiment.Add(selectedCondiment);
                                }
                            }
                        }
                    }
                }

                if (items.Count > 0)
                {
                    // Height is 50 per condiment row plus 50 per distinct group: 5 condiments in 2
                    // groups give (5 + 2) * 50 = 350.
                    var condimentGroupCount = items.GroupBy(x => x.CondimentGroupID).Count();

                    CondimentListHeight = (double.Parse(items.Count.ToString()) + condimentGroupCount) * 50;
                }

                // Clear followed by AddRange replaces the rows in place, so the bound list keeps
                // the same collection instance.
                CondimentGroups.Clear();
                CondimentGroups.AddRange(items);
                #endregion

                MessagingCenter.Send(this, "ProductChange", selected.Id);
            }
        }

        /// <summary>
        /// When an item flagged Selected appears in the product list, it becomes both the list's
        /// and the view model's selection, and its condiment rows are rebuilt. Unlike
        /// LoadCondiment, the rows start unselected and SelectedCondiment is left untouched.
        /// Nothing happens before OnListViewLoaded has stored the list.
        /// </summary>
        public void OnProductItemAppearing(ItemAppearingEventArgs eventArgs)
        {
            if (ProductListView == null)
            {
                return;
            }

                if (eventArgs.DataItem is Models.Item)
                {
                    Models.Item item = eventArgs.DataItem as Models.Item;
                    if (item != null && item.Selected)
                    {
                        ProductListView.SelectedItem = item;
                        SelectedItem = item;
                        IsCondimentExist = (item.CondimentGroups != null && item.CondimentGroups.Count > 0) ? true : false;
                    ObservableCollection<CondimentGroupViewModel> items = new ObservableCollection<CondimentGroupViewModel>();

                        #region Condiment Items

                        if (item.CondimentGroups != null && item.CondimentGroups.Count > 0)
                        {
                            foreach (var condimentGroup in item.CondimentGroups)
                            {
                                foreach (var condiment in condimentGroup.Condiments)
                                {
                                    var condimentViewModel = new CondimentGroupViewModel
                                    {
                                    UID = condiment.UID,
                                        CondimentGroupID = condimentGroup.CondimentGroupID,
                                        IsMultiple = condimentGroup.IsMultipleOption,
                                        Description = condimentGroup.Description,
                                        CondimentId = condiment.CondimentID,
                                        CondimentDescription = condiment.Description,
                                        IsChargeable = condiment.IsChargeable,
                                        PLUId = condiment.PLUID,
                                        PriceCaption = condiment.Price > 0 ? "$" + string.Format("{0:0.00}", condiment.Price) : "",
                                        Price = condiment.Price
                                    };

                                    items.Add(condimentViewModel);
                                }
                            }
                        }

                        // ReplaceRange swaps all rows in one call; with no condiments the list is
                        // emptied and the height keeps its last value.
                        CondimentGroups.ReplaceRange(items);

                        if(CondimentGroups.Count > 0)
                        {
                            var condimentGroupCount = CondimentGroups.GroupBy(x => x.CondimentGroupID).Count();

                            CondimentListHeight = (double.Parse(CondimentGroups.Count.ToString()) + condimentGroupCount) * 50;
                        }
                        #endregion

                        Quantity = item.Quantity;

                        MessagingCenter.Send(this, "ProductChange", item.Id);
                    }
                }
        }

        /// <summary>
        /// Toggles the tapped condiment row, updates the variant's SelectedCondiment list to match,
        /// then recomputes the variant total and broadcasts it as "UpdateItemTotal".
        /// </summary>
        public void OnCondimentTapped(ItemTappedEventArgs eventArgs)
        {
            if (eventArgs.DataItem != null && eventArgs.DataItem is CondimentGroupViewModel)
            {
                CondimentGroupViewModel condiment = eventArgs.DataItem as CondimentGroupViewModel;
                condiment.Selected = !condiment.Selected;

                if (condiment.Selected)
                {
                    if (SelectedItem != null && SelectedItem.SelectedCondiment != null)
                    {
                        // In a single-choice group, condiments already chosen in that group are
                        // deselected in the list view and removed from SelectedCondiment before
                        // the new one is added.
                        if (!condiment.IsMultiple)
                        {
                            // Group ids are compared as strings because CondimentItem stores
                            // CondimentGroupId as text.
                            var items = SelectedItem.SelectedCondiment.Where(x => x.CondimentGroupId == condiment.CondimentGroupID.ToString()).ToList();
                            if (items != null && items.Count > 0)
                            {
                                ObservableRangeCollection<CondimentGroupViewModel> selectedViewModel = new ObservableRangeCollection<CondimentGroupViewModel>();
                                ObservableCollection<CondimentItem> selectedModels = new ObservableCollection<CondimentItem>(); 
                                foreach (var item in items) 
                                { 
                                    // For each earlier choice, every row of the same group is
                                    // collected, so the loop below checks the whole group against
                                    // the list view's selected rows.
                                    var selected = CondimentGroups.Where(x => x.CondimentGroupID.ToString() == item.CondimentGroupId); 
                                    if (
                                        selected != null && selected.Count() > 0)
                                    
                                    { 
                                        selectedViewModel.AddRange(selected); 
                                    } 
                                    
                                    selectedModels.Add(item);
                                }
                                foreach (var item in selectedViewModel)
                                {
                                    // Rows are matched on group id and condiment id. A match is
                                    // unselected and dropped from the list view's selection, and
                                    // the loop stops once nothing remains selected.
                                    var existItem = CondimentListView.SelectedItems.FirstOrDefault(x => ((CondimentGroupViewModel)x).CondimentGroupID == item.CondimentGroupID && ((CondimentGroupViewModel)x).CondimentId == item.CondimentId);
                                    if (existItem != null)
                                    {
                                        ((CondimentGroupViewModel)existItem).Selected = false;
                                        CondimentListView.SelectedItems.Remove(existItem);
                                    }

                                    if (CondimentListView.SelectedItems.Count == 0)
                                    {
                                        break;
                                    }
                                }

                                // These are the same instances held in SelectedCondiment, so
                                // Remove takes them out directly; the loop stops early once the
                                // list is empty.
                                foreach (var item in selectedModels)
                                {
                                    SelectedItem.SelectedCondiment.Remove(item);

                                    if (SelectedItem.SelectedCondiment.Count == 0)
                                    {
                                        break;
                                    }
                                }
                            }
                        }

                        // The new choice is stored as a CondimentItem copied from the row, with
                        // the group id turned into a string.
                        var SelectedItemCondiment = new CondimentItem
                        {
                            UID = condiment.UID,
                            CondimentGroupId = condiment.CondimentGroupID.ToString(),
                            CondimentID = condiment.CondimentId,
                            Description = condiment.CondimentDescription,
                            Price = condiment.Price,
                            PriceCaption = condiment.PriceCaption,
                            PLUID = condiment.PLUId,
                        };

                        SelectedItem.SelectedCondiment.Add(SelectedItemCondiment);
                    }
                }
                else
                {
                    // Unselecting removes the first stored condiment that has the same group and
                    // condiment id, if there is one.
                    var SelectedItemCondiment = SelectedItem.SelectedCondiment.FirstOrDefault(x => x.CondimentGroupId == condiment.CondimentGroupID.ToString() && x.CondimentID == condiment.CondimentId);
                    if (SelectedItemCondiment != null)
                    {
                        SelectedItem.SelectedCondiment.Remove(SelectedItemCondiment);
                    }
                }

                decimal selectedPrice = 0.00m;
                decimal itemTotalPrice = 0.00m;

                // Only positive condiment prices are added to the extras.
                foreach (var item in SelectedItem.SelectedCondiment)
                {
                    if (item.Price > 0.00m)
                    {
                        selectedPrice = selectedPrice + item.Price;
                    }
                }

                // Total is quantity times (base price plus extras): quantity 2, price 5.00 and one
                // 1.50 condiment give 2 * (5.00 + 1.50) = 13.00.
                itemTotalPrice = (SelectedItem.Quantity * (SelectedItem.Price + selectedPrice));


                MessagingCenter.Send(this, "UpdateItemTotal", itemTotalPrice);
            }
        }

        /// <summary>
        /// Stores the condiment list and, when its source is an ObservableCollection of condiment
        /// rows, makes the first row flagged Selected the list's selected item. Any other source
        /// type returns before DisableScrolling is called.
        /// </summary>
        public void OnCondimentListViewLoaded(SfListView listView)
        {
            CondimentListView = listView;

            if (!(listView.ItemsSource is ObservableCollection<CondimentGroupViewModel>))
            {
                return;
            }

            ObservableCollection<CondimentGroupViewModel> collection = listView.ItemsSource as ObservableCollection<CondimentGroupViewModel>;
            var firstSelected = collection.FirstOrDefault(x => x.Selected == true);
            if (firstSelected != null)
            {
                listView.SelectedItem = firstSelected;
            }
            DependencyService.Get<IPlatformMethods>().DisableScrolling(listView);
        }

        /// <summary>
        /// Turns a horizontal swipe into a one-step variant change. An offset of zero is ignored
        /// and leaves PreviousOffset unchanged.
        /// </summary>
        private void Scrollview_Scrolled(object sender, ScrolledEventArgs e)
        {
            if (e.ScrollX == 0)
            {
                return;
            }

            if (StartScroll)
            {
                StartScroll = false;
                SelectedItemIndex = ProductListView.DataSource.DisplayItems.IndexOf(SelectedItem);
                // Direction comes from the last offset: going from 120 to 180 counts as right and
                // 180 to 120 as left; an equal offset counts as left.
                IsScrollToRight = e.ScrollX > PreviousOffset;
                if (IsScrollToRight)
                {
                    // Moving right stops at the last item, so with 3 items an index of 2 stays 2.
                    // From an index of -1 (no match), moving right gives 0.
                    if (SelectedItemIndex < Items.Count - 1)
                    {
                        SelectedItemIndex++;
                    }
                }
                else
                {
                    if (SelectedItemIndex > 0)
                    {
                        SelectedItemIndex--;
                    }
                    else
                    {
                        // With no variant selected yet (-1), the first one is taken.
                        SelectedItemIndex = 0;
                    }
                }

                // All Selected flags are cleared first, so only the new item stays flagged.
                foreach (var item in Items)
                {
                    item.Selected = false;
                }

                var newItem = Items[SelectedItemIndex];

                if (newItem != null)
                {
                    newItem.Selected = true;
                }

                SelectedItem = newItem;

                // CondimentChanged resets the new item's chosen condiments and rebuilds the rows
                // before the list moves to it.
                CondimentChanged(SelectedItem);

                ProductListView.SelectedItem = newItem;
                ProductListView.ScrollTo(SelectedItem, ScrollToPosition.Center, true);
                ProductListView.RefreshView();
            }

            // Updated on every non-zero offset, whether or not a move was made, so direction is
            // always judged against the latest position.
            PreviousOffset = e.ScrollX;
        }

        /// <summary>
        /// Makes the same one-step move as Scrollview_Scrolled, but the direction comes from
        /// IsScrollToRight as set by the navigation commands, with no StartScroll gating.
        /// </summary>
        private void ExecuteScroll()
        {
            SelectedItemIndex = ProductListView.DataSource.DisplayItems.IndexOf(SelectedItem);
            if (IsScrollToRight)
            {
                if (SelectedItemIndex < Items.Count - 1)
                {
                    SelectedItemIndex += 1;
                }
            }
            else
            {
                if (SelectedItemIndex > 0)
                {
                    SelectedItemIndex -= 1;
                }
                else
                {
                    // With no variant selected yet (-1), the first one is taken.
                    SelectedItemIndex = 0;
                }
            }

            foreach (var item in Items)
            {
                item.Selected = false;
            }

            var newItem = Items[SelectedItemIndex];

            if (newItem != null)
            {
                newItem.Selected = true;
            }

            SelectedItem = newItem;

            // Rebuilding here discards any condiments chosen earlier on the new item.
            CondimentChanged(SelectedItem);

            ProductListView.SelectedItem = newItem;
            ProductListView.ScrollTo(SelectedItem, ScrollToPosition.Center, true);
            ProductListView.RefreshView();
        }

        /// <summary>
        /// Prepares a newly navigated variant: gives it a fresh, empty SelectedCondiment list,
        /// rebuilds unselected condiment rows, hides the quantity picker, copies its quantity and
        /// broadcasts ProductChange. The item passed in must not be null.
        /// </summary>
        private void CondimentChanged(Models.Item item)
        {
            item.SelectedCondiment = new ObservableCollection<CondimentItem>();
            ObservableCollection<CondimentGroupViewModel> items = new ObservableCollection<CondimentGroupViewModel>();

            IsCondimentExist = (item.CondimentGroups != null && item.CondimentGroups.Count > 0) ? true : false;

            #region Condiment Items

            if (item.CondimentGroups != null && item.CondimentGroups.Count > 0)
            {
                foreach (var condimentGroup in item.CondimentGroups)
                {
                    foreach (var condiment in condimentGroup.Condiments)
                    {
                        var condimentViewModel = new CondimentGroupViewModel
                        {
                            UID = condiment.UID,
                            CondimentGroupID = condimentGroup.CondimentGroupID,
                            IsMultiple = condimentGroup.IsMultipleOption,
                            Description = condimentGroup.Description,
                            CondimentId = condiment.CondimentID,
                            CondimentDescription = condiment.Description,
                            IsChargeable = condiment.IsChargeable,
                            PLUId = condiment.PLUID,
                            PriceCaption = condiment.Price > 0 ? "$" + string.Format("{0:0.00}", condiment.Price) : "",
                            Price = condiment.Price
                        };

                        items.Add(condimentViewModel);
                    }
                }
            }

            CondimentGroups.ReplaceRange(items);

            if (CondimentGroups.Count > 0)
            {
                var condimentGroupCount = CondimentGroups.GroupBy(x => x.CondimentGroupID).Count();

                CondimentListHeight = (double.Parse(CondimentGroups.Count.ToString()) + condimentGroupCount) * 50;
            }

            #endregion

            IsQuantityVisible = false;
            Quantity = item.Quantity;
            MessagingCenter.Send(this, "ProductChange", item.Id);
        }

        #endregion Public Methods Section
    }
}
