using System.Drawing;

namespace DateLensApp
{
	/// <summary>
	/// A button drawn by the DateLensControl itself (the pen and eraser buttons of the ink tools):
	/// an image for up and one for pressed, at a place the control sets.
	/// </summary>
	public class ImageButton
	{
		private Image image;
		private Image pressedImage;
		private Rectangle bounds;
		private bool pressed = false;
		private bool visible = true;

		/// <summary>
		/// Bounds take the up image's size. The pressed image is stretched into the same bounds,
		/// and moving the button keeps its size.
		/// </summary>
		public ImageButton(Image image, Image pressedImage, int x, int y)
		{
			this.image = image;
			this.pressedImage = pressedImage;
			this.bounds = new Rectangle(x, y, image.Width, image.Height);
		}

		public Rectangle Bounds
		{
			get
			{
				return bounds;
			}
		}

		public Point Location
		{
			get
			{
				return bounds.Location;
			}
			set
			{
				bounds.Location = value;
			}
		}

		public int Width
		{
			get
			{
				return bounds.Width;
			}
		}

		public int Height
		{
			get
			{
				return bounds.Height;
			}
		}

		public bool Pressed
		{
			get
			{
				return pressed;
			}
			set
			{
				pressed = value;
			}
		}

		public bool Visible
		{
			get
			{
				return visible;
			}
			set
			{
				visible = value;
			}
		}

		public void Draw(Graphics g)
		{
			// A hidden button draws nothing but keeps its bounds.
			if (visible)
			{
				g.DrawImage(pressed ? pressedImage : image, bounds);
			}
		}
	}
}
