/*
 * Base class for galaxy entities that have a position and names. It provides distance helpers, the
 * position and lock rules, and a list of entities placed on it. Render and RenderF draw the entity
 * from an image file, a fallback image or a plain ellipse, centered on a given rectangle. Each
 * draw records the drawn width in lastKnownSelectionSize, and the GetSelectable methods use that
 * width so hit testing matches the size last painted.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using Ironclad.Galaxy;

namespace GalaxyForge
{
	public class GalaxyPosEntity : GalaxyEntity
	{
		private string designName;
		private string inGameName;
		private Point pos;
        private bool locked;

		/// <summary>
		/// The width in pixels of the last drawn image or ellipse. It starts at 16, so hit testing
		/// before the first paint uses a 16-pixel square.
		/// </summary>
		protected int lastKnownSelectionSize;
        private List<GalaxyPlacedEntity> placedItems;

        public static float GetDistance(GalaxyPosEntity a, GalaxyPosEntity b)
        {
            return GetDistance(a.Position, b.Position);
        }

		/// <summary>
		/// Euclidean distance between two points. (0,0) and (3,4) differ by (-3,-4), which gives 5.
		/// </summary>
		public static float GetDistance(Point a, Point b)
		{
			Point p = Point.Subtract(a, new Size(b));

			return (float)Math.Sqrt(Math.Pow(p.X, 2) + Math.Pow(p.Y, 2));
		}

		public GalaxyPosEntity(GalaxyTemplate _galaxyTemplate) : base(_galaxyTemplate)
		{	
			designName = "";
			inGameName = "";
			pos = new Point();
			lastKnownSelectionSize = 16;

            locked = false;
            placedItems = new List<GalaxyPlacedEntity>();
		}

        [Category("3 - Position")]
        [Description("Controls the position of the entity in the galaxy")]
        public virtual Point Position
        {
            get { return pos; }
            // An assignment is dropped silently when the entity is locked or the value is
            // unchanged, so Position events fire only for real moves.
            set 
            {
                if (pos != value && !locked)
                {
                    pos = value;
                    OnChanged(GalaxyEntityChangeType.Position);
                }
            }
        }

        [Category("3 - Position")]
        [Description("Prevents the entity from being moved (Note: this will even prevent movement its star is moved)")]
        public virtual bool Locked
        {
            get { return locked; }
            set { locked = value; }
        }

        [Category("1 - Name")]
        [Description("Controls the name that is used in GalaxyForge")]
        public string DesignName
        {
            get { return designName; }
            set
            {
                designName = value;
                OnChanged(GalaxyEntityChangeType.Name);
            }
        }

        [Category("1 - Name")]
        [Browsable(false)]
        public bool InGameNameIsRandom
        {
            // An empty in-game name is what marks the name as random.
            get { return inGameName == ""; }
        }

        [Category("1 - Name")]
        [Description("Controls the name that will show up in the game.")]
		public string InGameName
		{
			get { return inGameName; }
			set
			{
				inGameName = value;
				OnChanged(GalaxyEntityChangeType.Name);
			}
		}

		/// <summary>
		/// Returns the internal list itself, so Add and Remove made by callers change this entity's
		/// placed items directly.
		/// </summary>
		[Browsable(false)]
        public List<GalaxyPlacedEntity> PlacedEntities
        {
            get { return placedItems;   }
        }

        /// <summary>
        /// The first image file that exists is used, then the fallback file. It is centered on rect
        /// using integer division. For rect (100,100,20,20) and a 32x32 image, X = 100 - 16 + 10 =
        /// 94, so the image spans 94 to 126 around the center at 110. With neither file present, a
        /// circle of the last known size is filled at the same center. The image file is read from
        /// disk on every paint.
        /// </summary>
        public void Render(PaintEventArgs pe, Rectangle rect, string fileName, string defaultFileName, 
			string caption, Brush defaultBrush)
		{
			pe.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			Rectangle newRect;

			if (File.Exists(fileName))
			{
				Bitmap b = new Bitmap(fileName);
				newRect = new Rectangle(rect.X - b.Width/2 + rect.Width/2, rect.Y - b.Height/2 + rect.Height/2,
					b.Width, b.Height);
				pe.Graphics.DrawImage(b, newRect);
				b.Dispose();
			} 
			else if (File.Exists(defaultFileName))
			{
				Bitmap b = new Bitmap(defaultFileName);
				newRect = new Rectangle(rect.X - b.Width/2 + rect.Width/2, rect.Y - b.Height/2 + rect.Height/2,
					b.Width, b.Height);
				pe.Graphics.DrawImage(b, newRect);
				b.Dispose();
			}
			else
			{
				newRect = new Rectangle(rect.X - lastKnownSelectionSize/2 + rect.Width/2,
					rect.Y - lastKnownSelectionSize/2 + rect.Height/2, lastKnownSelectionSize, lastKnownSelectionSize);
				pe.Graphics.FillEllipse(defaultBrush, newRect);
			}

			// Recording the drawn width here is what makes later hit tests match this image's
			// size.
			lastKnownSelectionSize = newRect.Width;

			if (IsSelected)
			{
				Pen pen = new Pen(Color.White, 3);
				pe.Graphics.DrawEllipse(pen, newRect);
				pen.Dispose();
			}
			// The caption is drawn just above the drawn shape, one font height plus 4 pixels above
			// its top edge.
			if (caption != "")
			{
				Font f = new Font("Arial", 10);
				pe.Graphics.DrawString(caption, f, Brushes.White, newRect.Left, newRect.Top - f.Height - 4);
				f.Dispose();
			}
		}

		/// <summary>
		/// Floating-point version of Render with the same choice of image, fallback or ellipse. The
		/// image halves and lastKnownSelectionSize / 2 still use integer division, and the recorded
		/// width is truncated to an int.
		/// </summary>
		public void RenderF(PaintEventArgs pe, RectangleF rect, string fileName, string defaultFileName, 
			string caption, Brush defaultBrush)
		{
			pe.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			RectangleF newRect;

			if (File.Exists(fileName))
			{
				Bitmap b = new Bitmap(fileName);
				newRect = new RectangleF(rect.X - b.Width/2 + rect.Width/2, rect.Y - b.Height/2 + rect.Height/2,b.Width, 
					b.Height);
				pe.Graphics.DrawImage(b, newRect);
				b.Dispose();
			} 
			else if (File.Exists(defaultFileName))
			{
				Bitmap b = new Bitmap(defaultFileName);
				newRect = new RectangleF(rect.X - b.Width/2 + rect.Width/2, rect.Y - b.Height/2 + rect.Height/2,
					b.Width, b.Height);
				pe.Graphics.DrawImage(b, newRect);
				b.Dispose();
			}
			else
			{
				newRect = new RectangleF(rect.X - lastKnownSelectionSize/2 + rect.Width/2,
					rect.Y - lastKnownSelectionSize/2 + rect.Height/2, lastKnownSelectionSize, lastKnownSelectionSize);
				pe.Graphics.FillEllipse(defaultBrush, newRect);
			}

			lastKnownSelectionSize = (int)newRect.Width;

			if (IsSelected)
			{
				Pen pen = new Pen(Color.White, 3);
				pe.Graphics.DrawEllipse(pen, newRect);
				pen.Dispose();
			}
			if (caption != "")
			{
				Font f = new Font("Arial", 10);
				pe.Graphics.DrawString(caption, f, Brushes.White, newRect.Left, newRect.Top - f.Height - 4);
				f.Dispose();
			}
		}

		/// <summary>
		/// The hit box is a square of the last drawn width centered on the pixel position. With a
		/// width of 16 and a pixel point of (50,50), it is (42,42,16,16).
		/// </summary>
		public virtual Rectangle GetSelectablePixelRectangle(ConvertGalaxyEntityPosToPixelPoint convertToPixelPoint)
		{
			Size size = new Size(lastKnownSelectionSize, lastKnownSelectionSize);
			Point pt = convertToPixelPoint(Position);
			return new Rectangle(pt - new Size(size.Width/2, size.Width/2), size);
		}

		public virtual RectangleF GetSelectablePixelRectangleF(ConvertGalaxyEntityPosToPixelPointF convertToPixelPoint)
		{
			SizeF size = new SizeF(lastKnownSelectionSize, lastKnownSelectionSize);
			PointF pt = convertToPixelPoint(Position);
			return new RectangleF(pt - new SizeF(size.Width/2, size.Width/2), size);
		}

        public override string ToString()
        {
            return designName;
        }

        public void AddPlacedEntity(GalaxyPlacedEntity entity)
        {
            placedItems.Add(entity);
        }

        public void RemovePlacedEntity(GalaxyPlacedEntity entity)
        {
            placedItems.Remove(entity);
        }
	}
}
