/*
 * Draws the template's entities on a scrolling panel and turns left mouse presses into a
 * selection, a drag or an addition, chosen by the template's createType. Positions move between
 * three spaces. Client pixels are shifted by AutoScrollPosition into scrolled pixels. Galaxy units
 * are scaled by PixelsPerGalaxyUnit. Placed entities and asteroids are given in meters.
 * GetEntityAt, OnPaint and the mouse handlers all use the same conversions. The fields
 * connectionStart and draggedEntity carry state from one mouse event to the next: a lane needs two
 * clicks, and a drag lasts from a press on a star or planet until any button is released.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GalaxyForge
{
    /// <summary>
    /// Paints one GalaxyTemplate and turns left clicks on it into the template's operations, by the
    /// template's createType.
    /// </summary>
    public class GalaxyCanvas : Panel
    {
        /// <summary>
        /// The template the canvas shows, for the property grid's drop-down editors.
        /// </summary>
        static GalaxyTemplate shownGalaxyTemplate;

        GalaxyTemplate galaxyTemplate;
        /// <summary>
        /// First end of a lane that is waiting for its second click, or null. It is cleared by a
        /// click in any other creation type, by a change to the entity list and after every second
        /// click.
        /// </summary>
        GalaxyPosEntity connectionStart;
        /// <summary>
        /// The star or planet that moves while the left button is held. It is set only in None mode
        /// and cleared by OnMouseUp.
        /// </summary>
        GalaxyPosEntity draggedEntity;
        /// <summary>
        /// Entity position minus the pressed galaxy point, so the entity keeps its place relative
        /// to the cursor instead of jumping onto it.
        /// </summary>
        Size dragOffset;

        /// <summary>
        /// Tells the user in words what a click did or why it did nothing.
        /// </summary>
        public event Action<string> onMessage;

        public GalaxyCanvas(GalaxyTemplate _galaxyTemplate)
        {
            galaxyTemplate = _galaxyTemplate;
            // This field is static, so GetGalaxyTemplate returns the template of the canvas
            // created last.
            shownGalaxyTemplate = _galaxyTemplate;
            BackColor = Color.Black;
            AutoScroll = true;
            DoubleBuffered = true;
            SetStyle(ControlStyles.Selectable, true);

            // HandleTemplateChanged also drops a half-made lane when the entity list changes;
            // entity and player changes need only a repaint.
            galaxyTemplate.onTemplateChanged += HandleTemplateChanged;
            galaxyTemplate.onEntityChanged += delegate { Invalidate(); };
            galaxyTemplate.onPlayerChanged += delegate { Invalidate(); };
            RefreshGalaxy();
        }

        public static GalaxyTemplate GetGalaxyTemplate()
        {
            return shownGalaxyTemplate;
        }

        /// <summary>
        /// Follows the galaxy's size and zoom, and repaints.
        /// </summary>
        public void RefreshGalaxy()
        {
            // The int cast truncates. For example, a galaxy 200 units wide at 3 pixels per unit
            // scrolls over 600 pixels.
            AutoScrollMinSize = new Size((int)(galaxyTemplate.GalaxyWidth * galaxyTemplate.PixelsPerGalaxyUnit),
                (int)(galaxyTemplate.GalaxyHeight * galaxyTemplate.PixelsPerGalaxyUnit));
            Invalidate();
        }

        /// <summary>
        /// Galaxy units to pixels, by the Zoom Level.
        /// </summary>
        public Point ToPixelPoint(Point galaxyPoint)
        {
            // Truncates toward zero. For example, (10, 7) at 2.5 pixels per unit gives (25, 17).
            return new Point((int)(galaxyPoint.X * galaxyTemplate.PixelsPerGalaxyUnit),
                (int)(galaxyPoint.Y * galaxyTemplate.PixelsPerGalaxyUnit));
        }

        /// <summary>
        /// Meters to pixels, as placed entities and asteroids give their positions.
        /// </summary>
        public PointF ToPixelPointF(PointF meterPoint)
        {
            // For example, 4 pixels per unit and 1000 meters per unit give 0.004 pixels per meter,
            // so 2500 meters lands at pixel 10.
            float pixelsPerMeter = galaxyTemplate.PixelsPerGalaxyUnit / galaxyTemplate.MetersPerGalaxyUnit;
            return new PointF(meterPoint.X * pixelsPerMeter, meterPoint.Y * pixelsPerMeter);
        }

        public Point ToGalaxyPoint(Point pixelPoint)
        {
            // Truncates, so at 3 pixels per unit, pixels 6 to 8 all give unit 2; converting back
            // gives pixel 6, not the pixel clicked.
            return new Point((int)(pixelPoint.X / galaxyTemplate.PixelsPerGalaxyUnit),
                (int)(pixelPoint.Y / galaxyTemplate.PixelsPerGalaxyUnit));
        }

        /// <summary>
        /// The first entity in the template's list whose drawn area holds the pixel point. A lane
        /// is hit a few pixels either side of its line, where no other entity is drawn over it.
        /// </summary>
        public GalaxyEntity GetEntityAt(Point pixelPoint)
        {
            // A hit lane is remembered but not returned at once, so a star, planet or placed
            // entity hit anywhere later in the list wins over it. Among several lanes, the first
            // one within reach is kept.
            GalaxyEntity hitConnection = null;
            foreach (GalaxyEntity entity in galaxyTemplate.Entities)
            {
                GalaxyConnection connection = entity as GalaxyConnection;
                if (connection != null)
                {
                    if (hitConnection == null
                        && GetDistanceToLine(pixelPoint, ToPixelPoint(connection.EndPointA.Position), ToPixelPoint(connection.EndPointB.Position)) <= 4)
                    {
                        hitConnection = connection;
                    }
                }
                else if (entity is GalaxyPlacedEntity || entity is GalaxyPlacedAsteroid)
                {
                    if (((GalaxyPosEntity)entity).GetSelectablePixelRectangleF(ToPixelPointF).Contains(pixelPoint))
                    {
                        return entity;
                    }
                }
                else if (entity is GalaxyPosEntity && ((GalaxyPosEntity)entity).GetSelectablePixelRectangle(ToPixelPoint).Contains(pixelPoint))
                {
                    return entity;
                }
            }
            // Null when neither a lane nor any drawn area holds the point.
            return hitConnection;
        }

        public void DeleteSelectedEntity()
        {
            // With nothing selected, the call does nothing.
            if (galaxyTemplate.SelectedEntity != null)
            {
                galaxyTemplate.RemoveEntity(galaxyTemplate.SelectedEntity);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // AutoScrollPosition is zero or negative, so drawing shifts left and up by the scroll
            // amount; entities can then be drawn at their scrolled-pixel positions.
            e.Graphics.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
            foreach (GalaxyEntity entity in galaxyTemplate.Entities)
            {
                // Each entity's areas are painted before the entity itself, and entities later in
                // the list are drawn over earlier ones.
                entity.PaintAreas(e, ToPixelPoint);
                entity.Paint(e, ToPixelPoint, ToPixelPointF);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Takes keyboard focus so that Delete reaches OnKeyDown; the Selectable style set in
            // the constructor lets the panel take focus.
            Focus();
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            // Subtracting the negative scroll position adds the offset. For example, a click at x
            // 50 while scrolled 120 pixels right gives pixel 170.
            Point pixelPoint = e.Location - new Size(AutoScrollPosition);
            Point galaxyPoint = ToGalaxyPoint(pixelPoint);
            GalaxyEntity hitEntity = GetEntityAt(pixelPoint);
            // A click in any other creation type abandons a started lane.
            if (galaxyTemplate.createType != CreationType.Connection)
            {
                connectionStart = null;
            }

            switch (galaxyTemplate.createType)
            {
                case CreationType.None:
                    // A click on empty space selects null, so the property grid falls back to the
                    // template.
                    galaxyTemplate.SelectedEntity = hitEntity;
                    if (hitEntity is GalaxyStar || hitEntity is GalaxyPlanet)
                    {
                        draggedEntity = (GalaxyPosEntity)hitEntity;
                        // For example, a star at (40, 30) pressed at galaxy point (42, 29) gives
                        // an offset of (-2, 1).
                        dragOffset = new Size(draggedEntity.Position - new Size(galaxyPoint));
                    }
                    break;
                case CreationType.Star:
                    galaxyTemplate.AddStar(galaxyTemplate.NextEntity, galaxyPoint);
                    break;
                case CreationType.Planet:
                    // The planet is added inside the first star whose radius, in galaxy units,
                    // covers the point; outside every star the click adds nothing. The inner break
                    // leaves only the foreach loop.
                    foreach (GalaxyStar star in galaxyTemplate.Stars)
                    {
                        if (GalaxyPosEntity.GetDistance(star.Position, galaxyPoint) <= star.Radius)
                        {
                            galaxyTemplate.AddPlanet(galaxyTemplate.NextEntity, galaxyPoint, star);
                            break;
                        }
                    }
                    break;
                case CreationType.Connection:
                    // A hit that is not a GalaxyPosEntity, or no hit at all, passes null, which
                    // AddConnectionEnd ignores.
                    AddConnectionEnd(hitEntity as GalaxyPosEntity);
                    break;
                case CreationType.Entity:
                    if (hitEntity is GalaxyStar || hitEntity is GalaxyPlanet)
                    {
                        // The hit star or planet becomes the parent, and the click point is passed
                        // in galaxy units.
                        galaxyTemplate.AddPlacedEntity(galaxyTemplate.NextEntity, galaxyPoint, (GalaxyPosEntity)hitEntity);
                    }
                    break;
                case CreationType.Asteroid:
                    if (hitEntity is GalaxyPlanet)
                    {
                        galaxyTemplate.AddPlacedAsteroid(galaxyTemplate.NextEntity, galaxyPoint, (GalaxyPlanet)hitEntity);
                    }
                    break;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (draggedEntity != null && e.Button == MouseButtons.Left)
            {
                // Uses the same conversion as OnMouseDown, plus the offset. For example, with an
                // offset of (-2, 1) and the cursor at galaxy point (50, 50), the star goes to (48,
                // 51).
                draggedEntity.Position = ToGalaxyPoint(e.Location - new Size(AutoScrollPosition)) + dragOffset;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Releasing any button ends a drag.
            draggedEntity = null;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Delete removes the selection whatever the creation type is.
            if (e.KeyCode == Keys.Delete)
            {
                DeleteSelectedEntity();
            }
        }

        /// <summary>
        /// The first click picks one end, the second the other; the template says whether the lane
        /// can be added.
        /// </summary>
        void AddConnectionEnd(GalaxyPosEntity endPoint)
        {
            // Null leaves a started lane still waiting for its other end.
            if (endPoint == null)
            {
                return;
            }
            if (connectionStart == null)
            {
                connectionStart = endPoint;
                galaxyTemplate.SelectedEntity = endPoint;
                ShowMessage("Lane from " + endPoint + ": click its other end.");
                return;
            }

            // The lane is tried once. Whatever the answer, connectionStart is cleared afterwards,
            // so the next click starts a new lane.
            switch (galaxyTemplate.GetCanAddConnection(connectionStart, endPoint))
            {
                case GalaxyTemplate.CanAddConnection.Yes:
                    galaxyTemplate.AddConnection(connectionStart, endPoint);
                    ShowMessage("Lane added.");
                    break;
                case GalaxyTemplate.CanAddConnection.NoAsDuplicateEndPoints:
                    ShowMessage("No lane: both ends are the same.");
                    break;
                case GalaxyTemplate.CanAddConnection.NoAsAlreadyExists:
                    ShowMessage("No lane: that lane exists already.");
                    break;
                case GalaxyTemplate.CanAddConnection.NotValidEntity:
                    ShowMessage("No lane: only stars and planets can be its ends.");
                    break;
            }
            connectionStart = null;
        }

        void ShowMessage(string message)
        {
            // With no subscriber, the message is dropped.
            if (onMessage != null)
                onMessage(message);
        }

        void HandleTemplateChanged(GalaxyTemplate template, GalaxyTemplateChangeType changeType)
        {
            // A started lane's first end may have been removed. Other changes, such as size or
            // zoom, only rescale and repaint.
            if (changeType == GalaxyTemplateChangeType.Entities)
            {
                connectionStart = null;
            }
            RefreshGalaxy();
        }

        /// <summary>
        /// Projects the point onto the line as a fraction, along, clamped to 0..1, so past an end
        /// the distance is to that end. Example: for segment (0,0)-(10,0) and point (15,3), along =
        /// 150/100, clamped to 1, giving sqrt(25+9) ≈ 5.83. A zero-length segment leaves along at
        /// 0.
        /// </summary>
        static double GetDistanceToLine(PointF point, PointF lineStart, PointF lineEnd)
        {
            float deltaX = lineEnd.X - lineStart.X;
            float deltaY = lineEnd.Y - lineStart.Y;
            float lengthSquared = deltaX * deltaX + deltaY * deltaY;
            float along = 0;
            if (lengthSquared > 0)
            {
                along = Math.Max(0, Math.Min(1, ((point.X - lineStart.X) * deltaX + (point.Y - lineStart.Y) * deltaY) / lengthSquared));
            }
            return Math.Sqrt(Math.Pow(point.X - lineStart.X - along * deltaX, 2) + Math.Pow(point.Y - lineStart.Y - along * deltaY, 2));
        }
    }
}
