/*
 * Models a star system in the map editor. The star keeps a list of its planets and a list of its
 * own connections, and it also searches the template's InterstarConnections for lanes. Moving an
 * unlocked star shifts every planet by the same offset. Removing it from the template removes its
 * planets, its own connections and then any lane still ending at it. Planets are addressed by list
 * index, with -1 standing for the star.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Drawing.Design;

using Ironclad.Galaxy;

using System.Windows.Forms;

namespace GalaxyForge
{
	public class GalaxyStar : GalaxyPosEntity
	{

		#region Constructor

		public GalaxyStar(GalaxyTemplate _galaxyTemplate)
            : base(_galaxyTemplate)
		{

			this.type = GalaxyScenarioDef.StarNames[0];
			this.radius = 0.0f;
			this.spawnProbability = 1.0f;
			this.planets = new List<GalaxyPlanet>();
			this.connections = new List<GalaxyConnection>();
		}

        /// <summary>
        /// Passes a null template and leaves both lists and all other fields at their defaults.
        /// </summary>
        public GalaxyStar() : base(null) { }

		#endregion Constructor

		#region Public Properties

        [Category("3 - Position")]
        public override Point Position
        {
            set
            {
                // A locked star ignores the move. The offset is taken before base.Position
                // changes. Moving from (100,100) to (130,90) gives (30,-10), so a planet at
                // (120,110) goes to (150,100).
                if (this.Locked == false)
                {
                    Point offset = Point.Subtract(value, new Size(this.Position));
                    foreach (GalaxyPlanet p in this.planets)
                    {
                        p.Position = Point.Add(p.Position, new Size(offset));
                    }
                    base.Position = value;
                }
            }
        }

		[Category("2 - Type"),
		Description("This controls the type of star that shows up in game"),
		Editor(typeof(StarTypeEditor), typeof(UITypeEditor))]
		public string Type
		{
			get {return this.type;}
			set
			{
				this.type = value;
				OnChanged(GalaxyEntityChangeType.Type);
			}
		}

		/// <summary>
		/// Radius is in galaxy units; Paint scales it by PixelsPerGalaxyUnit alone.
		/// </summary>
		[Category("4 - Properties"),
		Description("The distance to the edge of the system for this particular star")]
		public float Radius
		{
			get {return this.radius;}
			set
			{
				this.radius = value;
				OnChanged(GalaxyEntityChangeType.Radius);
			}
		}

		[Category("5 - Advanced"),
		Description("Controls the chance that this star will actually exist when the map is played.  This can be used to add some variation to the maps.  (A value of 0.0 is 'never' and 1.0 is 'always').")]
		public float SpawnProbability
		{
			get {return this.spawnProbability;}
			set
			{
				// There is no equality test here, so every set raises MinorProperty. Values are
				// clamped to 0..1, so 2.0 becomes 1.0.
				this.spawnProbability = value;

				this.spawnProbability = Math.Max(this.spawnProbability, 0.0f);
				this.spawnProbability = Math.Min(this.spawnProbability, 1.0f);

				OnChanged(GalaxyEntityChangeType.MinorProperty);
			}
		}

        [Browsable(false)]
		public List<GalaxyPlanet> Planets
		{
			get { return this.planets; }
		}

		public void AddPlanet(GalaxyPlanet planet)
		{
			this.planets.Add(planet);
		}
		/// <summary>
		/// Takes the planet off the list, then removes from the template every connection that has
		/// it as an endpoint, its interstar lanes included.
		/// </summary>
		public void RemovePlanet(GalaxyPlanet planet)
		{

			this.planets.Remove(planet);

			GalaxyConnection firstConnection = GetFirstConnectionWithEndPoint(planet);
			// Each RemoveEntity must take the found connection out of this star's list or the
			// template's interstar list, otherwise the same one is found again and the loop does
			// not end.
			while (firstConnection != null)
			{
				this.GalaxyTemplate.RemoveEntity(firstConnection);
				firstConnection = GetFirstConnectionWithEndPoint(planet);
			}

		}

		/// <summary>
		/// Maps the star to -1 and a planet to its list position, so with planets P0 and P1, P1
		/// gives 1. A planet of another star also gives -1, and an entity that is neither a star
		/// nor a planet fails the cast.
		/// </summary>
		public int GetIndexFromPosEntity(GalaxyPosEntity entity)
		{
			int index = -1;
			if (entity != this)
			{
				index = this.planets.IndexOf((GalaxyPlanet)entity);
			}
			return index;
		}
		/// <summary>
		/// Inverse of GetIndexFromPosEntity: -1 gives the star, and any other value indexes the
		/// planet list and must be in range.
		/// </summary>
		public GalaxyPosEntity GetPosEntityFromIndex(int index)
		{
			GalaxyPosEntity entity = this;
			if (index != -1)
			{
				entity = this.planets[index];
			}
			return entity;
		}

        [Browsable(false)]
		public List<GalaxyConnection> Connections
		{
			get { return this.connections; }
		}
		public void AddConnection(GalaxyConnection connection)
		{
			this.connections.Add(connection);
		}
		public void RemoveConnection(GalaxyConnection connection)
		{
			this.connections.Remove(connection);
		}

		/// <summary>
		/// The star is the first candidate. When the query is the star itself, its own distance
		/// counts as infinite, so the first planet replaces it. A planet equal to the query is
		/// skipped, and strict &lt; keeps the earlier entity on ties. Querying the star with
		/// planets A at 5 and B at 3 returns B, and with no planets the star is returned.
		/// </summary>
		public GalaxyPosEntity GetClosestPosEntity(GalaxyPosEntity posEntity)
		{

			GalaxyPosEntity closestEntity = this;

			foreach (GalaxyPlanet p in this.planets)
			{
				if (p != posEntity)
				{
					float distance = closestEntity == posEntity ? float.MaxValue : GetDistance(posEntity, closestEntity);
					if (GetDistance(posEntity, p) < distance)
					{
						closestEntity = p;
					}
				}
			}

			return closestEntity;

		}

		/// <summary>
		/// Searches this star's connections and then the interstar ones. Endpoint order does not
		/// matter, since both endpoints are tested with HasEndPoint.
		/// </summary>
		public bool HasEquivalentConnection(GalaxyPosEntity endPointA, GalaxyPosEntity endPointB)
		{

			bool hasEquivalentConnection = false;

			foreach (GalaxyConnection c in this.connections.Concat(this.GalaxyTemplate.InterstarConnections))
			{
				if (c.HasEndPoint(endPointA) && c.HasEndPoint(endPointB))
				{
					hasEquivalentConnection = true;
					break;
				}
			}

			return hasEquivalentConnection;

		}

		public override void HandleRemovedFromGalaxyTemplate()
		{

			RemoveAllPlanetsAndConnections();

			base.HandleRemovedFromGalaxyTemplate();

		}

		#endregion Public Properties

		#region Public Methods

        [Browsable(false)]
        public override GalaxyStar Star
		{
			get { return this; }
		}

		/// <summary>
		/// Only type, position, radius, probability and names go into the star record; planets and
		/// connections are not part of it.
		/// </summary>
		public static GalaxyScenarioStar ToScenario(GalaxyStar star)
		{
			return new GalaxyScenarioStar()
			{
				Type = star.Type,
				Pos = star.Position,
				Radius = star.Radius,
				SpawnProbability = star.SpawnProbability,
				DesignName = star.DesignName,
				InGameName = star.InGameName,
			};
		}
		/// <summary>
		/// Position is set through the override while the planet list is still empty, so no planets
		/// are shifted.
		/// </summary>
		public static GalaxyStar FromScenario(GalaxyTemplate galaxyTemplate, GalaxyScenarioStar scenarioStar)
		{
			return new GalaxyStar(galaxyTemplate)
			{
				Type = scenarioStar.Type,
				Position = (Point)scenarioStar.Pos,
				Radius = scenarioStar.Radius,
				SpawnProbability = scenarioStar.SpawnProbability,
				DesignName = scenarioStar.DesignName,
				InGameName = scenarioStar.InGameName,
			};
		}

		#endregion Public Methods

		#region Private Methods

		private void RemoveAllPlanetsAndConnections()
		{

			// Both lists are copied and cleared before any RemoveEntity call, so the loops walk
			// snapshots that later changes to the lists cannot disturb.
			GalaxyPlanet[] planetArray = this.planets.ToArray();
			this.planets.Clear();

			foreach (GalaxyPlanet planet in planetArray)
			{
				this.GalaxyTemplate.RemoveEntity(planet);
			}

			GalaxyConnection[] connectionArray = this.connections.ToArray();
			this.connections.Clear();

			foreach (GalaxyConnection connection in connectionArray)
			{
				this.GalaxyTemplate.RemoveEntity(connection);
			}

			// What is left with the star as an end are its interstar lanes.
			GalaxyConnection interstarConnection = GetFirstConnectionWithEndPoint(this);
			// A fresh search after each removal avoids changing the lists while the Concat
			// enumeration over them is running.
			while (interstarConnection != null)
			{
				this.GalaxyTemplate.RemoveEntity(interstarConnection);
				interstarConnection = GetFirstConnectionWithEndPoint(this);
			}

		}

		/// <summary>
		/// Returns the first connection with that endpoint, checking this star's list before the
		/// interstar list, or null when none matches.
		/// </summary>
		private GalaxyConnection GetFirstConnectionWithEndPoint(GalaxyPosEntity endPoint)
		{
			GalaxyConnection connection = null;
			foreach (GalaxyConnection c in this.connections.Concat(this.GalaxyTemplate.InterstarConnections))
			{
				if (c.HasEndPoint(endPoint))
				{
					connection = c;
					break;
				}
			}
			return connection;
		}

		#endregion Private Methods

		#region Paint

		/// <summary>
		/// Empty override, so a star draws nothing in the area pass.
		/// </summary>
		public override void PaintAreas(PaintEventArgs pe, ConvertGalaxyEntityPosToPixelPoint convertToPixelPoint)
		{
		}

		public override void Paint(PaintEventArgs pe, ConvertGalaxyEntityPosToPixelPoint convertToPixelPoint, ConvertGalaxyEntityPosToPixelPointF convertToPixelPointF)
		{

			Rectangle pixelRectangle = GetSelectablePixelRectangle(convertToPixelPoint);

			string typeLocation = @".\icons\" + Type + ".gif";
			string defaultLocation = @".\icons\DefaultStar.gif";
			// Stars get no caption and fall back to DefaultStar.gif with the yellow brush.
			Render(pe, pixelRectangle, typeLocation, defaultLocation, "", Brushes.Yellow);

			Pen pen = new Pen(ColorTranslator.FromWin32(0x404040), 2.0f);
			// The system radius is scaled by PixelsPerGalaxyUnit only, so radius 200 at 0.5 gives
			// 100 pixels. The fixed 60000 and 50000 rings are first divided by
			// MetersPerGalaxyUnit.
			float pixelRadius = this.Radius * this.GalaxyTemplate.PixelsPerGalaxyUnit;
			float asteroidFieldPixelRadius = 60000.0f * this.GalaxyTemplate.PixelsPerGalaxyUnit / this.GalaxyTemplate.MetersPerGalaxyUnit;
			float asteroidFieldInnerPixelRadius = 50000.0f * this.GalaxyTemplate.PixelsPerGalaxyUnit / this.GalaxyTemplate.MetersPerGalaxyUnit;

			Point center = new Point(pixelRectangle.X + pixelRectangle.Width / 2, pixelRectangle.Y + pixelRectangle.Height / 2);
			pe.Graphics.DrawEllipse(pen, center.X - pixelRadius,              center.Y - pixelRadius,              pixelRadius * 2, pixelRadius * 2);
			pe.Graphics.DrawEllipse(pen, center.X - asteroidFieldPixelRadius, center.Y - asteroidFieldPixelRadius, asteroidFieldPixelRadius * 2, asteroidFieldPixelRadius * 2);
			pe.Graphics.DrawEllipse(pen, center.X - asteroidFieldInnerPixelRadius, center.Y - asteroidFieldInnerPixelRadius, asteroidFieldInnerPixelRadius * 2, asteroidFieldInnerPixelRadius * 2);
			pen.Dispose();
		}

		#endregion Paint

		#region Private Properties

		private List<GalaxyPlanet> planets;
		/// <summary>
		/// Connections held by this star. Interstar lanes are kept in the template instead and are
		/// searched alongside these.
		/// </summary>
		private List<GalaxyConnection> connections;

		private string type;
		private float radius;
		private float spawnProbability;

		#endregion Private Properties

	}
}
