using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace FWCS.Controls
{
    /// <summary>
    /// A panel that paints a rounded gradient with a border and a shadow; the live view's meter
    /// tiles.
    /// </summary>
    public class A1Panel : Panel
    {
        public int RoundCornerRadius { get; set; }
        public int ShadowOffSet { get; set; }
        public Color BorderColor { get; set; }
        public Color GradientStartColor { get; set; }
        public Color GradientEndColor { get; set; }

        public A1Panel()
        {
            BorderColor = Color.Gray;
            GradientStartColor = Color.White;
            GradientEndColor = Color.Silver;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int width = Width - ShadowOffSet - 1;
            int height = Height - ShadowOffSet - 1;
            if (width <= 0 || height <= 0)
                return;
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (GraphicsPath shadow = RoundedRectangle(ShadowOffSet, ShadowOffSet, width, height))
            using (SolidBrush shadowBrush = new SolidBrush(Color.FromArgb(80, Color.Black)))
                e.Graphics.FillPath(shadowBrush, shadow);
            using (GraphicsPath face = RoundedRectangle(0, 0, width, height))
            using (LinearGradientBrush fill = new LinearGradientBrush(new Rectangle(0, 0, width, height), GradientStartColor, GradientEndColor, LinearGradientMode.Vertical))
            using (Pen border = new Pen(BorderColor))
            {
                e.Graphics.FillPath(fill, face);
                e.Graphics.DrawPath(border, face);
            }
        }

        private GraphicsPath RoundedRectangle(int x, int y, int width, int height)
        {
            GraphicsPath path = new GraphicsPath();
            int diameter = RoundCornerRadius * 2;
            if (diameter <= 0)
            {
                path.AddRectangle(new Rectangle(x, y, width, height));
                return path;
            }
            path.AddArc(x, y, diameter, diameter, 180, 90);
            path.AddArc(x + width - diameter, y, diameter, diameter, 270, 90);
            path.AddArc(x + width - diameter, y + height - diameter, diameter, diameter, 0, 90);
            path.AddArc(x, y + height - diameter, diameter, diameter, 90, 90);
            path.CloseFigure();
            return path;
        }
    }
}
