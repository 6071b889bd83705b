/*
 * Shows a fixed-size acknowledgements dialog whose left column scrolls a bitmap and then a list of
 * heading and name lines upward, beside a picture box that holds a logo. The constructor fills the
 * line list once and starts the scroll offset at the form height, so the content begins below the
 * visible area. A 25 ms timer raises the offset by one pixel per tick and invalidates the form,
 * and OnPaint redraws everything from that offset. When the whole block has passed above the top,
 * OnPaint resets the offset so the scroll repeats. MarqueeItem holds each line's text and whether
 * it is drawn as a bold red heading.
 */
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Utilities;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Links the dialog to online help topics through these attributes. The class owns the scroll
	/// offset, the drawing resources and the line list that OnPaint and OnTimerTick share.
	/// </summary>
	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_f_development_system_introduction.htm")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/About.htm")]
	[AssociatedOnlineHelpTopic("core.Onlinehelp.help.chm::/About....htm")]
	public class AcknowledgementsDialog : Form
	{
		/// <summary>
		/// Vertical position, in client pixels, of the top of the bitmap. It drops by one on each
		/// timer tick and goes negative as the content leaves the top edge.
		/// </summary>
		private int _nScrollOffset;
		private Button _okButton;
		private Timer _timer;
		/// <summary>
		/// Its Left edge is the right bound of the scrolling column, and the text is centred
		/// between x = 0 and that edge.
		/// </summary>
		private PictureBox _pictureBox;
		/// <summary>
		/// Holds the timer, so disposing it in Dispose also disposes the timer and ends the ticks.
		/// </summary>
		private IContainer components = null;
		/// <summary>
		/// A copy of the typographic format, configured in the constructor for centred, unwrapped
		/// single lines.
		/// </summary>
		private StringFormat _stringFormat = new StringFormat(StringFormat.GenericTypographic);
		private Font _font = new Font(FontFamily.GenericSansSerif, 10f, FontStyle.Regular);
		private Font _boldFont = new Font(FontFamily.GenericSansSerif, 10f, FontStyle.Bold);
		/// <summary>
		/// Drawn above the first text line, and its height counts toward the total scroll length.
		/// </summary>
		private Bitmap _bitmap = (Bitmap)APEnvironment.Engine.ResourceManager.GetBitmap(typeof(AcknowledgementsDialog), "PELTELOR.ElreVia.Frame.Resources.Igor.bmp");
		/// <summary>
		/// The lines in draw order, filled only in the constructor.
		/// </summary>
		private LList<MarqueeItem> _marqueeItems = new LList<MarqueeItem>();
		public AcknowledgementsDialog()
		{
			// InitializeComponent must run first so that the picture box and timer exist before
			// OnPaint can use them.
			this.InitializeComponent();
			// A repaint is requested every 25 ms. Double buffering together with user painting in
			// WM_PAINT makes the erase and the drawing happen in one buffered pass, so the text
			// does not flicker.
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			// With centre alignment, the x passed to DrawString is the middle of the line, not its
			// left edge. NoWrap keeps each entry on one line, and HotkeyPrefix.None shows an
			// ampersand literally.
			this._stringFormat.Alignment = StringAlignment.Center;
			this._stringFormat.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
			this._stringFormat.HotkeyPrefix = HotkeyPrefix.None;
			// Near line alignment makes y the top of each text line.
			this._stringFormat.LineAlignment = StringAlignment.Near;
			this._stringFormat.Trimming = StringTrimming.None;
			// Empty items still take a full line height, so they work as spacing: two before the
			// first heading, one between groups and three after the last name.
			this._marqueeItems.Add(new MarqueeItem(string.Empty, false));
			this._marqueeItems.Add(new MarqueeItem(string.Empty, false));
			// Headings pass true and are drawn bold and red, while names pass false. A group can
			// stack two headings, such as a general heading followed by a sub-area.
			this._marqueeItems.Add(new MarqueeItem("Managing Directors/CEOs", true));
			this._marqueeItems.Add(new MarqueeItem("Avery Ashford", false));
			this._marqueeItems.Add(new MarqueeItem("Avery Brightwater", false));
			this._marqueeItems.Add(new MarqueeItem(string.Empty, false));
			this._marqueeItems.Add(new MarqueeItem("Assistant to the CEOs", true));
			this._marqueeItems.Add(new MarqueeItem("Avery Coldridge", false));
			this._marqueeItems.Add(new MarqueeItem(string.Empty, false));
			this._marqueeItems.Add(new MarqueeItem("Development", true));
			this._marqueeItems.Add(new MarqueeItem("Base Technology", true));
			this._marqueeItems.Add(new MarqueeItem("Avery Dunmore", false));
			this._marqueeItems.Add(new MarqueeItem("Avery Eastvale", false));
			this._marqueeItems.Add(new MarqueeItem("Avery Fernhill", false));
			this._marqueeItems.Add(new MarqueeItem("Avery Greystone", false));
			this._marqueeItems.Add(new MarqueeItem("Avery Hollowell", false));
			this._marqueeItems.Add(new MarqueeItem("Avery Kestrel", false));
			this._marqueeItems.Add(new MarqueeItem("Avery Marlowe", false));
			this._marqueeItems.Add(new MarqueeItem("Blake Ashford", false));
			this._marqueeItems.Add(new MarqueeItem("Blake Brightwater", false));
			this._marqueeItems.Add(new MarqueeItem("Blake Coldridge", false));
			this._marqueeItems.Add(new MarqueeItem("Blake Dunmore", false));
			this._marqueeItems.Add(new MarqueeItem("Blake Eastvale", false));
			this._marqueeItems.Add(new MarqueeItem("Blake Fernhill", false));
			this._marqueeItems.Add(new MarqueeItem("Blake Greystone", false));
			this._marqueeItems.Add(new MarqueeItem("Blake Hollowell", false));
			this._marqueeItems.Add(new MarqueeItem("Blake Kestrel", false));
			this._marqueeItems.Add(new MarqueeItem("Blake Marlowe", false));
			this._marqueeItems.Add(new MarqueeItem("Casey Ashford", false));
			this._marqueeItems.Add(new MarqueeItem(string.Empty, false));
			this._marqueeItems.Add(new MarqueeItem("Development", true));
			this._marqueeItems.Add(new MarqueeItem("Application Technology", true));
			this._marqueeItems.Add(new MarqueeItem("Casey Brightwater", false));
			this._marqueeItems.Add(new MarqueeItem("Casey Coldridge", false));
			this._marqueeItems.Add(new MarqueeItem("Casey Dunmore", false));
			this._marqueeItems.Add(new MarqueeItem("Casey Eastvale", false));
			this._marqueeItems.Add(new MarqueeItem("Casey Fernhill", false));
			this._marqueeItems.Add(new MarqueeItem("Casey Greystone", false));
			this._marqueeItems.Add(new MarqueeItem("Casey Hollowell", false));
			this._marqueeItems.Add(new MarqueeItem("Casey Kestrel", false));
			this._marqueeItems.Add(new MarqueeItem("Casey Marlowe", false));
			this._marqueeItems.Add(new MarqueeItem("Elliot Ashford", false));
			this._marqueeItems.Add(new MarqueeItem("Elliot Brightwater", false));
			this._marqueeItems.Add(new MarqueeItem("Elliot Coldridge", false));
			this._marqueeItems.Add(new MarqueeItem("Elliot Dunmore", false));
			this._marqueeItems.Add(new MarqueeItem("Elliot Eastvale", false));
			this._marqueeItems.Add(new MarqueeItem(string.Empty, false));
			this._marqueeItems.Add(new MarqueeItem("Development", true));
			this._marqueeItems.Add(new MarqueeItem("Systems", true));
			this._marqueeItems.Add(new MarqueeItem("Elliot Fernhill", false));
			this._marqueeItems.Add(new MarqueeItem("Elliot Greystone", false));
			this._marqueeItems.Add(new MarqueeItem("Elliot Hollowell", false));
			this._marqueeItems.Add(new MarqueeItem("Elliot Kestrel", false));
			this._marqueeItems.Add(new MarqueeItem("Elliot Marlowe", false));
			this._marqueeItems.Add(new MarqueeItem("Finley Ashford", false));
			this._marqueeItems.Add(new MarqueeItem("Finley Brightwater", false));
			this._marqueeItems.Add(new MarqueeItem("Finley Coldridge", false));
			this._marqueeItems.Add(new MarqueeItem("Finley Dunmore", false));
			this._marqueeItems.Add(new MarqueeItem("Finley Eastvale", false));
			this._marqueeItems.Add(new MarqueeItem("Finley Fernhill", false));
			this._marqueeItems.Add(new MarqueeItem("Finley Greystone", false));
			this._marqueeItems.Add(new MarqueeItem("Finley Hollowell", false));
			this._marqueeItems.Add(new MarqueeItem("Finley Kestrel", false));
			this._marqueeItems.Add(new MarqueeItem("Finley Marlowe", false));
			this._marqueeItems.Add(new MarqueeItem("Harper Ashford", false));
			this._marqueeItems.Add(new MarqueeItem("Harper Brightwater", false));
			this._marqueeItems.Add(new MarqueeItem("Harper Coldridge", false));
			this._marqueeItems.Add(new MarqueeItem("Harper Dunmore", false));
			this._marqueeItems.Add(new MarqueeItem("Harper Eastvale", false));
			this._marqueeItems.Add(new MarqueeItem(string.Empty, false));
			this._marqueeItems.Add(new MarqueeItem("Development", true));
			this._marqueeItems.Add(new MarqueeItem("Safety", true));
			this._marqueeItems.Add(new MarqueeItem("Harper Fernhill", false));
			this._marqueeItems.Add(new MarqueeItem("Harper Greystone", false));
			this._marqueeItems.Add(new MarqueeItem("Harper Hollowell", false));
			this._marqueeItems.Add(new MarqueeItem("Harper Kestrel", false));
			this._marqueeItems.Add(new MarqueeItem("Harper Marlowe", false));
			this._marqueeItems.Add(new MarqueeItem("Jordan Ashford", false));
			this._marqueeItems.Add(new MarqueeItem(string.Empty, false));
			this._marqueeItems.Add(new MarqueeItem("Product Marketing", true));
			this._marqueeItems.Add(new MarqueeItem("Jordan Brightwater", false));
			this._marqueeItems.Add(new MarqueeItem("Jordan Coldridge", false));
			this._marqueeItems.Add(new MarqueeItem("Jordan Dunmore", false));
			this._marqueeItems.Add(new MarqueeItem("Jordan Eastvale", false));
			this._marqueeItems.Add(new MarqueeItem(string.Empty, false));
			this._marqueeItems.Add(new MarqueeItem("Quality Assurance", true));
			this._marqueeItems.Add(new MarqueeItem("Jordan Fernhill", false));
			this._marqueeItems.Add(new MarqueeItem("Jordan Greystone", false));
			this._marqueeItems.Add(new MarqueeItem("Jordan Hollowell", false));
			this._marqueeItems.Add(new MarqueeItem("Jordan Kestrel", false));
			this._marqueeItems.Add(new MarqueeItem("Jordan Marlowe", false));
			this._marqueeItems.Add(new MarqueeItem("Logan Ashford", false));
			this._marqueeItems.Add(new MarqueeItem("Logan Brightwater", false));
			this._marqueeItems.Add(new MarqueeItem("Logan Coldridge", false));
			this._marqueeItems.Add(new MarqueeItem("Logan Dunmore", false));
			this._marqueeItems.Add(new MarqueeItem(string.Empty, false));
			this._marqueeItems.Add(new MarqueeItem("Support", true));
			this._marqueeItems.Add(new MarqueeItem("Logan Eastvale", false));
			this._marqueeItems.Add(new MarqueeItem("Logan Fernhill", false));
			this._marqueeItems.Add(new MarqueeItem("Logan Greystone", false));
			this._marqueeItems.Add(new MarqueeItem("Logan Hollowell", false));
			this._marqueeItems.Add(new MarqueeItem("Logan Kestrel", false));
			this._marqueeItems.Add(new MarqueeItem("Logan Marlowe", false));
			this._marqueeItems.Add(new MarqueeItem("Morgan Ashford", false));
			this._marqueeItems.Add(new MarqueeItem(string.Empty, false));
			this._marqueeItems.Add(new MarqueeItem("Sales", true));
			this._marqueeItems.Add(new MarqueeItem("Morgan Brightwater", false));
			this._marqueeItems.Add(new MarqueeItem("Morgan Coldridge", false));
			this._marqueeItems.Add(new MarqueeItem("Morgan Dunmore", false));
			this._marqueeItems.Add(new MarqueeItem("Morgan Eastvale", false));
			this._marqueeItems.Add(new MarqueeItem("Morgan Fernhill", false));
			this._marqueeItems.Add(new MarqueeItem("Morgan Greystone", false));
			this._marqueeItems.Add(new MarqueeItem(string.Empty, false));
			this._marqueeItems.Add(new MarqueeItem("Marketing Communications", true));
			this._marqueeItems.Add(new MarqueeItem("Morgan Hollowell", false));
			this._marqueeItems.Add(new MarqueeItem("Morgan Kestrel", false));
			this._marqueeItems.Add(new MarqueeItem("Morgan Marlowe", false));
			this._marqueeItems.Add(new MarqueeItem("Quinn Ashford", false));
			this._marqueeItems.Add(new MarqueeItem("Quinn Brightwater", false));
			this._marqueeItems.Add(new MarqueeItem("Quinn Coldridge", false));
			this._marqueeItems.Add(new MarqueeItem(string.Empty, false));
			this._marqueeItems.Add(new MarqueeItem("Training", true));
			this._marqueeItems.Add(new MarqueeItem("Quinn Dunmore", false));
			this._marqueeItems.Add(new MarqueeItem("Quinn Eastvale", false));
			this._marqueeItems.Add(new MarqueeItem(string.Empty, false));
			this._marqueeItems.Add(new MarqueeItem("Organisation / Finance", true));
			this._marqueeItems.Add(new MarqueeItem("Quinn Fernhill", false));
			this._marqueeItems.Add(new MarqueeItem("Quinn Greystone", false));
			this._marqueeItems.Add(new MarqueeItem("Quinn Hollowell", false));
			this._marqueeItems.Add(new MarqueeItem("Quinn Kestrel", false));
			this._marqueeItems.Add(new MarqueeItem("Quinn Marlowe", false));
			this._marqueeItems.Add(new MarqueeItem("Reese Ashford", false));
			this._marqueeItems.Add(new MarqueeItem("Reese Brightwater", false));
			this._marqueeItems.Add(new MarqueeItem("Reese Coldridge", false));
			this._marqueeItems.Add(new MarqueeItem("Reese Dunmore", false));
			this._marqueeItems.Add(new MarqueeItem("Reese Eastvale", false));
			this._marqueeItems.Add(new MarqueeItem("Reese Fernhill", false));
			this._marqueeItems.Add(new MarqueeItem("Reese Greystone", false));
			this._marqueeItems.Add(new MarqueeItem("Reese Hollowell", false));
			this._marqueeItems.Add(new MarqueeItem("Reese Kestrel", false));
			this._marqueeItems.Add(new MarqueeItem("Reese Marlowe", false));
			this._marqueeItems.Add(new MarqueeItem(string.Empty, false));
			this._marqueeItems.Add(new MarqueeItem("China Office", true));
			this._marqueeItems.Add(new MarqueeItem("Taylor Ashford", false));
			this._marqueeItems.Add(new MarqueeItem("Taylor Brightwater", false));
			this._marqueeItems.Add(new MarqueeItem("Taylor Coldridge", false));
			this._marqueeItems.Add(new MarqueeItem("Taylor Dunmore", false));
			this._marqueeItems.Add(new MarqueeItem("Taylor Eastvale", false));
			this._marqueeItems.Add(new MarqueeItem("Taylor Fernhill", false));
			this._marqueeItems.Add(new MarqueeItem(string.Empty, false));
			this._marqueeItems.Add(new MarqueeItem(string.Empty, false));
			this._marqueeItems.Add(new MarqueeItem(string.Empty, false));
			// This is read after InitializeComponent has applied the resource size. The first
			// frame therefore places the bitmap's top at the form's outer height, just below the
			// client area.
			this._nScrollOffset = base.Height;
		}
		/// <summary>
		/// Disposes the designer container (and with it the timer) only on an explicit dispose,
		/// then lets the base form release its controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			e.Graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
			// One line height is used for every row. It is measured from a bold sample and rounded
			// up, so regular and bold rows step by the same amount; for example, a measured 15.3
			// px becomes 16.
			int lineHeight = (int)System.Math.Ceiling((double)e.Graphics.MeasureString("AaBbCcXxYyZz", this._boldFont, -1, this._stringFormat).Height);
			// With the 152 items added in the constructor and a 16 px line, the block is 2432 px
			// plus the bitmap height.
			int totalHeight = this._marqueeItems.Count * lineHeight + this._bitmap.Height;
			int leftEdge = 0;
			// The column spans from the client's left edge to the picture box, and x is its
			// midpoint; a picture box at Left = 300 gives x = 150.
			int rightEdge = this._pictureBox.Left;
			int x = (leftEdge + rightEdge) / 2;
			// y is taken before the wrap test. The frame that detects the wrap still draws at the
			// old offset, and the reset appears from the next paint onward.
			int y = this._nScrollOffset;
			// The wrap happens only once the offset is below minus the full block height, so the
			// last line has already moved above the top edge. The offset then returns to the form
			// height and the scroll starts over.
			if (this._nScrollOffset < -totalHeight)
			{
				this._nScrollOffset = base.Height;
			}
			// The bitmap is centred on the column midpoint with its top at the current offset, and
			// the text starts directly below it.
			e.Graphics.DrawImageUnscaled(this._bitmap, x - this._bitmap.Width / 2, y);
			y += this._bitmap.Height;
			foreach (MarqueeItem current in this._marqueeItems)
			{
				// The highlight flag chooses both the font and the colour: bold red for headings,
				// regular black for names and blank lines.
				Font font = (!current.Highlight) ? this._font : this._boldFont;
				Brush brush = (!current.Highlight) ? Brushes.Black : Brushes.Red;
				e.Graphics.DrawString(current.Text, font, brush, (float)x, (float)y, this._stringFormat);
				y += lineHeight;
			}
			// Overlays 64 one-pixel white lines at the top and bottom of the column so that text
			// fades in and out. Alpha is 255 - 4*i, so row 0 is opaque white (255) and row 63 is
			// almost clear (3).
			for (int i = 0; i < 64; i++)
			{
				Pen pen = new Pen(Color.FromArgb(255 - 4 * i, 255, 255, 255));
				e.Graphics.DrawLine(pen, leftEdge, i, rightEdge, i);
				// Mirrors the same fade upward from the bottom edge of the client area, spanning
				// only the column width up to the picture box.
				e.Graphics.DrawLine(pen, leftEdge, base.ClientSize.Height - i, rightEdge, base.ClientSize.Height - i);
			}
		}
		/// <summary>
		/// Creates the OK button, timer and picture box, and applies sizes, positions and text from
		/// the form's resources. The timer is enabled here with a 25 ms interval. The OK button is
		/// both the accept and the cancel button, so Enter and Esc both close the dialog with
		/// DialogResult.OK.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AcknowledgementsDialog));
			this._okButton = new System.Windows.Forms.Button();
			this._timer = new System.Windows.Forms.Timer(this.components);
			this._pictureBox = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this._pictureBox)).BeginInit();
			base.SuspendLayout();
			this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this._okButton, "_okButton");
			this._okButton.Name = "_okButton";
			this._timer.Enabled = true;
			this._timer.Interval = 25;
			this._timer.Tick += new System.EventHandler(this.OnTimerTick);
			this._pictureBox.Image = Strings.logo_elrevia_hoch;
			resources.ApplyResources(this._pictureBox, "_pictureBox");
			this._pictureBox.Name = "_pictureBox";
			this._pictureBox.TabStop = false;
			base.AcceptButton = this._okButton;
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.Color.White;
			base.CancelButton = this._okButton;
			base.Controls.Add(this._pictureBox);
			base.Controls.Add(this._okButton);
			base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "AcknowledgementsDialog";
			base.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this._pictureBox)).EndInit();
			base.ResumeLayout(false);
		}
		/// <summary>
		/// At 25 ms per tick, the content rises about 40 px per second. Invalidate only queues a
		/// repaint, and the drawing itself happens in OnPaint.
		/// </summary>
		private void OnTimerTick(object sender, EventArgs e)
		{
			this._nScrollOffset--;
			base.Invalidate();
		}
	}
	/// <summary>
	/// An immutable pair of a line's text and its highlight flag, set only through the constructor
	/// and read by OnPaint.
	/// </summary>
	internal class MarqueeItem
	{
		private string _stText;
		private bool _bHighlight;
		public string Text
		{
			get
			{
				return this._stText;
			}
		}
		public bool Highlight
		{
			get
			{
				return this._bHighlight;
			}
		}
		public MarqueeItem(string stText, bool bHighlight)
		{
			this._stText = stText;
			this._bHighlight = bHighlight;
		}
	}
}
