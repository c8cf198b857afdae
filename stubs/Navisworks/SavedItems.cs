// Stand-in for the Navisworks host program: saved items (groups, selection sets) and searches.
using System;
using System.Collections.Generic;

namespace Autodesk.Navisworks.Api
{
    /// <summary>
    /// An item saved in the document: a selection set, a group or a Timeliner task.
    /// </summary>
    public abstract class SavedItem
    {
        public string DisplayName { get; set; } = "";

        public bool IsGroup { get { return this is GroupItem; } }
    }

    /// <summary>
    /// A saved item holding other saved items.
    /// </summary>
    public class GroupItem : SavedItem
    {
        public List<SavedItem> Children { get; } = new List<SavedItem>();
    }

    /// <summary>
    /// A saved selection: explicit items, or a search that finds them.
    /// </summary>
    public class SelectionSet : SavedItem
    {
        public ModelItemCollection ExplicitModelItems { get; } = new ModelItemCollection();

        public bool HasExplicitModelItems { get { return ExplicitModelItems.Count > 0; } }

        public Search Search { get; set; }

        public bool HasSearch { get { return Search != null; } }

        /// <summary>
        /// The set's items: the search's result if it has a search, else its explicit items.
        /// </summary>
        public ModelItemCollection GetSelectedItems(Document document)
        {
            return HasSearch ? Search.FindAll(document, false) : ExplicitModelItems;
        }
    }

    /// <summary>
    /// Finds the items that have a property, by category and property display names, whose value
    /// reads as Value (VariantData.ToString, case ignored).
    /// </summary>
    public class Search
    {
        public string CategoryDisplayName { get; set; } = "";

        public string PropertyDisplayName { get; set; } = "";

        public string Value { get; set; } = "";

        /// <summary>
        /// Walks every item of every model in tree order; the flag is taken and not used.
        /// </summary>
        public ModelItemCollection FindAll(Document document, bool flag)
        {
            ModelItemCollection found = new ModelItemCollection();
            foreach (Model model in document.Models)
            {
                Collect(model.RootItem, found);
            }
            return found;
        }

        private void Collect(ModelItem item, ModelItemCollection found)
        {
            if (item == null) return;
            PropertyCategory category = item.PropertyCategories.FindCategoryByDisplayName(CategoryDisplayName);
            DataProperty property = category == null ? null : category.Properties.Find(p => p.DisplayName == PropertyDisplayName);
            if (property != null && string.Equals(property.Value.ToString(), Value, StringComparison.OrdinalIgnoreCase))
            {
                found.Add(item);
            }
            foreach (ModelItem child in item.Children)
            {
                Collect(child, found);
            }
        }
    }

    /// <summary>
    /// Names a saved selection set, by its dotted path through the groups (e.g. "Floors.Level 1")
    /// or by its name alone.
    /// </summary>
    public class SelectionSource
    {
        public SelectionSource(string setName)
        {
            SetName = setName;
        }

        public string SetName { get; private set; }

        /// <summary>
        /// The named set's items; empty when the document has no such set.
        /// </summary>
        public ModelItemCollection TryGetSelectedItems(Document document)
        {
            SelectionSet set = Find(document.SelectionSets.RootItem, "");
            return set == null ? new ModelItemCollection() : set.GetSelectedItems(document);
        }

        private SelectionSet Find(SavedItem item, string path)
        {
            string name = item.DisplayName.Length == 0 ? path : (path.Length > 0 ? path + "." + item.DisplayName : item.DisplayName);
            SelectionSet set = item as SelectionSet;
            if (set != null && (name == SetName || set.DisplayName == SetName)) return set;
            GroupItem group = item as GroupItem;
            if (group == null) return null;
            foreach (SavedItem child in group.Children)
            {
                SelectionSet found = Find(child, name);
                if (found != null) return found;
            }
            return null;
        }
    }

    /// <summary>
    /// A list of selection sources.
    /// </summary>
    public class SelectionSourceCollection : List<SelectionSource>
    {
    }
}
