// Stand-in for the touch-shell control kit (MichyPrima.ManilaDotNetSDK): a header, a list of rows
// and a message box, drawn with plain Windows Forms.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MichyPrima.ManilaDotNetSDK
{
    public class ManilaHeader : Control
    {
        private FontStyle fontStyle;

        public FontStyle FontStyle
        {
            get { return fontStyle; }
            set { fontStyle = value; Invalidate(); }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            using (Font font = new Font(Font, fontStyle))
            {
                TextRenderer.DrawText(e.Graphics, Text, font, ClientRectangle, ForeColor, TextFormatFlags.VerticalCenter);
            }
        }
    }

    public class ManilaPanelItem
    {
        public delegate void OnClickEventHandler(object sender);

        public event OnClickEventHandler OnClick;

        public int YIndex { get; set; }
        public string MainText { get; set; }
        public string SecondaryText { get; set; }
        public Image Image { get; set; }

        internal void RaiseClick()
        {
            OnClick?.Invoke(this);
        }
    }

    /// <summary>
    /// Shows its items as rows in YIndex order, scrolls when they run past the bottom edge and
    /// raises a row's OnClick when the row is clicked.
    /// </summary>
    public class KListControl : Panel
    {
        private const int RowHeight = 64;
        private readonly List<ManilaPanelItem> items = new List<ManilaPanelItem>();

        public KListControl()
        {
            AutoScroll = true;
            BackColor = Color.White;
            DoubleBuffered = true;
        }

        public void AddItem(ManilaPanelItem item)
        {
            int i = items.FindLastIndex(other => other.YIndex <= item.YIndex);
            items.Insert(i + 1, item);
            AutoScrollMinSize = new Size(0, items.Count * RowHeight);
            Invalidate();
        }

        public void Clear()
        {
            items.Clear();
            AutoScrollMinSize = Size.Empty;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            for (int i = 0; i < items.Count; i++)
            {
                ManilaPanelItem item = items[i];
                int top = AutoScrollPosition.Y + i * RowHeight;
                int left = 2;
                if (item.Image != null)
                {
                    e.Graphics.DrawImage(item.Image, left, top + 2, item.Image.Width, item.Image.Height);
                    left += item.Image.Width + 2;
                }
                TextRenderer.DrawText(e.Graphics, item.MainText, Font, new Point(left, top + 8), ForeColor);
                TextRenderer.DrawText(e.Graphics, item.SecondaryText, Font, new Point(left, top + RowHeight / 2), Color.Gray);
                e.Graphics.DrawLine(Pens.LightGray, 0, top + RowHeight - 1, Width, top + RowHeight - 1);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            int row = (e.Y - AutoScrollPosition.Y) / RowHeight;
            if (row < items.Count)
            {
                items[row].RaiseClick();
            }
        }
    }

    public static class ManilaMessageBoxHelper
    {
        /// <summary>
        /// Shows a modal box with that caption and text and one button labelled button.
        /// </summary>
        public static void MessageBoxShow(string caption, string text, string button)
        {
            using (Form box = new Form())
            {
                Button ok = new Button { Text = button, DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                box.Controls.Add(new Label { Text = text, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
                box.Controls.Add(ok);
                box.Text = caption;
                box.ClientSize = new Size(240, 160);
                box.AcceptButton = ok;
                box.StartPosition = FormStartPosition.CenterParent;
                box.ShowDialog();
            }
        }
    }
}
