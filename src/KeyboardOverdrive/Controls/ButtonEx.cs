using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace KeyboardOverdrive.Controls
{
	/// <summary>
	/// A button control displaying formatted text and an image.
	/// Normally used on Forms with Modeless Setting, as it doesn't 
	/// gain focus while in Modeless mode, and thus doesn't change
	/// color when stepping over.
	/// </summary>
	public class ButtonEx : Button
	{
		#region Fields

		System.Windows.Forms.ToolTip toolTip = new System.Windows.Forms.ToolTip();

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public ButtonEx()
		{
			TransparentColor = Color.FromArgb(192,192,192);	// Some gray color...
		}

		#endregion

		#region Properties

		/// <summary>
		/// Transparent color for the Image property.
		/// </summary>
		[Browsable(true)]
		[Category("Appearance"),
		Description("Transparent color for the Image property")]
		public Color TransparentColor
		{
			get;
			set;
		}

		/// <summary>
		/// Tooltip Text
		/// </summary>
		[Category("Appearance"),
		Description("Tooltip Text")]
		[Browsable(true)]
		public string TooltipText
		{
			get 
			{
				return this.toolTip.GetToolTip(this);				
			}
			set 
			{
				this.toolTip.SetToolTip(this, value);
			}
		}
		#endregion
		#region Overrides
		protected override void OnPaint(PaintEventArgs pevent)
		{
			if (this.Image != null)
			{
				try
				{
					// A non-Bitmap image makes this cast throw, and the empty catch then skips the
					// custom drawing.
					Bitmap bmp = (Bitmap)(Image);
					// This changes the assigned image itself, again on every paint.
					bmp.MakeTransparent(this.TransparentColor);
					// Centred; an image larger than the button gives negative offsets and is
					// cropped evenly on both sides.
					int x = (base.Width - bmp.Width)/2;
					int y = (base.Height- bmp.Height)/2;
					pevent.Graphics.DrawImage( bmp, x , y );
				}
				catch {}
			}
			base.OnPaint (pevent);
		}

		#endregion

		#region Overrides

		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter(e);
			this.toolTip.Active = true;
		}


		protected override void OnLeave(EventArgs e)
		{
			// The tip works only while the button has focus, and Hide removes one already showing.
			this.toolTip.Active = false;
			this.toolTip.Hide(this);
			base.OnLeave(e);
		}

		#endregion
	}
}
