using System.Reflection;
using System.Windows.Forms;

namespace KeyboardOverdrive.Common.Controls
{
    /// <summary>
    /// A property grid that shows a list of custom properties (Items) instead of an object's.
    /// </summary>
    public class PropertyGridEx : PropertyGrid
    {
        private readonly CustomPropertyCollection items = new CustomPropertyCollection();

        public PropertyGridEx()
        {
            ToolbarVisible = false;
        }

        public CustomPropertyCollection Items
        {
            get { return items; }
        }

        /// <summary>
        /// Whether the grid shows Items.
        /// </summary>
        public bool ShowCustomProperties
        {
            get { return SelectedObject == items; }
            set { SelectedObject = value ? items : null; }
        }

        /// <summary>
        /// The selected item, or the root item while none is selected.
        /// </summary>
        public new GridItem SelectedGridItem
        {
            get
            {
                // .NET's grid answers its root item while none is selected; Mono's answers null then
                return base.SelectedGridItem ?? (GridItem)typeof(PropertyGrid).GetProperty("RootGridItem", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(this, null);
            }
            set { base.SelectedGridItem = value; }
        }

        /// <summary>
        /// Shows Items as they are now.
        /// </summary>
        public override void Refresh()
        {
            if (ShowCustomProperties)
            {
                SelectedObject = items;
            }
            base.Refresh();
        }

        /// <summary>
        /// Moves the splitter between labels and values to x pixels from the left.
        /// </summary>
        public void MoveSplitterTo(int x)
        {
            Control view = FindView(this);
            if (view == null)
            {
                return;
            }

            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            MethodInfo moveSplitter = view.GetType().GetMethod("MoveSplitterTo", flags);
            if (moveSplitter != null)
            {
                moveSplitter.Invoke(view, new object[] { x });
            }
            else if (view.Width > 0)
            {
                // Mono's view keeps the splitter as a share of its width
                view.GetType().GetProperty("SplitterPercent", flags).SetValue(view, (double)x / view.Width, null);
            }
        }

        private static Control FindView(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                Control view = control.GetType().Name.Equals("PropertyGridView") ? control : FindView(control);
                if (view != null)
                {
                    return view;
                }
            }
            return null;
        }
    }
}
