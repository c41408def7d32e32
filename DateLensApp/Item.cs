/*
 * Gives screen-drawn items a bounding rectangle with hit testing. CheckBoxItem extends it into a
 * check box with an optional text image that toggles on mouse down and raises StateChanged when
 * its state changes. It paints itself in horizontal or vertical layout using ControlPaint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;

namespace DateLensApp
{
	public class Item
	{ 

		/// <summary>
		/// Every geometry property reads and writes this one rectangle. Because it is a field and
		/// not a property, its Size, Location and coordinates can be changed in place.
		/// </summary>
		Rectangle rect;

		public Item(DateLensControl dateLensControl)
		{
		}

		public Rectangle Rect
		{
			set
			{
				rect = value;
			}
			get
			{
				return rect;
			}
		}

		public virtual System.Drawing.Size Size
		{
			set
			{
				rect.Size = value;
			}
			get
			{
				return rect.Size;
			}
		}

		public virtual System.Drawing.Point Location
		{
			set
			{
				rect.Location = value;
			}
			get
			{
				return rect.Location;
			}
		}

		public virtual int X
		{
			set
			{
				rect.X = value;
			}
			get
			{
				return rect.X;
			}
		}

		public virtual int Y
		{
			set
			{
				rect.Y = value;
			}
			get
			{
				return rect.Y;
			}
		}

		public virtual int Width
		{
			set
			{
				rect.Width = value;
			}
			get
			{
				return rect.Width;
			}
		}

		public virtual int Height
		{
			set
			{
				rect.Height = value;
			}
			get
			{
				return rect.Height;
			}
		}

		/// <summary>
		/// Hit test in the item's own coordinates. Rectangle.Contains excludes the right and bottom
		/// edges, so an item at X=0 with Width 10 matches x from 0 to 9.
		/// </summary>
		public bool contains(int x, int y)
		{
			return rect.Contains(x, y);
		}
	}

	public class CheckBoxItem : Item
	{ 
		/// <summary>
		/// Pixel width of the check box bitmap; PADDING is the gap between it and the text image.
		/// </summary>
		public static int CHECKBOXWIDTH = 11;
		public static int PADDING = 4;

		EventHandler StateChangedEvent;
		ButtonState state = ButtonState.Normal;
		System.Windows.Forms.Orientation orientation = System.Windows.Forms.Orientation.Horizontal;
		Image textImage;
		bool expanded = false;
		bool showCheckBox = true;
		System.Drawing.Imaging.ImageAttributes imageAttributes;
		public Brush brush;

		public CheckBoxItem(DateLensControl dateLensControl, Image textImage, ImageAttributes imageAttributes, Color color, System.Windows.Forms.Orientation orientation)
			: base(dateLensControl)
		{
			this.textImage = textImage;
			this.brush = new SolidBrush(color);
			this.orientation = orientation;
			this.imageAttributes = imageAttributes;
		}

		/// <summary>
		/// Add and remove lock on the instance, so subscribers can change from several threads.
		/// </summary>
		public event EventHandler StateChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				StateChangedEvent += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				StateChangedEvent -= value;
			}
		}

		/// <summary>
		/// Raises StateChanged only when the new value differs, so setting the same state twice
		/// notifies once.
		/// </summary>
		public ButtonState State
		{
			get
			{
				return state;
			}
			set
			{
				if (state != value)
				{
					state = value;
					if (StateChangedEvent != null)
					{
						StateChangedEvent(this, new EventArgs());
					}
				}
			}
		}
	
		public bool Checked
		{
			get
			{
				return state == ButtonState.Checked;
			}
			// Writes the field directly, so unlike State it never raises StateChanged. Call
			// RefreshState afterwards if listeners must hear of the change.
			set
			{
				if (value == true)
				{
					state = ButtonState.Checked;
				}
				else
				{
					state = ButtonState.Normal;
				}
			}
		}

		public System.Windows.Forms.Orientation Orientation
		{
			get
			{
				return this.orientation;
			}
		}

		public bool Expanded
		{
			get
			{
				return expanded;
			}
			set
			{
				expanded = value;
			}
		}
		public bool ShowCheckBox
		{
			get
			{
				return showCheckBox;
			}
			set
			{
				showCheckBox = value;
			}
		}

		public Image TextImage
		{
			get
			{
				return textImage;
			}
			set
			{
				textImage = value;
			}
		}

		/// <summary>
		/// this method refreshes the state of the checkbox, and raises
		/// the state changed event
		/// </summary>
		public void RefreshState()
		{
			// raise the onStateChanged event
			if (StateChangedEvent != null)
			{
				StateChangedEvent(this, new EventArgs());
			}
		}
		/// <summary>
		/// Toggles between Checked and Normal through State, so listeners are notified. Any state
		/// other than Checked becomes Checked, and with the check box hidden, clicks change
		/// nothing.
		/// </summary>
		public void onMouseDown(MouseEventArgs e)
		{
			if (showCheckBox)
			{
				if (this.State == ButtonState.Checked)
				{
					State = ButtonState.Normal;
				}
				else
				{
					State = ButtonState.Checked;
				}
			}
		}

		public virtual void paint(Graphics g)
		{
			paint(g, 0);
		}
		/// <summary>
		/// Fills the item's rectangle with its colour, then draws the check box and the text image.
		/// Images are drawn at their natural pixel size through imageAttributes and are not scaled
		/// to the rectangle.
		/// </summary>
		public void paint(Graphics g, int xoffset)
		{
			g.FillRectangle(brush, Rect);
			
			if (this.Orientation == System.Windows.Forms.Orientation.Horizontal)
			{
				if (showCheckBox)
				{
					ControlPaint.DrawCheckBox(g, Rect.X, Rect.Y, Rect.Height, Rect.Height, state);
					// When the box is shown, this replaces the caller's xoffset, so text starts 11
					// + 4 = 15 pixels right of Rect.X.
					xoffset = CHECKBOXWIDTH + PADDING;
				}
				if (this.textImage != null)
				{
					g.DrawImage(textImage,
								new Rectangle(
								Rect.X+xoffset, Rect.Y, 
								textImage.Width, textImage.Height),
								0, 
								0, 
								textImage.Width, textImage.Height, 
								System.Drawing.GraphicsUnit.Pixel, 
								imageAttributes);
				}
			}
			else // orientation is vertical
			{
				int rot_xoffset = 0;
				if (showCheckBox)
				{
					// Vertical layout puts the box at the top right: with Rect.X 0 and Width 30 it
					// lands at 30 - 11 - 1 = 18. The text drops 15 pixels below it while keeping
					// the caller's xoffset.
					ControlPaint.DrawCheckBox(g, Rect.X+Rect.Width-CHECKBOXWIDTH-1, Rect.Y, Rect.Width, Rect.Width, state);
					rot_xoffset = CHECKBOXWIDTH + PADDING;
				}
				if (this.textImage != null)
				{
					g.DrawImage(textImage,
						new Rectangle(
						Rect.X+xoffset, Rect.Y+rot_xoffset, 
						textImage.Width, textImage.Height),
						0, 
						0, 
						textImage.Width, textImage.Height, 
						System.Drawing.GraphicsUnit.Pixel, 
						imageAttributes);
				}

			}
		}
	}
}
