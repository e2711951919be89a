/*
 * Named tree node; each item starts with an empty observable child list, which grows to form
 * nested levels.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PrisaTec.Portable
{
    public class Item
    {
        public Item(string name)
        {
            Name = name;
            Children = new ObservableCollection<Item>();
        }

        public string Name { get; set; }

        public IList<Item> Children { get; set; }
    }
}
