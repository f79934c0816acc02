// Stand-in for _explorer.Tree.Node (a node of the outside multi-column tree library's TreeModel).
// Adding or removing child nodes, or changing Text/Image, tells the model, which tells the views
// showing it.
using System;
using System.Collections.ObjectModel;
using System.Drawing;

namespace _explorer.Tree
{
    public class Node
    {
        private readonly Collection<Node> nodes;
        private string text;
        private Image image;

        public Node()
            : this(string.Empty)
        {
        }

        public Node(string text)
        {
            this.text = text;
            nodes = new OwnedCollection<Node>(n => n.Parent = this, n => n.Parent = null, NotifyModel);
        }

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                NotifyModel();
            }
        }

        public Image Image
        {
            get { return image; }
            set
            {
                image = value;
                NotifyModel();
            }
        }

        public object Tag { get; set; }

        public Collection<Node> Nodes
        {
            get { return nodes; }
        }

        internal Node Parent { get; set; }

        /// <summary>
        /// Set only on the hidden root node of a TreeModel.
        /// </summary>
        internal TreeModel Owner { get; set; }

        internal void NotifyModel()
        {
            Node n = this;
            while (n.Parent != null)
                n = n.Parent;
            if (n.Owner != null)
                n.Owner.OnChanged();
        }
    }

    /// <summary>
    /// A collection whose items point back at its owner: attach runs for each item put in, detach
    /// for each item taken out, and changed after every change. Node.Nodes and TreeViewAdv.Columns
    /// use it.
    /// </summary>
    internal class OwnedCollection<T> : Collection<T>
    {
        private readonly Action<T> attach;
        private readonly Action<T> detach;
        private readonly Action changed;

        public OwnedCollection(Action<T> attach, Action<T> detach, Action changed)
        {
            this.attach = attach;
            this.detach = detach;
            this.changed = changed;
        }

        protected override void InsertItem(int index, T item)
        {
            attach(item);
            base.InsertItem(index, item);
            changed();
        }

        protected override void RemoveItem(int index)
        {
            detach(this[index]);
            base.RemoveItem(index);
            changed();
        }
    }
}
