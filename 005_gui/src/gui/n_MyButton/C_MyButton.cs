/*
 * A button drawn by hand onto a Graphics surface, with its own hover and press handling. MouseMove
 * hit-tests the pointer and sets isMouseOn. MouseDown runs the down handler and sets isPress only
 * while the pointer is over the button, and MouseUp clears isPress. Draw reads both flags and
 * paints the button in the style chosen by ButtonType. Images are loaded from file paths in the
 * constructors, and Draw uses tempValue to switch to the temp images. Since Draw and MouseDown
 * both rely on isMouseOn, MouseMove must run first for hover to show.
 */
using System.Drawing;
using System.Windows.Forms;

namespace n_Head_MtButton
{
	public class C_MyButton
	{
		public C_MyButton.D_MouseDownEvent MouseDownEvent;
		public C_MyButton.D_MouseUpEvent MouseUpEvent;
		/// <summary>
		/// Only ScaleImage uses this. Draw moves it by 360 steps, so it is always 0 or 360, and a
		/// nonzero value means the hover background is drawn.
		/// </summary>
		private int ChangeIndex;
		public bool isMouseOn;
		public Brush TipBrush;
		public Image tempBackImage0;
		public Image tempBackImage;
		public string tempValue;
		public Image BackImage;
		public Image BackImage1;
		public Image BackImage2;
		public SolidBrush BackBrush0;
		public SolidBrush BackBrush;
		public Pen BackPen0;
		public string Text;
		public string TipText;
		public Image D2Image;
		public bool isPress;
		public bool Visible;
		public int X;
		public int Y;
		public int Width;
		public int Height;
		public Brush TextBrush;
		public C_MyButton.E_ButtonType ButtonType;
		public enum E_ButtonType
		{
			BackColor,
			ScaleImage,
			Opacity,
			EageLineImage,
			SwitchImage,
			Text,
			UText
		}
		public delegate void D_MouseDownEvent();
		public delegate void D_MouseUpEvent();
		public static Image tempGameImg;
		/// <summary>
		/// Loads the shared static image from a file; Bitmap throws if the file cannot be read.
		/// </summary>
		public static void Init(string p)
		{
			C_MyButton.tempGameImg = new Bitmap(p);
		}
		/// <summary>
		/// If width and height are both 0, the size comes from the image, so path must then be
		/// non-null. BackBrush0 stays null here, so an un-hovered BackColor button paints no fill.
		/// </summary>
		public C_MyButton(C_MyButton.E_ButtonType bt, string path, int width, int height, SolidBrush backBrush)
		{
			this.ButtonType = bt;
			this.Width = width;
			this.Height = height;
			this.BackBrush = backBrush;
			if (bt == C_MyButton.E_ButtonType.EageLineImage)
			{
				this.BackPen0 = new Pen(Color.SlateGray, 2.0f);
			}
			if (path != null)
			{
				this.BackImage = new Bitmap(path);
			}
			this.isPress = false;
			this.isMouseOn = false;
			this.Visible = true;
			this.Text = null;
			if (this.Width == 0 && this.Height == 0)
			{
				this.Width = this.BackImage.Width;
				this.Height = this.BackImage.Height;
			}
			this.TextBrush = Brushes.WhiteSmoke;
		}
		/// <summary>
		/// Takes three images, which SwitchImage uses for normal, hover and pressed.
		/// </summary>
		public C_MyButton(C_MyButton.E_ButtonType bt, string path, string path1, string path2, int width, int height, SolidBrush backBrush = null)
		{
			this.ButtonType = bt;
			this.Width = width;
			this.Height = height;
			this.BackBrush = backBrush;
			if (path != null)
			{
				this.BackImage = new Bitmap(path);
			}
			if (path1 != null)
			{
				this.BackImage1 = new Bitmap(path1);
			}
			if (path2 != null)
			{
				this.BackImage2 = new Bitmap(path2);
			}
			this.isMouseOn = false;
			this.Visible = true;
			this.Text = null;
			if (this.Width == 0 && this.Height == 0)
			{
				this.Width = this.BackImage.Width;
				this.Height = this.BackImage.Height;
			}
		}
		/// <summary>
		/// This is the only constructor that sets BackBrush0. The Text style needs it for its top
		/// band and side edges.
		/// </summary>
		public C_MyButton(C_MyButton.E_ButtonType bt, int width, int height, SolidBrush backBrush)
		{
			this.ButtonType = bt;
			this.Width = width;
			this.Height = height;
			this.BackBrush = backBrush;
			this.BackBrush0 = new SolidBrush(Color.Black);
			this.Visible = true;
			this.isMouseOn = false;
			this.Text = null;
		}
		/// <summary>
		/// The size is always taken from the image, so path must name a readable file.
		/// </summary>
		public C_MyButton(C_MyButton.E_ButtonType bt, string path, SolidBrush backBrush)
		{
			this.ButtonType = bt;
			this.BackBrush = backBrush;
			this.BackImage = new Bitmap(path);
			this.Width = this.BackImage.Width;
			this.Height = this.BackImage.Height;
			this.isMouseOn = false;
			this.Visible = true;
			this.Text = null;
			if (this.Width == 0 && this.Height == 0)
			{
				this.Width = this.BackImage.Width;
				this.Height = this.BackImage.Height;
			}
		}
		public void SetLocation(Point p)
		{
			this.X = p.X;
			this.Y = p.Y;
		}
		public void Draw(Graphics g)
		{
			if (!this.Visible)
			{
				return;
			}
			if (this.ButtonType == C_MyButton.E_ButtonType.BackColor)
			{
				if (this.isMouseOn)
				{
					if (this.BackBrush != null)
					{
						g.FillRectangle(this.BackBrush, this.X, this.Y, this.Width - 1, this.Height - 1);
					}
				}
				else
				{
					if (this.BackBrush0 != null)
					{
						g.FillRectangle(this.BackBrush0, this.X, this.Y, this.Width - 1, this.Height - 1);
					}
				}
				if (this.BackImage != null)
				{
					g.DrawImage(this.BackImage, this.X, this.Y, this.Width, this.Height);
				}
			}
			else
			{
				if (this.ButtonType == C_MyButton.E_ButtonType.EageLineImage)
				{
					if (this.isMouseOn)
					{
						// Draws a frame 3 px outside the image on every side. With X=10 and
						// Width=40, it runs from 7 to 53.
						g.DrawRectangle(this.BackPen0, this.X - 3, this.Y - 3, this.Width + 6, this.Height + 6);
					}
					g.DrawImage(this.BackImage, this.X, this.Y, this.Width, this.Height);
				}
				else if (this.ButtonType == C_MyButton.E_ButtonType.ScaleImage)
				{
					// A non-null tempValue swaps in tempBackImage in place of BackImage.
					Image image = this.BackImage;
					if (this.tempValue != null)
					{
						image = this.tempBackImage;
					}
					// grow stays 0, so the margin is 0 and the image fills exactly the button
					// bounds.
					float grow = 0f;
					if (this.isMouseOn)
					{
						if (this.ChangeIndex < 360)
						{
							this.ChangeIndex += 360;
						}
					}
					else
					{
						if (this.ChangeIndex > 0)
						{
							this.ChangeIndex -= 360;
						}
					}
					if (this.ChangeIndex != 0)
					{
						float margin = grow;
						// A square button gets a circle behind it. Any other shape gets a pill
						// made from two circles of diameter Height plus a middle rectangle. With
						// X=0, Width=100 and Height=40, the circles cover 0–39 and 60–99 and the
						// rectangle covers 20–59.
						if (this.Width == this.Height)
						{
							g.FillEllipse(Brushes.WhiteSmoke, this.X - margin, this.Y - margin, this.Width + margin * 2f - 1f, this.Height + margin * 2f - 1f);
						}
						else
						{
							g.FillEllipse(Brushes.WhiteSmoke, this.X - margin, this.Y - margin, (float)this.Height + margin * 2f - 1f, (float)this.Height + margin * 2f - 1f);
							g.FillEllipse(Brushes.WhiteSmoke, (this.X + this.Width - this.Height) - margin, this.Y - margin, (float)this.Height + margin * 2f - 1f, (float)this.Height + margin * 2f - 1f);
							g.FillRectangle(Brushes.WhiteSmoke, (this.X + this.Height / 2) - margin, this.Y - margin, (float)this.Height + margin * 2f - 1f, (float)this.Height + margin * 2f - 1f);
						}
					}
					g.DrawImage(image, this.X - grow, this.Y - grow, this.Width + grow * 2f, this.Height + grow * 2f);
				}
				else if (this.ButtonType == C_MyButton.E_ButtonType.SwitchImage)
				{
					// In temp mode the pressed and idle states share tempBackImage0, and only
					// hover shows tempBackImage.
					if (this.tempValue != null)
					{
						if (this.isPress)
						{
							g.DrawImage(this.tempBackImage0, this.X, this.Y, this.Width, this.Height);
						}
						else if (this.isMouseOn)
						{
							g.DrawImage(this.tempBackImage, this.X, this.Y, this.Width, this.Height);
						}
						else
						{
							g.DrawImage(this.tempBackImage0, this.X, this.Y, this.Width, this.Height);
						}
					}
					else
					{
						if (this.isPress)
						{
							g.DrawImage(this.BackImage2, this.X, this.Y, this.Width, this.Height);
						}
						else if (this.isMouseOn)
						{
							g.DrawImage(this.BackImage1, this.X, this.Y, this.Width, this.Height);
						}
						else
						{
							g.DrawImage(this.BackImage, this.X, this.Y, this.Width, this.Height);
						}
					}
					if (this.Text != null && this.isMouseOn)
					{
						string text = this.Text;
						if (this.tempValue != null)
						{
							text = this.tempValue;
						}
						// The label goes at the shared Head.CX and y 15, not beside the button.
						g.DrawString(text, n_GUIset.GUIset.ExpFont, Brushes.Black, n_Head.Head.CX, 15f);
					}
				}
				else if (this.ButtonType == C_MyButton.E_ButtonType.Text)
				{
					g.FillRectangle(this.BackBrush, this.X, this.Y, this.Width, this.Height);
					// Paints an 8-px top band and 1-px left and right edges over the BackBrush
					// fill.
					g.FillRectangle(this.BackBrush0, this.X, this.Y, this.Width, 8);
					g.FillRectangle(this.BackBrush0, this.X, this.Y, 1, this.Height);
					g.FillRectangle(this.BackBrush0, this.X + this.Width - 1, this.Y, 1, this.Height);
					// Chinese text is indented 18 px and other text 1 px.
					if (n_Language.Language.isChinese)
					{
						g.DrawString(this.Text, n_GUIset.GUIset.FormTextFont, this.TextBrush, checked(this.X + 18), checked(this.Y + 8));
					}
					else
					{
						g.DrawString(this.Text, n_GUIset.GUIset.FormTextFont, this.TextBrush, checked(this.X + 1), checked(this.Y + 8));
					}
				}
				else if (this.ButtonType == C_MyButton.E_ButtonType.UText)
				{
					// Pressed takes priority over hover, and only hover adds the black outline.
					if (this.isPress)
					{
						g.FillRectangle(Brushes.LightSlateGray, this.X, this.Y, this.Width, this.Height);
						g.DrawRectangle(Pens.Blue, this.X, this.Y, this.Width, this.Height);
					}
					else if (this.isMouseOn)
					{
						g.FillRectangle(this.BackBrush, this.X, this.Y, this.Width, this.Height);
						g.DrawRectangle(Pens.Black, this.X, this.Y, this.Width, this.Height);
					}
					else
					{
						g.FillRectangle(this.BackBrush, this.X, this.Y, this.Width, this.Height);
					}
					g.DrawString(this.Text, n_GUIset.GUIset.FormTextFont, Brushes.Black, checked(this.X + 3), checked(this.Y + 13));
				}
			}
			if (this.TipText != null && this.isMouseOn)
			{
				int tipX;
				// While Head.COnIndex is below ExtStartIndex, the tip is drawn at ShowX+220, y 51.
				// Otherwise it is drawn 245 px left of MaxWidth at y 91. The return only skips the
				// second branch.
				if (n_Head.Head.COnIndex < n_Head.Head.ExtStartIndex)
				{
					tipX = 210 + n_Head.Head.ShowX + 10;
					g.DrawString(this.TipText, n_GUIset.GUIset.Font12, Brushes.SlateGray, tipX, 51f);
					return;
				}
				tipX = n_Head.Head.MaxWidth - 245;
				g.DrawString(this.TipText, n_GUIset.GUIset.Font12, Brushes.SlateGray, tipX, 91f);
			}
		}
		public bool MouseDown(int mX, int mY)
		{
			if (!this.Visible)
			{
				return false;
			}
			// A click counts only if a handler is set and the pointer is over the button. isPress
			// is set after the handler, so it stays false if the handler throws. True tells the
			// caller the click was taken.
			if (this.isMouseOn && this.MouseDownEvent != null)
			{
				this.MouseDownEvent();
				this.isPress = true;
				return true;
			}
			return false;
		}
		public void MouseUp(int mX, int mY)
		{
			if (!this.Visible)
			{
				return;
			}
			// isPress is cleared even when the pointer has left, so releasing outside still resets
			// the button. A hidden button returns early and keeps its isPress.
			if (this.isMouseOn && this.MouseUpEvent != null)
			{
				this.MouseUpEvent();
			}
			this.isPress = false;
		}
		public bool MouseMove(int mX, int mY)
		{
			// When the button is hidden, isMouseOn is not updated and keeps its last value.
			if (!this.Visible)
			{
				return false;
			}
			this.isMouseOn = this.MouseIsInside(mX, mY);
			return this.isMouseOn;
		}
		private bool MouseIsInside(int mX, int mY)
		{
			// Both edges count as inside, so the hit area is one pixel wider and taller than Width
			// by Height. With X=10 and Width=40, it accepts 10 through 50.
			return mX >= this.X && mX <= this.X + this.Width && mY >= this.Y && mY <= this.Y + this.Height;
		}
	}
}
