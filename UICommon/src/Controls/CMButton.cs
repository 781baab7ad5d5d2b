/*
 * Draws a WinForms panel as a custom button, painting its own background, shading, border, text,
 * status text, icon, status light or gauge, and a settings-button area. Property setters store
 * values in private fields and call Invalidate, and OnPaint reads all of them back in one pass.
 * State, when it is a bool or an int, picks the "on" colors and drives the status light. Each
 * paint also writes layout results back into Horizontal, Padding, Font, ImageBounds,
 * SettingsBounds and mStatusLightBounds, so those values reflect the most recent paint. An icon
 * may be rasterized on demand from ImageSvg through BitmapGet during paint, and the static
 * Transform method recolors icon images on its own.
 */
using MelviLix.Config.Helpers;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace UICommon.Controls
{
    /// <summary>
    /// Panel subclass that paints all of its visuals in OnPaint. It hides several base members
    /// (Padding, BackColor, Paint) with its own versions, so code that holds a Panel or Control
    /// reference reaches the base members instead.
    /// </summary>
    [Serializable]
    public class CMButton : Panel
    {
        /// <summary>
        /// Backing store for Text; stays null until Text is assigned, and the getter turns null
        /// into an empty string.
        /// </summary>
        private string mText;
        private Font mFont;
        /// <summary>
        /// The font most recently created by OnPaint, kept so SetPaintFont can tell its own fonts
        /// apart from a font assigned from outside.
        /// </summary>
        private Font mPaintFont;
        /// <summary>
        /// Either an image assigned through Icon or a bitmap rasterized from ImageSvg during paint;
        /// an animated image is registered with ImageAnimator while currentlyAnimating is true.
        /// </summary>
        private Image mIcon;
        /// <summary>
        /// Background used instead of mBackColor when State is true or a positive int.
        /// </summary>
        private Color mBackColorOn;
        private Color mBackColor;
        private Color mStatusLightColorOn;
        private Color mStatusLightColorOff;
        private bool mHideShadows;
        /// <summary>
        /// Diameter of the corner arcs; values of 1 or less give square corners.
        /// </summary>
        private int mRoundness;
        private bool mAutoTextColor;
        private Color mTextColor;
        private Color mTextColorOn;
        private Color mShadowColor;
        private bool mHideBorder;
        private string mStatusText;
        /// <summary>
        /// Drives both the "on" coloring and the status light; only bool and int values have an
        /// effect, and any other type or null is treated as off.
        /// </summary>
        private object mState;
        /// <summary>
        /// Hover and press flags set by the mouse handlers and read by OnPaint to choose the
        /// shading gradient; pressed wins over hover.
        /// </summary>
        private bool mMouseInside;
        private bool mMouseDown;
        private CMButtonOrientation mOrientation;
        /// <summary>
        /// Rectangle of the status light, recomputed on each paint in both orientations even when
        /// ShowStatusLight is false, and also used to place the settings button in horizontal
        /// layout.
        /// </summary>
        public Rectangle mStatusLightBounds;
        /// <summary>
        /// Guards ImageAnimator registration so the frame handler is added only once per image and
        /// removed before the image is replaced.
        /// </summary>
        private bool currentlyAnimating = false;
        private string mImageSvg;
        private Size mDefaultSize;
        /// <summary>
        /// Used only for the single-edge border line drawn when the control is docked Left, Right,
        /// Top or Bottom.
        /// </summary>
        private Color mBorderColor;

        /// <summary>
        /// Hides Control.Paint and is raised at the end of OnPaint after all custom drawing.
        /// Handlers attached through a Panel or Control reference go to the base event, which this
        /// class does not raise because OnPaint does not call base.OnPaint once the size check
        /// passes.
        /// </summary>
        public new event PaintEventHandler Paint;

        /// <summary>
        /// InitializeComponent runs first, and the defaults assigned after it override its Padding.
        /// BackColor goes through its property so the base color becomes Transparent, and
        /// AutoTextColor is turned on, so TextColor and TextColorOn take effect only after it is
        /// set to false.
        /// </summary>
        public CMButton()
        {
            // Paints into an off-screen buffer and does all painting within WM_PAINT, so the many
            // separate fills in OnPaint appear at once without flicker.
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            //Initializes the child controls
            InitializeComponent();

            // Set default values
            Orientation = CMButtonOrientation.Auto;
            BackColor = Color.Black;
            BackColorOn = Color.Yellow;
            TextColor = Color.White;
            TextColorOn = Color.Black;
            // Assigned straight to the field, so unlike the property-based defaults it triggers no
            // repaint.
            mShadowColor = Color.White;
            // This goes to the hiding Padding property, not Panel.Padding; OnPaint recomputes it
            // on every paint anyway.
            Padding = new(3, 3, 3, 3);
            DefaultSize = new Size(300, 30);
            // Zero selects the square-cornered path in OnPaint.
            Roundness = 0;
            AutoTextColor = true;
        }

        /// <summary>
        /// Sets base layout values. The Font assignment runs through the overridden Font property,
        /// so it also fills mFont; SetPaintFont later treats that initial font as externally owned
        /// and never disposes it.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            BackgroundImageLayout = ImageLayout.Stretch;
            Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 238);
            ForeColor = SystemColors.ControlDarkDark;
            Margin = new Padding(1);
            Padding = new Padding(3, 3, 3, 3);
            Size = new Size(231, 89);
            ResumeLayout(false);
        }

        /// <summary>
        /// The visible text is kept in mText and drawn by OnPaint, while the base Text is kept
        /// empty.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Bindable(true)]
        public override string Text
        {
            get
            {
                // Never returns null, so callers can use the result without a null check.
                return mText ?? "";
            }
            set
            {
                mText = value;
                // Clears the base Text so Panel keeps no copy of the caption; only mText is read
                // when painting.
                base.Text = "";
                Invalidate(true);
            }
        }

        /// <summary>
        /// Font is replaced on every paint through SetPaintFont, so a font assigned from outside
        /// lasts only until the next paint and mostly serves as the source of the family in the
        /// shrink step.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Bindable(true)]
        public override Font Font
        {
            get
            {
                return mFont;
            }
            set
            {
                mFont = value;
                // Forwards to the base Font only when it differs, which avoids reassigning the
                // same value.
                if (!Equals(base.Font, mFont)) base.Font = mFont;
            }
        }

        /// <summary>
        /// Auto-property that hides Panel.Padding, so assigning it never changes the base control's
        /// padding. OnPaint overwrites it from the control size on every paint.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new Padding Padding
        {
            get;
            set;
        }

        /// <summary>
        /// Name or content passed to BitmapGet.GetCommonIcon when no Icon is set. The setter
        /// neither invalidates nor clears mIcon, so a change shows only once mIcon is null and the
        /// control repaints.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ImageSvg
        {
            get
            {
                return mImageSvg;
            }
            set
            {
                mImageSvg = value;
            }
        }

        /// <summary>
        /// Direct image for the button; assigning null also clears an icon rasterized from
        /// ImageSvg, so the next paint rasterizes it again.
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Image Icon
        {
            get
            {
                return mIcon;
            }
            set
            {
                // Stops the animator for the old image before replacing it, so frame callbacks for
                // that image stop invalidating this control; OnPaint restarts animation if the new
                // image is animated.
                if(currentlyAnimating)
                {
                    ImageAnimator.StopAnimate(mIcon, this.OnFrameChanged);
                    currentlyAnimating = false;
                }
                mIcon = value;
                Invalidate(true);
            }
        }


        /// <summary>
        /// Assigns a freshly created font to Font and disposes the previous one only if it came
        /// from an earlier call here and is neither the new font nor the base font. On the first
        /// paint the old value is the font set in InitializeComponent, which does not equal
        /// mPaintFont (null) and is kept; on later paints the previous paint font is disposed.
        /// </summary>
        private void SetPaintFont(Font font)
        {
            Font old = mFont;
            Font = font;
            // All four checks must hold before disposing, so a font set from outside is never
            // disposed here.
            if(old != null && !ReferenceEquals(old, font) && ReferenceEquals(old, mPaintFont) && !ReferenceEquals(old, base.Font))
                old.Dispose();
            mPaintFont = font;
        }

        /// <summary>
        /// Called from OnPaint whenever the icon can animate; the flag makes repeated calls on
        /// later paints do nothing.
        /// </summary>
        public void AnimateImage()
        {
            if(!currentlyAnimating)
            {
                ImageAnimator.Animate(mIcon, this.OnFrameChanged);
                currentlyAnimating = true;
            }
        }
        /// <summary>
        /// Frame-change callback from ImageAnimator; the repaint it asks for calls UpdateFrames,
        /// which moves the image to its current frame.
        /// </summary>
        private void OnFrameChanged(object o, EventArgs e)
        {
            this.Invalidate();
        }

        /// <summary>
        /// Background used while State is true or a positive int.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Color BackColorOn
        {
            get
            {
                return mBackColorOn;
            }
            set
            {
                mBackColorOn = value;
                Invalidate(true);
            }
        }

        /// <summary>
        /// Returns the stored color while keeping the base BackColor Transparent, so the areas
        /// outside a rounded path show what lies behind the control instead of a solid panel fill.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public new Color BackColor
        {
            get
            {
                return mBackColor;
            }
            set
            {
                // Forcing the base color to Transparent on every set keeps the base color from
                // ever being the visible fill; only mBackColor is painted.
                base.BackColor = Color.Transparent;
                mBackColor = value;
                Invalidate(true);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool HideShadows
        {
            get
            {
                return mHideShadows;
            }
            set
            {
                mHideShadows = value;
                Invalidate(true);
            }
        }

        /// <summary>
        /// Corner arc size in pixels passed as the arc bounds to AddArc; for example 10 gives
        /// corners cut on a 10 by 10 box, and values of 1 or less draw a plain rectangle.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Roundness
        {
            get
            {
                return mRoundness;
            }
            set
            {
                mRoundness = value;
                Invalidate(true);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ColorIcon
        {
            get;
            set;
        }

        /// <summary>
        /// Auto lets OnPaint choose by aspect ratio, Horizontal and Vertical force a layout; the
        /// result goes into Horizontal.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CMButtonOrientation Orientation
        {
            get
            {
                return mOrientation;
            }
            set
            {
                mOrientation = value;
                Invalidate(true);
            }
        }

        /// <summary>
        /// When true, the text is white on dark backgrounds and black on light ones, and TextColor
        /// and TextColorOn are ignored.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AutoTextColor
        {
            get
            {
                return mAutoTextColor;
            }
            set
            {
                mAutoTextColor = value;
                Invalidate(true);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Color TextColor
        {
            get
            {
                return mTextColor;
            }
            set
            {
                mTextColor = value;
                Invalidate(true);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Color TextColorOn
        {
            get
            {
                return mTextColorOn;
            }
            set
            {
                mTextColorOn = value;
                Invalidate(true);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool HideBorder
        {
            get
            {
                return mHideBorder;
            }
            set
            {
                mHideBorder = value;
                Invalidate(true);
            }
        }

        /// <summary>
        /// Second caption drawn beside the main text in horizontal layout and below it in vertical
        /// layout; it shares the space with Text.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string StatusText
        {
            get
            {
                return mStatusText;
            }
            set
            {
                mStatusText = value;
                Invalidate(true);
            }
        }

        /// <summary>
        /// A bool switches between off and on; an int above 0 counts as on and also sets the gauge
        /// fill percentage for the status light.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object State
        {
            get
            {
                return mState;
            }
            set
            {
                mState = value;
                Invalidate(true);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Size DefaultSize
        {
            get
            {
                return mDefaultSize;
            }
            set
            {
                mDefaultSize = value;
                Invalidate(true);
            }
        }

        /// <summary>
        /// Icon rectangle computed by the last paint; assigning it has no lasting effect because
        /// each paint overwrites it.
        /// </summary>
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Rectangle ImageBounds
        {
            get;
            set;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowSettingsButton
        {
            get;
            set;
        }

        /// <summary>
        /// Settings-button rectangle computed by the last paint with ShowSettingsButton on; while
        /// it is off, the last computed value is kept.
        /// </summary>
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Rectangle SettingsBounds
        {
            get;
            set;
        }

        /// <summary>
        /// Reserves space for and draws the status light or gauge, with 7% of the text width in
        /// horizontal layout and part of the height below the text in vertical layout.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowStatusLight
        {
            get;
            set;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Color StatusLightColorOn
        {
            get
            {
                return mStatusLightColorOn;
            }
            set
            {
                mStatusLightColorOn = value;
                Invalidate(true);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Color StatusLightColorOff
        {
            get
            {
                return mStatusLightColorOff;
            }
            set
            {
                mStatusLightColorOff = value;
                Invalidate(true);
            }
        }

        /// <summary>
        /// Horizontal layout only: fills an int gauge from the top down instead of from the bottom
        /// up.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool InvertStatusLight
        {
            get;
            set;
        }

        /// <summary>
        /// Horizontal layout only: centers the icon across the content width instead of placing it
        /// at the left padding.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool CenterIcon
        {
            get;
            set;
        }

        /// <summary>
        /// Layout chosen by the last paint from Orientation; PaintStatusLight reads it to pick the
        /// gauge direction and shade direction.
        /// </summary>
        [Browsable(true), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Horizontal { get; set; }

        /// <summary>
        /// Color of the single-edge border drawn when the control is docked on one side; undocked
        /// controls outline with a color derived from the background instead.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Color BorderColor
        {
            get
            {
                return mBorderColor;
            }
            set
            {
                mBorderColor = value;
                Invalidate(true);
            }
        }

        /// <summary>
        /// Returns a new bitmap owned by the caller with b stretched to the requested size; b
        /// itself is left untouched.
        /// </summary>
        public Bitmap ResizeBitmap(Bitmap b, int nWidth, int nHeight)
        {
            // Clamps each size to at least 1 because a Bitmap cannot be created with a zero or
            // negative dimension; for example 0 by 20 becomes 1 by 20.
            if(nWidth < 1)
            {
                nWidth = 1;
            }
            if(nHeight < 1)
            {
                nHeight = 1;
            }
            Bitmap result = new Bitmap(nWidth, nHeight);
            using(Graphics g = Graphics.FromImage(result))
            {
                g.DrawImage(b, 0, 0, nWidth, nHeight);
            }
            return result;
        }

        /// <summary>
        /// Sets the pressed flag so the next paint uses the inverted gradient.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            mMouseDown = true;
            Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            mMouseDown = false;
            Invalidate();
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Sets the hover flag so the next paint uses the brighter gradient, unless the button is
        /// also pressed.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            mMouseInside = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            mMouseInside = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Unregisters the frame handler for the current icon before base disposal, whether or not
        /// animation was started.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            ImageAnimator.StopAnimate(mIcon, this.OnFrameChanged);
            base.Dispose(disposing);
        }

        /// <summary>
        /// Computes the background color from State, advances animated icons, then paints the
        /// background or background image, shading and border. It then chooses the text color and
        /// layout, sizes the font, draws status light, status text, text and icon in that order,
        /// and finally raises Paint. Any exception ends painting silently, leaving what was already
        /// drawn and skipping the Paint event.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                // Controls smaller than 10 pixels in either direction get only base painting, with
                // no custom drawing and no Paint event.
                if(Width < 10 || Height < 10)
                {
                    base.OnPaint(e);
                    return;
                }
                //Determines the current backcolor depending on the State
                Color currentBackColor = BackColor;
                // State true or an int above 0 selects BackColorOn; for example State 0 keeps
                // BackColor and State 5 switches to BackColorOn.
                if(State is bool)
                {
                    if((bool)State)
                    {
                        currentBackColor = BackColorOn;
                    }
                }
                else if(State is int && (int)State > 0)
                {
                    currentBackColor = BackColorOn;
                }
                // For animated images, AnimateImage registers once and UpdateFrames moves the
                // image to the frame due now, so each frame-change repaint shows the next frame.
                if(mIcon != null)
                {
                    try
                    {
                        if(ImageAnimator.CanAnimate(mIcon))
                        {
                            AnimateImage();
                            if(!IsDisposed)
                            {
                                ImageAnimator.UpdateFrames();
                            }
                        }
                    }
                    catch(Exception)
                    {
                        // On failure the animation is dropped and the flag cleared, so a later
                        // paint calls AnimateImage again.
                        ImageAnimator.StopAnimate(mIcon, this.OnFrameChanged);
                        currentlyAnimating = false;
                    }
                }

                //Draws the background if button has no background image
                if(this.BackgroundImage == null)
                {
                    //Draws the outter border with shadows

                    GraphicsPath borderPath = new GraphicsPath();
                    // borderPath is the full outer shape that gets filled; backPath is the same
                    // shape 1 pixel smaller on the right and bottom when a border is shown, so its
                    // outline stays inside the control.
                    GraphicsPath backPath = new GraphicsPath();
                    SolidBrush borderBrush = new SolidBrush(currentBackColor);
                    SolidBrush transBrush = new SolidBrush(Color.Transparent);
                    // One pixel of inset when the border is visible, zero when HideBorder is set.
                    int borderAdjust = 0;
                    if(!HideBorder)
                    {
                        borderAdjust = 1;
                    }

                    // Roundness of 0 or 1 uses plain rectangles; anything larger builds four
                    // corner arcs clockwise from the top-left, each Roundness pixels wide and
                    // high.
                    if(Roundness <= 1)
                    {
                        //Draws it the regular way if roundness is default (0)
                        borderPath.AddRectangle(new Rectangle(0, 0, Width, Height));
                        backPath.AddRectangle(new Rectangle(0, 0, Width - borderAdjust, Height - borderAdjust));
                    }
                    else
                    {
                        e.Graphics.FillRectangle(transBrush, new Rectangle(0, 0, Width, Height));
                        borderPath.AddArc(0, 0, Roundness, Roundness, 180, 90);
                        borderPath.AddArc(Width - Roundness, 0, Roundness, Roundness, 270, 90);
                        borderPath.AddArc(Width - Roundness, Height - Roundness, Roundness, Roundness, 360, 90);
                        borderPath.AddArc(0, Height - Roundness, Roundness, Roundness, 90, 90);
                        borderPath.CloseAllFigures();

                        // Same arcs as borderPath, but the right and bottom arcs move inward by
                        // borderAdjust.
                        backPath.AddArc(0, 0, Roundness, Roundness, 180, 90);
                        backPath.AddArc(Width - Roundness - borderAdjust, 0, Roundness, Roundness, 270, 90);
                        backPath.AddArc(Width - Roundness - borderAdjust, Height - Roundness - borderAdjust, Roundness, Roundness, 360, 90);
                        backPath.AddArc(0, Height - Roundness - borderAdjust, Roundness, Roundness, 90, 90);
                        backPath.CloseAllFigures();
                    }

                    //Fills the background with the current back color
                    e.Graphics.FillPath(borderBrush, borderPath);

                    // The gradient brush's own start and end colors are replaced by
                    // InterpolationColors, so only the blend decides the shading; it runs top to
                    // bottom with stops at 0, 20%, 80% and 100% of the height.
                    if(!HideShadows)
                    {
                        //Draws the gradient for the border (disregards the BackColor's alpha channel)
                        if(BackColor.A > 0)
                        {
                            // Opaque BackColor case: a white highlight at the top fades to a dark
                            // band at the bottom. Pressed reverses the order so the button looks
                            // sunken, and hover raises the alphas so it looks brighter. The check
                            // reads BackColor, not the State-dependent color.
                            LinearGradientBrush linearGradientBrush = new LinearGradientBrush(new Point(0, 0), new Point(0, Height), Color.FromArgb(255, currentBackColor), Color.FromArgb(255, currentBackColor));
                            Color[] gColors ={
                                Color.FromArgb(120, Color.White),
                                Color.FromArgb(20, Color.White),
                                Color.FromArgb(20, Color.Black),
                                Color.FromArgb(60, Color.Black)
                            };
                            // Stop positions shared by all three color sets; each array must have
                            // the same length as the colors.
                            float[] gPositions = { 0.0f, 0.2f, 0.8f, 1.0f };
                            if(mMouseDown)
                            {
                                gColors = new Color[]{
                                    Color.FromArgb(60, Color.Black),
                                    Color.FromArgb(20, Color.Black),
                                    Color.FromArgb(20, Color.White),
                                    Color.FromArgb(120, Color.White)
                                };
                            }
                            else if(mMouseInside)
                            {
                                gColors = new Color[]{
                                    Color.FromArgb(180, Color.White),
                                    Color.FromArgb(40, Color.White),
                                    Color.FromArgb(40, Color.Black),
                                    Color.FromArgb(80, Color.Black)
                                };
                            }
                            ColorBlend cB = new ColorBlend();
                            cB.Colors = gColors;
                            cB.Positions = gPositions;
                            linearGradientBrush.InterpolationColors = cB;
                            e.Graphics.FillPath(linearGradientBrush, borderPath);
                            linearGradientBrush.Dispose();
                        }
                        else
                        {
                            //Draws the gradient for the border (disregards the BackColor's alpha channel)
                            LinearGradientBrush linearGradientBrush = new LinearGradientBrush(new Point(0, 0), new Point(0, Height), Color.FromArgb(255, currentBackColor), Color.FromArgb(255, currentBackColor));
                            // Transparent BackColor case: no shading at rest, a flat 20-alpha
                            // black overlay while pressed and a flat 20-alpha white overlay on
                            // hover, since the four stops within each set are equal.
                            Color[] gColors ={
                                Color.FromArgb(0, Color.White),
                                Color.FromArgb(0, Color.White),
                                Color.FromArgb(0, Color.Black),
                                Color.FromArgb(0, Color.Black)
                            };
                            float[] gPositions = { 0.0f, 0.2f, 0.8f, 1.0f };
                            if(mMouseDown)
                            {
                                gColors = new Color[]{
                                    Color.FromArgb(20, Color.Black),
                                    Color.FromArgb(20, Color.Black),
                                    Color.FromArgb(20, Color.Black),
                                    Color.FromArgb(20, Color.Black)
                                };

                            }
                            else if(mMouseInside)
                            {
                                gColors = new Color[]{
                                    Color.FromArgb(20, Color.White),
                                    Color.FromArgb(20, Color.White),
                                    Color.FromArgb(20, Color.White),
                                    Color.FromArgb(20, Color.White)
                                };
                            }
                            ColorBlend cB = new ColorBlend();
                            cB.Colors = gColors;
                            cB.Positions = gPositions;
                            linearGradientBrush.InterpolationColors = cB;
                            e.Graphics.FillPath(linearGradientBrush, borderPath);
                            linearGradientBrush.Dispose();
                        }
                    }

                    // Docked buttons get a single line only on the edge that faces the rest of the
                    // form, in mBorderColor; for example Dock Left draws the right edge. Undocked
                    // buttons outline backPath instead.
                    if(!HideBorder)
                    {
                        //Draws the inner border
                        if(Dock == DockStyle.Left)
                        {
                            using(Pen borderPen = new Pen(mBorderColor, 1))
                            {
                                e.Graphics.DrawLine(borderPen, Width - 1, 0, Width - 1, Height);
                            }
                        }
                        else if(Dock == DockStyle.Right)
                        {
                            using(Pen borderPen = new Pen(mBorderColor, 1))
                            {
                                e.Graphics.DrawLine(borderPen, 0, 0, 0, Height);
                            }
                        }
                        else if(Dock == DockStyle.Top)
                        {
                            using(Pen borderPen = new Pen(mBorderColor, 1))
                            {
                                e.Graphics.DrawLine(borderPen, 0, Height - 1, Width, Height - 1);
                            }
                        }
                        else if(Dock == DockStyle.Bottom)
                        {
                            using(Pen borderPen = new Pen(mBorderColor, 1))
                            {
                                e.Graphics.DrawLine(borderPen, 0, 0, Width, 0);
                            }
                        }
                        else
                        {
                            // The outline color comes from ColorFunctions.GetBorderColor of the
                            // current background, and no outline is drawn when that background is
                            // Color.Empty.
                            if(currentBackColor != Color.Empty)
                            {
                                using(Pen borderPen = new Pen(ColorFunctions.GetBorderColor(currentBackColor), 1))
                                {
                                    e.Graphics.DrawPath(borderPen, backPath);
                                }
                            }
                        }
                    }

                    borderPath.Dispose();
                    transBrush.Dispose();
                    borderBrush.Dispose();
                }
                else
                {
                    // A background image is stretched over the whole control and replaces the
                    // fill, the shading and the border.
                    e.Graphics.DrawImage(BackgroundImage, 0, 0, Width, Height);
                }

                // sLeft formats the main text and sRight the status text; each orientation branch
                // sets their alignment.
                StringFormat sLeft = new StringFormat();
                StringFormat sRight = new StringFormat();

                Color textColor;
                if(AutoTextColor)
                {
                    // Brightness below 130 counts as dark and gets white text, anything else gets
                    // black.
                    if(ColorFunctions.Brightness(currentBackColor) < 130)
                    {
                        textColor = Color.White;
                    }
                    else
                    {
                        textColor = Color.Black;
                    }
                }
                else
                {
                    // Uses the same on/off rule as the background: bool true or an int above 0
                    // selects TextColorOn.
                    if(State is bool)
                    {
                        textColor = (bool)State ? TextColorOn : TextColor;
                    }
                    else if(State is int)
                    {
                        textColor = (int)State > 0 ? TextColorOn : TextColor;
                    }
                    else
                    {
                        textColor = TextColor;
                    }
                }


                SolidBrush foreBrush = new SolidBrush(textColor);

                // Placeholder; both layout branches compute their own size before any font is
                // created.
                float textSize = 12;

                //Determines the bar orientation
                if(Orientation == CMButtonOrientation.Auto)
                {
                    // Auto picks horizontal when width exceeds 2.5 times height; for example 300
                    // by 30 (ratio 10) is horizontal and 100 by 100 (ratio 1) is vertical.
                    if(((double)Width / (double)Height) > 2.5d)
                    {
                        Horizontal = true;
                    }
                    else
                    {
                        Horizontal = false;
                    }
                }
                else if(Orientation == CMButtonOrientation.Horizontal)
                {
                    Horizontal = true;
                }
                else
                {
                    Horizontal = false;
                }

                // Padding derived from the short side of the layout, at least 1 pixel.
                float pad = 1;

                if(Horizontal)
                {
                    // Integer division happens before the float assignment, so Height 30 gives 1
                    // and Height 250 gives 12.
                    pad = Height / 20;
                }
                else
                {
                    pad = Width / 60;
                }

                if(pad < 1)
                {
                    pad = 1;
                }

                // Padding is rebuilt on every paint with top, right and bottom set to pad capped
                // at 10. Left is kept only when it is already above 10, and otherwise it takes the
                // same value; for example the default Padding(3) on a 300 by 30 control becomes
                // Padding(1).
                Padding = new Padding(Padding.Left, (int)pad, (int)pad, (int)pad);

                if(Padding.Left > 10)
                {
                    if(pad > 10)
                    {
                        Padding = new Padding(Padding.Left, 10, 10, 10);
                    }
                    else
                    {
                        Padding = new Padding(Padding.Left, (int)pad, (int)pad, (int)pad);
                    }
                }
                else
                {
                    if(pad > 10)
                    {
                        Padding = new Padding(10);
                    }
                    else
                    {
                        Padding = new Padding((int)pad);
                    }
                }


                //Orientation is HORIZONTAL - Main Button
                if(Horizontal)
                {
                    // Horizontal layout: text is left-aligned and status text right-aligned, both
                    // vertically centered.
                    sLeft.Alignment = StringAlignment.Near;
                    sLeft.LineAlignment = StringAlignment.Center;
                    sRight.Alignment = StringAlignment.Far;
                    sRight.LineAlignment = StringAlignment.Center;

                    //Determines the icon size
                    double iconWidthProportion;

                    // The icon takes 30% of the content width when there is text or status text
                    // beside it, all of it when it stands alone, and nothing when there is no icon
                    // source.
                    if(mIcon != null || (!string.IsNullOrEmpty(ImageSvg)))
                    {
                        if(!string.IsNullOrEmpty(mText) || !string.IsNullOrEmpty(mStatusText))
                        {
                            //Less than 50% icon because there is also text to write
                            iconWidthProportion = 0.3;
                        }
                        else
                        {
                            //Takes full width because there's nothing to write
                            iconWidthProportion = 1;
                        }
                    }
                    else
                    {
                        iconWidthProportion = 0;
                    }

                    //Determines the area where to draw the image
                    int fullIconWidth = Width - Padding.Left - Padding.Right;
                    int fullIconHeight = Height - Padding.Top - Padding.Bottom;
                    // The icon is square and sized from the content width, then capped to the
                    // content height. For example 300 by 30 with padding 1 gives 298 times 0.3 =
                    // 89, which exceeds 28, so the icon is 28 by 28.
                    int iconHeight = (int)(fullIconWidth * iconWidthProportion);
                    int iconWidth = (int)(fullIconWidth * iconWidthProportion);
                    if(iconHeight > Height - Padding.Top - Padding.Bottom)
                    {
                        iconHeight = fullIconHeight;
                        iconWidth = fullIconHeight;
                    }

                    int iconLeft = Padding.Left;
                    // The icon is vertically centered in every case; horizontally it is centered
                    // only with CenterIcon, otherwise it sits at the left padding.
                    if(CenterIcon)
                    {
                        iconLeft = (Padding.Left + (fullIconWidth / 2)) - (iconWidth / 2);
                    }
                    int iconTop = Padding.Top + (fullIconHeight / 2) - (iconHeight / 2);
                    int iconRight = iconLeft + iconWidth;

                    // Published so code outside can read where the icon was drawn.
                    ImageBounds = new Rectangle(iconLeft, iconTop, iconWidth, iconHeight);

                    //Determines the text size
                    double textWidthProportion;

                    // The main text gets 60% of the text width when a status text shares the line,
                    // all of it when alone; the status layout gets the remainder, so with no main
                    // text the status text spans the whole width.
                    if(!string.IsNullOrEmpty(mText))
                    {
                        if(!string.IsNullOrEmpty(StatusText))
                        {
                            //Shares the width with the status text
                            textWidthProportion = 0.6;
                        }
                        else
                        {
                            //Takes full width because there's nothing else to include
                            textWidthProportion = 1;
                        }
                    }
                    else
                    {
                        //There's no text
                        textWidthProportion = 0;
                    }

                    //Determines the area where to draw the text
                    int textLeft = 0;
                    // When an icon exists, text starts 3 pixels past its right edge; otherwise it
                    // starts at the left padding.
                    if(iconWidthProportion > 0)
                    {
                        textLeft = iconRight + 3;
                    }
                    else
                    {
                        textLeft = Padding.Left;
                    }

                    // Continuing the 300 by 30 example: the icon ends at 29, so text starts at 32
                    // and textWidth is 300 - 32 - 1 = 267.
                    int textWidth = Width - textLeft - Padding.Right;
                    int textLayoutWidth = textWidth;
                    int statusWidth = 0;

                    // The status light takes 7% of the text width: for 267 that gives a 248-pixel
                    // text layout and an 18-pixel light area.
                    if(ShowStatusLight)
                    {
                        textLayoutWidth = (int)(textWidth * 0.93);
                        statusWidth = (int)(textWidth * 0.07);
                    }

                    // The status layout starts where the text layout ends. With text alone in the
                    // example, text spans x 32 to 280 and the status layout has zero width at x
                    // 280.
                    Rectangle textLayout = new Rectangle(textLeft, 0, (int)(textLayoutWidth * textWidthProportion), Height);
                    Rectangle statusLayout = new Rectangle(textLayout.Right, 0, (int)(textLayoutWidth * (1 - textWidthProportion)), Height);
                    // The light sits 20% of its area plus 3 pixels past the status layout and uses
                    // 60% of the width and of the height. In the example that is x 286, y 6, width
                    // 10, height 18.
                    mStatusLightBounds = new Rectangle((int)(statusLayout.Right + (statusWidth * 0.2) + 3), (int)(statusLayout.Height * 0.2),
                        (int)(statusWidth * 0.6), (int)(statusLayout.Height * 0.6));

                    // The settings square is 40% of the height, capped at 40 pixels, placed 3
                    // pixels left of the status light and vertically centered on it; for Height 30
                    // it is 12 pixels at x 271, y 9. The text layout narrows by the same width so
                    // the text does not run under it.
                    if(ShowSettingsButton)
                    {
                        //Determines the settings button bounds
                        int settingsWidth = (int)(Height * 0.4);
                        if(settingsWidth > 40)
                        {
                            settingsWidth = 40;
                        }
                        Rectangle settingsBounds = new Rectangle();
                        settingsBounds.Width = settingsWidth;
                        settingsBounds.Height = settingsWidth;
                        settingsBounds.X = mStatusLightBounds.Left - settingsWidth - 3;
                        settingsBounds.Y = mStatusLightBounds.Top + (mStatusLightBounds.Height - settingsWidth) / 2;
                        textLayout.Width = textLayout.Width - settingsBounds.Width;
                        SettingsBounds = settingsBounds;
                    }


                    //Determines the size of the font
                    textSize = (float)(Math.Pow(textLayout.Height, 0.25) * 6);

                    // Replaces Font on every paint; the measurements below read this font back
                    // through the Font property.
                    SetPaintFont(new Font("Helvetica", (int)textSize, GraphicsUnit.Pixel));

                    //Measures the width of the layout
                    if(!string.IsNullOrEmpty(mText))
                    {
                        // A single word cannot wrap, so its full width must fit the text layout.
                        // If it does not, the size shrinks to 90% of the fitting ratio; for
                        // example 300 pixels measured against 248 at size 14 gives 14 * 248 / 300
                        // * 0.9, about 10.
                        if(!mText.Contains(" "))
                        {
                            //Resize text to fit correctly the available space
                            Size textMeasure = TextRenderer.MeasureText(mText, Font);
                            if(textMeasure.Width > textLayout.Width)
                            {
                                //Reduces the font size
                                textSize = (float)(textSize * textLayout.Width / textMeasure.Width * 0.9);
                                SetPaintFont(new Font(Font.FontFamily, (int)textSize, GraphicsUnit.Pixel));
                            }
                        }
                        else
                        {
                            //Resize text to fit correctly the available space
                            string[] splitText = mText.Split(' ');
                            // Text with spaces can wrap within the layout rectangle, so only the
                            // longest word, by character count with the first winning ties, needs
                            // to fit on one line.
                            string longestWord = "";
                            foreach(string word in splitText)
                            {
                                if(word.Length > longestWord.Length)
                                {
                                    longestWord = word;
                                }
                            }
                            Size textMeasure = TextRenderer.MeasureText(longestWord, Font);
                            if(textMeasure.Width > textLayout.Width)
                            {
                                //Reduces the font size
                                textSize = (float)(textSize * textLayout.Width / textMeasure.Width * 0.9);
                                SetPaintFont(new Font(Font.FontFamily, (int)textSize, GraphicsUnit.Pixel));
                            }
                        }
                    }

                    Graphics g = e.Graphics;
                    // High-quality bicubic interpolation applies to the icon drawn scaled below.
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;

                    if(ShowStatusLight)
                    {
                        PaintStatusLight(g, mStatusLightBounds);
                    }

                    // Drawing order: status light, status text, main text, then the icon on top.
                    if(!string.IsNullOrEmpty(StatusText))
                    {
                        // Without a main text the status text moves to the left edge instead of
                        // the right.
                        if(string.IsNullOrEmpty(mText))
                        {
                            sRight.Alignment = StringAlignment.Near;
                        }
                        g.DrawString(StatusText, Font, foreBrush, statusLayout, sRight);
                    }

                    if(!string.IsNullOrEmpty(mText))
                    {
                        g.DrawString(mText, Font, foreBrush, textLayout, sLeft);
                    }

                    if(mIcon != null || ((!string.IsNullOrEmpty(ImageSvg)) && iconHeight > 0))
                    {
                        // Rasterizes the SVG only while no image exists, at the computed icon
                        // height, and keeps the result in mIcon. Later paints reuse that bitmap
                        // and scale it, so after a resize it stays at the first size until Icon is
                        // set to null.
                        if(!string.IsNullOrEmpty(ImageSvg) && mIcon == null && iconHeight > 0)
                        {
                            // The extra Invalidate asks for another paint once the new bitmap is
                            // in place.
                            mIcon = BitmapGet.GetCommonIcon(ImageSvg, iconHeight);
                            Invalidate();
                        }
                        g.DrawImage(mIcon, iconLeft, iconTop, iconWidth, iconHeight);
                    }
                }
                //Orientation is VERTICAL         
                else
                {
                    // Vertical layout: icon on top, then main text, status text and status light
                    // stacked below, all centered horizontally.
                    sLeft.Alignment = StringAlignment.Center;
                    sLeft.LineAlignment = StringAlignment.Center;
                    sRight.Alignment = StringAlignment.Center;
                    sRight.LineAlignment = StringAlignment.Center;

                    //Determines the icon size
                    double iconHeightProportion = 0;

                    // The icon takes half the content height beside text, 65% when only the status
                    // light is below it, and 80% when alone; without an icon source it stays 0.
                    if(mIcon != null || !string.IsNullOrEmpty(ImageSvg))
                    {
                        if(!string.IsNullOrEmpty(mText) || !string.IsNullOrEmpty(mStatusText))
                        {
                            //Half the height because there is also text to write
                            iconHeightProportion = 0.5;
                        }
                        else if(ShowStatusLight)
                        {
                            // Leaves room below the icon for the status light when there is no
                            // text.
                            iconHeightProportion = 0.65;
                        }
                        else
                        {
                            //Takes more than half because there's nothing much to write
                            iconHeightProportion = 0.8;
                        }
                    }

                    //Determines the area where to draw the image
                    int fullIconWidth = Width - Padding.Left - Padding.Right;
                    int fullIconHeight = Height - Padding.Top - Padding.Bottom;
                    // The icon is square and sized from the content height, then capped to the
                    // content width. For example 100 by 100 with padding 1 and text gives 98 times
                    // 0.5 = 49, so the icon is 49 by 49.
                    int iconHeight = (int)(fullIconHeight * iconHeightProportion);
                    int iconWidth = (int)(fullIconHeight * iconHeightProportion);
                    if(iconWidth > Width - Padding.Left - Padding.Right)
                    {
                        iconWidth = fullIconWidth;
                        iconHeight = fullIconWidth;
                    }

                    // The icon sits at the top padding when anything is stacked below it, and is
                    // vertically centered only when there is no text, no status text and no status
                    // light.
                    int iconTop = Padding.Top;
                    if(string.IsNullOrEmpty(mText) && string.IsNullOrEmpty(mStatusText) && !ShowStatusLight)
                    {
                        iconTop = Padding.Top + (fullIconHeight / 2) - (iconHeight / 2);
                    }
                    int iconLeft = Padding.Left + (fullIconWidth / 2) - (iconWidth / 2);
                    int iconBottom = iconTop + iconHeight;

                    ImageBounds = new Rectangle(iconLeft, iconTop, iconWidth, iconHeight);

                    //Determines the text size
                    double textHeightProportion;

                    // The main text gets half of the text area when a status text follows, all of
                    // it when alone; the status text gets the remainder.
                    if(!string.IsNullOrEmpty(mText))
                    {
                        if(!string.IsNullOrEmpty(StatusText))
                        {
                            //Half the height because there is also a status text
                            textHeightProportion = 0.5;
                        }
                        else
                        {
                            //Takes full height because there's nothing else to include
                            textHeightProportion = 1;
                        }
                    }
                    else
                    {
                        //There's no text
                        textHeightProportion = 0;
                    }

                    //Determines the area where to draw the text
                    int textTop = 0;
                    // Text starts under the icon; in the 100 by 100 example the icon ends at 1 +
                    // 49 = 50, so text starts at 50 and textHeight is 50.
                    if(iconHeightProportion > 0)
                    {
                        textTop += iconBottom;
                    }

                    int textHeight = Height - textTop;
                    int textLayoutHeight = textHeight;
                    int statusHeight = 0;

                    // Uses integer division first: textHeight 50 gives 50 / 3 = 16, whose square
                    // root 4 times 3.5 is a 14-pixel font.
                    textSize = (float)(Math.Pow(textHeight / 3, 0.5) * 3.5);

                    if(ShowStatusLight)
                    {
                        // With no text at all the light takes the whole remaining height;
                        // otherwise text gets 66% and the light 33%, for example 33 and 16 of 50.
                        if(string.IsNullOrEmpty(mText) && string.IsNullOrEmpty(StatusText))
                        {
                            textLayoutHeight = (int)(textHeight * 0);
                            statusHeight = textHeight;
                        }
                        else
                        {
                            textLayoutHeight = (int)(textHeight * 0.66);
                            statusHeight = (int)(textHeight * 0.33);
                        }
                    }
                    else
                    {
                        // Without a status light or status text, the main text may be larger: the
                        // 50-pixel example grows from 14 to 18 pixels.
                        if(string.IsNullOrEmpty(StatusText))
                        {
                            textSize = (float)(Math.Pow(textHeight / 3, 0.5) * 4.5);
                        }
                    }

                    // Text and status layouts span the full control width, stacked from textTop.
                    // With text alone and a light in the example, the text spans y 50 to 83 and
                    // the status layout has zero height at 83.
                    Rectangle textLayout = new Rectangle(0, textTop, Width, (int)(textLayoutHeight * textHeightProportion));
                    Rectangle statusLayout = new Rectangle(0, textLayout.Bottom, Width, (int)(textLayoutHeight * (1 - textHeightProportion)));
                    // The light is centered horizontally using 30% of the width, and placed 30% of
                    // statusHeight below the status layout with 40% of it as height. In the
                    // example that is x 30, y 87, width 30, height 6.
                    mStatusLightBounds = new Rectangle((int)(statusLayout.Width * 0.35), statusLayout.Bottom + (int)(statusHeight * 0.3),
                        (int)(statusLayout.Width * 0.3), (int)(statusHeight * 0.4));

                    // In vertical layout the settings square sits 3 pixels in from the top-right
                    // corner and does not shrink the text layout.
                    if(ShowSettingsButton)
                    {
                        //Determines the settings button bounds
                        int settingsWidth = (int)(Height * 0.4);
                        if(settingsWidth > 40)
                        {
                            settingsWidth = 40;
                        }
                        Rectangle settingsBounds = new Rectangle();
                        settingsBounds.Width = settingsWidth;
                        settingsBounds.Height = settingsWidth;
                        settingsBounds.X = Width - settingsWidth - 3;
                        settingsBounds.Y = 3;
                        SettingsBounds = settingsBounds;
                    }

                    //Creates the font with the appropriate size
                    if(textSize == 0)
                    {
                        // textHeight below 3 makes the integer division yield 0 and the size 0,
                        // which cannot make a Font, so 1 pixel is used instead.
                        textSize = 1;
                    }
                    SetPaintFont(new Font("Helvetica", (int)textSize, GraphicsUnit.Pixel));

                    //Resize text to fit correctly the available space
                    if(!string.IsNullOrEmpty(mText))
                    {
                        // Unlike horizontal layout, the whole text is measured and scaled to
                        // exactly the fitting ratio, with no 90% margin.
                        Size textMeasure = TextRenderer.MeasureText(mText, Font);
                        if(textMeasure.Width > textLayout.Width)
                        {
                            //Reduces the font size
                            textSize = (float)(textSize * textLayout.Width / textMeasure.Width);
                            SetPaintFont(new Font(Font.FontFamily, (int)textSize, GraphicsUnit.Pixel));
                        }
                    }

                    Graphics g = e.Graphics;
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;

                    // Same drawing order as horizontal layout: light, status text, text, then icon
                    // on top.
                    if(ShowStatusLight)
                    {
                        PaintStatusLight(g, mStatusLightBounds);
                    }

                    if(!string.IsNullOrEmpty(StatusText))
                    {
                        g.DrawString(StatusText, Font, foreBrush, statusLayout, sRight);
                    }

                    if(!string.IsNullOrEmpty(mText))
                    {
                        g.DrawString(mText, Font, foreBrush, textLayout, sLeft);
                    }

                    if(mIcon != null || !string.IsNullOrEmpty(ImageSvg))
                    {
                        // Same on-demand rasterization and caching of the SVG as in horizontal
                        // layout.
                        if(!string.IsNullOrEmpty(ImageSvg) && mIcon == null && iconHeight > 0)
                        {
                            mIcon = BitmapGet.GetCommonIcon(ImageSvg, iconHeight);
                            Invalidate();
                        }
                        g.DrawImage(mIcon, iconLeft, iconTop, iconWidth, iconHeight);
                    }
                }
                // These brushes and formats are created each paint and released here, after both
                // branches.
                foreBrush.Dispose();
                sLeft.Dispose();
                sRight.Dispose();

                // Raised only after all custom drawing succeeds, so handlers can draw over the
                // finished button.
                if(Paint != null)
                {
                    Paint(this, e);
                }

            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// Returns source unchanged when isColored; otherwise returns a new width-by-width ARGB
        /// bitmap recolored with color. Only a 256 by 256 region of source is drawn. The caller
        /// owns the returned bitmap.
        /// </summary>
        public static Image Transform(bool isColored, int width, Image source, bool status, Color color)
        {
            if(isColored)
            {
                return source;
            }
            // 72 DPI keeps the bitmap's resolution fixed regardless of the display settings.
            Bitmap bitmap = new Bitmap(width, width, PixelFormat.Format32bppArgb);
            bitmap.SetResolution(72, 72);
            Graphics graphics = Graphics.FromImage(bitmap);
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

            ImageAttributes imageAttributes = new ImageAttributes();
            // GDI+ multiplies the row vector (r, g, b, a, 1) by this matrix, so each output
            // channel is the color's channel minus the source channel, clamped to 0 to 1, with
            // alpha kept. A black source pixel becomes color, and a white one becomes black.
            ColorMatrix colorMatrix = new ColorMatrix(
                new float[][]
                {
                    new float[]{-1,0,0, 0, 0},
                    new float[]{0,-1,0, 0, 0},
                    new float[]{0,0,-1, 0, 0},
                    new float[]{0,0,0, 1, 0},
                    new float[]{color.R/255f, color.G/255f, color.B/255f, 0, 1}
                });

            imageAttributes.SetColorMatrix(colorMatrix);
            Rectangle rect = new Rectangle(0, 0, width, width);
            // With status set and a 512-pixel-wide source, the right 256-pixel half is drawn;
            // every other case draws the left 256 by 256 region.
            if(status)
            {
                if(source.Width == 512)
                {
                    graphics.DrawImage(source,rect, 256,0,256,256, GraphicsUnit.Pixel, imageAttributes);
                }
                else
                {
                    graphics.DrawImage(source,rect, 0,0,256,256, GraphicsUnit.Pixel, imageAttributes);
                }
            }
            else
            {
                graphics.DrawImage(source,rect, 0,0,256,256, GraphicsUnit.Pixel, imageAttributes);
            }

            graphics.Dispose();
            return bitmap;
        }

        /// <summary>
        /// Used for the horizontal layout, where the light is tall and narrow. The white gloss runs
        /// left to right across it, fading from 180 alpha through 80 at the middle to transparent.
        /// </summary>
        private void DrawHorizontalShade(Graphics g, Rectangle statusLightRectangle, GraphicsPath path)
        {
            // The rectangle is trimmed by one pixel at the top and only sets the gradient
            // endpoints; the fill itself covers the whole rounded path.
            statusLightRectangle = new Rectangle(statusLightRectangle.X, statusLightRectangle.Y + 1, statusLightRectangle.Width, statusLightRectangle.Height - 1);
            // Lights 3 pixels wide or less get no gloss.
            if(statusLightRectangle.Width > 3)
            {
                using(LinearGradientBrush linearGradientBrush = new LinearGradientBrush(new Point(statusLightRectangle.X,statusLightRectangle.Y),
                    new Point(statusLightRectangle.X + statusLightRectangle.Width, statusLightRectangle.Y),
                    Color.FromArgb(40, Color.White), Color.FromArgb(0, Color.White)))
                {
                    Color[] gColors ={
                                Color.FromArgb(180, Color.White),
                                Color.FromArgb(80, Color.White),
                                Color.FromArgb(0, Color.White)
                            };
                    float[] gPositions = { 0.0f, 0.5f, 1.0f };
                    ColorBlend cb = new ColorBlend();
                    cb.Colors = gColors;
                    cb.Positions = gPositions;
                    linearGradientBrush.InterpolationColors = cb;
                    g.FillPath(linearGradientBrush, path);
                }
            }
        }

        /// <summary>
        /// Used for the vertical layout, where the light is wide and short. The same white gloss
        /// runs top to bottom and is skipped when the trimmed height is 3 pixels or less.
        /// </summary>
        private void DrawVerticalShade(Graphics g, Rectangle statusLightRectangle, GraphicsPath path)
        {
            statusLightRectangle = new Rectangle(statusLightRectangle.X + 1, statusLightRectangle.Y, statusLightRectangle.Width - 1, statusLightRectangle.Height);
            if(statusLightRectangle.Height > 3)
            {
                using(LinearGradientBrush linearGradientBrush = new LinearGradientBrush(new Point(statusLightRectangle.X, statusLightRectangle.Y),
                    new Point(statusLightRectangle.X, statusLightRectangle.Y + statusLightRectangle.Height),
                    Color.FromArgb(40, Color.White), Color.FromArgb(0, Color.White)))
                {
                    Color[] gColors ={
                                Color.FromArgb(180, Color.White),
                                Color.FromArgb(80, Color.White),
                                Color.FromArgb(0, Color.White)
                            };
                    float[] gPositions = { 0.0f, 0.5f, 1.0f };
                    ColorBlend cb = new ColorBlend();
                    cb.Colors = gColors;
                    cb.Positions = gPositions;
                    linearGradientBrush.InterpolationColors = cb;
                    g.FillPath(linearGradientBrush, path);
                }
            }
        }

        /// <summary>
        /// Builds a rounded path with 6-pixel corner arcs around the rectangle. For an int State it
        /// fills the off color and then a gauge in the on color; for a bool State it fills the on
        /// or off color. It then adds the gloss, and always finishes with a dark gray outline.
        /// </summary>
        private void PaintStatusLight(Graphics g, Rectangle statusLightRectangle)
        {
            //Draws the light only if showStatusLight is true
            int radius = 6;
            // left and top are the arc origins for the left and upper corners.
            int left = statusLightRectangle.Left;
            int top = statusLightRectangle.Top;
            // width and height hold the x and y where the right and bottom arcs start, six pixels
            // in from the far edges, not sizes.
            int width = (statusLightRectangle.Left + statusLightRectangle.Width) - radius;
            int height = (statusLightRectangle.Top + statusLightRectangle.Height) - radius;
            GraphicsPath path = new GraphicsPath();
            path.AddArc(left, top, radius, radius, 180, 90);
            path.AddArc(width, top, radius, radius, 270, 90);
            path.AddArc(width, height, radius, radius, 0, 90);
            path.AddArc(left, height, radius, radius, 90, 90);
            path.CloseAllFigures();


            // An int State is a percentage gauge: the whole light is filled with the off color
            // first, then the filled part is drawn over it.
            if(mState is int)
            {

                //Background of the light is totally off
                using(SolidBrush lightBrush = new SolidBrush(StatusLightColorOn))
                {
                    lightBrush.Color = StatusLightColorOff;
                    g.FillPath(lightBrush, path);
                }

                //Proportional fill of the light

                //Validates value between 0-100
                int iState = (int)mState;
                // Values are clamped into 0 to 100, so 150 shows a full gauge and -5 an empty one.
                if(iState > 100)
                {
                    iState = 100;
                }
                if(iState < 0)
                {
                    iState = 0;
                }

                Rectangle gaugeBounds;
                // Horizontal layout has a tall light, so the gauge fills vertically; vertical
                // layout has a wide light and fills from left to right.
                if(Horizontal)
                {
                    if(!InvertStatusLight)
                    {
                        // filledHeight is the empty part above the gauge. For height 18 and State
                        // 50 it is 9, so the gauge starts 2 pixels below that and is 18 - 9 - 3 =
                        // 6 pixels tall.
                        int filledHeight = statusLightRectangle.Height - ((statusLightRectangle.Height * iState) / 100);
                        gaugeBounds = new Rectangle(statusLightRectangle.X, statusLightRectangle.Y + filledHeight + 2,
                            statusLightRectangle.Width, statusLightRectangle.Height - filledHeight - 3);
                    }
                    else
                    {
                        // Inverted, the gauge grows down from 2 pixels below the top. For height
                        // 18 and State 50 it is 9 - 3 = 6 pixels tall.
                        gaugeBounds = new Rectangle(statusLightRectangle.X, statusLightRectangle.Y + 2,
                            statusLightRectangle.Width, ((statusLightRectangle.Height * iState) / 100) - 3);
                    }
                }
                else
                {
                    // Grows rightward from 2 pixels inside the left edge, with width proportional
                    // to State less 3; for width 30 and State 50 that is 12 pixels.
                    gaugeBounds = new Rectangle(statusLightRectangle.X + 2, statusLightRectangle.Y,
                        (statusLightRectangle.Width * iState) / 100 - 3, statusLightRectangle.Height);
                }

                // The gauge is a plain rectangle, so it is not clipped to the rounded path.
                using(SolidBrush gaugeBrush = new SolidBrush(StatusLightColorOn))
                {
                    gaugeBrush.Color = StatusLightColorOn;
                    g.FillRectangle(gaugeBrush, gaugeBounds);
                }

                //Draws the white gloss at the top of the bar
                if(Horizontal)
                {
                    DrawHorizontalShade(g, statusLightRectangle, path);
                }
                else
                {
                    DrawVerticalShade(g, statusLightRectangle, path);
                }

            }
            else if(mState is bool)
            {
                //Determines the LED light color
                using(SolidBrush lightBrush = new SolidBrush(StatusLightColorOn))
                {
                    // A bool State fills the whole light with the on or off color; other State
                    // types leave it unfilled and get only the outline.
                    if((bool)mState)
                    {
                        lightBrush.Color = StatusLightColorOn;
                    }
                    else
                    {
                        lightBrush.Color = StatusLightColorOff;
                    }
                    g.FillPath(lightBrush, path);
                }

                //Draws the white gloss at the top of the bar
                if(Horizontal)
                {
                    DrawHorizontalShade(g, statusLightRectangle, path);
                }
                else
                {
                    DrawVerticalShade(g, statusLightRectangle, path);
                }
            }

            // Dark gray 1-pixel outline drawn for every State type, including ones that got no
            // fill.
            using(Pen borderPen = new Pen(System.Drawing.Color.FromArgb(50, 50, 50), 1))
            {
                g.DrawPath(borderPen, path);
            }
            path.Dispose();
        }

        /// <summary>
        /// Fits a font for string s into layoutSize and assigns it to Font: measures s at 10
        /// pixels, scales by the smaller of the height ratio and the width ratio, and clamps the
        /// result to 11 to 20 pixels.
        /// </summary>
        private void MeasureFontSize(Rectangle layoutSize, string s)
        {
            // The 10-pixel probe font makes Font.Size 10 below, so the ratio scales directly from
            // that size.
            Font = new Font(Font.FontFamily, 10f, GraphicsUnit.Pixel);
            Size fontSize = TextRenderer.MeasureText(s, Font);

            float desiredFraction;

            // Horizontal layout targets 40% of the layout height and vertical layout 80%.
            if(Horizontal)
            {
                desiredFraction = 0.4f;

                //If the number doesn't contain text, this ensures it has reserved more space for it
                if(fontSize.Width < layoutSize.Width)
                {
                    // A measured width smaller than the layout is inflated by half, which keeps
                    // the width ratio from allowing a large size for short strings.
                    fontSize.Width = (int)(fontSize.Width * 1.5);
                }
            }
            else
            {
                desiredFraction = 0.8f;
            }

            // Example: a 200 by 40 horizontal layout with a 50 by 15 measurement gives 40 / 15 *
            // 0.4 = 1.07 for height and 200 / 75 = 2.67 for width.
            float heightRatio = (layoutSize.Height / (float)fontSize.Height) * desiredFraction;
            float widthRatio = (layoutSize.Width / (float)fontSize.Width) * 1f;
            // The smaller ratio wins so the text fits both directions; in the example 10 * 1.07 is
            // about 10.7 pixels.
            float ratio = heightRatio < widthRatio ? heightRatio : widthRatio;
            float newSize = Font.Size * (ratio);
            // Sizes are clamped into 11 to 20 pixels, so the example's 10.7 becomes 11.
            if(newSize < 11)
            {
                newSize = 11;
            }
            else if(newSize > 20)
            {
                newSize = 20;
            }
            // The fractional part is dropped when the font is created, so 19.9 becomes 19.
            Font = new Font(Font.FontFamily, (int)newSize, GraphicsUnit.Pixel);


        }
    }
}
