// Stands in for Syncfusion's Syncfusion.Maui.DataSource: the grouping a list view applies to its items.
// Groups follow the first descriptor's KeySelector in the order keys first appear; a group keeps its
// GroupResult (and so its IsExpand) while its key stays.
using System.Collections;
using System.Collections.ObjectModel;

namespace Syncfusion.Maui.DataSource;

public class DataSource
{
    private List<GroupResult> _groups = new List<GroupResult>();

    public IEnumerable Source { get; set; }

    public ObservableCollection<GroupDescriptor> GroupDescriptors { get; } = new ObservableCollection<GroupDescriptor>();

    public IReadOnlyList<GroupResult> Groups
    {
        get
        {
            var descriptor = GroupDescriptors.FirstOrDefault();
            var groups = new List<GroupResult>();
            if (descriptor != null && Source != null)
            {
                foreach (var item in Source)
                {
                    var key = descriptor.KeySelector(item);
                    var group = groups.FirstOrDefault(g => Equals(g.Key, key));
                    if (group == null)
                    {
                        group = _groups.FirstOrDefault(g => Equals(g.Key, key)) ?? new GroupResult { Key = key };
                        group.Items = new List<object>();
                        groups.Add(group);
                    }
                    ((List<object>)group.Items).Add(item);
                }
            }
            _groups = groups;
            return groups;
        }
    }

    /// <summary>
    /// What the list shows, top to bottom: each group's header followed by its items while it is
    /// expanded, or just the items when nothing groups them.
    /// </summary>
    public IList<object> DisplayItems
    {
        get
        {
            if (GroupDescriptors.Count == 0)
                return Source?.Cast<object>().ToList() ?? new List<object>();
            var items = new List<object>();
            foreach (var group in Groups)
            {
                items.Add(group);
                if (group.IsExpand)
                    items.AddRange(group.Items.Cast<object>());
            }
            return items;
        }
    }
}

public class GroupDescriptor
{
    public string PropertyName { get; set; }

    public Func<object, object> KeySelector { get; set; }
}

public class GroupResult
{
    public object Key { get; internal set; }

    public IEnumerable Items { get; internal set; }

    public bool IsExpand { get; set; } = true;
}
