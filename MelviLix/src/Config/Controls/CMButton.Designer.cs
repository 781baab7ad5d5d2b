namespace MelviLix.Config.Controls
{
	[System.Serializable]
	public class CMButton : System.Windows.Forms.Panel
	{
		private string mText;
		private System.Drawing.Font mFont;
		private System.Drawing.Image mIcon;

		private System.Drawing.Color mBackColorOn;
		private System.Drawing.Color mBackColor;

		private System.Drawing.Color mStatusLightColorOn;
		private System.Drawing.Color mStatusLightColorOff;

		private bool mHideShadows;
		private int mRoundness;
		private bool mAutoTextColor;
		private System.Drawing.Color mTextColor;
		private System.Drawing.Color mTextColorOn;
		private System.Drawing.Color mShadowColor;
		private bool mHideBorder;
		private string mStatusText;
		private object mState;
		private bool mMouseInside;
		private bool mMouseDown;
		private CMButtonOrientation mOrientation;
		private bool currentlyAnimating;
		private System.Drawing.Font mPaintFont;

		public event System.Windows.Forms.PaintEventHandler Paint;

		private string mImageSvg;

		public CMButton()
		{
			SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint
					| System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, true);

			InitializeComponent();

			// Default values //
			Orientation = CMButtonOrientation.Auto;
			BackColor = System.Drawing.Color.Black;
			BackColorOn = System.Drawing.Color.Yellow;
			TextColor = System.Drawing.Color.White;
			TextColorOn = System.Drawing.Color.Black;
			mShadowColor = System.Drawing.Color.White;
			Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
			this.DefaultSize = new System.Drawing.Size(300, 30);
			Roundness = 0;

			this.AutoTextColor = true;
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// CMButton
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.Margin = new System.Windows.Forms.Padding(1);
			this.Padding = new System.Windows.Forms.Padding(3);
			this.Size = new System.Drawing.Size(231, 89);
			this.ResumeLayout(false);
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Always), System.ComponentModel.Browsable(true), System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible), System.ComponentModel.Bindable(true)]
		public override string Text
		{
			get
			{
				return mText;
			}
			set
			{
				mText = value;
				base.Text = "";
				Invalidate(true);
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Always), System.ComponentModel.Browsable(true), System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible), System.ComponentModel.Bindable(true)]
		public override System.Drawing.Font Font
		{
			get
			{
				return mFont;
			}
			set
			{
				mFont = value;
				base.Font = mFont;
			}
		}

		public new System.Windows.Forms.Padding Padding
		{ get; set; }

		public string ImageSvg { get { return mImageSvg; } set { mImageSvg = value; } }


		/// <summary>
		/// Advanced use: When setting this, new memory will be allocated causing garbage collection. Calling AnimateImage() wont deposit any images into memory if the bitmap is not directly from the button. IE: panel.BackgroundImage = button.Icon; button.AnimateImage
		/// </summary>
		[System.ComponentModel.ReadOnly(true), System.ComponentModel.Browsable(false)]
		public System.Drawing.Image Icon
		{
			get
			{
				return mIcon;
			}
			set
			{
				if (currentlyAnimating)
				{
					System.Drawing.ImageAnimator.StopAnimate(mIcon, new System.EventHandler(OnFrameChanged));
					currentlyAnimating = false;
				}
				mIcon = value;
				Invalidate(true);
			}
		}

		public void AnimateImage()
		{
			if (!currentlyAnimating)
			{
				System.Drawing.ImageAnimator.Animate(mIcon, new System.EventHandler(OnFrameChanged));
				currentlyAnimating = true;
			}
		}

		private void OnFrameChanged(object o, System.EventArgs e)
		{
			Invalidate();
		}

		private void SetPaintFont(System.Drawing.Font font)
		{
			System.Drawing.Font old = mFont;
			Font = font;
			if (old != null && !object.ReferenceEquals(old, font) && object.ReferenceEquals(old, mPaintFont) && !object.ReferenceEquals(old, base.Font))
				old.Dispose();
			mPaintFont = font;
		}

		public System.Drawing.Color BackColorOn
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

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Always), System.ComponentModel.Browsable(true), System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public new System.Drawing.Color BackColor
		{
			get
			{
				return mBackColor;
			}
			set
			{
				base.BackColor = System.Drawing.Color.Transparent;
				mBackColor = value;
				Invalidate(true);
			}
		}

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

		public bool ColorIcon { get; set; }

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

		public System.Drawing.Color TextColor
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

		public System.Drawing.Color TextColorOn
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

		public System.Drawing.Size DefaultSize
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

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), System.ComponentModel.Browsable(true), System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public System.Drawing.Rectangle ImageBounds { get; set; }
		public bool ShowSettingsButton { get; set; }
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), System.ComponentModel.Browsable(true), System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public System.Drawing.Rectangle SettingsBounds { get; set; }

		public bool ShowStatusLight { get; set; }
		public System.Drawing.Color StatusLightColorOn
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

		public System.Drawing.Color StatusLightColorOff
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

		public bool InvertStatusLight { get; set; }

		/// <summary>
		/// Any button with a square or circular icon, will center that icon
		/// </summary>
		public bool CenterIcon { get; set; }


		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), System.ComponentModel.Browsable(true), System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public bool Horizontal { get; set; }

		private System.Drawing.Color mBorderColor;
		public System.Drawing.Color BorderColor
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




		private System.Drawing.Size mDefaultSize;
		public System.Drawing.Rectangle mStatusLightBounds;




		public System.Drawing.Bitmap ResizeBitmap(System.Drawing.Bitmap b, int nWidth, int nHeight)
		{
			if (nWidth < 1)
				nWidth = 1;
			if (nHeight < 1)
				nHeight = 1;
			System.Drawing.Bitmap result = new System.Drawing.Bitmap(nWidth, nHeight);
			using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(result))
			{
				g.DrawImage(b, 0, 0, nWidth, nHeight);
			}
			return result;
		}



		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			mMouseDown = true;
			Invalidate();

			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
			mMouseDown = false;
			Invalidate();

			base.OnMouseUp(e);
		}

		protected override void OnMouseEnter(System.EventArgs e)
		{
			mMouseInside = true;
			Invalidate();
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(System.EventArgs e)
		{
			mMouseInside = false;
			Invalidate();
			base.OnMouseLeave(e);
		}

		protected override void Dispose(bool disposing)
		{
			System.Drawing.ImageAnimator.StopAnimate(mIcon, new System.EventHandler(OnFrameChanged));
			base.Dispose(disposing);
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			try
			{
				if (this.Width < 10 || this.Height < 10)
				{
					base.OnPaint(e);
					return;
				}

				System.Drawing.Color backColor = BackColor;
				if (State is bool)
				{
					if (((bool)State) == true)
						backColor = BackColorOn;
				}
				else if (State is int)
				{
					if (((int)State) > 0)
						backColor = BackColorOn;
				}

				if (mIcon != null)
				{
					try
					{
						if (System.Drawing.ImageAnimator.CanAnimate(mIcon))
						{
							// Start the animation.
							AnimateImage();

							if (!IsDisposed)
								System.Drawing.ImageAnimator.UpdateFrames();
						}
					}
					catch (System.Exception)
					{
						System.Drawing.ImageAnimator.StopAnimate(mIcon, new System.EventHandler(OnFrameChanged));
						currentlyAnimating = false;
					}
				}
				if (BackgroundImage == null)
				{
					System.Drawing.Drawing2D.GraphicsPath detailPath = new System.Drawing.Drawing2D.GraphicsPath();
					System.Drawing.Drawing2D.GraphicsPath borderPath = new System.Drawing.Drawing2D.GraphicsPath();


					System.Drawing.SolidBrush backBrush = new System.Drawing.SolidBrush(backColor);
					System.Drawing.SolidBrush black = new System.Drawing.SolidBrush(System.Drawing.Color.Transparent);

					int borderWidth = 0;
					if (!HideBorder)
						borderWidth = 1;

					if (Roundness <= 1)
					{
						detailPath.AddRectangle(new System.Drawing.Rectangle(0, 0, this.Width, this.Height));
						borderPath.AddRectangle(new System.Drawing.Rectangle(0, 0, this.Width - borderWidth, this.Height - borderWidth));
					}
					else
					{
						e.Graphics.FillRectangle(black, new System.Drawing.Rectangle(0, 0, this.Width, this.Height));

						detailPath.AddArc(0, 0, Roundness, Roundness, 180, 90);
						detailPath.AddArc(this.Width - Roundness, 0, Roundness, Roundness, 270, 90);
						detailPath.AddArc(this.Width - Roundness, this.Height - Roundness, Roundness, Roundness, 360, 90);
						detailPath.AddArc(0, this.Height - Roundness, Roundness, Roundness, 90, 90);
						detailPath.CloseAllFigures();

						borderPath.AddArc(0, 0, Roundness, Roundness, 180, 90);
						borderPath.AddArc(this.Width - Roundness - borderWidth, 0, Roundness, Roundness, 270, 90);
						borderPath.AddArc(this.Width - Roundness - borderWidth, this.Height - Roundness - borderWidth, Roundness, Roundness, 360, 90);
						borderPath.AddArc(0, this.Height - Roundness - borderWidth, Roundness, Roundness, 90, 90);
						borderPath.CloseAllFigures();
					}

					e.Graphics.FillPath(backBrush, detailPath);

					if (!HideShadows)
					{
						if (BackColor.A != 0)
						{
							using (System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(new System.Drawing.Point(0, 0), new System.Drawing.Point(0, this.Height), System.Drawing.Color.FromArgb(255, backColor), System.Drawing.Color.FromArgb(255, backColor)))
							{
								System.Drawing.Color[] colors = new System.Drawing.Color[] { System.Drawing.Color.FromArgb(120, System.Drawing.Color.White), System.Drawing.Color.FromArgb(20, System.Drawing.Color.White), System.Drawing.Color.FromArgb(20, System.Drawing.Color.Black), System.Drawing.Color.FromArgb(60, System.Drawing.Color.Black) };
								float[] positions = new float[] { 0f, 0.2f, 0.8f, 1f };
								if (mMouseDown)
								{
									colors = new System.Drawing.Color[] { System.Drawing.Color.FromArgb(60, System.Drawing.Color.Black), System.Drawing.Color.FromArgb(20, System.Drawing.Color.Black), System.Drawing.Color.FromArgb(20, System.Drawing.Color.White), System.Drawing.Color.FromArgb(120, System.Drawing.Color.White) };
								}
								else if (mMouseInside)
								{
									colors = new System.Drawing.Color[] { System.Drawing.Color.FromArgb(180, System.Drawing.Color.White), System.Drawing.Color.FromArgb(40, System.Drawing.Color.White), System.Drawing.Color.FromArgb(40, System.Drawing.Color.Black), System.Drawing.Color.FromArgb(80, System.Drawing.Color.Black) };
								}

								System.Drawing.Drawing2D.ColorBlend cblend = new System.Drawing.Drawing2D.ColorBlend();
								cblend.Colors = colors;
								cblend.Positions = positions;
								brush.InterpolationColors = cblend;
								e.Graphics.FillPath(brush, detailPath);
							}
						}
						else
						{
							using (System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(new System.Drawing.Point(0, 0), new System.Drawing.Point(0, this.Height), System.Drawing.Color.FromArgb(255, backColor), System.Drawing.Color.FromArgb(255, backColor)))
							{
								System.Drawing.Color[] colors = new System.Drawing.Color[] { System.Drawing.Color.FromArgb(0, System.Drawing.Color.White), System.Drawing.Color.FromArgb(0, System.Drawing.Color.White), System.Drawing.Color.FromArgb(0, System.Drawing.Color.Black), System.Drawing.Color.FromArgb(0, System.Drawing.Color.Black) };
								float[] positions = new float[] { 0f, 0.2f, 0.8f, 1f };
								if (mMouseDown)
								{
									colors = new System.Drawing.Color[] { System.Drawing.Color.FromArgb(20, System.Drawing.Color.Black), System.Drawing.Color.FromArgb(20, System.Drawing.Color.Black), System.Drawing.Color.FromArgb(20, System.Drawing.Color.Black), System.Drawing.Color.FromArgb(20, System.Drawing.Color.Black) };
								}
								else if (mMouseInside)
								{
									colors = new System.Drawing.Color[] { System.Drawing.Color.FromArgb(20, System.Drawing.Color.White), System.Drawing.Color.FromArgb(20, System.Drawing.Color.White), System.Drawing.Color.FromArgb(20, System.Drawing.Color.White), System.Drawing.Color.FromArgb(20, System.Drawing.Color.White) };
								}

								System.Drawing.Drawing2D.ColorBlend cblend = new System.Drawing.Drawing2D.ColorBlend();
								cblend.Colors = colors;
								cblend.Positions = positions;
								brush.InterpolationColors = cblend;
								e.Graphics.FillPath(brush, detailPath);
							}
						}
					}

					if (!HideBorder)
					{
						if (this.Dock == System.Windows.Forms.DockStyle.Left)
						{
							using (System.Drawing.Pen border = new System.Drawing.Pen(mBorderColor, 1))
							{
								e.Graphics.DrawLine(border, this.Width - 1, 0, this.Width - 1, this.Height);
							}
						}
						else if (this.Dock == System.Windows.Forms.DockStyle.Right)
						{
							using (System.Drawing.Pen border = new System.Drawing.Pen(mBorderColor, 1))
							{
								e.Graphics.DrawLine(border, 0, 0, 0, this.Height);
							}
						}
						else if (this.Dock == System.Windows.Forms.DockStyle.Top)
						{
							using (System.Drawing.Pen border = new System.Drawing.Pen(mBorderColor, 1))
							{
								e.Graphics.DrawLine(border, 0, this.Height - 1, this.Width, this.Height - 1);
							}
						}
						else if (this.Dock == System.Windows.Forms.DockStyle.Bottom)
						{
							using (System.Drawing.Pen border = new System.Drawing.Pen(mBorderColor, 1))
							{
								e.Graphics.DrawLine(border, 0, 0, this.Width, 0);
							}
						}
						else if (backColor != System.Drawing.Color.Empty)
						{
							using (System.Drawing.Pen border = new System.Drawing.Pen(MelviLix.Config.Helpers.ColorFunctions.GetBorderColor(backColor), 1))
							{
								e.Graphics.DrawPath(border, borderPath);
							}
						}
					}

					detailPath.Dispose();
					borderPath.Dispose();
					black.Dispose();
					backBrush.Dispose();
				}
				else
				{
					e.Graphics.DrawImage(BackgroundImage, 0, 0, this.Width, this.Height);
				}
				System.Drawing.StringFormat strFormatName = new System.Drawing.StringFormat();
				System.Drawing.StringFormat strFormatState = new System.Drawing.StringFormat();

				System.Drawing.Color textColor;
				if (AutoTextColor)
					textColor = MelviLix.Config.Helpers.ColorFunctions.Brightness(backColor) < 130 ? System.Drawing.Color.White : System.Drawing.Color.Black;
				else
				{
					if (State is bool)
					{
						textColor = ((bool)State) ? TextColorOn : TextColor;
					}
					else if (State is int)
					{
						textColor = ((int)State) > 0 ? TextColorOn : TextColor;
					}
					else
					{
						textColor = TextColor;
					}
				}
				System.Drawing.SolidBrush fontBrushColor;
				fontBrushColor = new System.Drawing.SolidBrush(textColor);

				float fontSize = 12;

				if (Orientation == CMButtonOrientation.Auto)
				{
					if ((double)this.Width / this.Height > 2.5)
						Horizontal = true;
					else
						Horizontal = false;
				}
				else if (Orientation == CMButtonOrientation.Horizontal)
					Horizontal = true;
				else
					Horizontal = false;


				float padding = 1;
				if (Horizontal)
					padding = this.Height / 20f;
				else
					padding = this.Width / 60f;

				if (padding < 1)
					padding = 1;

				Padding = new System.Windows.Forms.Padding(Padding.Left, (int)padding, (int)padding, (int)padding);
				if (Padding.Left > 10)
				{
					if (padding > 10)
						Padding = new System.Windows.Forms.Padding(Padding.Left, 10, 10, 10);
					else
						Padding = new System.Windows.Forms.Padding(Padding.Left, (int)padding, (int)padding, (int)padding);
				}
				else
				{
					if (padding > 10)
						Padding = new System.Windows.Forms.Padding(10);
					else
						Padding = new System.Windows.Forms.Padding((int)padding);
				}

				if (Horizontal)
				{
					strFormatName.Alignment = System.Drawing.StringAlignment.Near;
					strFormatName.LineAlignment = System.Drawing.StringAlignment.Center;

					strFormatState.Alignment = System.Drawing.StringAlignment.Far;
					strFormatState.LineAlignment = System.Drawing.StringAlignment.Center;



					// Icon bounds
					double iconWidthPercent;
					if (mIcon != null || !string.IsNullOrEmpty(ImageSvg))
					{
						if (!string.IsNullOrEmpty(mText) || !string.IsNullOrEmpty(mStatusText))
							iconWidthPercent = 0.3;
						else
							iconWidthPercent = 1;
					}
					else
					{
						iconWidthPercent = 0;
					}

					int totalWidth = this.Width - Padding.Left - Padding.Right;
					int totalHeight = this.Height - Padding.Top - Padding.Bottom;

					int iconHeight = (int)(totalWidth * iconWidthPercent);
					int iconWidth = (int)(totalWidth * iconWidthPercent);

					if (iconHeight > this.Height - Padding.Top - Padding.Bottom)
					{
						iconHeight = totalHeight;
						iconWidth = totalHeight;
					}

					int iconX = Padding.Left;
					if (CenterIcon)
						iconX = Padding.Left + (totalWidth / 2) - (iconWidth / 2);

					int iconY = Padding.Top + (totalHeight / 2) - (iconHeight / 2);

					int iconRight = iconX + iconWidth;

					ImageBounds = new System.Drawing.Rectangle(iconX, iconY, iconWidth, iconHeight);

					// Name bounds
					double nameWidthPercent;
					if (!string.IsNullOrEmpty(mText))
					{
						if (!string.IsNullOrEmpty(StatusText))
							nameWidthPercent = 0.6;
						else
							nameWidthPercent = 1;
					}
					else
						nameWidthPercent = 0;

					int textLeft;
					if (iconWidthPercent > 0)
						textLeft = iconRight + 3;
					else
						textLeft = Padding.Left;

					int totalTextWidth = this.Width - textLeft - Padding.Right;
					int textWidth = totalTextWidth;
					int statusFieldWidth = 0;
					if (ShowStatusLight)
					{
						textWidth = (int)(totalTextWidth * 0.93);
						statusFieldWidth = (int)(totalTextWidth * 0.07);
					}

					System.Drawing.Rectangle nameRectangle = new System.Drawing.Rectangle(textLeft, 0, (int)(textWidth * nameWidthPercent), this.Height);

					System.Drawing.Rectangle stateRectangle = new System.Drawing.Rectangle(nameRectangle.Right, 0, (int)(textWidth * (1 - nameWidthPercent)), this.Height);


					mStatusLightBounds = new System.Drawing.Rectangle(stateRectangle.Right + (int)(statusFieldWidth * 0.2) + 3, (int)(stateRectangle.Height * 0.2), (int)(statusFieldWidth * 0.6), (int)(stateRectangle.Height * 0.6));

					if (ShowSettingsButton)
					{
						int settingsSize = (int)(Height * 0.4);
						if (settingsSize > 40)
							settingsSize = 40;
						System.Drawing.Rectangle settingsRect = new System.Drawing.Rectangle();
						settingsRect.Width = settingsSize;
						settingsRect.Height = settingsSize;
						settingsRect.X = mStatusLightBounds.Left - settingsSize - 3;

						settingsRect.Y = mStatusLightBounds.Top + ((mStatusLightBounds.Height - settingsSize) / 2);

						nameRectangle.Width = nameRectangle.Width - settingsRect.Width;

						SettingsBounds = settingsRect;
					}

					fontSize = (float)(System.Math.Pow(nameRectangle.Height, 0.25) * 6);
					SetPaintFont(new System.Drawing.Font("Helvetica", (int)fontSize, System.Drawing.GraphicsUnit.Pixel));
					if (!string.IsNullOrEmpty(mText))
					{
						if (!mText.Contains(" "))
						{
							System.Drawing.Size mesSize = System.Windows.Forms.TextRenderer.MeasureText(mText, Font);

							if (mesSize.Width > nameRectangle.Width)
							{
								fontSize *= (nameRectangle.Width / (float)mesSize.Width) * 0.9f;
								SetPaintFont(new System.Drawing.Font(Font.FontFamily, (int)fontSize, System.Drawing.GraphicsUnit.Pixel));
							}
						}
						else
						{
							string[] words = mText.Split(' ');
							string drawWord = "";
							foreach (string word in words)
							{
								if (word.Length > drawWord.Length)
									drawWord = word;
							}

							System.Drawing.Size mesSize = System.Windows.Forms.TextRenderer.MeasureText(drawWord, Font);

							if (mesSize.Width > nameRectangle.Width)
							{
								fontSize *= (nameRectangle.Width / (float)mesSize.Width) * 0.9f;
								SetPaintFont(new System.Drawing.Font(Font.FontFamily, (int)fontSize, System.Drawing.GraphicsUnit.Pixel));
							}
						}
					}

					System.Drawing.Graphics graph = e.Graphics;
					graph.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

					if (ShowStatusLight)
						PaintStatusLight(graph, mStatusLightBounds);

					if (!string.IsNullOrEmpty(StatusText))
					{
						if (string.IsNullOrEmpty(mText))
							strFormatState.Alignment = System.Drawing.StringAlignment.Near;
						graph.DrawString(StatusText, Font, fontBrushColor, stateRectangle, strFormatState);
					}

					if (!string.IsNullOrEmpty(mText))
						graph.DrawString(mText, Font, fontBrushColor, nameRectangle, strFormatName);

					// Icon
					if (mIcon != null || (!string.IsNullOrEmpty(ImageSvg) && iconHeight > 0))
					{
						if (!string.IsNullOrEmpty(ImageSvg) && mIcon == null && iconHeight > 0)
						{
							mIcon = MelviLix.Config.Helpers.BitmapGet.GetCommonIcon(ImageSvg, iconHeight);
							Invalidate();
						}

						graph.DrawImage(mIcon, iconX, iconY, iconWidth, iconHeight);
					}
				}
				else
				{
					strFormatName.Alignment = System.Drawing.StringAlignment.Center;
					strFormatName.LineAlignment = System.Drawing.StringAlignment.Center;

					strFormatState.Alignment = System.Drawing.StringAlignment.Center;
					strFormatState.LineAlignment = System.Drawing.StringAlignment.Center;


					// Icon bounds
					double iconHeightPercent = 0;
					if (mIcon != null || !string.IsNullOrEmpty(ImageSvg))
					{
						if (!string.IsNullOrEmpty(mText) || !string.IsNullOrEmpty(mStatusText))
						{
							iconHeightPercent = 0.5;
						}
						else if (ShowStatusLight)
						{
							iconHeightPercent = 0.65;
						}
						else
						{
							iconHeightPercent = 0.8;
						}
					}

					int totalWidth = this.Width - Padding.Left - Padding.Right;
					int totalHeight = this.Height - Padding.Top - Padding.Bottom;

					int iconHeight = (int)(totalHeight * iconHeightPercent);
					int iconWidth = (int)(totalHeight * iconHeightPercent);
					if (iconWidth > this.Width - Padding.Left - Padding.Right)
					{
						iconWidth = totalWidth;
						iconHeight = totalWidth;
					}

					int iconY = Padding.Top;
					if (string.IsNullOrEmpty(mText) && string.IsNullOrEmpty(mStatusText) && !ShowStatusLight)
						iconY = Padding.Top + (totalHeight / 2) - (iconHeight / 2);

					int iconX = Padding.Left + (totalWidth / 2) - (iconWidth / 2);
					int iconBottom = iconY + iconHeight;

					ImageBounds = new System.Drawing.Rectangle(iconX, iconY, iconWidth, iconHeight);

					// Name bounds
					double titleHeightPercent;
					if (!string.IsNullOrEmpty(mText))
					{
						if (!string.IsNullOrEmpty(StatusText))
							titleHeightPercent = 0.5;
						else
							titleHeightPercent = 1;
					}
					else
						titleHeightPercent = 0;

					int nameY = 0;
					if (iconHeightPercent > 0)
					{
						nameY += iconBottom;
					}

					int totalTextHeight = this.Height - nameY;
					int textHeight = totalTextHeight;
					int statusHeight = 0;

					fontSize = (float)System.Math.Pow(totalTextHeight / 3, 0.5) * 3.5f;
					if (ShowStatusLight)
					{
						if (string.IsNullOrEmpty(mText) && string.IsNullOrEmpty(StatusText))
						{
							textHeight = (int)(totalTextHeight * 0);
							statusHeight = totalTextHeight;
						}
						else
						{
							textHeight = (int)(totalTextHeight * 0.66);
							statusHeight = (int)(totalTextHeight * 0.33);
						}
					}
					else if (string.IsNullOrEmpty(StatusText))
					{
						fontSize = (float)System.Math.Pow(totalTextHeight / 3, 0.5) * 4.5f;
					}

					System.Drawing.Rectangle nameRectangle = new System.Drawing.Rectangle(0, nameY, this.Width, (int)(textHeight * titleHeightPercent));
					System.Drawing.Rectangle stateRectangle = new System.Drawing.Rectangle(0, nameRectangle.Bottom, this.Width, (int)(textHeight * (1 - titleHeightPercent)));

					mStatusLightBounds = new System.Drawing.Rectangle((int)(stateRectangle.Width * 0.35), stateRectangle.Bottom + (int)(statusHeight * 0.3), (int)(stateRectangle.Width * 0.3), (int)(statusHeight * 0.4));

					if (ShowSettingsButton)
					{
						int settingsSize = (int)(Height * 0.4);
						if (settingsSize > 40)
							settingsSize = 40;
						System.Drawing.Rectangle settingsRect = new System.Drawing.Rectangle();
						settingsRect.Width = settingsSize;
						settingsRect.Height = settingsSize;
						settingsRect.X = Width - settingsSize - 3;
						settingsRect.Y = 3;

						SettingsBounds = settingsRect;
					}

					if (fontSize == 0)
						fontSize = 1;
					SetPaintFont(new System.Drawing.Font("Helvetica", (int)fontSize, System.Drawing.GraphicsUnit.Pixel));
					if (!string.IsNullOrEmpty(mText))
					{
						System.Drawing.Size mesSize = System.Windows.Forms.TextRenderer.MeasureText(mText, Font);

						if (mesSize.Width > nameRectangle.Width)
						{
							fontSize *= (nameRectangle.Width / (float)mesSize.Width);
							SetPaintFont(new System.Drawing.Font(Font.FontFamily, (int)fontSize, System.Drawing.GraphicsUnit.Pixel));
						}
					}

					System.Drawing.Graphics graph = e.Graphics;
					graph.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
					if (ShowStatusLight)
						PaintStatusLight(graph, mStatusLightBounds);
					if (!string.IsNullOrEmpty(StatusText))
						graph.DrawString(StatusText, Font, fontBrushColor, stateRectangle, strFormatState);
					if (!string.IsNullOrEmpty(mText))
						graph.DrawString(mText, Font, fontBrushColor, nameRectangle, strFormatName);

					if (mIcon != null || !string.IsNullOrEmpty(ImageSvg))
					{
						if (!string.IsNullOrEmpty(ImageSvg) && mIcon == null && iconHeight > 0)
						{
							mIcon = MelviLix.Config.Helpers.BitmapGet.GetCommonIcon(ImageSvg, iconHeight);
							Invalidate();
						}

						graph.DrawImage(mIcon, iconX, iconY, iconWidth, iconHeight);
					}
				}

				fontBrushColor.Dispose();
				strFormatName.Dispose();
				strFormatState.Dispose();

				if (Paint != null)
					Paint(this, e);
			}
			catch (System.Exception)
			{
			}
		}

		public static System.Drawing.Image Transform(bool isColored, int width, System.Drawing.Image source, bool status, System.Drawing.Color color)
		{
			if (isColored)
				return source;
			System.Drawing.Bitmap newImage = new System.Drawing.Bitmap(width, width, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			newImage.SetResolution(72, 72);

			System.Drawing.Graphics graph = System.Drawing.Graphics.FromImage(newImage);
			graph.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			graph.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
			graph.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

			System.Drawing.Imaging.ImageAttributes imageAttributes = new System.Drawing.Imaging.ImageAttributes();
			System.Drawing.Imaging.ColorMatrix colorMatrix = new System.Drawing.Imaging.ColorMatrix(
			   new float[][]
			   {
					   new float[] {-1, 0, 0, 0, 0},
					   new float[] {0, -1, 0, 0, 0},
					   new float[] {0, 0, -1, 0, 0},
					   new float[] {0, 0, 0, 1, 0},
					   new float[] {color.R / 255f, color.G / 255f, color.B / 255f, 0, 1}
			   });

			imageAttributes.SetColorMatrix(colorMatrix);

			System.Drawing.Rectangle imageSize = new System.Drawing.Rectangle(0, 0, width, width);
			if (status)
			{
				if (source.Width == 512)
					graph.DrawImage(source, imageSize, 256, 0, 256, 256, System.Drawing.GraphicsUnit.Pixel, imageAttributes);
				else
					graph.DrawImage(source, imageSize, 0, 0, 256, 256, System.Drawing.GraphicsUnit.Pixel, imageAttributes);
			}
			else
				graph.DrawImage(source, imageSize, 0, 0, 256, 256, System.Drawing.GraphicsUnit.Pixel, imageAttributes);

			graph.Dispose();
			return newImage;
		}

		private void DrawHorizontalShade(System.Drawing.Graphics g, System.Drawing.Rectangle statusLightRectangle, System.Drawing.Drawing2D.GraphicsPath path)
		{
			statusLightRectangle = new System.Drawing.Rectangle(statusLightRectangle.X, statusLightRectangle.Y + 1, statusLightRectangle.Width, statusLightRectangle.Height - 1);
			if (statusLightRectangle.Width > 3)
			{
				using (System.Drawing.Drawing2D.LinearGradientBrush myBrush = new System.Drawing.Drawing2D.LinearGradientBrush(new System.Drawing.Point(statusLightRectangle.X, statusLightRectangle.Y), new System.Drawing.Point(statusLightRectangle.X + statusLightRectangle.Width, statusLightRectangle.Y), System.Drawing.Color.FromArgb(40, System.Drawing.Color.White), System.Drawing.Color.FromArgb(0, System.Drawing.Color.White)))
				{
					System.Drawing.Color[] colors = new System.Drawing.Color[] { System.Drawing.Color.FromArgb(180, System.Drawing.Color.White), System.Drawing.Color.FromArgb(80, System.Drawing.Color.White), System.Drawing.Color.FromArgb(0, System.Drawing.Color.White) };
					float[] positions = new float[] { 0f, 0.5f, 1f };
					System.Drawing.Drawing2D.ColorBlend cblend = new System.Drawing.Drawing2D.ColorBlend();
					cblend.Colors = colors;
					cblend.Positions = positions;
					myBrush.InterpolationColors = cblend;
					g.FillPath(myBrush, path);
				}
			}
		}

		private void DrawVerticalShade(System.Drawing.Graphics g, System.Drawing.Rectangle statusLightRectangle, System.Drawing.Drawing2D.GraphicsPath path)
		{
			statusLightRectangle = new System.Drawing.Rectangle(statusLightRectangle.X + 1, statusLightRectangle.Y, statusLightRectangle.Width - 1, statusLightRectangle.Height);
			if (statusLightRectangle.Height > 3)
			{
				using (System.Drawing.Drawing2D.LinearGradientBrush myBrush = new System.Drawing.Drawing2D.LinearGradientBrush(new System.Drawing.Point(statusLightRectangle.X, statusLightRectangle.Y), new System.Drawing.Point(statusLightRectangle.X, statusLightRectangle.Y + statusLightRectangle.Height), System.Drawing.Color.FromArgb(40, System.Drawing.Color.White), System.Drawing.Color.FromArgb(0, System.Drawing.Color.White)))
				{
					System.Drawing.Color[] colors = new System.Drawing.Color[] { System.Drawing.Color.FromArgb(180, System.Drawing.Color.White), System.Drawing.Color.FromArgb(80, System.Drawing.Color.White), System.Drawing.Color.FromArgb(0, System.Drawing.Color.White) };
					float[] positions = new float[] { 0f, 0.5f, 1f };
					System.Drawing.Drawing2D.ColorBlend cblend = new System.Drawing.Drawing2D.ColorBlend();
					cblend.Colors = colors;
					cblend.Positions = positions;
					myBrush.InterpolationColors = cblend;
					g.FillPath(myBrush, path);
				}
			}
		}

		private void PaintStatusLight(System.Drawing.Graphics g, System.Drawing.Rectangle statusLightRectangle)
		{
			int cornerRadius = 6;
			int left = statusLightRectangle.Left;
			int top = statusLightRectangle.Top;
			int right = statusLightRectangle.Left + statusLightRectangle.Width - cornerRadius;
			int bottom = statusLightRectangle.Top + statusLightRectangle.Height - cornerRadius;

			System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
			path.AddArc(left, top, cornerRadius, cornerRadius, 180, 90);
			path.AddArc(right, top, cornerRadius, cornerRadius, 270, 90);
			path.AddArc(right, bottom, cornerRadius, cornerRadius, 0, 90);
			path.AddArc(left, bottom, cornerRadius, cornerRadius, 90, 90);
			path.CloseAllFigures();

			// draw
			if (mState is int)
			{
				int percentage = (int)mState;
				using (System.Drawing.SolidBrush offColor = new System.Drawing.SolidBrush(StatusLightColorOn))
				{
					offColor.Color = StatusLightColorOff;
					g.FillPath(offColor, path);
				}
				if (percentage > 100)
					percentage = 100;
				if (percentage < 0)
					percentage = 0;

				System.Drawing.Rectangle timerRectangle;
				if (Horizontal)
				{
					if (!InvertStatusLight)
					{
						int height = statusLightRectangle.Height - ((statusLightRectangle.Height * percentage) / 100);
						timerRectangle = new System.Drawing.Rectangle(statusLightRectangle.X, statusLightRectangle.Y + height + 2, statusLightRectangle.Width, statusLightRectangle.Height - height - 3);
					}
					else
					{
						timerRectangle = new System.Drawing.Rectangle(statusLightRectangle.X, statusLightRectangle.Y + 2, statusLightRectangle.Width, ((statusLightRectangle.Height * percentage) / 100) - 3);
					}
				}
				else
				{
					timerRectangle = new System.Drawing.Rectangle(statusLightRectangle.X + 2, statusLightRectangle.Y, ((statusLightRectangle.Width * percentage) / 100) - 3, statusLightRectangle.Height);
				}

				using (System.Drawing.SolidBrush onColor = new System.Drawing.SolidBrush(StatusLightColorOn))
				{
					onColor.Color = StatusLightColorOn;
					g.FillRectangle(onColor, timerRectangle);
				}

				if (Horizontal)
					DrawHorizontalShade(g, statusLightRectangle, path);
				else
					DrawVerticalShade(g, statusLightRectangle, path);
			}
			else if (mState is bool)
			{
				using (System.Drawing.SolidBrush color = new System.Drawing.SolidBrush(StatusLightColorOn))
				{
					if (((bool)mState))
					{
						color.Color = StatusLightColorOn;
					}
					else
					{
						color.Color = StatusLightColorOff;
					}

					g.FillPath(color, path);
				}

				if (Horizontal)
					DrawHorizontalShade(g, statusLightRectangle, path);
				else
					DrawVerticalShade(g, statusLightRectangle, path);
			}

			using (System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(50, 50, 50), 1))
			{
				g.DrawPath(pen, path);
			}

			path.Dispose();
		}

		private void MeasureFontSize(System.Drawing.Rectangle layoutSize, string s)
		{
			this.Font = new System.Drawing.Font(this.Font.FontFamily, 10, System.Drawing.GraphicsUnit.Pixel);
			System.Drawing.Size mesSize = System.Windows.Forms.TextRenderer.MeasureText(s, Font);

			float diffMult;
			if (Horizontal)
			{
				diffMult = 0.4f;
				if (mesSize.Width < layoutSize.Width)
					mesSize.Width = (int)(mesSize.Width * 1.50f);
			}
			else
				diffMult = 0.8f;

			float diffH = (float)layoutSize.Height / (float)mesSize.Height * diffMult;
			float diffW = (float)layoutSize.Width / (float)mesSize.Width * 1f;

			float fontDiff = diffH < diffW ? diffH : diffW;
			float newSize = Font.Size * fontDiff;

			if (newSize < 11f)
				newSize = 11;
			else if (newSize > 20f)
				newSize = 20;
			Font = new System.Drawing.Font(Font.FontFamily, (int)newSize, System.Drawing.GraphicsUnit.Pixel);
		}
	}
}
