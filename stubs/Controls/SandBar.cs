// Stands in for Divelements SandBar (TD.SandBar): a toolbar of button and label items and a captioned container bar.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TD.SandBar
{
	public class ToolBarItemEventArgs : EventArgs
	{
		public ToolBarItemEventArgs(ToolbarItemBase item)
		{
			this.Item = item;
		}

		public ToolbarItemBase Item { get; private set; }
	}

	public abstract class ToolbarItemBase : Component
	{
		internal readonly Control control;
		internal ToolBar owner;
		private bool beginGroup;
		private string toolTipText;

		protected ToolbarItemBase(Control control)
		{
			this.control = control;
		}

		public bool BeginGroup
		{
			get { return this.beginGroup; }
			set { this.beginGroup = value; this.Changed(); }
		}

		public bool Enabled
		{
			get { return this.control.Enabled; }
			set { this.control.Enabled = value; }
		}

		public string Text
		{
			get { return this.control.Text; }
			set { this.control.Text = value; this.Changed(); }
		}

		public string ToolTipText
		{
			get { return this.toolTipText; }
			set { this.toolTipText = value; this.Changed(); }
		}

		protected void Changed()
		{
			if (this.owner != null)
			{
				this.owner.LayoutItems();
			}
		}
	}

	public class LabelItem : ToolbarItemBase
	{
		public LabelItem() : base(new Label())
		{
			((Label)this.control).AutoSize = true;
		}
	}

	public class ButtonItem : ToolbarItemBase
	{
		private Icon icon;
		private Size iconSize = new Size(16, 16);

		public ButtonItem() : base(new Button())
		{
			((Button)this.control).FlatStyle = FlatStyle.Popup;
			this.control.Click += new EventHandler(this.control_Click);
		}

		public event EventHandler Activate;

		public Image Image
		{
			get { return ((Button)this.control).Image; }
			set { ((Button)this.control).Image = value; this.Changed(); }
		}

		public Icon Icon
		{
			get { return this.icon; }
			set { this.icon = value; this.ShowIcon(); }
		}

		public Size IconSize
		{
			get { return this.iconSize; }
			set { this.iconSize = value; this.ShowIcon(); }
		}

		private void ShowIcon()
		{
			this.Image = this.icon == null ? null : new Icon(this.icon, this.iconSize).ToBitmap();
		}

		private void control_Click(object sender, EventArgs e)
		{
			if (this.Activate != null)
			{
				this.Activate(this, EventArgs.Empty);
			}
			if (this.owner != null)
			{
				this.owner.OnButtonClick(this);
			}
		}
	}

	public class ToolBar : Control
	{
		private readonly ToolTip toolTip = new ToolTip();

		public ToolBar()
		{
			this.Buttons = new ItemCollection(this);
			this.Dock = DockStyle.Top;
			this.Height = 26;
		}

		public delegate void ButtonClickEventHandler(object sender, ToolBarItemEventArgs e);

		public event ButtonClickEventHandler ButtonClick;

		public ItemCollection Buttons { get; private set; }
		public bool AddRemoveButtonsVisible { get; set; }
		public bool AllowHorizontalDock { get; set; }
		public bool AllowVerticalDock { get; set; }
		public bool Closable { get; set; }
		public bool DrawActionsButton { get; set; }
		public Guid Guid { get; set; }

		internal void OnButtonClick(ToolbarItemBase item)
		{
			if (this.ButtonClick != null)
			{
				this.ButtonClick(this, new ToolBarItemEventArgs(item));
			}
		}

		internal void LayoutItems()
		{
			int x = 2;
			foreach (ToolbarItemBase item in this.Buttons)
			{
				Control c = item.control;
				Button b = c as Button;
				if (item.BeginGroup)
				{
					x += 10;
				}
				if (b != null)
				{
					Size s = b.Image != null ? b.Image.Size + new Size(8, 8)
						: TextRenderer.MeasureText(b.Text, b.Font) + new Size(12, 8);
					b.Size = new Size(Math.Max(s.Width, 24), Math.Max(s.Height, 24));
				}
				c.Location = new Point(x, Math.Max(0, (this.Height - c.Height) / 2));
				x += c.Width + 2;
				this.toolTip.SetToolTip(c, item.ToolTipText);
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			this.LayoutItems();
		}

		public class ItemCollection : CollectionBase
		{
			private readonly ToolBar toolBar;

			internal ItemCollection(ToolBar toolBar)
			{
				this.toolBar = toolBar;
			}

			public void AddRange(ToolbarItemBase[] items)
			{
				foreach (ToolbarItemBase item in items)
				{
					item.owner = this.toolBar;
					this.List.Add(item);
					this.toolBar.Controls.Add(item.control);
				}
				this.toolBar.LayoutItems();
			}
		}
	}

	public class ContainerBarClientPanel : Panel
	{
		public ContainerBarClientPanel()
		{
			this.Dock = DockStyle.Fill;
		}
	}

	public class ContainerBar : Control
	{
		private const int Caption = 25;

		public ContainerBar()
		{
			this.Dock = DockStyle.Fill;
			this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}

		public bool Closable { get; set; }
		public bool DrawActionsButton { get; set; }
		public Guid Guid { get; set; }

		public override Rectangle DisplayRectangle
		{
			get { return new Rectangle(3, Caption + 3, Math.Max(0, this.Width - 6), Math.Max(0, this.Height - Caption - 6)); }
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			this.Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle caption = new Rectangle(0, 0, this.Width, Caption);
			e.Graphics.FillRectangle(SystemBrushes.ActiveCaption, caption);
			using (Font font = new Font(this.Font, FontStyle.Bold))
			{
				TextRenderer.DrawText(e.Graphics, this.Text, font, caption, SystemColors.ActiveCaptionText,
					TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
			}
			ControlPaint.DrawBorder3D(e.Graphics, this.ClientRectangle, Border3DStyle.Etched);
		}
	}
}
