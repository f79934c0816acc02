// Stand-in for _explorer.Tree.Node (a node of the outside multi-column tree library's TreeModel).
// Adding or removing child nodes, or changing Text/Image, tells the model, which tells the views
// showing it.
using System.Collections.ObjectModel;
using System.Drawing;

namespace _explorer.Tree
{
    public class Node
    {
        private readonly NodeCollection nodes;
        private string text;
        private Image image;

        public Node()
            : this(string.Empty)
        {
        }

        public Node(string text)
        {
            this.text = text;
            nodes = new NodeCollection(this);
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

        /// <summary>Set only on the hidden root node of a TreeModel.</summary>
        internal TreeModel Owner { get; set; }

        internal void NotifyModel()
        {
            Node n = this;
            while (n.Parent != null)
                n = n.Parent;
            if (n.Owner != null)
                n.Owner.OnChanged();
        }

        private class NodeCollection : Collection<Node>
        {
            private readonly Node owner;

            public NodeCollection(Node owner)
            {
                this.owner = owner;
            }

            protected override void InsertItem(int index, Node item)
            {
                if (item.Parent != null && item.Parent != owner)
                    item.Parent.Nodes.Remove(item);
                item.Parent = owner;
                base.InsertItem(index, item);
                owner.NotifyModel();
            }

            protected override void SetItem(int index, Node item)
            {
                this[index].Parent = null;
                item.Parent = owner;
                base.SetItem(index, item);
                owner.NotifyModel();
            }

            protected override void RemoveItem(int index)
            {
                this[index].Parent = null;
                base.RemoveItem(index);
                owner.NotifyModel();
            }

            protected override void ClearItems()
            {
                foreach (Node n in this)
                    n.Parent = null;
                base.ClearItems();
                owner.NotifyModel();
            }
        }
    }
}
