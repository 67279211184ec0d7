// Stand-in for the ObjectListView library (namespace BrightIdeasSoftware), written from its callers.
// FastObjectListView is a Details-view ListView that shows one row per object: each OLVColumn takes
// its cell text from the object's property or field named by AspectName, and its image from ImageGetter.
// The first image column's image becomes the item image; other image columns are owner-drawn in their cells.

using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    public delegate object ImageGetterDelegate(object rowObject);

    public class OLVColumn : ColumnHeader
    {
        public string AspectName { get; set; }

        public ImageGetterDelegate ImageGetter { get; set; }

        /// <summary>
        /// This stub reads only a public instance property or field whose name equals AspectName.
        /// The library also follows dotted member paths, which here find nothing and give empty
        /// text.
        /// </summary>
        internal string GetText(object row)
        {
            if (row == null || string.IsNullOrEmpty(AspectName))
            {
                return string.Empty;
            }
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
            Type type = row.GetType();
            object value = null;
            PropertyInfo property = type.GetProperty(AspectName, flags);
            if (property != null && property.GetIndexParameters().Length == 0)
            {
                value = property.GetValue(row, null);
            }
            else
            {
                FieldInfo field = type.GetField(AspectName, flags);
                if (field != null)
                {
                    value = field.GetValue(row);
                }
            }
            return value == null ? string.Empty : value.ToString();
        }
    }

    /// <summary>
    /// The library's FastObjectListView is a virtual list. This stub instead copies every object
    /// into an ordinary ListViewItem, one per row, when SetObjects runs.
    /// </summary>
    public class FastObjectListView : ListView
    {
        public FastObjectListView()
        {
            View = View.Details;
            FullRowSelect = true;
            OwnerDraw = true;
        }

        public object SelectedObject
        {
            get { return SelectedItems.Count > 0 ? SelectedItems[0].Tag : null; }
        }

        public void SetObjects(IEnumerable objects)
        {
            BeginUpdate();
            try
            {
                Items.Clear();
                if (objects == null)
                {
                    return;
                }
                OLVColumn imageColumn = FirstImageColumn();
                foreach (object row in objects)
                {
                    ListViewItem item = new ListViewItem();
                    item.Tag = row;
                    for (int i = 0; i < Columns.Count; i++)
                    {
                        OLVColumn column = Columns[i] as OLVColumn;
                        string text = column == null ? string.Empty : column.GetText(row);
                        if (i == 0)
                        {
                            item.Text = text;
                        }
                        else
                        {
                            item.SubItems.Add(text);
                        }
                    }
                    object image = imageColumn == null ? null : imageColumn.ImageGetter(row);
                    // Only string keys and non-negative int indexes are used here. In the library
                    // an image getter may also return an Image, which this stub ignores.
                    if (image is string)
                    {
                        item.ImageKey = (string)image;
                    }
                    else if (image is int && (int)image >= 0)
                    {
                        item.ImageIndex = (int)image;
                    }
                    Items.Add(item);
                }
            }
            finally
            {
                EndUpdate();
            }
        }

        private OLVColumn FirstImageColumn()
        {
            foreach (ColumnHeader header in Columns)
            {
                OLVColumn column = header as OLVColumn;
                if (column != null && column.ImageGetter != null)
                {
                    return column;
                }
            }
            return null;
        }

        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawColumnHeader(e);
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            // In Details view the cells are drawn by OnDrawSubItem.
            e.DrawDefault = View != View.Details;
            base.OnDrawItem(e);
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            OLVColumn column = e.Header as OLVColumn;
            if (e.Item == null || column == null || column.ImageGetter == null
                || column == FirstImageColumn() || e.ColumnIndex == 0)
            {
                e.DrawDefault = true;
                base.OnDrawSubItem(e);
                return;
            }
            bool selected = e.Item.Selected && (FullRowSelect || e.ColumnIndex == 0);
            Color fore = selected ? SystemColors.HighlightText : e.Item.ForeColor;
            using (Brush back = new SolidBrush(selected ? SystemColors.Highlight : e.Item.BackColor))
            {
                e.Graphics.FillRectangle(back, e.Bounds);
            }
            Rectangle textBounds = e.Bounds;
            Image image = LookUpImage(column.ImageGetter(e.Item.Tag));
            if (image != null)
            {
                int y = e.Bounds.Top + Math.Max(0, (e.Bounds.Height - image.Height) / 2);
                e.Graphics.DrawImage(image, e.Bounds.Left + 2, y, image.Width, image.Height);
                textBounds.X += image.Width + 4;
                textBounds.Width -= image.Width + 4;
            }
            TextRenderer.DrawText(e.Graphics, e.SubItem.Text, Font, textBounds, fore,
                TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
            base.OnDrawSubItem(e);
        }

        private Image LookUpImage(object key)
        {
            ImageList images = SmallImageList;
            if (images == null)
            {
                return null;
            }
            int index = key is string ? images.Images.IndexOfKey((string)key) : key is int ? (int)key : -1;
            return index >= 0 && index < images.Images.Count ? images.Images[index] : null;
        }
    }
}
