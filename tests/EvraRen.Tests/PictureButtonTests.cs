/*
 * Checks which image PictureButton paints by calling its protected mouse and paint handlers
 * directly on a subclass, with no window shown.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Oblelix;
using Xunit;

public class PictureButtonTests
{
	class PressableButton : PictureButton
	{
		public PressableButton(string up) : base(up) { }
		public PressableButton(string up, string down) : base(up, down) { }

		public int PaintedAfter(bool pressed)
		{
			MouseEventArgs click=new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0);
			if (pressed) OnMouseDown(click); else OnMouseUp(click);
			using (Bitmap surface=new Bitmap(4, 4))
			using (Graphics g=Graphics.FromImage(surface))
			{
				OnPaint(new PaintEventArgs(g, new Rectangle(0, 0, 4, 4)));
				// Pixel (1,1) of the 4x4 surface shows the image painted over it.
				return surface.GetPixel(1, 1).ToArgb();
			}
		}
	}

	static string Solid(Color color)
	{
		// PNG keeps the colour exact, and the path is what the test passes to the button.
		string path=Path.GetTempFileName();
		using (Bitmap image=new Bitmap(4, 4))
		{
			using (Graphics g=Graphics.FromImage(image)) g.Clear(color);
			image.Save(path, ImageFormat.Png);
		}
		return path;
	}

	[Fact]
	public void PaintsTheDownImageOnlyWhilePressed()
	{
		PressableButton button=new PressableButton(Solid(Color.Red), Solid(Color.Blue));
		// ToArgb compares colour values, since Color.Blue does not equal an unnamed colour read
		// back from a bitmap.
		Assert.Equal(Color.Blue.ToArgb(), button.PaintedAfter(true));
		Assert.Equal(Color.Red.ToArgb(), button.PaintedAfter(false));
	}

	[Fact]
	public void WithoutADownImagePaintsTheUpImageWhilePressed()
	{
		Assert.Equal(Color.Red.ToArgb(), new PressableButton(Solid(Color.Red)).PaintedAfter(true));
	}
}
