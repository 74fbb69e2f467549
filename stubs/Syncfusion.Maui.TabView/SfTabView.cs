// Stands in for Syncfusion's SfTabView (Syncfusion.Maui.TabView). It draws nothing: its items are logical
// children (so each item's Content gets the tree's BindingContext and window), SelectedIndex marks one item
// selected, and SendTabItemTapped, which stands for a user's tap, selects the item and then raises TabItemTapped.
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Syncfusion.Maui.TabView;

public enum TabBarPlacement { Top }

public enum TabWidthMode { Default }

public class SfTabView : View
{
    public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfTabView), 0, BindingMode.TwoWay,
        propertyChanged: (bindable, oldValue, newValue) => ((SfTabView)bindable).UpdateSelection());
    public static readonly BindableProperty TabBarPlacementProperty = BindableProperty.Create(nameof(TabBarPlacement), typeof(TabBarPlacement), typeof(SfTabView), TabBarPlacement.Top);
    public static readonly BindableProperty TabBarHeightProperty = BindableProperty.Create(nameof(TabBarHeight), typeof(double), typeof(SfTabView), 0d);
    public static readonly BindableProperty TabWidthModeProperty = BindableProperty.Create(nameof(TabWidthMode), typeof(TabWidthMode), typeof(SfTabView), TabWidthMode.Default);
    public static readonly BindableProperty IndicatorBackgroundProperty = BindableProperty.Create(nameof(IndicatorBackground), typeof(Brush), typeof(SfTabView), null);

    public SfTabView()
    {
        Items.CollectionChanged += OnItemsChanged;
    }

    public event EventHandler<TabItemTappedEventArgs> TabItemTapped;

    public ObservableCollection<SfTabItem> Items { get; } = new ObservableCollection<SfTabItem>();
    public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
    public TabBarPlacement TabBarPlacement { get => (TabBarPlacement)GetValue(TabBarPlacementProperty); set => SetValue(TabBarPlacementProperty, value); }
    public double TabBarHeight { get => (double)GetValue(TabBarHeightProperty); set => SetValue(TabBarHeightProperty, value); }
    public TabWidthMode TabWidthMode { get => (TabWidthMode)GetValue(TabWidthModeProperty); set => SetValue(TabWidthModeProperty, value); }
    public Brush IndicatorBackground { get => (Brush)GetValue(IndicatorBackgroundProperty); set => SetValue(IndicatorBackgroundProperty, value); }

    public void SendTabItemTapped(int index)
    {
        SelectedIndex = index;
        TabItemTapped?.Invoke(this, new TabItemTappedEventArgs());
    }

    private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Reset)
            ClearLogicalChildren();
        foreach (SfTabItem item in e.OldItems ?? Array.Empty<SfTabItem>())
            RemoveLogicalChild(item);
        foreach (SfTabItem item in e.NewItems ?? Array.Empty<SfTabItem>())
            AddLogicalChild(item);
        UpdateSelection();
    }

    private void UpdateSelection()
    {
        for (int i = 0; i < Items.Count; i++)
            Items[i].IsSelected = i == SelectedIndex;
    }
}

public class TabItemTappedEventArgs : EventArgs
{
}
