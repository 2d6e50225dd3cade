using System;
using System.Collections.ObjectModel;

namespace VALRADOR.Windows.DirectX.Graph
{
    /// <summary>
    /// An adornment can belong to only one graph. The collection sets Graph on items as they are
    /// added or set and clears it as they are removed or replaced, keeping the graph's own list in
    /// step.
    /// </summary>
    public class GraphAdornmentCollection : Collection<GraphAdornment>
    {
        protected D3DGraph graph;
        internal GraphAdornmentCollection(D3DGraph graph)
        {
            if (graph == null)
            {
                throw new ArgumentNullException();
            }
            this.graph = graph;
        }

        protected override void InsertItem(int index, GraphAdornment item)
        {
            // This check runs before the insert, so an item owned by another graph leaves this
            // collection unchanged.
            if (item.Graph != null)
            {
                throw new ArgumentException("Adornment already belongs to a graph");
            }
            base.InsertItem(index, item);
            item.Graph = graph;
            graph.AddAdornment(item);
        }

        protected override void SetItem(int index, GraphAdornment item)
        {
            // A replaced slot detaches its old item and attaches the new one, with the same
            // check as an insert.
            if (item.Graph != null)
            {
                throw new ArgumentException("Adornment already belongs to a graph");
            }
            GraphAdornment old = this[index];
            base.SetItem(index, item);
            graph.RemoveAdornment(old);
            old.Graph = null;
            item.Graph = graph;
            graph.AddAdornment(item);
        }

        protected override void RemoveItem(int index)
        {
            GraphAdornment item = this[index];
            base.RemoveItem(index);
            graph.RemoveAdornment(item);
            item.Graph = null;
        }

        protected override void ClearItems()
        {
            // Each item is detached before the base list is emptied, because once it is emptied
            // the items can no longer be reached.
            foreach (GraphAdornment i in Items)
            {
                graph.RemoveAdornment(i);
                i.Graph = null;
            }
            base.ClearItems();
        }
    }
}
