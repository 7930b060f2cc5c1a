using System;
using System.Drawing;
using System.Windows.Forms;

namespace Accelerator.Controls
{
	/// <summary>
	/// An image button of the main form's navigation bar, with a normal, a hot and a disabled image.
	/// </summary>
	public class NavigationButton : PictureBox
	{
		private Image normalImage;
		private Image hotImage;
		private Image disabledImage;
		private bool buttonEnabled = true;

		public NavigationButton(Image normalImage, Image hotImage, Image disabledImage)
		{
			this.normalImage = normalImage;
			this.hotImage = hotImage;
			this.disabledImage = disabledImage;
			this.BackColor = Color.Transparent;
			this.Size = normalImage.Size;
			this.Image = normalImage;
			this.Cursor = Cursors.Hand;
		}

		/// <summary>
		/// Clicks are ignored while false. May be set from any thread.
		/// </summary>
		public bool ButtonEnabled
		{
			get { return buttonEnabled; }
			set
			{
				if (InvokeRequired)
				{
					Invoke(new MethodInvoker(delegate { ButtonEnabled = value; }));
				}
				else
				{
					buttonEnabled = value;
					Image = buttonEnabled ? normalImage : disabledImage;
					Cursor = buttonEnabled ? Cursors.Hand : Cursors.Default;
				}
			}
		}

		protected override void OnClick(EventArgs e)
		{
			if (buttonEnabled)
			{
				base.OnClick(e);
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			if (buttonEnabled)
			{
				Image = hotImage;
			}
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			if (buttonEnabled)
			{
				Image = normalImage;
			}
			base.OnMouseLeave(e);
		}
	}
}
