/*
 * Tests the signature pad by calling its protected mouse and paint handlers through a subclass,
 * then inspecting the image that Save writes, read back into a bitmap. Helpers classify pixels as
 * dark by brightness, scan a whole bitmap for dark pixels, and host the pad in a shown form to
 * record the last rectangle it invalidates. Each test builds its own pad, so no drawing carries
 * over between tests.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace SignatureCapture.Tests
{
    /// <summary>
    /// Drives the pad through its own mouse and paint handlers.
    /// </summary>
    class Pad : SignatureCapture
    {
        /// <summary>
        /// Calling the handlers directly needs no message loop; Press and Release pass a click
        /// count of one, Drag zero.
        /// </summary>
        public void Press(int x, int y) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
        public void Drag(int x, int y) { OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, x, y, 0)); }
        public void Release(int x, int y) { OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
        public void PaintOn(Graphics g) { OnPaint(new PaintEventArgs(g, ClientRectangle)); }

        public void Stroke(int x1, int y1, int x2, int y2)
        {
            Press(x1, y1);
            Drag(x2, y2);
            Release(x2, y2);
        }

        /// <summary>The pad as Save writes it, read back from the file.</summary>
        public Bitmap Saved()
        {
            // GetTempFileName creates an empty file, which Save then overwrites.
            string path = Path.GetTempFileName();
            Save(path);
            Bitmap copy;
            using (Image image = Image.FromFile(path))
            {
                // Copying into a new Bitmap before the using block ends releases the lock that
                // Image.FromFile keeps on the file, so the File.Delete below can succeed.
                copy = new Bitmap(image);
            }
            File.Delete(path);
            return copy;
        }
    }

    public class SignatureCaptureTests
    {
        /// <summary>
        /// GetBrightness is HSL lightness from 0 to 1, so black gives 0 and white gives 1; gray
        /// 100,100,100 gives about 0.39 and counts as dark.
        /// </summary>
        static bool Dark(Bitmap b, int x, int y) { return b.GetPixel(x, y).GetBrightness() < 0.5f; }

        static bool Blank(Bitmap b)
        {
            for (int x = 0; x < b.Width; x++)
                for (int y = 0; y < b.Height; y++)
                    if (Dark(b, x, y)) return false;
            return true;
        }

        /// <summary>
        /// Runs act on a pad shown in a form and returns the last rectangle it invalidated. The pad is
        /// taken out before the form is disposed, so it can still be saved.
        /// </summary>
        static Rectangle Repainted(Pad pad, Action act)
        {
            using (Form form = new Form())
            {
                form.Controls.Add(pad);
                form.Show();
                Rectangle repainted = Rectangle.Empty;
                // Each Invalidated event overwrites the captured value, so only the last rectangle
                // is returned, or Rectangle.Empty if none was raised.
                pad.Invalidated += (s, e) => repainted = e.InvalidRect;
                act();
                form.Controls.Remove(pad);
                return repainted;
            }
        }

        [Fact]
        public void DraggingDrawsOneBlackStrokeAndMovingWithoutPressDrawsNothing()
        {
            Pad pad = new Pad();
            pad.Drag(10, 100);
            pad.Drag(130, 100);
            Assert.True(Blank(pad.Saved()));

            pad.Press(10, 20);
            pad.Drag(60, 20);
            pad.Drag(120, 20);
            pad.Release(120, 20);
            // After release this move runs down column 120 to y=80, so a dark pixel at (120,60)
            // would mean drawing went on without the button held.
            pad.Drag(120, 80);
            Bitmap b = pad.Saved();
            // Points 30 and 90 lie on the two segments 10 to 60 and 60 to 120 at y=20, so both
            // moves of one press must be drawn; (30,60) stays off every line.
            Assert.True(Dark(b, 30, 20) && Dark(b, 90, 20));
            Assert.False(Dark(b, 120, 60) || Dark(b, 30, 60));
        }

        [Fact]
        public void ClearWhitensThePad()
        {
            Pad pad = new Pad();
            pad.Stroke(10, 20, 120, 20);
            pad.Clear();
            Assert.True(Blank(pad.Saved()));
        }

        [Fact]
        public void SaveWritesGifWhateverTheExtension()
        {
            Pad pad = new Pad();
            // The .png extension is ignored: the first four characters read back must still be the
            // GIF signature.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            pad.Save(path);
            string text = File.ReadAllText(path);
            File.Delete(path);
            Assert.Equal("GIF8", text.Substring(0, 4));
        }

        [Fact]
        public void NullOrEmptyPathWritesNothingAndRaisesNoError()
        {
            // Either path handed on to Image.Save would throw.
            Pad pad = new Pad();
            pad.Save(null);
            pad.Save("");
        }

        [Fact]
        public void ResizeGivesBlankPadOfTheNewSizeAndRepaintsIt()
        {
            Pad pad = new Pad();
            pad.Stroke(10, 20, 120, 20);
            // The private field is read by reflection to keep the bitmap from before the resize;
            // reading Width on a disposed Bitmap throws ArgumentException.
            Bitmap old = (Bitmap)typeof(SignatureCapture).GetField("_bitmap", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pad);
            Rectangle repainted = Repainted(pad, () => pad.Size = new Size(200, 90));
            // Only the last invalidation is checked, so that one rectangle alone must cover the
            // full 200 by 90 client area.
            Assert.True(repainted.Contains(pad.ClientRectangle), "repainted only " + repainted);
            Bitmap b = pad.Saved();
            Assert.Equal(new Size(200, 90), b.Size);
            Assert.True(Blank(b));
            // The replaced bitmap is released.
            Assert.Throws<ArgumentException>(() => old.Width);
            // A form edge dragged until the pad has no size.
            new Pad().Size = Size.Empty;
        }

        [Fact]
        public void ResizeMidStrokeDropsTheStroke()
        {
            Pad pad = new Pad();
            pad.Press(10, 20);
            // Resizing between press and move must drop the stroke, so the move to (120,20) leaves
            // the pad blank.
            pad.Size = new Size(200, 90);
            pad.Drag(120, 20);
            Assert.True(Blank(pad.Saved()));
        }

        [Fact]
        public void PaintShowsTheBitmap()
        {
            Pad pad = new Pad();
            pad.Stroke(10, 20, 120, 20);
            // Filling red first means any pixel OnPaint leaves untouched stays red, so finding
            // white at (60,60) shows the bitmap was drawn there.
            Bitmap screen = new Bitmap(pad.Width, pad.Height);
            using (Graphics g = Graphics.FromImage(screen))
            {
                g.Clear(Color.Red);
                pad.PaintOn(g);
            }
            Assert.True(Dark(screen, 60, 20));
            Assert.Equal(Color.White.ToArgb(), screen.GetPixel(60, 60).ToArgb());
        }

        [Fact]
        public void RepaintedAreaCoversBothRowsThePenDrew()
        {
            Pad pad = new Pad();
            // Every dark pixel in column 60 of the saved image, on whichever rows the pen's width
            // reached, must fall inside the last invalidated rectangle, or those rows would stay
            // unpainted on screen.
            Rectangle repainted = Repainted(pad, () => pad.Stroke(10, 118, 120, 118));
            Bitmap b = pad.Saved();
            for (int y = 0; y < b.Height; y++)
                if (Dark(b, 60, y))
                    Assert.True(repainted.Contains(60, y), "row " + y + " drawn but not repainted in " + repainted);
        }
    }
}
