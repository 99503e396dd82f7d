/*
 * Holds the editor-side state of one planet on the galaxy map and converts it to and from the
 * saved scenario record. A planet is built with its template and owning star. Adding it to the
 * template registers it in that star's planet list. Removing it takes it back out, drops its
 * connections and clears the star link. Type, Owner, IsHomePlanet and SpawnProbability raise
 * OnChanged, while the ten upgrade levels are stored silently. Paint draws the type icon, an owner
 * caption and two fixed-distance rings around the planet.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using Ironclad.Galaxy;
using System.Windows.Forms;
using System.Drawing.Design;

namespace GalaxyForge
{
	public class GalaxyPlanet : GalaxyPosEntity
	{

		#region Constructor

		/// <summary>
		/// Starts the planet with the first listed planet type, no owner, full spawn chance and a
		/// fresh items template. Normal and quick start differ only in population level, 3 against
		/// 4.
		/// </summary>
		public GalaxyPlanet(GalaxyTemplate _galaxyTemplate, GalaxyStar _star)
            : base(_galaxyTemplate)
		{

			this.star = _star;

			this.type = GalaxyScenarioDef.PlanetNames[0];
			this.owner = "";
			this.isHomePlanet = false;
			this.normalStartUpgradeLevelForPopulation = 3;
			this.normalStartUpgradeLevelForCivilianModules = 1;
			this.normalStartUpgradeLevelForTacticalModules = 0;
			this.normalStartUpgradeLevelForArtifacts = 10;
			this.normalStartUpgradeLevelForInfrastructure = 2;
			this.quickStartUpgradeLevelForPopulation = 4;
			this.quickStartUpgradeLevelForCivilianModules = 1;
			this.quickStartUpgradeLevelForTacticalModules = 0;
			this.quickStartUpgradeLevelForArtifacts = 10;
			this.quickStartUpgradeLevelForInfrastructure = 2;
			this.spawnProbability = 1.0f;
			this.useDefaultTemplate = true;
            this.itemsTemplate = new GalaxyScenarioPlanetItemsTemplate();
			this.placedAsteroids = new List<GalaxyPlacedAsteroid>();

		}

        /// <summary>
        /// Passes a null template to the base and leaves the star link, list, strings and levels at
        /// their defaults. Only the two-argument constructor creates the asteroid list and the
        /// items template.
        /// </summary>
        public GalaxyPlanet() : base(null) { }

		#endregion Constructor

		#region Public Properites

		[Category("2 - Type"),
		Description("This controls the type of planet that shows up in game.  Note that many of the types are just groups - the game will choose when starting the map"),
		Editor(typeof(PlanetTypeEditor), typeof(UITypeEditor))]
		public string Type
		{
			get { return this.type; }
			set
			{
				this.type = value;
				// The Type event is raised even when the same value is set again, unlike Owner.
				OnChanged(GalaxyEntityChangeType.Type);
			}
		}

		[Category("5 - Ownership"),
		Description("Controls which player owns this at the start.  If you want it to be a home planet don't forget to set the home planet to true."),
		Editor(typeof(PlayerNameEditor), typeof(UITypeEditor))]
		public string Owner
		{
			get { return this.owner; }
			set
			{
				// Setting the current owner again raises no event.
				if (this.owner != value)
				{
					this.owner = value;
					OnChanged(GalaxyEntityChangeType.Owner);
				}
			}
		}

		[Category("5 - Ownership"),
		Description("Controls whether or not this is a home planet.  Home planets have their upgrade levels all set to the defaults for the galaxy.")]
		public bool IsHomePlanet
		{
			get { return this.isHomePlanet; }
			set
			{
				if (this.isHomePlanet != value)
				{
					// RemovePlayerHomePlanet is called with the current owner before this flag
					// turns true, so this planet still reads as not home during that call. Owner
					// should therefore be set first, as FromScenario does, for the call to see the
					// right player.
					if (value == true)
					{
						this.GalaxyTemplate.RemovePlayerHomePlanet(this.owner);
					}
					this.isHomePlanet = value;
					OnChanged(GalaxyEntityChangeType.MinorProperty);
				}
			}
		}

		[Category("6 - Advanced"),
		Description("Controls the chance that this planet will actually exist when the map is played.  This can be used to add some variation to the maps.  (A value of 0.0 is 'never' and 1.0 is 'always').")]
		public float SpawnProbability
		{
			get { return this.spawnProbability; }
			set
			{
				// The change test uses the raw value, while the stored value is clamped to 0..1.
				// With 1.0 stored, setting 1.5 still raises the event and leaves 1.0. Setting -0.2
				// stores 0.0.
				if (this.spawnProbability != value)
				{
					this.spawnProbability = value;

					this.spawnProbability = Math.Max(this.spawnProbability, 0.0f);
					this.spawnProbability = Math.Min(this.spawnProbability, 1.0f);

					OnChanged(GalaxyEntityChangeType.MinorProperty);
				}
			}
		}

		/// <summary>
		/// This and the nine level properties below are plain stores with no change event and no
		/// range check.
		/// </summary>
		[Category("6 - Advanced"),
		Description("Controls what level of population upgrade the planet starts with")]
		public int NormalStartingUpgradeLevelForPopulation
		{
			get { return this.normalStartUpgradeLevelForPopulation; }
			set { this.normalStartUpgradeLevelForPopulation = value; }
		}

		[Category("6 - Advanced"),
		Description("Controls what level of civilian module upgrade the planet starts with")]
		public int NormalStartingUpgradeLevelForCivilianModules
		{
			get { return this.normalStartUpgradeLevelForCivilianModules; }
			set { this.normalStartUpgradeLevelForCivilianModules = value; }
		}

		[Category("6 - Advanced"),
		Description("Controls what level of tactical module upgrade the planet starts with")]
		public int NormalStartingUpgradeLevelForTacticalModules
		{
			get { return this.normalStartUpgradeLevelForTacticalModules; }
			set { this.normalStartUpgradeLevelForTacticalModules = value; }
		}

		[Category("6 - Advanced"),
		Description("Controls what level of artifacts upgrade the planet starts with")]
		public int NormalStartingUpgradeLevelForArtifacts
		{
			get { return this.normalStartUpgradeLevelForArtifacts; }
			set { this.normalStartUpgradeLevelForArtifacts = value; }
		}

		[Category("6 - Advanced"),
		Description("Controls what level of infrastructure upgrade the planet starts with")]
		public int NormalStartingUpgradeLevelForInfrastructure
		{
			get { return this.normalStartUpgradeLevelForInfrastructure; }
			set { this.normalStartUpgradeLevelForInfrastructure = value; }
		}

		[Category("6 - Advanced"),
		Description("Controls what level of population upgrade the planet starts with")]
		public int QuickStartingUpgradeLevelForPopulation
		{
			get { return this.quickStartUpgradeLevelForPopulation; }
			set { this.quickStartUpgradeLevelForPopulation = value; }
		}

		[Category("6 - Advanced"),
		Description("Controls what level of civilian module upgrade the planet starts with")]
		public int QuickStartingUpgradeLevelForCivilianModules
		{
			get { return this.quickStartUpgradeLevelForCivilianModules; }
			set { this.quickStartUpgradeLevelForCivilianModules = value; }
		}

		[Category("6 - Advanced"),
		Description("Controls what level of tactical module upgrade the planet starts with")]
		public int QuickStartingUpgradeLevelForTacticalModules
		{
			get { return this.quickStartUpgradeLevelForTacticalModules; }
			set { this.quickStartUpgradeLevelForTacticalModules = value; }
		}

		[Category("6 - Advanced"),
		Description("Controls what level of artifacts upgrade the planet starts with")]
		public int QuickStartingUpgradeLevelForArtifacts
		{
			get { return this.quickStartUpgradeLevelForArtifacts; }
			set { this.quickStartUpgradeLevelForArtifacts = value; }
		}

		[Category("6 - Advanced"),
		Description("Controls what level of infrastructure upgrade the planet starts with")]
		public int QuickStartingUpgradeLevelForInfrastructure
		{
			get { return this.quickStartUpgradeLevelForInfrastructure; }
			set { this.quickStartUpgradeLevelForInfrastructure = value; }
		}

        /// <summary>
        /// Hidden from the property grid. FromScenario fills it from the loaded record and
        /// ToScenario writes it back.
        /// </summary>
        [Browsable(false),
        Category("7 - Items"),
        Description("Using the default template will give the player the usual starting items if owned, or local militia will be around the planet if not")]
        public bool UseDefaultTemplate
        {
            get { return this.useDefaultTemplate; }
            set { this.useDefaultTemplate = value; }
        }

        /// <summary>
        /// Read-only here. FromScenario replaces the whole template through the field instead.
        /// </summary>
        [Browsable(false)]
		public GalaxyScenarioPlanetItemsTemplate ItemsTemplate
		{
			get { return this.itemsTemplate; }
		}

		#endregion Public Properites

		#region Public Methods

		/// <summary>
		/// Appends with no duplicate check. ToScenario writes one scenario asteroid per entry, so
		/// an asteroid added twice is saved twice.
		/// </summary>
		public void AddAsteroid(GalaxyPlacedAsteroid newAsteroid)
		{
			this.placedAsteroids.Add(newAsteroid);
		}
		/// <summary>
		/// List.Remove drops only the first matching entry and does nothing if the asteroid is
		/// absent.
		/// </summary>
		public void RemoveAsteroid(GalaxyPlacedAsteroid asteroid)
		{
			this.placedAsteroids.Remove(asteroid);
		}
		public void RemoveAllItems()
		{
			OnChanged(GalaxyEntityChangeType.Items);
		}

		/// <summary>
		/// Follows a player rename without raising OnChanged. Planets owned by other players are
		/// untouched.
		/// </summary>
		public override void HandlePlayerNameChanged(string oldName, string newName)
		{
			if (this.owner == oldName)
			{
				this.owner = newName;
			}
		}
		/// <summary>
		/// Clears the owner when that player is deleted, which also blanks PaintCaption. The
		/// home-planet flag is left as it is.
		/// </summary>
		public override void HandlePlayerRemoved(string name)
		{
			if (this.owner == name)
			{
				this.owner = "";
			}
		}

		/// <summary>
		/// Registers this planet in the owning star's list, which is what lets the star shift it on
		/// a move and remove it along with itself.
		/// </summary>
		public override void HandleAddedToGalaxyTemplate()
		{
			this.star.AddPlanet(this);
		}
		/// <summary>
		/// RemovePlanet needs the star link to take the planet off the list and delete every
		/// connection ending at it. The link is cleared only after that, and from then on Star
		/// returns null.
		/// </summary>
		public override void HandleRemovedFromGalaxyTemplate()
		{
			this.star.RemovePlanet(this);
			this.star = null;

			base.HandleRemovedFromGalaxyTemplate();
		}

		public override void HandleTemplateNameChanged(string oldName, string newName)
		{
			// A match is only recorded inside the loop, and the rename is applied once afterward,
			// so SubTemplates is not changed while it is being indexed. With sub-templates A and
			// B, renaming A to C removes A and adds C, while renaming X changes nothing.
			bool didChange = false;
			for (int i = 0; i < this.ItemsTemplate.SubTemplates.Length; ++i)
			{
				if (this.ItemsTemplate.SubTemplates[i] == oldName)
				{
					didChange = true;
				}
			}
			if (didChange)
			{
				this.ItemsTemplate.RemoveSubTemplate(oldName);
				this.ItemsTemplate.AddSubTemplate(newName);
			}
		}
		public override void HandleTemplateRemoved(string name)
		{
			this.ItemsTemplate.RemoveSubTemplate(name);
		}

        /// <summary>
        /// Returns the owning star, or null once the planet has been removed from the template.
        /// </summary>
        [Browsable(false)]
        public override GalaxyStar Star
        {
            get { return this.star; }
        }

		/// <summary>
		/// Copies the planet's fields into a new scenario record, reading the upgrade levels
		/// straight from the fields. Each placed asteroid becomes a GalaxyScenarioAsteroid with its
		/// rates, refinery count, coordinates and type, in list order.
		/// </summary>
		public static GalaxyScenarioPlanet ToScenario(GalaxyPlanet planet)
		{

			GalaxyScenarioPlanet scenarioPlanet = new GalaxyScenarioPlanet();
			scenarioPlanet.Pos = planet.Position;
			scenarioPlanet.Type = planet.Type;
			scenarioPlanet.Owner = planet.Owner;
			scenarioPlanet.IsHomePlanet = planet.IsHomePlanet;
			scenarioPlanet.NormalStartUpgradeLevelForPopulation = planet.normalStartUpgradeLevelForPopulation;
			scenarioPlanet.NormalStartUpgradeLevelForCivilianModules = planet.normalStartUpgradeLevelForCivilianModules;
			scenarioPlanet.NormalStartUpgradeLevelForTacticalModules = planet.normalStartUpgradeLevelForTacticalModules;
			scenarioPlanet.NormalStartUpgradeLevelForArtifacts = planet.normalStartUpgradeLevelForArtifacts;
			scenarioPlanet.NormalStartUpgradeLevelForInfrastructure = planet.normalStartUpgradeLevelForInfrastructure;
			scenarioPlanet.QuickStartUpgradeLevelForPopulation = planet.quickStartUpgradeLevelForPopulation;
			scenarioPlanet.QuickStartUpgradeLevelForCivilianModules = planet.quickStartUpgradeLevelForCivilianModules;
			scenarioPlanet.QuickStartUpgradeLevelForTacticalModules = planet.quickStartUpgradeLevelForTacticalModules;
			scenarioPlanet.QuickStartUpgradeLevelForArtifacts = planet.quickStartUpgradeLevelForArtifacts;
			scenarioPlanet.QuickStartUpgradeLevelForInfrastructure = planet.quickStartUpgradeLevelForInfrastructure;
			scenarioPlanet.DesignName = planet.DesignName;
			scenarioPlanet.InGameName = planet.InGameName;
			scenarioPlanet.SpawnProbability = planet.SpawnProbability;
			scenarioPlanet.UseDefaultTemplate = planet.UseDefaultTemplate;
			scenarioPlanet.ItemsTemplate = planet.itemsTemplate;

			for (int i = 0; i < planet.placedAsteroids.Count; ++i)
			{
				GalaxyScenarioAsteroid scenarioAsteroid = new GalaxyScenarioAsteroid();
				scenarioAsteroid.ExtractionRate = planet.placedAsteroids[i].ExtractionRate;
				scenarioAsteroid.MaxRefineryCount = planet.placedAsteroids[i].MaxRefineryCount;
				scenarioAsteroid.RefineryRate = planet.placedAsteroids[i].RefineryRate;
				scenarioAsteroid.X = planet.placedAsteroids[i].X;
				scenarioAsteroid.Y = planet.placedAsteroids[i].Y;
				scenarioAsteroid.Z = planet.placedAsteroids[i].Z;
				scenarioAsteroid.Type = planet.placedAsteroids[i].Type;
				scenarioPlanet.AddAsteroid(scenarioAsteroid);
			}

			return scenarioPlanet;

		}
		/// <summary>
		/// Builds a planet under the given star and fills it from the record. The constructor does
		/// not add it to the star's list; HandleAddedToGalaxyTemplate is what registers it.
		/// </summary>
		public static GalaxyPlanet FromScenario(GalaxyTemplate galaxyTemplate, GalaxyStar star, GalaxyScenarioPlanet scenarioPlanet)
		{

			GalaxyPlanet planet = new GalaxyPlanet(galaxyTemplate, star);
			planet.DesignName = scenarioPlanet.DesignName;
			planet.InGameName = scenarioPlanet.InGameName;
			planet.Position = (Point)scenarioPlanet.Pos;
			planet.Type = scenarioPlanet.Type;

			// A type with no exact, case-sensitive match in GalaxyScenarioDef.PlanetNames stops
			// loading with a modal Yes/No box. Yes replaces the type with Random, and No keeps the
			// unknown type.
			bool found = false;
			foreach (string n in GalaxyScenarioDef.PlanetNames)
			{
				if (planet.Type == n)
				{
					found = true;
					break;
				}
			}
			if (!found)
			{	
				if (MessageBox.Show("The planet " + planet.DesignName + " has an invalid type ('" + planet.Type + "').  This map may not load properly in the game.  Set this planet type to 'Random'?", "Invalid type", MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					planet.Type = "Random";
				}
			}

			planet.Owner = scenarioPlanet.Owner;
			planet.IsHomePlanet = scenarioPlanet.IsHomePlanet;
			planet.NormalStartingUpgradeLevelForPopulation = scenarioPlanet.NormalStartUpgradeLevelForPopulation;
			planet.NormalStartingUpgradeLevelForCivilianModules = scenarioPlanet.NormalStartUpgradeLevelForCivilianModules;
			planet.NormalStartingUpgradeLevelForTacticalModules = scenarioPlanet.NormalStartUpgradeLevelForTacticalModules;
			planet.NormalStartingUpgradeLevelForArtifacts = scenarioPlanet.NormalStartUpgradeLevelForArtifacts;
			planet.NormalStartingUpgradeLevelForInfrastructure = scenarioPlanet.NormalStartUpgradeLevelForInfrastructure;
			planet.QuickStartingUpgradeLevelForArtifacts = scenarioPlanet.QuickStartUpgradeLevelForArtifacts;
			planet.QuickStartingUpgradeLevelForCivilianModules = scenarioPlanet.QuickStartUpgradeLevelForCivilianModules;
			planet.QuickStartingUpgradeLevelForInfrastructure = scenarioPlanet.QuickStartUpgradeLevelForInfrastructure;
			planet.QuickStartingUpgradeLevelForPopulation = scenarioPlanet.QuickStartUpgradeLevelForPopulation;
			planet.QuickStartingUpgradeLevelForTacticalModules = scenarioPlanet.QuickStartUpgradeLevelForTacticalModules;
			// Going through the setter clamps a stored probability that lies outside 0..1.
			planet.SpawnProbability = scenarioPlanet.SpawnProbability;
			planet.UseDefaultTemplate = scenarioPlanet.UseDefaultTemplate;
			// Replaces the template created in the constructor with the loaded one.
			planet.itemsTemplate = scenarioPlanet.ItemsTemplate;

			// Each asteroid is built with this planet as its parent and registered through the
			// template's AddPlacedAsteroid rather than added to placedAsteroids here.
			for (int i = 0; i < scenarioPlanet.Asteroids.Length; ++i)
			{

				GalaxyPlacedAsteroid placedAsteroid = new GalaxyPlacedAsteroid(galaxyTemplate, planet);
				placedAsteroid.ExtractionRate = scenarioPlanet.Asteroids[i].ExtractionRate;
				placedAsteroid.MaxRefineryCount = scenarioPlanet.Asteroids[i].MaxRefineryCount;
				placedAsteroid.RefineryRate = scenarioPlanet.Asteroids[i].RefineryRate;
				placedAsteroid.X = scenarioPlanet.Asteroids[i].X;
				placedAsteroid.Y = scenarioPlanet.Asteroids[i].Y;
				placedAsteroid.Z = scenarioPlanet.Asteroids[i].Z;
				placedAsteroid.Type = scenarioPlanet.Asteroids[i].Type;
				galaxyTemplate.AddPlacedAsteroid(placedAsteroid);

			}

			return planet;

		}

		#endregion Public Methods

		#region Paint

		public override void Paint(PaintEventArgs pe, ConvertGalaxyEntityPosToPixelPoint convertToPixelPoint, ConvertGalaxyEntityPosToPixelPointF convertToPixelPointF)
		{

			Rectangle pixelRectangle = GetSelectablePixelRectangle(convertToPixelPoint);

			// The icon path is the type name under the icons folder of the working directory.
			// Render is given DefaultPlanet.gif as the fallback, the owner caption and the gray
			// brush.
			string typeLocation = @".\icons\" + Type + ".gif";
			string defaultLocation = @".\icons\DefaultPlanet.gif";
			Render(pe, pixelRectangle, typeLocation, defaultLocation, this.PaintCaption, Brushes.Gray);

			Pen pen = new Pen(ColorTranslator.FromWin32(0x404040), 2.0f);
			// Both ring radii are fixed distances in meters turned into pixels as meters /
			// MetersPerGalaxyUnit * PixelsPerGalaxyUnit. With 1000 meters per unit and 0.5 pixels
			// per unit, the rings are 20 and 15 pixels, independent of the planet itself.
			float outerRingPixelRadius = 40000.0f * this.GalaxyTemplate.PixelsPerGalaxyUnit / this.GalaxyTemplate.MetersPerGalaxyUnit;
			float innerRingPixelRadius = 30000.0f * this.GalaxyTemplate.PixelsPerGalaxyUnit / this.GalaxyTemplate.MetersPerGalaxyUnit;

			// The centre uses integer halves, so a 21-pixel-wide rectangle at X 100 centres on
			// 110.
			Point center = new Point(pixelRectangle.X + pixelRectangle.Width / 2, pixelRectangle.Y + pixelRectangle.Height / 2);

			pe.Graphics.DrawEllipse(pen,
				center.X - outerRingPixelRadius, center.Y - outerRingPixelRadius,
				outerRingPixelRadius * 2.0f, outerRingPixelRadius * 2.0f);

			pe.Graphics.DrawEllipse(pen,
				center.X - innerRingPixelRadius, center.Y - innerRingPixelRadius,
				innerRingPixelRadius * 2.0f, innerRingPixelRadius * 2.0f);
			pen.Dispose();

		}

		#endregion Paint

		#region Private Properties

		/// <summary>
		/// Owning star, set by the constructor and cleared in HandleRemovedFromGalaxyTemplate.
		/// </summary>
		private GalaxyStar star;

		private string type;
		private string owner;
		private bool isHomePlanet;

		private int normalStartUpgradeLevelForPopulation;
		private int normalStartUpgradeLevelForCivilianModules;
		private int normalStartUpgradeLevelForTacticalModules;
		private int normalStartUpgradeLevelForArtifacts;
		private int normalStartUpgradeLevelForInfrastructure;

		private int quickStartUpgradeLevelForPopulation;
		private int quickStartUpgradeLevelForCivilianModules;
		private int quickStartUpgradeLevelForTacticalModules;
		private int quickStartUpgradeLevelForArtifacts;
		private int quickStartUpgradeLevelForInfrastructure;

		private float spawnProbability;
		private bool useDefaultTemplate;
		private GalaxyScenarioPlanetItemsTemplate itemsTemplate;

		/// <summary>
		/// Asteroids belonging to this planet, written out by ToScenario.
		/// </summary>
		private List<GalaxyPlacedAsteroid> placedAsteroids;

		#endregion Private Properties

		#region Paint Caption

		/// <summary>
		/// Empty when there is no owner, otherwise the owner name with -Home added for a home
		/// planet. Owner P1 gives P1 or P1-Home, and a home flag with no owner still gives an empty
		/// caption.
		/// </summary>
		[Browsable(false)]
		public string PaintCaption
		{
			get
			{
				string caption = "";
				if (this.owner != "")
				{
					caption = this.owner;
					if (this.isHomePlanet)
					{
						caption += "-Home";
					}
				}
				return caption;
			}
		}

		#endregion Paint Caption

	}
}
