// Stands in for the event args of Syncfusion's SfListView (Syncfusion.Maui.ListView), with the members the app reads.
using Syncfusion.Maui.DataSource;

namespace Syncfusion.Maui.ListView;

public class ItemTappedEventArgs : EventArgs
{
    public object DataItem { get; set; }

    public ItemType ItemType { get; set; }
}

public class ItemAppearingEventArgs : EventArgs
{
    public object DataItem { get; set; }
}

public class ScrollStateChangedEventArgs : EventArgs
{
}

public class QueryItemSizeEventArgs : EventArgs
{
    public object DataItem { get; set; }

    public ItemType ItemType { get; set; }

    public double ItemSize { get; set; }

    public bool Handled { get; set; }
}

public class GroupExpandCollapseChangingEventArgs : EventArgs
{
    public List<GroupResult> Groups { get; set; }
}
