// Stand-in for _explorer.Tree.TreeNodeAdv (a row of a TreeViewAdv; its Tag is the model Node).
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace _explorer.Tree
{
    public class TreeNodeAdv
    {
        private readonly TreeViewAdv tree;
        internal readonly List<TreeNodeAdv> children = new List<TreeNodeAdv>();
        private readonly ReadOnlyCollection<TreeNodeAdv> childrenView;

        internal TreeNodeAdv(TreeViewAdv tree, object tag)
        {
            this.tree = tree;
            Tag = tag;
            childrenView = new ReadOnlyCollection<TreeNodeAdv>(children);
        }

        /// <summary>
        /// The model Node shown by this row; null for the tree's Root.
        /// </summary>
        public object Tag { get; private set; }

        /// <summary>
        /// The parent row; a top-level row's Parent is the tree's Root.
        /// </summary>
        public TreeNodeAdv Parent { get; internal set; }

        public ReadOnlyCollection<TreeNodeAdv> Children
        {
            get { return childrenView; }
        }

        public bool IsSelected
        {
            get { return tree.SelectedNode == this; }
            set
            {
                if (value)
                    tree.SelectedNode = this;
                else if (tree.SelectedNode == this)
                    tree.SelectedNode = null;
            }
        }

        /// <summary>
        /// Expands this row and every row below it.
        /// </summary>
        public void ExpandAll()
        {
            SetExpanded(this);
            tree.UpdateRows();
        }

        private static void SetExpanded(TreeNodeAdv n)
        {
            n.IsExpanded = true;
            foreach (TreeNodeAdv c in n.children)
                SetExpanded(c);
        }

        internal bool IsExpanded { get; set; }

        /// <summary>
        /// 0 for a top-level row.
        /// </summary>
        internal int Level
        {
            get
            {
                int level = -1;
                for (TreeNodeAdv p = Parent; p != null; p = p.Parent)
                    level++;
                return level;
            }
        }
    }
}
