using KeyboardOverdrive.Common.Controls;
using WindowsApplicationTest.Controls;

namespace KeyboardOverdrive.Panels
{
    partial class RemappingPanel
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewRow dataGridViewRow1 = new System.Windows.Forms.DataGridViewRow();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RemappingPanel));
            this.dataViewMappings = new DataGridViewPanel();
            this.ColumnMappingEnabled = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ColumnType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnMappingFrom = new DataGridViewDeviceTreeColumn();
            this.ColumnMappingTo = new DataGridViewDeviceTreeColumn();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonDelete = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonCapture = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonCapture2 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripComboBoxScopeFilter = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripLabel3 = new System.Windows.Forms.ToolStripLabel();
            ((System.ComponentModel.ISupportInitialize)(this.dataViewMappings)).BeginInit();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataViewMappings
            // 
            this.dataViewMappings.PropertiesVisible = true;
            this.dataViewMappings.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataViewMappings.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataViewMappings.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataViewMappings.GridColor = System.Drawing.SystemColors.Control;
            this.dataViewMappings.Location = new System.Drawing.Point(0, 28);
            this.dataViewMappings.Name = "dataViewMappings";
            this.dataViewMappings.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataViewMappings.RowsDefaultCellStyle = dataGridViewCellStyle2;
            this.dataViewMappings.RowTemplate = dataGridViewRow1;
            this.dataViewMappings.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataViewMappings.Size = new System.Drawing.Size(654, 317);
            this.dataViewMappings.StretchToFit = true;
            this.dataViewMappings.TabIndex = 1;
            this.dataViewMappings.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnMappingEnabled,
            this.ColumnType,
            this.ColumnMappingFrom,
            this.ColumnMappingTo});
            // 
            // ColumnMappingEnabled
            // 
            this.ColumnMappingEnabled.HeaderText = "Enabled";
            this.ColumnMappingEnabled.Name = "ColumnMappingEnabled";
            this.ColumnMappingEnabled.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ColumnMappingEnabled.Width = 43;
            // 
            // ColumnType
            // 
            this.ColumnType.HeaderText = "Type";
            this.ColumnType.Name = "ColumnType";
            this.ColumnType.Width = 60;
            this.ColumnType.ReadOnly = true;
            // 
            // ColumnMappingFrom
            // 
            this.ColumnMappingFrom.AllowDuplicateInputs = false;
            this.ColumnMappingFrom.HeaderText = "From";
            this.ColumnMappingFrom.Name = "ColumnMappingFrom";
            this.ColumnMappingFrom.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.ColumnMappingFrom.Width = 129;
            // 
            // ColumnMappingTo
            // 
            this.ColumnMappingTo.AllowDuplicateInputs = true;
            this.ColumnMappingTo.HeaderText = "To";
            this.ColumnMappingTo.Name = "ColumnMappingTo";
            this.ColumnMappingTo.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.ColumnMappingTo.Width = 129;
            // 
            // toolStrip
            // 
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonDelete,
            this.toolStripSeparator1,
            this.toolStripLabel2,
            this.toolStripButtonCapture,
            this.toolStripSeparator3,
            this.toolStripLabel3,
            this.toolStripButtonCapture2,
            this.toolStripSeparator2,
            this.toolStripLabel1,
            this.toolStripComboBoxScopeFilter});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(654, 25);
            this.toolStrip.TabIndex = 2;
            this.toolStrip.Text = "Remapping Toolstrip";
            // 
            // toolStripButtonDelete
            // 
            this.toolStripButtonDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonDelete.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonDelete.Image")));
            this.toolStripButtonDelete.ImageTransparentColor = System.Drawing.Color.FromArgb(0, 192, 192, 192);
            this.toolStripButtonDelete.Name = "toolStripButtonDelete";
            this.toolStripButtonDelete.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonDelete.Text = "Delete Macro";
            this.toolStripButtonDelete.Click += new System.EventHandler(this.toolStripButtonDelete_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Name = "toolStripLabel2";
            this.toolStripLabel2.Size = new System.Drawing.Size(68, 22);
            this.toolStripLabel2.Text = "From";
            // 
            // toolStripButtonCapture
            // 
            this.toolStripButtonCapture.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonCapture.Enabled = true;
            this.toolStripButtonCapture.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonCapture.Image")));
            this.toolStripButtonCapture.ImageTransparentColor = System.Drawing.Color.FromArgb(0, 192, 192, 192);
            this.toolStripButtonCapture.Name = "toolStripButtonCapture";
            this.toolStripButtonCapture.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonCapture.Text = "Capture Input";
            this.toolStripButtonCapture.ToolTipText = "Displays a window that will capture the first key or button pressed and enter that povEvent in the selected field";
            this.toolStripButtonCapture.Click += new System.EventHandler(this.toolStripButtonCapture_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripLabel3
            // 
            this.toolStripLabel3.Name = "toolStripLabel3";
            this.toolStripLabel3.Size = new System.Drawing.Size(68, 22);
            this.toolStripLabel3.Text = "To";
            // 
            // toolStripButtonCapture2
            // 
            this.toolStripButtonCapture2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonCapture2.Enabled = true;
            this.toolStripButtonCapture2.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonCapture.Image")));
            this.toolStripButtonCapture2.ImageTransparentColor = System.Drawing.Color.FromArgb(0, 192, 192, 192);
            this.toolStripButtonCapture2.Name = "toolStripButtonCapture";
            this.toolStripButtonCapture2.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonCapture2.Text = "Capture Input";
            this.toolStripButtonCapture2.ToolTipText = "Displays a window that will capture the first key or button pressed and enter that povEvent in the selected field";
            this.toolStripButtonCapture2.Click += new System.EventHandler(this.toolStripButtonCapture2_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripComboBoxScopeFilter
            // 
            this.toolStripComboBoxScopeFilter.Name = "toolStripComboBoxScopeFilter";
            this.toolStripComboBoxScopeFilter.Size = new System.Drawing.Size(121, 25);
            this.toolStripComboBoxScopeFilter.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBoxScopeFilter_SelectedIndexChanged);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(68, 22);
            this.toolStripLabel1.Text = "Scope Filter";
            // 
            // RemappingPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.dataViewMappings);
            this.Name = "RemappingPanel";
            this.Size = new System.Drawing.Size(654, 345);
            ((System.ComponentModel.ISupportInitialize)(this.dataViewMappings)).EndInit();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DataGridViewPanel dataViewMappings;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColumnMappingEnabled;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnType;
        private DataGridViewDeviceTreeColumn ColumnMappingFrom;
        private DataGridViewDeviceTreeColumn ColumnMappingTo;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton toolStripButtonCapture;
        private System.Windows.Forms.ToolStripButton toolStripButtonCapture2;
        private System.Windows.Forms.ToolStripButton toolStripButtonDelete;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripLabel toolStripLabel2;
        private System.Windows.Forms.ToolStripLabel toolStripLabel3;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBoxScopeFilter;
    }
}
