using System.Windows.Forms;

namespace KeyboardOverdrive.Controls
{
    /// <summary>
    /// A folder node of an ExpandingTreeView: it shows the open folder image while expanded
    /// and the closed one while collapsed (from the tree's image list).
    /// </summary>
    public class ExpandingFolderTreeNode : TreeNode
    {
        public const string CollapsedImageKey = "FolderClosed";
        public const string ExpandedImageKey = "FolderOpen";

        public ExpandingFolderTreeNode(string text)
            : base(text)
        {
            SetCollapsedImage();
        }

        public void SetExpandedImage()
        {
            ImageKey = SelectedImageKey = ExpandedImageKey;
        }

        public void SetCollapsedImage()
        {
            ImageKey = SelectedImageKey = CollapsedImageKey;
        }
    }
}
