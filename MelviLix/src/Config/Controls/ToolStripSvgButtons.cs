/*
 * Three tool strip items, a button, a drop-down button and a menu item, take their image from an
 * SVG resource name in place of a bitmap. Setting ImageSvg calls RefreshImage, and so does any
 * change of bounds (of height, for the menu item). RefreshImage asks BitmapGet for an icon four pixels shorter than the item's
 * current height, so the icon is rebuilt to fit whenever the item is resized. Each class repeats
 * the same members.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MelviLix.Config.Helpers;

namespace MelviLix.Config.Controls
{
    public class ToolStripButtonSvg : ToolStripButton
    {
        private string mImageSvg;
        private Image mImage;

        public ToolStripButtonSvg()
        {
            base.ImageScaling = ToolStripItemImageScaling.None;
        }

        protected override void OnBoundsChanged()
        {
            base.OnBoundsChanged();
            RefreshImage();
        }

        /// <summary>
        /// Set SVG resource name (no extension) in Managed_Resources folder of NORSAVAN\NORSAVAN-Shared\Managed resources\Main
        /// </summary>
        public string ImageSvg
        {
            get => mImageSvg;
            set
            {
                mImageSvg = value;
                RefreshImage();
            }
        }

        private void RefreshImage()
        {
            // The resource name wraps ImageSvg in a fixed prefix and the .svg extension; e.g. an
            // item 24 pixels high requests a 20-pixel icon.
            Image = BitmapGet.GetIcon(ImageSvg + ".svg", Height-4); 
        }

        [Browsable(false)]
        [ReadOnly(true)]
        public new ToolStripItemImageScaling ImageScaling => ToolStripItemImageScaling.None; // Set to None so we don't get weird scaling

        [Browsable(false)]
        [ReadOnly(true)]
        public override Image Image
        {
            get => base.Image;
            set => base.Image = value;
        }
    }

    public class ToolStripDropDownButtonSvg : ToolStripDropDownButton
    {
        private string mImageSvg;
        private Image mImage;

        public ToolStripDropDownButtonSvg()
        {
            base.ImageScaling = ToolStripItemImageScaling.None;
        }

        protected override void OnBoundsChanged()
        {
            base.OnBoundsChanged();
            RefreshImage();
        }

        /// <summary>
        /// Set SVG resource name (no extension) in Managed_Resources folder of NORSAVAN\NORSAVAN-Shared\Managed resources\Main
        /// </summary>
        public string ImageSvg
        {
            get => mImageSvg;
            set
            {
                mImageSvg = value;
                RefreshImage();
            }
        }

        private void RefreshImage()
        {
            // Uses the same resource naming and height rule as ToolStripButtonSvg.
            Image = BitmapGet.GetIcon(ImageSvg + ".svg", Height - 4); 
        }

        [Browsable(false)]
        [ReadOnly(true)]
        public new ToolStripItemImageScaling ImageScaling => ToolStripItemImageScaling.None; // Set to None so we don't get weird scaling

        [Browsable(false)]
        [ReadOnly(true)]
        public override Image Image
        {
            get => base.Image;
            set => base.Image = value;
        }
    }

    public class ToolStripMenuItemSvg : ToolStripMenuItem
    {
        private string mImageSvg;
        private Image mImage;
        private int mIconHeight = -1;

        // Mono sizes a menu item to its preferred size whenever Image is set, so the icon is rebuilt
        // only when the height it is sized from changes, and the item keeps the bounds it was laid out to.
        protected override void OnBoundsChanged()
        {
            base.OnBoundsChanged();
            if (Height == mIconHeight)
                return;
            mIconHeight = Height;
            var bounds = Bounds;
            RefreshImage();
            SetBounds(bounds);
        }

        /// <summary>
        /// Set SVG resource name (no extension) in Managed_Resources folder of NORSAVAN\NORSAVAN-Shared\Managed resources\Main
        /// </summary>
        public string ImageSvg
        {
            get => mImageSvg;
            set
            {
                mImageSvg = value;
                RefreshImage();
            }
        }

        private void RefreshImage()
        {
            // Uses the same resource naming and height rule as ToolStripButtonSvg.
            Image = BitmapGet.GetIcon(ImageSvg + ".svg", Height-4);
        }

        [Browsable(false)]
        [ReadOnly(true)]
        public new ToolStripItemImageScaling ImageScaling => ToolStripItemImageScaling.None; // Set to None so we don't get weird scaling

        [Browsable(false)]
        [ReadOnly(true)]
        public override Image Image
        {
            get => base.Image;
            set => base.Image = value;
        }
    }
}
