using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MutiScreenShot
{
    /// <summary>
    /// 覆盖所有屏幕的选区窗口：按住左键拖出矩形，松开完成；Esc取消
    /// </summary>
    public partial class ScreenShotWindow : Window
    {
        private Point start;
        private bool dragging;

        /// <summary>
        /// 选中的区域，单位为屏幕像素
        /// </summary>
        public System.Drawing.Rectangle SelectedRect { get; private set; }

        public ScreenShotWindow()
        {
            InitializeComponent();
            // The window covers the virtual screen, which spans every monitor, including monitors
            // at negative coordinates.
            Left = SystemParameters.VirtualScreenLeft;
            Top = SystemParameters.VirtualScreenTop;
            Width = SystemParameters.VirtualScreenWidth;
            Height = SystemParameters.VirtualScreenHeight;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            start = e.GetPosition(Canvas_Select);
            dragging = true;
            // Capturing the mouse keeps MouseUp arriving here even if the pointer leaves the
            // window during the drag.
            CaptureMouse();
            ShowSelection(start);
            // Shown only after ShowSelection has sized it from the press point, so no stale
            // rectangle flashes.
            Rectangle_Select.Visibility = Visibility.Visible;
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (dragging)
            {
                ShowSelection(e.GetPosition(Canvas_Select));
            }
        }

        private void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!dragging)
            {
                return;
            }
            dragging = false;
            ReleaseMouseCapture();

            // PointToScreen gives device pixels, so the region matches what a screen copy reads.
            Point a = Canvas_Select.PointToScreen(start);
            Point b = Canvas_Select.PointToScreen(e.GetPosition(Canvas_Select));
            // Min and max allow a drag in any direction. For example, (300,200) to (100,50) gives
            // X=100, Y=50, Width=200, Height=150.
            SelectedRect = System.Drawing.Rectangle.FromLTRB(
                (int)Math.Round(Math.Min(a.X, b.X)), (int)Math.Round(Math.Min(a.Y, b.Y)),
                (int)Math.Round(Math.Max(a.X, b.X)), (int)Math.Round(Math.Max(a.Y, b.Y)));
            // A click without movement gives zero size, and the dialog closes as cancelled.
            DialogResult = SelectedRect.Width > 0 && SelectedRect.Height > 0;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Closes with false. The caller then keeps the old region.
                DialogResult = false;
            }
        }

        private void ShowSelection(Point current)
        {
            // The on-screen rectangle uses canvas coordinates. Only the final result is converted
            // to screen pixels.
            Canvas.SetLeft(Rectangle_Select, Math.Min(start.X, current.X));
            Canvas.SetTop(Rectangle_Select, Math.Min(start.Y, current.Y));
            Rectangle_Select.Width = Math.Abs(current.X - start.X);
            Rectangle_Select.Height = Math.Abs(current.Y - start.Y);
        }
    }
}
