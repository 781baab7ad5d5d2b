/*
 * A menu item whose icon is drawn from an SVG name and drawn again whenever its bounds change, so
 * the icon follows the item's height.
 */
using MelviLix.Config.Helpers;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace UICommon.Controls
{
    public class ToolStripMenuItemSvg : ToolStripMenuItem
    {
        private string mImageSvg;
        private Image mImage;

        protected override void OnBoundsChanged()
        {
            base.OnBoundsChanged();
            RefreshImage();
        }

        [System.ComponentModel.DesignerSerializationVisibility
            (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public string ImageSvg
        {
            get { return mImageSvg; }
            set
            {
                mImageSvg = value;
                RefreshImage();
            }
        }

        private void RefreshImage()
        {
            // The name is given without its extension. The icon size is the height minus 4, for
            // example 18 for a 22-pixel item.
            Image = BitmapGet.GetIcon(ImageSvg + ".svg", Height - 4);
        }

        /// <summary>
        /// Hides the base property with a fixed None, so the drawn icon is not rescaled. Code
        /// holding a base ToolStripMenuItem reference still sees the base setting.
        /// </summary>
        [ReadOnly(true), Browsable(false)]
        public new ToolStripItemImageScaling ImageScaling
        {
            get
            {
                return ToolStripItemImageScaling.None;
            }
        }

        /// <summary>
        /// Overridden only to hide Image from the designer, so the generated icon is not
        /// serialized.
        /// </summary>
        [ReadOnly(true), Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibility
            (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public override Image Image
        {
            get
            {
                return base.Image;
            }
            set
            {
                base.Image = value;
            }
        }
    }
}
