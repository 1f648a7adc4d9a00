// Stands in for the Internet Explorer ActiveX control (AxSHDocVw.AxWebBrowser): no browser, it shows the address it was navigated to.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AxSHDocVw
{
	public class AxWebBrowser : Control, ISupportInitialize
	{
		private string locationURL = "";

		public AxWebBrowser()
		{
			this.BackColor = SystemColors.Window;
			this.SetStyle(ControlStyles.ResizeRedraw, true);
		}

		public ContainerControl ContainingControl { get; set; }
		/// <summary>
		/// OcxState is only stored here, whereas the real AxHost-based control applies it to the
		/// ActiveX control.
		/// </summary>
		public AxHost.State OcxState { get; set; }

		public string LocationURL
		{
			get { return this.locationURL; }
		}

		public void Navigate(string url)
		{
			this.locationURL = url;
			this.Invalidate();
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (this.locationURL != "about:blank")
			{
				TextRenderer.DrawText(e.Graphics, this.locationURL, this.Font, Rectangle.Inflate(this.ClientRectangle, -8, -8),
					this.ForeColor, TextFormatFlags.WordBreak);
			}
		}
	}
}
