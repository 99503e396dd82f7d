/*
 * Models an asteroid placed near a planet in the editor and converts it to and from the scenario
 * form GalaxyScenarioAsteroid. FromScenario builds an asteroid attached to a given planet, and
 * ToScenario copies the type, offset and refinery figures back out. Adding the asteroid to the
 * galaxy template registers it with its planet, and removing it unregisters it and clears the
 * link. Painting and hit testing place it at its offset from that planet's position.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Ironclad.Galaxy;


namespace GalaxyForge
{
    /// <summary>
    /// a player placed asteroid.
    /// </summary>
    public class GalaxyPlacedAsteroid : GalaxyPosEntity
    {

        #region Scenario conversions
        /// <summary>
        /// Copies the editable values one to one; the refinery figures and the type name are not
        /// checked.
        /// </summary>
        public static GalaxyScenarioAsteroid ToScenario(GalaxyPlacedAsteroid asteroid)
        {
            GalaxyScenarioAsteroid scAsteroid = new GalaxyScenarioAsteroid
            {
                Type = asteroid.Type,
                X = asteroid.X,
                Y = asteroid.Y,
                Z = asteroid.Z,
                MaxRefineryCount = asteroid.maxRefineryCount,
                RefineryRate = asteroid.refineryRate,
                ExtractionRate = asteroid.extractionRate
            };
            return scAsteroid;
        }

        public static GalaxyPlacedAsteroid FromScenario(GalaxyTemplate galaxyTemplate, GalaxyPlanet planet, GalaxyScenarioAsteroid scenarioAsteroid)
        {
            // The initializer runs after the constructor, so the Type setter raises
            // OnChanged(Type) while the object is being built.
            GalaxyPlacedAsteroid galaxyAsteroid = new GalaxyPlacedAsteroid(galaxyTemplate, planet)
            {
                Type = scenarioAsteroid.Type,
                X = scenarioAsteroid.X,
                Y = scenarioAsteroid.Y,
                Z = scenarioAsteroid.Z,
                maxRefineryCount = scenarioAsteroid.MaxRefineryCount,
                refineryRate = scenarioAsteroid.RefineryRate,
                extractionRate = scenarioAsteroid.ExtractionRate
            };
            return galaxyAsteroid;
        }
        #endregion


        // Members
        private int maxRefineryCount;
        /// <summary>
        /// The refinery values are only stored here and copied to and from the scenario; nothing in
        /// this class reads them otherwise.
        /// </summary>
        private float extractionRate;
        private float refineryRate;
        private string type;
        private float posX;					// Offset from the planet.
        private float posY;
        private float posZ;
        /// <summary>
        /// The add and remove handlers and the pixel rectangle all dereference this link, so it
        /// must be set before any of them run.
        /// </summary>
        public GalaxyPlanet planet;			// The planet the entity is attached to.


        // C'tors

        public GalaxyPlacedAsteroid(GalaxyTemplate _galaxyTemplate, GalaxyPlanet _planet)
            : base(_galaxyTemplate)
        {
            maxRefineryCount = 0;
            extractionRate = 0;
            refineryRate = 0;
            // The type defaults to the first asteroid name, so GalaxyScenarioDef.AsteroidNames
            // must hold at least one entry.
            type = GalaxyScenarioDef.AsteroidNames[0];
            posX = 0;
            posY = 0;
            posZ = 0;
            planet = _planet;
            checkFloats = true;
        }
        /// <summary>
        /// Sets the same defaults as the other constructor but with no planet. A planet must be
        /// assigned before the asteroid is added to the template or drawn.
        /// </summary>
        public GalaxyPlacedAsteroid(GalaxyTemplate _galaxyTemplate)
            : base(_galaxyTemplate)
        {
            maxRefineryCount = 0;
            extractionRate = 0;
            refineryRate = 0;
            type = GalaxyScenarioDef.AsteroidNames[0];
            posX = 0;
            posY = 0;
            posZ = 0;
            planet = null;
            checkFloats = true;
        }

        /// <summary>
        /// Leaves every field declared here at its default: numbers zero, type and planet null.
        /// </summary>
        public GalaxyPlacedAsteroid()
            : base(null)
        { }


        // Properties

        #region Editor Attributes
        [Category("3 - Position"), Description("OVERRIDES the X position of the entity (relitve to the planet)")]
        public float X
        {
            get
            {
                return posX;
            }
            set
            {
                posX = value;
            }
        }

        [Category("3 - Position"), Description("OVERRIDES the Y position of the entity (relitve to the planet)")]
        public float Y
        {
            get
            {
                return posY;
            }
            set
            {
                posY = value;
            }
        }

        [Category("3 - Position"), Description("OVERRIDES the Z position of the entity (relitve to the planet)")]
        public float Z
        {
            get
            {
                return posZ;
            }
            set
            {
                posZ = value;
            }
        }

        [Category("2 - Type"), DescriptionAttribute("This controls the type of asteroid that shows up in game"), Editor(typeof(AsteroidNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Type
        {
            get { return type; }
            // Only Type raises a change notification, and it does so even when the new value
            // equals the old one. The position and refinery setters just store the value.
            set
            {
                type = value;
                OnChanged(GalaxyEntityChangeType.Type);
            }
        }

        #region Refinery Copied
        [Category("4 - Properties"), Description("This controls the max number of refinerys can support.")]
        public int MaxRefineryCount
        {
            get { return maxRefineryCount; }
            set { maxRefineryCount = value; }
        }

        [Category("4 - Properties"), Description("This controls the rate at which the resource is gathered.")]
        public float ExtractionRate
        {
            get { return extractionRate; }
            set { extractionRate = value; }
        }

        [Category("4 - Properties"), Description("This controls the extraction rate added per refinery.")]
        public float RefineryRate
        {
            get { return refineryRate; }
            set { refineryRate = value; }
        }
        #endregion Refinery Copied
        #endregion Editor Attributes

        // Functions
        /// <summary>
        /// Called when this entity is added to the Galaxy template.
        /// </summary>
        /// 
        public override void HandleAddedToGalaxyTemplate()
        {
            // Hands the asteroid to its planet through AddAsteroid; a null planet here throws.
            planet.AddAsteroid(this);
        }

        /// <summary>
        /// Called when this entity is removed from the galaxy template.
        /// </summary>
        /// 
        public override void HandleRemovedFromGalaxyTemplate()
        {
            // The planet is told first because the call needs the reference that the next line
            // clears; base handling runs last.
            planet.RemoveAsteroid(this);
            planet = null;
            base.HandleRemovedFromGalaxyTemplate();
        }

        /// <summary>
        /// Renders the asteroid.
        /// </summary>
        /// <param name="pe">The paint event arguments.</param>
        public override void Paint(PaintEventArgs pe, ConvertGalaxyEntityPosToPixelPoint convertToPixelPoint, ConvertGalaxyEntityPosToPixelPointF convertToPixelPointF)
        {
            RectangleF rect = GetSelectablePixelRectangleF(convertToPixelPointF);
            // Draws at the same rectangle used for selection, passing two empty strings, the type
            // string and a green brush.
            RenderF(pe, rect, "", "", Type, Brushes.Green);
        }

        public override RectangleF GetSelectablePixelRectangleF(ConvertGalaxyEntityPosToPixelPointF convertToPixelPoint)
        {
            // The selection box is a square whose side is the base class's last known selection
            // size.
            SizeF size = new SizeF(lastKnownSelectionSize, lastKnownSelectionSize);
            // The centre is the planet position scaled by MetersPerGalaxyUnit plus this asteroid's
            // own offset, then converted to pixels; Z plays no part. With the planet at (2, 3), an
            // offset of (10, 0) and a scale k, the point converted is (10 + 2k, 3k).
            PointF center = convertToPixelPoint(
                // Insert the offset in pixels
                new PointF(
                    posX + planet.Position.X * GalaxyTemplate.MetersPerGalaxyUnit,
                    posY + planet.Position.Y * GalaxyTemplate.MetersPerGalaxyUnit));
            // Moves from the centre to the top-left corner by half the size: a side of 12 around
            // centre (100, 50) gives a rectangle from (94, 44) to (106, 56).
            RectangleF rect = new RectangleF(center - new SizeF(size.Width / 2, size.Height / 2), size);
            return rect;
        }

    }
}
