/*
 * A user control that puts a DataGridViewEx in the left pane of a split container and a
 * PropertyGridEx in the right pane. It re-exposes much of the grid's surface as its own
 * properties, methods and events, so callers and the designer can treat the panel as the grid.
 * Each wrapper reads or writes the inner grid directly, and each event accessor attaches the
 * caller's handler to the grid itself. A locked dictionary lets callers attach an arbitrary object
 * to each grid row and fetch it later. A splitter helper finds the property grid's inner view
 * control by its type name and moves the splitter relative to that view's width.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace KeyboardOverdrive.Panels
{
	/// <summary>
	/// Implementing ISupportInitialize lets designer-generated code bracket property assignments
	/// with BeginInit/EndInit, and both calls are passed straight to the inner grid.
	/// </summary>
	public class DataGridViewPanel : UserControl, ISupportInitialize
    {
        /// <summary>
        /// Maps each row object to the data the caller attached with SetPropertyDataSheet. Both
        /// accessors take a lock on this dictionary, so lookups and updates from different threads
        /// do not interleave.
        /// </summary>
        Dictionary<DataGridViewRow, object> propSheets = new Dictionary<DataGridViewRow, object>();

		/// <summary>
		/// InitializeComponent must run first because it creates the grid that the next statement
		/// configures.
		/// </summary>
		public DataGridViewPanel()
		{
			InitializeComponent();

            // Set after InitializeComponent, so it replaces whatever header border style the
            // designer code left on the grid.
            this.dataGridView.ColumnHeadersBorderStyle = ProperColumnHeadersBorderStyle;
		}

        /// <summary>
        /// Recursively raises length to the widest label, in pixels, among the items in collection
        /// and the descendants of expanded items. Collapsed items contribute only their own label.
        /// The caller seeds length (0 in SetVerticalPropertySplitter), and the result can only grow
        /// from that seed, never shrink.
        /// </summary>
        private void GetLongest(GridItemCollection collection, ref int length)
        {
            for (int i = 0; i < collection.Count; i++)
            {
                // Measured with the property grid's font, so the widths match the labels as the
                // grid draws them.
                length = Math.Max(length, TextRenderer.MeasureText(collection[i].Label, propertyGrid1.Font).Width);
                if (collection[i].Expanded)
                    GetLongest(collection[i].GridItems, ref length);
            }
        }

        /// <summary>
        /// Returns the property grid's inner view control, matched by the runtime type name rather
        /// than by type. It checks direct children and the first child of each nested child. It
        /// returns null when neither level has a match.
        /// </summary>
        private Control GetControl()
        {
            Control propertyGridViewControl = null;
            // Every child is checked with no early exit, so if several match, the last one in the
            // Controls order is returned.
            foreach (Control control in propertyGrid1.Controls)
                if (control.GetType().Name.Equals("PropertyGridView"))
                    propertyGridViewControl = control;
                else if (control.Controls.Count > 0 && control.Controls[0].GetType().Name.Equals("PropertyGridView"))
                    propertyGridViewControl = control.Controls[0]; // Mono keeps the view inside a border control

            return propertyGridViewControl;
        }

        /// <summary>
        /// Needs a selected grid item and a view found by GetControl, or a NullReferenceException
        /// is thrown. The splitter is placed at half the view's width, so a view 226 pixels wide
        /// puts it at 113.
        /// </summary>
        public void SetVerticalPropertySplitter()
        {
            GridItem item = propertyGrid1.SelectedGridItem;

            // Walking up to the root lets GetLongest cover every top-level entry, not only the
            // siblings of the selected item.
            while (item.Parent != null)
                item = item.Parent;

            int length = 0;

            GetLongest(item.GridItems, ref length);
            
            int width=GetControl().Width/2;
            
            propertyGrid1.MoveSplitterTo(width);
        }

        /// <summary>
        /// Returns the object attached to row, or null when the row was never registered.
        /// </summary>
        public object GetPropertyDataSheet(DataGridViewRow row)
        {
            lock (propSheets)
            {
                try
                {
                    // The indexer throws KeyNotFoundException for an unknown row, and the catch
                    // turns that into null. A row stored with a null sheet also returns null, so
                    // the two cases cannot be told apart.
                    return propSheets[row];
                }
                catch (KeyNotFoundException)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Adds the row, or overwrites its entry if it is already present, so setting the same row
        /// twice keeps only the latest object.
        /// </summary>
        public void SetPropertyDataSheet(DataGridViewRow row, object dataSheet)
        {
            lock (propSheets)
            {
                if (propSheets.ContainsKey(row))
                    propSheets[row] = dataSheet;
                else
                    propSheets.Add(row, dataSheet);
            }
        }

        private void DataGridViewPanel_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
        }

        private void DataGridViewPanel_CellLeave(object sender, DataGridViewCellEventArgs e)
        {
        }

        private void DataGridViewPanel_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            int colInx = e.ColumnIndex;
        }

        /// <summary>
        /// Returns no header border when the system message-box font is Segoe UI, and a raised
        /// border for any other font name.
        /// </summary>
        private static DataGridViewHeaderBorderStyle ProperColumnHeadersBorderStyle
        {
            get
            {
                return (SystemFonts.MessageBoxFont.Name == "Segoe UI") ?
                    DataGridViewHeaderBorderStyle.None : DataGridViewHeaderBorderStyle.Raised;
            }
        }

        

        

        private void DataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
        }

        #region Designer properties

        /// <summary>
        /// Passes the grid's own result through: true only if the current cell entered edit mode.
        /// </summary>
        public bool BeginEdit(bool selectAll)
        {
            return this.dataGridView.BeginEdit(selectAll);
        }

        public bool EndEdit()
        {
            return this.dataGridView.EndEdit();
        }

        #region Public Properties

        /// <summary>
        /// Browsable(false) keeps this and the other marked members out of the designer's property
        /// window, while code can still use them.
        /// </summary>
        [Browsable(false)]
        public KeyboardOverdrive.Common.Controls.DataGridViewEx GridView
        {
            get
            {
                return this.dataGridView;
            }
        }

        [Browsable(false)]
        public KeyboardOverdrive.Common.Controls.PropertyGridEx PropertyGrid
        {
            get
            {
                return propertyGrid1;
            }
        }

        public DataGridViewSelectionMode SelectionMode
        {
            get
            {
                return this.dataGridView.SelectionMode;
            }
            set
            {
                this.dataGridView.SelectionMode = value;
            }
        }

        /// <summary>
        /// Passed to the DataGridViewEx property of the same name; the designer code sets it to
        /// false.
        /// </summary>
        public Boolean StretchToFit
        {
            set
            {
                this.dataGridView.StretchToFit = value;
            }
            get
            {
                return this.dataGridView.StretchToFit;
            }
        }

        [Browsable(false)]
        public Int32 RowCount
        {
            get
            {
                return this.dataGridView.RowCount;
            }
        }

        public DataGridViewRowHeadersWidthSizeMode RowHeadersWidthSizeMode
        {
            get
            {
                return this.dataGridView.RowHeadersWidthSizeMode;
            }
            set
            {
                this.dataGridView.RowHeadersWidthSizeMode = value;
            }
        }

        public Color GridColor
        {
            get
            {
                return this.dataGridView.GridColor;
            }
            set
            {
                this.dataGridView.GridColor = value;
            }
        }

        [DefaultValue(true)]
        public Boolean AllowUserToResizeRows
        {
            get
            {
                return this.dataGridView.AllowUserToResizeRows;
            }
            set
            {
                this.dataGridView.AllowUserToResizeRows = value;
            }
        }

        /// <summary>
        /// RefreshProperties.All makes the designer re-read every property after this one changes.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        public DataGridViewColumnHeadersHeightSizeMode ColumnHeadersHeightSizeMode
        {
            get
            {
                return this.dataGridView.ColumnHeadersHeightSizeMode;
            }
            set
            {
                this.dataGridView.ColumnHeadersHeightSizeMode = value;
            }
        }

        [MergableProperty(false)]
        public DataGridViewColumnCollection Columns
        {
            get
            {
                return this.dataGridView.Columns;
            }
        }

        [AmbientValue("")]
        public DataGridViewCellStyle ColumnHeadersDefaultCellStyle
        {
            get
            {
                return this.dataGridView.ColumnHeadersDefaultCellStyle;
            }
            set
            {
                this.dataGridView.ColumnHeadersDefaultCellStyle = value;
            }
        }

        public DataGridViewHeaderBorderStyle ColumnHeadersBorderStyle
        {
            get
            {
                return this.dataGridView.ColumnHeadersBorderStyle;
            }
            set
            {
                this.dataGridView.ColumnHeadersBorderStyle = value;
            }
        }

        [Browsable(false)]
        public DataGridViewRowCollection Rows
        {
            get
            {
                return this.dataGridView.Rows;
            }
        }

        [Browsable(true)]
        public DataGridViewRow RowTemplate
        {
            get
            {
                return this.dataGridView.RowTemplate;
            }
            set
            {
                this.dataGridView.RowTemplate = value;
            }
        }

        public DataGridViewCellStyle RowsDefaultCellStyle
        {
            get
            {
                return this.dataGridView.RowsDefaultCellStyle;
            }
            set
            {
                this.dataGridView.RowsDefaultCellStyle = value;
            }
        }

        /// <summary>
        /// Showing properties means expanding the right pane that holds the property grid. Setting
        /// false collapses it, so the grid pane fills the control.
        /// </summary>
        [Browsable(true)]
        public bool PropertiesVisible
        {
            get
            {
                return !splitContainer.Panel2Collapsed;
            }

            set
            {
                splitContainer.Panel2Collapsed = !value;
            }
        }

        #endregion

        /// <summary>
        /// Designer code calls this before setting grid properties and EndInit afterwards. Without
        /// the pair, the grid would apply each setting on its own as it arrives.
        /// </summary>
        public void BeginInit()
        {
            this.dataGridView.BeginInit();
        }

        public void EndInit()
        {
            this.dataGridView.EndInit();
        }

        #region Standard member events

        /// <summary>
        /// The event accessors in this region store the caller's delegate on the inner grid rather
        /// than on the panel. The grid raises these events, and handlers receive whatever sender
        /// the grid passes, not the panel. Removal must use the same delegate instance that was
        /// added.
        /// </summary>
        public event DataGridViewCellCancelEventHandler CellBeginEdit
        {
            add
            {
                this.dataGridView.CellBeginEdit += value;
            }
            remove
            {
                this.dataGridView.CellBeginEdit -= value;
            }
        }

        public event EventHandler CellBorderStyleChanged
        {
            add
            {
                this.dataGridView.CellBorderStyleChanged += value;
            }
            remove
            {
                this.dataGridView.CellBorderStyleChanged -= value;
            }
        }

        public event DataGridViewCellEventHandler CellClick
        {
            add
            {
                this.dataGridView.CellClick += value;
            }
            remove
            {
                this.dataGridView.CellClick -= value;
            }
        }

        public event DataGridViewCellEventHandler CellContentClick
        {
            add
            {
                this.dataGridView.CellContentClick += value;
            }
            remove
            {
                this.dataGridView.CellContentClick -= value;
            }
        }

        public event DataGridViewCellEventHandler CellContentDoubleClick
        {
            add
            {
                this.dataGridView.CellContentDoubleClick += value;
            }
            remove
            {
                this.dataGridView.CellContentDoubleClick -= value;
            }
        }

        public event DataGridViewCellEventHandler CellEnter
        {
            add
            {
                this.dataGridView.CellEnter += value;
            }
            remove
            {
                this.dataGridView.CellEnter -= value;
            }
        }

        public event DataGridViewCellFormattingEventHandler CellFormatting
        {
            add
            {
                this.dataGridView.CellFormatting += value;
            }
            remove
            {
                this.dataGridView.CellFormatting -= value;
            }
        }

        public event DataGridViewCellEventHandler CellLeave
        {
            add
            {
                this.dataGridView.CellLeave += value;
            }
            remove
            {
                this.dataGridView.CellLeave -= value;
            }
        }

        public event DataGridViewCellMouseEventHandler CellMouseClick
        {
            add
            {
                this.dataGridView.CellMouseClick += value;
            }
            remove
            {
                this.dataGridView.CellMouseClick -= value;
            }
        }

        public event DataGridViewCellMouseEventHandler CellMouseDoubleClick
        {
            add
            {
                this.dataGridView.CellMouseDoubleClick += value;
            }
            remove
            {
                this.dataGridView.CellMouseDoubleClick -= value;
            }
        }

        public event DataGridViewCellMouseEventHandler CellMouseDown
        {
            add
            {
                this.dataGridView.CellMouseDown += value;
            }
            remove
            {
                this.dataGridView.CellMouseDown -= value;
            }
        }

        public event DataGridViewCellEventHandler CellMouseEnter
        {
            add
            {
                this.dataGridView.CellMouseEnter += value;
            }
            remove
            {
                this.dataGridView.CellMouseEnter -= value;
            }
        }

        public event DataGridViewCellEventHandler CellMouseLeave
        {
            add
            {
                this.dataGridView.CellMouseLeave += value;
            }
            remove
            {
                this.dataGridView.CellMouseLeave -= value;
            }
        }

        public event DataGridViewCellMouseEventHandler CellMouseMove
        {
            add
            {
                this.dataGridView.CellMouseMove += value;
            }
            remove
            {
                this.dataGridView.CellMouseMove -= value;
            }
        }

        public event DataGridViewCellMouseEventHandler CellMouseUp
        {
            add
            {
                this.dataGridView.CellMouseUp += value;
            }
            remove
            {
                this.dataGridView.CellMouseUp -= value;
            }
        }

        public event DataGridViewCellPaintingEventHandler CellPainting
        {
            add
            {
                this.dataGridView.CellPainting += value;
            }
            remove
            {
                this.dataGridView.CellPainting -= value;
            }
        }

        public event DataGridViewCellParsingEventHandler CellParsing
        {
            add
            {
                this.dataGridView.CellParsing += value;
            }
            remove
            {
                this.dataGridView.CellParsing -= value;
            }
        }

        public event DataGridViewCellStateChangedEventHandler CellStateChanged
        {
            add
            {
                this.dataGridView.CellStateChanged += value;
            }
            remove
            {
                this.dataGridView.CellStateChanged -= value;
            }
        }

        public event DataGridViewCellEventHandler CellValidated
        {
            add
            {
                this.dataGridView.CellValidated += value;
            }
            remove
            {
                this.dataGridView.CellValidated -= value;
            }
        }

        public event DataGridViewCellValidatingEventHandler CellValidating
        {
            add
            {
                this.dataGridView.CellValidating += value;
            }
            remove
            {
                this.dataGridView.CellValidating -= value;
            }
        }

        public event DataGridViewCellEventHandler CellValueChanged
        {
            add
            {
                this.dataGridView.CellValueChanged += value;
            }
            remove
            {
                this.dataGridView.CellValueChanged -= value;
            }
        }

        public event DataGridViewCellValueEventHandler CellValueNeeded
        {
            add
            {
                this.dataGridView.CellValueNeeded += value;
            }
            remove
            {
                this.dataGridView.CellValueNeeded -= value;
            }
        }

        public event DataGridViewCellValueEventHandler CellValuePushed
        {
            add
            {
                this.dataGridView.CellValuePushed += value;
            }
            remove
            {
                this.dataGridView.CellValuePushed -= value;
            }
        }

        public event DataGridViewColumnEventHandler ColumnAdded
        {
            add
            {
                this.dataGridView.ColumnAdded += value;
            }
            remove
            {
                this.dataGridView.ColumnAdded -= value;
            }
        }

        public event DataGridViewCellMouseEventHandler ColumnHeaderMouseClick
        {
            add
            {
                this.dataGridView.ColumnHeaderMouseClick += value;
            }
            remove
            {
                this.dataGridView.ColumnHeaderMouseClick -= value;
            }
        }

        public event DataGridViewCellMouseEventHandler ColumnHeaderMouseDoubleClick
        {
            add
            {
                this.dataGridView.ColumnHeaderMouseDoubleClick += value;
            }
            remove
            {
                this.dataGridView.ColumnHeaderMouseDoubleClick -= value;
            }
        }

        public event DataGridViewRowEventHandler RowHeaderCellChanged
        {
            add
            {
                this.dataGridView.RowHeaderCellChanged += value;
            }
            remove
            {
                this.dataGridView.RowHeaderCellChanged -= value;
            }
        }

        public event DataGridViewCellMouseEventHandler RowHeaderMouseClick
        {
            add
            {
                this.dataGridView.RowHeaderMouseClick += value;
            }
            remove
            {
                this.dataGridView.RowHeaderMouseClick -= value;
            }
        }

        public event DataGridViewCellMouseEventHandler RowHeaderMouseDoubleClick
        {
            add
            {
                this.dataGridView.RowHeaderMouseDoubleClick += value;
            }
            remove
            {
                this.dataGridView.RowHeaderMouseDoubleClick -= value;
            }
        }

        public event DataGridViewCellEventHandler CellEndEdit
        {
            add
            {
                this.dataGridView.CellEndEdit += value;
            }
            remove
            {
                this.dataGridView.CellEndEdit -= value;
            }
        }
        #endregion

        #endregion

        #region Designer

        /// <summary>
        /// Builds the split container with the grid docked in the left pane and the property grid
        /// docked in the right pane, with layout suspended until every setting is applied. With a
        /// width of 664 and SplitterDistance 434, the grid gets 434 pixels. The property grid gets
        /// 664 - 434 - 4 (the default splitter width) = 226, which matches its size here.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.dataGridView = new KeyboardOverdrive.Common.Controls.DataGridViewEx();
            this.propertyGrid1 = new KeyboardOverdrive.Common.Controls.PropertyGridEx();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.dataGridView);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.propertyGrid1);
            this.splitContainer.Size = new System.Drawing.Size(664, 425);
            this.splitContainer.SplitterDistance = 434;
            this.splitContainer.TabIndex = 0;
            // 
            // dataGridView
            // 
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView.HideGameControllerDevices = false;
            this.dataGridView.Location = new System.Drawing.Point(0, 0);
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.Size = new System.Drawing.Size(434, 425);
            this.dataGridView.StretchToFit = false;
            this.dataGridView.TabIndex = 0;
            this.dataGridView.UseAnalogDevices = false;
            // 
            // propertyGrid1
            // 
            this.propertyGrid1.ShowCustomProperties = true;
            this.propertyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid1.Location = new System.Drawing.Point(0, 0);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.Size = new System.Drawing.Size(226, 425);
            this.propertyGrid1.TabIndex = 1;
            // 
            // DataGridViewPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer);
            this.Name = "DataGridViewPanel";
            this.Size = new System.Drawing.Size(664, 425);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.SplitContainer splitContainer;
        private KeyboardOverdrive.Common.Controls.DataGridViewEx dataGridView;
        private KeyboardOverdrive.Common.Controls.PropertyGridEx propertyGrid1;

        /// <summary>
        /// Disposes the components container when one exists, then lets the base UserControl
        /// dispose the child controls it owns.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
	}
}
