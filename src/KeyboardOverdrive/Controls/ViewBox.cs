using System.ComponentModel;
using System.Windows.Forms;

namespace KeyboardOverdrive.Controls
{
    /// <summary>
    /// ViewBox
    /// </summary>
    public class ViewBox : TextBox
    {
        #region Private variables

        private System.ComponentModel.IContainer components;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ViewBox()
        {
            InitializeComponent();
            // Let base class treat it normally.
            base.ReadOnly = false;
        }


        public ViewBox(System.ComponentModel.IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }

        #endregion

        #region Properties

        /// <summary>
        /// ReadOnly behaviour
        /// </summary>
        public new bool ReadOnly
        {
            get
            {
                base.ReadOnly = false;
                return false;
            }
            set { }
        }

        /// <summary>
        /// Cursor
        /// </summary>
        public override Cursor Cursor
        {
            get { return System.Windows.Forms.Cursors.Default; }
            set { base.Cursor = System.Windows.Forms.Cursors.Default; }
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
