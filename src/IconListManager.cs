using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace AlviVik
{
    /// <summary>
    /// Keeps one icon per file extension in a pair of image lists (small and large), so a list
    /// view can show an attachment's type. Both lists always hold the same number of images,
    /// so an index is valid in either.
    /// </summary>
    public class IconListManager
    {
        #region Private Variable

        private readonly ImageList _smallImageList;
        private readonly ImageList _largeImageList;
        private readonly Dictionary<string, int> _extensionList = new Dictionary<string, int>();

        // Mono's Icon.ExtractAssociatedIcon ignores the file and hands back the same generic
        // icon for everything, so a blank placeholder is used there instead.
        private static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;

        #endregion

        #region Constructor

        public IconListManager(ImageList smallImageList, ImageList largeImageList)
        {
            _smallImageList = smallImageList;
            _largeImageList = largeImageList;
        }

        #endregion

        #region Public Method

        /// <summary>
        /// Returns the index of the icon for the file's extension, adding it to both lists the
        /// first time the extension is seen.
        /// </summary>
        public int AddFileIcon(string filePath)
        {
            string extension = (Path.GetExtension(filePath ?? "") ?? "").ToLowerInvariant();

            int index;
            if (_extensionList.TryGetValue(extension, out index))
            {
                return index;
            }

            Icon icon = null;
            if (!IsMono)
            {
                try
                {
                    icon = Icon.ExtractAssociatedIcon(filePath);
                }
                catch (Exception)
                {
                    icon = null;
                }
            }

            index = _smallImageList.Images.Count;
            if (icon != null)
            {
                // Each list scales the icon to its own ImageSize.
                _smallImageList.Images.Add(icon);
                _largeImageList.Images.Add(icon);
            }
            else
            {
                _smallImageList.Images.Add(new Bitmap(16, 16));
                _largeImageList.Images.Add(new Bitmap(32, 32));
            }

            _extensionList.Add(extension, index);
            return index;
        }

        #endregion
    }
}
