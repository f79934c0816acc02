// Stand-in for _explorer.Tree.TreeModel (the node model a TreeViewAdv shows).
using System;
using System.Collections.ObjectModel;

namespace _explorer.Tree
{
    public class TreeModel
    {
        private readonly Node root;

        public TreeModel()
        {
            root = new Node();
            root.Owner = this;
        }

        /// <summary>
        /// The top-level nodes.
        /// </summary>
        public Collection<Node> Nodes
        {
            get { return root.Nodes; }
        }

        internal Node Root
        {
            get { return root; }
        }

        /// <summary>
        /// Raised when any node of the model is added, removed or changed.
        /// </summary>
        internal event EventHandler Changed;

        internal void OnChanged()
        {
            EventHandler h = Changed;
            if (h != null)
                h(this, EventArgs.Empty);
        }
    }
}
