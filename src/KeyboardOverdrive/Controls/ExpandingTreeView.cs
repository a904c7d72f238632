using System.Windows.Forms;
using System.Collections.Generic;
using KeyboardOverdrive.Forms;

namespace KeyboardOverdrive.Controls
{
    public class ExpandingTreeView : TreeView
    {
        List<TreeNode> expandedNodesSaved = new List<TreeNode>();

        /// <summary>
        /// Overrides the protected OnAfterSelect Method and sets a public counterpart
        /// </summary>
        public TreeViewEventArgs CurrentAfterSelect
        {
            get;
            private set;
        }

        /// <summary>
        /// The arguments are stored before the event is raised, so handlers already see them; the
        /// property stays null until the first selection.
        /// </summary>
        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            CurrentAfterSelect = e;
            base.OnAfterSelect(e);
        }

        /// <summary>
        /// If the treeNode that is expanding is an ExpandingFolderTreeNode, 
        /// the icon will change to displaying the open folder icon instead.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            // Base runs first so BeforeExpand handlers can set Cancel; the icon changes only when
            // the expansion goes ahead.
            base.OnBeforeExpand(e);

            if (e.Cancel == false)
                if (e.Node is ExpandingFolderTreeNode)
                {
                    ExpandingFolderTreeNode expandingNode = ((ExpandingFolderTreeNode)e.Node);
                    expandingNode.SetExpandedImage();
                }
        }

        /// <summary>
        /// If the treeNode that is collapsing is an ExpandingFolderTreeNode, 
        /// the icon will change to displaying the closed folder icon instead.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnBeforeCollapse(TreeViewCancelEventArgs e)
        {
            // Same order as in OnBeforeExpand, so a cancelled collapse keeps the open icon.
            base.OnBeforeCollapse(e);

            if (e.Cancel == false)
                if (e.Node is ExpandingFolderTreeNode)
                {
                    ExpandingFolderTreeNode expandingNode = ((ExpandingFolderTreeNode)e.Node);
                    expandingNode.SetCollapsedImage();
                }
        }

        /// <summary>
        /// Goes through all of the ExpandingTreeView's nodes and saves the ones 
        /// that are already expanded so they can be restored later
        /// </summary>
        public void SaveExistingExpansionStates()
        {
            // Cleared first so repeated saves don't pile up nodes from earlier calls.
            expandedNodesSaved.Clear();
            // The explicit stack gives a depth-first walk without recursion and is empty again
            // after each root's subtree.
            Stack<TreeNode> stack = new Stack<TreeNode>();

            for (int i = 0; i < Nodes.Count; i++)
            {
                TreeNode node = Nodes[i];
                // Nodes without children are neither recorded nor descended into.
                if (node.Nodes.Count > 0)
                {
                    if (node.IsExpanded)
                        expandedNodesSaved.Add(node);

                    while (node != null)
                    {
                        for (int j = 0; j < node.Nodes.Count; j++)
                        {
                            TreeNode currNode = node.Nodes[j];

                            if (currNode.Nodes.Count > 0)
                            {
                                if (currNode.IsExpanded)
                                    expandedNodesSaved.Add(currNode);

                                stack.Push(currNode);
                            }
                        }

                        node = null;
                        if (stack.Count > 0)
                            node = stack.Pop();
                    }
                }
            }
        }

        /// <summary>
        /// After a refresh or a re-sort, it is useful to re-expand all of the folders 
        /// that were already expanded before the operation.  The call to this method
        /// will do just that, based on the previously saved expanded state nodes.
        /// </summary>
        public void RestoreExpansionStates()
        {
            // The list holds node objects, so only nodes that are still the same instances get
            // expanded. Parents were recorded before their descendants, so they expand first, and
            // OnBeforeExpand updates folder icons as usual.
            foreach (TreeNode node in expandedNodesSaved)
                node.Expand();
        }
    }
}
