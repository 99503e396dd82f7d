/*
 * Represents a connection between two planet endpoints in the galaxy editor and converts it to and
 * from the scenario records used for saving and loading. Each endpoint belongs to a star. When
 * both stars are the same, the connection is registered with that star. Otherwise it is registered
 * in the template's interstar list. In scenario form each endpoint is stored as a planet index
 * within its star, and interstar records also carry the two star indices that the caller supplies.
 * The class also reports the connection's length and paints it as a line whose color depends on
 * selection and connection type.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;


using Ironclad;
using Ironclad.Galaxy;

namespace GalaxyForge
{
	/// <summary>
	/// Endpoints are expected to belong to starA and starB respectively, because every conversion
	/// resolves EndPointA through starA and EndPointB through starB.
	/// </summary>
	public class GalaxyConnection : GalaxyEntity
	{
        private GalaxyStar starA;
        private GalaxyStar starB;
        private GalaxyPosEntity endPointA;
        private GalaxyPosEntity endPointB;
        private PlanetConnectionType type;
        private float spawnProbability;

        /// <summary>
        /// Each endpoint is stored as an index that its own star returns for it. FromScenario
        /// reverses this with GetPosEntityFromIndex on the same star.
        /// </summary>
        public static GalaxyScenarioConnection ToScenario(GalaxyConnection connection)
        {
            GalaxyScenarioConnection sc = new GalaxyScenarioConnection();
            sc.PlanetIndexA = connection.starA.GetIndexFromPosEntity(connection.EndPointA);
            sc.PlanetIndexB = connection.starB.GetIndexFromPosEntity(connection.EndPointB);
            sc.ConnectionType = connection.type;
            sc.SpawnProbability = connection.SpawnProbability;

            return sc;
        }

        /// <summary>
        /// The connection is built with the constructor defaults first, and the stored type and
        /// probability are then applied over them. SpawnProbability goes through its setter, so the
        /// stored value is clamped and a change notification is sent if the template is set.
        /// </summary>
        public static GalaxyConnection FromScenario(GalaxyTemplate galaxyTemplate, GalaxyStar starA, GalaxyStar starB, GalaxyScenarioConnection scenarioConnection)
        {
            GalaxyPosEntity endPointA = starA.GetPosEntityFromIndex(scenarioConnection.PlanetIndexA);
            GalaxyPosEntity endPointB = starB.GetPosEntityFromIndex(scenarioConnection.PlanetIndexB);
            GalaxyConnection conn = new GalaxyConnection(galaxyTemplate, endPointA, endPointB, starA, starB);
            conn.type = scenarioConnection.ConnectionType;
            conn.SpawnProbability = scenarioConnection.SpawnProbability;

            return conn;
        }

        /// <summary>
        /// Same as ToScenario, plus the two star indices. The caller computes these, because this
        /// class does not know the stars' positions in the template's list.
        /// </summary>
        public static GalaxyScenarioInterStarConnection ToScenarioInterstar(GalaxyConnection connection, int starIndexA, int starIndexB)
        {
            GalaxyScenarioInterStarConnection sc = new GalaxyScenarioInterStarConnection();
            sc.StarIndexA = starIndexA;
            sc.StarIndexB = starIndexB;
            sc.PlanetIndexA = connection.starA.GetIndexFromPosEntity(connection.EndPointA);
            sc.PlanetIndexB = connection.starB.GetIndexFromPosEntity(connection.EndPointB);

            sc.ConnectionType = connection.type;
            sc.SpawnProbability = connection.SpawnProbability;
            return sc;
        }

        /// <summary>
        /// Reverses ToScenarioInterstar. The star indices in the record are not read here, because
        /// the caller has already turned them into starA and starB.
        /// </summary>
        public static GalaxyConnection FromScenarioInterstar(GalaxyTemplate galaxyTemplate, GalaxyStar starA, GalaxyStar starB, GalaxyScenarioInterStarConnection scenarioConnection)
        {
            GalaxyPosEntity endPointA = starA.GetPosEntityFromIndex(scenarioConnection.PlanetIndexA);
            GalaxyPosEntity endPointB = starB.GetPosEntityFromIndex(scenarioConnection.PlanetIndexB);
            GalaxyConnection conn = new GalaxyConnection(galaxyTemplate, endPointA, endPointB, starA, starB);
            conn.type = scenarioConnection.ConnectionType;
            conn.SpawnProbability = scenarioConnection.SpawnProbability;

            return conn;
        }

		/// <summary>
		/// A new connection is a Standard connection that always spawns (probability 1.0). The
		/// constructor does not register it anywhere, which is left to HandleAddedToGalaxyTemplate.
		/// </summary>
		public GalaxyConnection(GalaxyTemplate _galaxyTemplate, GalaxyPosEntity _endPointA, GalaxyPosEntity _endPointB, GalaxyStar _starA, GalaxyStar _starB) : 
			base(_galaxyTemplate)
		{
			endPointA = _endPointA;
			endPointB = _endPointB;
			starA = _starA;
			starB = _starB;
			type = PlanetConnectionType.Standard;
			spawnProbability = 1.0f;
		}

        [Category("Properties")]
        public GalaxyPosEntity EndPointA
        {
            get { return endPointA; }
        }

        [Category("Properties")]
        public GalaxyPosEntity EndPointB
        {
            get { return endPointB; }
        }

        [Category("Properties")]
        public GalaxyPosEntity StarA
        {
            get { return starA; }
        }

        [Category("Properties")]
        public GalaxyPosEntity StarB
        {
            get { return starB; }
        }

		/// <summary>
		/// The length is computed only while this connection is selected, and reads 0 otherwise. It
		/// is the straight-line distance between the endpoints, so endpoints at (0,0) and (3,4)
		/// give sqrt(9+16) = 5.
		/// </summary>
		[Category("Properties")]
		public float ConnectionLength
		{
			get 
			{
				float length = 0;

				if (IsSelected)
				{
					PointF pointA = endPointA.Position;
					PointF pointB = endPointB.Position;
					length = (float)Math.Sqrt(Math.Pow(pointB.X - pointA.X, 2) + Math.Pow(pointB.Y - pointA.Y, 2));
				}

				return length;
			}
		}
	
		[Category("Properties")]
        [Description("Controls whether the connection is a phase lane or wormhole type.  Wormhole connections will only have effect if both ends are wormholes.")]
		public PlanetConnectionType ConnectionType
		{
			get { return type; }
			set { type = value; }
		}

        [Category("Advanced")]
        [Description("Controls the chance that this connection will actually exist when the map is played.  This can be used to add some variation to the maps.  (A value of 0.0 is 'never' and 1.0 is 'always').")]
        public float SpawnProbability
        {
            get { return spawnProbability; }
            // The value is clamped into [0, 1] before the change event, so 1.5 becomes 1.0 and
            // -0.2 becomes 0.0.
            set
            {
                spawnProbability = value;
                spawnProbability = Math.Max(spawnProbability, 0.0f);
                spawnProbability = Math.Min(spawnProbability, 1.0f);
                OnChanged(GalaxyEntityChangeType.MinorProperty);
            }
        }

		public bool HasEndPoint(GalaxyPosEntity endPoint)
		{
			return (endPoint == endPointA) || (endPoint == endPointB);
		}

        public override string ToString()
        {
            return string.Format("Connection ({0} - {1})", endPointA.ToString(), endPointB.ToString());
        }

        /// <summary>
        /// A connection whose ends are both in one star is kept by that star. A connection that
        /// crosses stars is kept in the template's InterstarConnections list.
        /// </summary>
        public override void HandleAddedToGalaxyTemplate()
        {
            if (starA == starB)
            {
                starA.AddConnection(this);
            }
            else
            {
                GalaxyTemplate.InterstarConnections.Add(this);
            }
        }

        /// <summary>
        /// The base call comes last because it clears the template reference, and the interstar
        /// branch still needs GalaxyTemplate to find the list.
        /// </summary>
        public override void HandleRemovedFromGalaxyTemplate()
        {
            if (starA == starB)
            {
                starA.RemoveConnection(this);
                starA = null;
            }
            else
            {
                GalaxyTemplate.InterstarConnections.Remove(this);
            }
            
            base.HandleRemovedFromGalaxyTemplate();
        }

        public override void Paint(PaintEventArgs pe, ConvertGalaxyEntityPosToPixelPoint convertToPixelPoint, ConvertGalaxyEntityPosToPixelPointF convertToPixelPointF)
        {
            pe.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            Point p1 = convertToPixelPoint(endPointA.Position);
            Point p2 = convertToPixelPoint(endPointB.Position);

            if (IsSelected)
            {
                Pen penWhite = new Pen(Color.White, 3);
                pe.Graphics.DrawLine(penWhite, p1, p2);
                penWhite.Dispose();
            }
            else
            {
                if (type == PlanetConnectionType.Standard)
                {
                    Pen penGray = new Pen(ColorTranslator.FromWin32(0x404040), 2);
                    pe.Graphics.DrawLine(penGray, p1, p2);
                    penGray.Dispose();
                }
                else
                {
                    Pen penBlue = new Pen(Color.Blue, 2);
                    pe.Graphics.DrawLine(penBlue, p1, p2);
                    penBlue.Dispose();
                }
            }
        }
	}
}
