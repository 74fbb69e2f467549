// Stands in for Syncfusion's SfListView (Syncfusion.Maui.ListView). It draws nothing: it keeps its items,
// selection, templates and grouping, asks QueryItemSize for each shown item whenever its items change, and
// raises ItemTapped (and GroupExpanding for a collapsed group's header) through SendItemTapped, which stands
// for a user's tap. Loaded is MAUI's own, raised once the list is in a window.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Syncfusion.Maui.DataSource;

namespace Syncfusion.Maui.ListView;

public enum AutoFitMode { DynamicHeight }

public enum SelectionMode { None, Single }

public enum ItemType { Record, GroupHeader }

public class SfListView : View
{
    public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), null,
        propertyChanged: (bindable, oldValue, newValue) => ((SfListView)bindable).OnItemsSourceChanged((IEnumerable)oldValue, (IEnumerable)newValue));
    public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfListView), null, BindingMode.TwoWay,
        propertyChanged: (bindable, oldValue, newValue) => ((SfListView)bindable).OnSelectedItemChanged(newValue));
    public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SfListView), SelectionMode.Single);
    public static readonly BindableProperty IsScrollingEnabledProperty = BindableProperty.Create(nameof(IsScrollingEnabled), typeof(bool), typeof(SfListView), true);
    public static readonly BindableProperty AutoFitModeProperty = BindableProperty.Create(nameof(AutoFitMode), typeof(AutoFitMode), typeof(SfListView), AutoFitMode.DynamicHeight);
    public static readonly BindableProperty ItemSizeProperty = BindableProperty.Create(nameof(ItemSize), typeof(double), typeof(SfListView), 0d);
    public static readonly BindableProperty IsStickyGroupHeaderProperty = BindableProperty.Create(nameof(IsStickyGroupHeader), typeof(bool), typeof(SfListView), false);
    public static readonly BindableProperty AllowGroupExpandCollapseProperty = BindableProperty.Create(nameof(AllowGroupExpandCollapse), typeof(bool), typeof(SfListView), false);
    public static readonly BindableProperty SelectionBackgroundProperty = BindableProperty.Create(nameof(SelectionBackground), typeof(Brush), typeof(SfListView), null);
    public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView), null);
    public static readonly BindableProperty GroupHeaderTemplateProperty = BindableProperty.Create(nameof(GroupHeaderTemplate), typeof(DataTemplate), typeof(SfListView), null);
    public static readonly BindableProperty SelectedItemTemplateProperty = BindableProperty.Create(nameof(SelectedItemTemplate), typeof(DataTemplate), typeof(SfListView), null);

    public event EventHandler<ItemTappedEventArgs> ItemTapped;
    public event EventHandler<QueryItemSizeEventArgs> QueryItemSize;
    public event EventHandler<GroupExpandCollapseChangingEventArgs> GroupExpanding;

    public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
    public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();
    public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
    public bool IsScrollingEnabled { get => (bool)GetValue(IsScrollingEnabledProperty); set => SetValue(IsScrollingEnabledProperty, value); }
    public AutoFitMode AutoFitMode { get => (AutoFitMode)GetValue(AutoFitModeProperty); set => SetValue(AutoFitModeProperty, value); }
    public double ItemSize { get => (double)GetValue(ItemSizeProperty); set => SetValue(ItemSizeProperty, value); }
    public bool IsStickyGroupHeader { get => (bool)GetValue(IsStickyGroupHeaderProperty); set => SetValue(IsStickyGroupHeaderProperty, value); }
    public bool AllowGroupExpandCollapse { get => (bool)GetValue(AllowGroupExpandCollapseProperty); set => SetValue(AllowGroupExpandCollapseProperty, value); }
    public Brush SelectionBackground { get => (Brush)GetValue(SelectionBackgroundProperty); set => SetValue(SelectionBackgroundProperty, value); }
    public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
    public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
    public DataTemplate SelectedItemTemplate { get => (DataTemplate)GetValue(SelectedItemTemplateProperty); set => SetValue(SelectedItemTemplateProperty, value); }

    public DataSource.DataSource DataSource { get; } = new DataSource.DataSource();

    public void CollapseGroup(GroupResult group) => group.IsExpand = false;

    public void ExpandGroup(GroupResult group) => group.IsExpand = true;

    public void CollapseAll()
    {
        foreach (var group in DataSource.Groups)
            group.IsExpand = false;
    }

    public void ScrollTo(object item, ScrollToPosition position, bool disableAnimation)
    {
    }

    public void RefreshView() => QueryItemSizes();

    /// <summary>
    /// Does what a user's tap on a shown item does: raises ItemTapped, then expands or collapses a
    /// tapped group header (raising GroupExpanding first when expanding), or selects a tapped item.
    /// </summary>
    public void SendItemTapped(object item)
    {
        var group = item as GroupResult;
        ItemTapped?.Invoke(this, new ItemTappedEventArgs { DataItem = item, ItemType = group != null ? ItemType.GroupHeader : ItemType.Record });
        if (group != null)
        {
            if (!AllowGroupExpandCollapse)
                return;
            if (!group.IsExpand)
            {
                GroupExpanding?.Invoke(this, new GroupExpandCollapseChangingEventArgs { Groups = new List<GroupResult> { group } });
                ExpandGroup(group);
            }
            else
            {
                CollapseGroup(group);
            }
        }
        else if (SelectionMode != SelectionMode.None)
        {
            SelectedItem = item;
        }
    }

    private void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
    {
        if (oldValue is INotifyCollectionChanged oldCollection)
            oldCollection.CollectionChanged -= OnCollectionChanged;
        if (newValue is INotifyCollectionChanged newCollection)
            newCollection.CollectionChanged += OnCollectionChanged;
        DataSource.Source = newValue;
        QueryItemSizes();
    }

    private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => QueryItemSizes();

    private void OnSelectedItemChanged(object newValue)
    {
        SelectedItems.Clear();
        if (newValue != null)
            SelectedItems.Add(newValue);
    }

    private void QueryItemSizes()
    {
        if (QueryItemSize == null)
            return;
        foreach (var item in DataSource.DisplayItems)
        {
            QueryItemSize(this, new QueryItemSizeEventArgs
            {
                DataItem = item,
                ItemType = item is GroupResult ? ItemType.GroupHeader : ItemType.Record,
                ItemSize = ItemSize
            });
        }
    }
}
