/*
 * Exposes a DependencyObject's visual-tree links through ILinqTree. Children lazily yields each
 * visual child by index through VisualTreeHelper, and Parent reads the visual parent on every
 * access.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace LinqToVisualTree
{
    public class VisualTreeAdapter : ILinqTree<DependencyObject>
    {
        private DependencyObject _item;

        public VisualTreeAdapter(DependencyObject item)
        {
            _item = item;
        }

        public IEnumerable<DependencyObject> Children()
        {
            // The child count is read once, when enumeration starts.
            for (int i = 0, count = VisualTreeHelper.GetChildrenCount(_item); i < count; i++)
            {
                yield return VisualTreeHelper.GetChild(_item, i);
            }
        }

        public DependencyObject Parent {
            get { return VisualTreeHelper.GetParent(_item); }
        }
    }
}
