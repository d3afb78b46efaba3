using System;
using System.Windows.Forms;
using System.Drawing;

namespace SignatureCapture
{
    /// <summary>
    /// Signature pad that keeps black strokes on a white bitmap and paints that bitmap as the
    /// control surface.
    /// </summary>
    public class SignatureCapture : UserControl
    {

        #region "Private members"

        private Graphics _signatureSurface;
        private Bitmap _bitmap;
        private bool _stylusCaptured = false;
        private int _oldX;
        private int _oldY;
        private System.ComponentModel.IContainer components;

        #endregion

        #region Initialization/clean-up routines

        public SignatureCapture()
        {
            InitializeComponent();
            InitializeGraphics();
        }

        protected override void OnResize(EventArgs e)
        {
            // The surface is rebuilt before base.OnResize, so Resize handlers already see the new
            // blank pad.
            InitializeGraphics();
            this.Invalidate(); // Redraw entire control to show the new blank pad
            base.OnResize(e);
        }

        private void InitializeGraphics()
        {
            // A stroke in progress is dropped so the next move does not draw from coordinates
            // taken on the old surface.
            _stylusCaptured = false;
            // Every resize replaces the bitmap with a blank one sized to the control, so anything
            // already drawn is discarded and the old bitmap and its surface are released. A control
            // sized to nothing still gets a 1x1 bitmap, as a bitmap cannot be empty.
            if (_bitmap != null)
            {
                _signatureSurface.Dispose();
                _bitmap.Dispose();
            }
            _bitmap = new Bitmap(Math.Max(this.Size.Width, 1), Math.Max(this.Size.Height, 1));
            if (_bitmap != null)
            {
                _signatureSurface = Graphics.FromImage(_bitmap);
                if (_signatureSurface != null)
                {
                    _signatureSurface.FillRectangle(Brushes.White, 0, 0, this.Size.Width, this.Size.Height);
                }
            }
        }

        #endregion

        #region "Painting routine"

        protected override void OnPaint(PaintEventArgs e)
        {
            if (_bitmap != null)
            {
                // Drawn unscaled at the origin; the bitmap always matches the control size.
                e.Graphics.DrawImage(_bitmap, 0, 0);
            }
            base.OnPaint(e);
        }
        #endregion

        #region "Prevent background painting to avoid flashing screen"

        /// <summary>
        /// Left empty on purpose: the bitmap is drawn over the surface in OnPaint, so skipping the
        /// background erase keeps the pad from flashing.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
        #endregion

        #region "Mouse captured routines"

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // The press point is kept so the first move draws a segment starting where the button
            // went down.
            _stylusCaptured = true;
            _oldX = e.X;
            _oldY = e.Y;
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            _stylusCaptured = false;
            base.OnMouseUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (_stylusCaptured)
            {
                int x = e.X;
                int y = e.Y;
                if (_signatureSurface != null)
                {
                    Pen p = new Pen(Color.Black, 2);
                    _signatureSurface.DrawLine(p, _oldX, _oldY, x, y);
                    p.Dispose();
                }
                // Redraw only the area of the line drawn, widened by the pen's width, to minimize screen flashing
                this.Invalidate(new Rectangle(Math.Min(x, _oldX) - 2, Math.Min(y, _oldY) - 2, Math.Abs(_oldX - x) + 5, Math.Abs(_oldY - y) + 5));
                // The end point becomes the start of the next segment, so successive moves join
                // into one continuous stroke.
                _oldX = x;
                _oldY = y;
            }
            base.OnMouseMove(e);
        }

        #endregion

        #region "Clear and Save methods"

        public void Clear()
        {
            if (_signatureSurface != null)
            {
                _signatureSurface.FillRectangle(Brushes.White, 0, 0, this.Size.Width, this.Size.Height);
                this.Invalidate(); // Redraw entire control to remove existing signature
            }
        }

        public void Save(string path)
        {
            if (_bitmap != null)
            {
                if (path != null)
                {
                    // A null or empty path writes nothing and raises no error.
                    if (path != "")
                    {
                        // The bitmap is written as GIF whatever extension the path has.
                        _bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Gif);
                    }
                }
            }
        }

        #endregion

        #region Control developer-defined code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing && (_bitmap != null))
            {
                _signatureSurface.Dispose();
                _bitmap.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion


        #region "Component Designer generated code"

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SignatureCapture
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = Color.White;
            this.BorderStyle = BorderStyle.Fixed3D;
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.Name = "SignatureCapture";
            this.Size = new System.Drawing.Size(146, 146);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
