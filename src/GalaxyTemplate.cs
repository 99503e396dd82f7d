/*
 * Holds the editable state of one galaxy map for an editor: map-wide settings shown in a property
 * grid through the DisplayName, Description and Category attributes, plus the players, stars,
 * planets, placed entities, connections, triggers and planet item templates. Entities are created
 * and removed through paired Add and Remove methods. These keep the shared entities, posEntities
 * and stars lists in step, call FixupGalaxy to push stars inside the map and grow its size, and
 * raise onTemplateChanged. Entities report back through HandleEntityChanged,
 * HandlePlayerNameChanged and the template handlers, which pass each change on to every entity.
 * Save and the quick and auto saves copy everything into a GalaxyScenario written to a
 * FileArchive. Load and QuickLoad read one, clear the map with Reset, and copy it back with change
 * events and FixupGalaxy switched off by the two ignore flags, then raise every change type once.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;
using System.Drawing;
using Ironclad.Galaxy;
using Ironclad.Archive;

namespace GalaxyForge
{
    /// <summary>
    /// Every list is handed out live through its property, so callers that add to Stars or Entities
    /// directly skip the list bookkeeping, FixupGalaxy and the change events that the Add methods
    /// perform.
    /// </summary>
    public class GalaxyTemplate
    {
        /// <summary>
        /// Outcome of GetCanAddConnection. The public AddConnection builds a connection only on Yes
        /// and otherwise does nothing, so callers must check the other values themselves to report
        /// why nothing was added.
        /// </summary>
        public enum CanAddConnection
	    {
            Yes,
            NoAsDuplicateEndPoints,
            NoAsAlreadyExists,
            NotValidEntity
        };

        //System Variables
        bool ignoreGalaxyChanges;
        /// <summary>
        /// Both flags are off except while Load and QuickLoad rebuild the map. ignoreGalaxyChanges
        /// silences OnChanged and turns FixupGalaxy into a no-op. ignoreEntityChanges silences
        /// HandleEntityChanged, and FixupGalaxy also sets it while moving stars so those moves do
        /// not re-enter FixupGalaxy.
        /// </summary>
        bool ignoreEntityChanges;
        
        /// <summary>
        /// Seed handed to GalaxyScenario.Randomize when Load opens a random scenario; Load then
        /// increments it, so the next random load passes a different seed. Reset leaves it alone,
        /// so only the constructor sets it to 1.
        /// </summary>
        int randomSeed;
        /// <summary>
        /// Empty until Save or Load finishes. QuickSave, AutoSave and QuickLoad build their file
        /// names from it by inserting a suffix before its last seven characters, which is the
        /// length of ".galaxy".
        /// </summary>
        string lastUsedFileName;
        /// <summary>
        /// Sequence numbers for quick and auto saves. They start at the default 0 and rise after
        /// each save, and Reset does not clear them, so numbering continues across loads. QuickLoad
        /// reads number lastQuickSaveNum - 1, the most recent quick save.
        /// </summary>
        int lastQuickSaveNum;
        int lastAutoSaveNum;

        //Editable Properties
        bool isBrowsable;
        bool randomizeStartingSpots;
        string browseName;
        string browsePictureName;
        string browseDescription;
        /// <summary>
        /// Map size in galaxy units. FixupGalaxy only ever grows these to cover every star and
        /// never shrinks them. The setters store any value, and a smaller size stays until
        /// FixupGalaxy next runs.
        /// </summary>
        float galaxyWidth;
        float galaxyHeight;
        /// <summary>
        /// Copied unchanged to and from the scenario; no arithmetic here uses it.
        /// </summary>
        float metersPerGalaxyUnit;
        /// <summary>
        /// Editor zoom. The property setter keeps it at 0.2 or more, but Reset assigns the field
        /// directly.
        /// </summary>
        float pixelsPerGalaxyUnit;
        /// <summary>
        /// Radius given to stars created through AddStar(string, Point); changing it leaves
        /// existing stars as they are.
        /// </summary>
        float defaultStarRadius;
        int defaultPlayerStartingCredits;
        int defaultPlayerStartingMetal;
        int defaultPlayerStartingCrystal;
        
        /// <summary>
        /// Normal-start home planet levels. The scenario copy methods map them to fixed slots of
        /// the scenario's level arrays: population 0, civilian modules 1, tactical modules 2, home
        /// 3, artifact 4, infrastructure 5.
        /// </summary>
        int homePlanetPopulation;
        int homePlanetCivilianModules;
        int homePlanetTacticalModules;
        int homePlanetHome;
        int homePlanetArtifact;
        int homePlanetInfrastructure;

        /// <summary>
        /// QuickStart counterparts of the normal levels, stored in the scenario's quick-start array
        /// under the same slot numbers.
        /// </summary>
        int homePlanetQuickStartPopulation;
        int homePlanetQuickStartCivilianModules;
        int homePlanetQuickStartTacticalModules;
        int homePlanetQuickStartHome;
        int homePlanetQuickStartArtifact;
        int homePlanetQuickStartInfrastructure;

        /// <summary>
        /// Counters behind the generated names Star{n} and Planet{n}. Each creation takes the
        /// current value and increments it, and removals never give a number back. The values
        /// travel with the saved scenario, so names stay unique after reloading.
        /// </summary>
        int nextStarNameUniqueId;
        int nextPlanetNameUniqueId;
        /// <summary>
        /// Players in the order they were added; CopyPlayersToScenario writes them in this order.
        /// </summary>
        List<GalaxyPlayer> players;
        List<GalaxyStar> stars;
        List<GalaxyPosEntity> posEntities;
        /// <summary>
        /// Every entity added through this class, connections included; rename, template and
        /// player-removal notifications walk this list. posEntities holds the positioned subset
        /// (stars, planets, placed entities and asteroids), and stars holds only the stars. Planets
        /// are reached through each star's Planets. Connections go to the front of entities and
        /// everything else to the end.
        /// </summary>
        List<GalaxyEntity> entities;
        List<GalaxyPlacedEntity> placedEntities;
        List<GalaxyScenarioPlanetItemsTemplate> templates;
        /// <summary>
        /// Written by CopyStarsToScenario as pairs of indices into stars, so each connection's
        /// StarA and StarB must be stars held in that list.
        /// </summary>
        List<GalaxyConnection> interstarConnections;
        List<GalaxyTrigger> triggers;

        /// <summary>
        /// Besides marking the editor's selection, this decides which entity a new planet from
        /// AddPlanet is linked to.
        /// </summary>
        GalaxyEntity selectedEntity;
        bool isFirstCapitalShipIsFlagship;

        /// <summary>
        /// Whole percentages, 0 to 100 by their descriptions but not clamped; the scenario stores
        /// them as fractions.
        /// </summary>
        int artifactDensity;
        
        int planetBonusDensity;
        /// <summary>
        /// Reset sets an empty array rather than null.
        /// </summary>
        GalaxyScenarioGameType[] recommendedGameTypes;

        //Used for Adding new entities
        string nextEntityTypeToAdd;
        string nextPlacedOwner;

        /// <summary>
        /// Lower bounds that FixupGalaxy applies to the map size. As plain fields they start at 0,
        /// and setting them has no effect until FixupGalaxy next runs.
        /// </summary>
        public int MinGalaxyWidth;
        public int MinGalaxyHeight;

        public CreationType createType;
        /// <summary>
        /// onTemplateChanged is raised through OnChanged and muted by ignoreGalaxyChanges.
        /// onEntityChanged is raised through HandleEntityChanged and muted by ignoreEntityChanges.
        /// onPlayerChanged is raised through HandlePlayerChanged and never muted.
        /// </summary>
        public event GalaxyTemplateChangedEventHandler onTemplateChanged;
        public event GalaxyEntityChangedEventHandler onEntityChanged;
        public event GalaxyPlayerChangedEventHandler onPlayerChanged;
        

        /// <summary>
        /// The flags are cleared before Reset because Reset raises change events and adds the
        /// starter star through AddStar, and both of those check them.
        /// </summary>
        public GalaxyTemplate()
        {
            randomSeed = 1;
            ignoreGalaxyChanges = false;
            ignoreEntityChanges = false;
            Reset(true);
        }

        /// <summary>
        /// Returns every editable setting to its default and replaces each entity list with a new
        /// empty one, so references taken earlier from Stars, Entities or Players keep pointing at
        /// the old contents. The random seed, the quick and auto save counters, the ignore flags,
        /// the minimum sizes and the event subscribers are kept. With addStartingStar it builds a
        /// starter map of one star and two players, each owning a home planet.
        /// </summary>
        public void Reset(bool addStartingStar)
        {
            lastUsedFileName = "";
            isBrowsable = true;
            randomizeStartingSpots = true;
            browsePictureName = "";
            browseDescription = "TODO - Add Description Here.";
            galaxyWidth = 300;
            galaxyHeight = 300;
            metersPerGalaxyUnit = 25000;
            pixelsPerGalaxyUnit = 2;

            defaultStarRadius = 100;
            defaultPlayerStartingCredits = 3000;
            defaultPlayerStartingMetal = 800;
            defaultPlayerStartingCrystal = 250;

            nextStarNameUniqueId = 0;
            nextPlanetNameUniqueId = 0;
            players = new List<GalaxyPlayer>();
            stars = new List<GalaxyStar>();
            posEntities = new List<GalaxyPosEntity>();
            entities = new List<GalaxyEntity>();
            placedEntities = new List<GalaxyPlacedEntity>();
            templates = new List<GalaxyScenarioPlanetItemsTemplate>();
            interstarConnections = new List<GalaxyConnection>();
            triggers = new List<GalaxyTrigger>();

            selectedEntity = null;
            isFirstCapitalShipIsFlagship = true;

            artifactDensity = 15;
            
            planetBonusDensity = 40;
            recommendedGameTypes = new GalaxyScenarioGameType[0];
            nextEntityTypeToAdd = "Terran";

            homePlanetPopulation = 3;
            homePlanetCivilianModules = 1;
            homePlanetTacticalModules = 0;
            homePlanetHome = 1;
            homePlanetArtifact = 10;
            homePlanetInfrastructure = 2;

            homePlanetQuickStartPopulation = 3;
            homePlanetQuickStartCivilianModules = 3;
            homePlanetQuickStartTacticalModules = 3;
            homePlanetQuickStartHome = 1;
            homePlanetQuickStartArtifact = 10;
            homePlanetQuickStartInfrastructure = 3;

            // Raised while the lists are empty and before the starter star exists, so listeners
            // first see the cleared map; AddStar, AddPlayer and AddPlanet then raise their own
            // events.
            OnAllChanged();
            
            //Add the first star system to the galaxy
            if (addStartingStar && GalaxyScenarioDef.StarNames.Length > 0)
            {
                // Skipped when StarNames is empty. The star is centred: on the default 300 by 300
                // map it lands at (150, 150), and with the default radius 100 its edges stay
                // inside the map, so AddStar's FixupGalaxy moves nothing.
                GalaxyStar star = AddStar(GalaxyScenarioDef.StarNames[0], new Point((int)GalaxyWidth / 2, (int)GalaxyHeight / 2));

                // Planets sit at 80 percent of the star radius on either side. Radius 100 gives
                // 80, so the home planets go to (70, 150) and (230, 150).
                int planetSpacingFromStar = (int)(star.Radius * 0.8);

                // Each player is added before the planet it owns. Owner is set to the player's
                // design name, which is how planets are matched to players throughout this class.
                AddPlayer("NewPlayer0", "NewPlayer0");
                // Reset cleared the selection, so AddPlanet links this first planet to whatever
                // star.GetClosestPosEntity returns and then selects it. The second planet is then
                // linked to this selected planet when its Star is this star.
                GalaxyPlanet playerHomeOne = AddPlanet("TerranHome", new Point(star.Position.X - planetSpacingFromStar, star.Position.Y), star);
                playerHomeOne.IsHomePlanet = true;
                playerHomeOne.Owner = "NewPlayer0";

                AddPlayer("NewPlayer1", "NewPlayer1");
                // AddPlanet selects this planet, so it is SelectedEntity once Reset returns.
                GalaxyPlanet playerHomeTwo = AddPlanet("TerranHome", new Point(star.Position.X + planetSpacingFromStar, star.Position.Y), star);
                playerHomeTwo.IsHomePlanet = true;
                playerHomeTwo.Owner = "NewPlayer1";
            }
        }

        /// <summary>
        /// Read-only here. Save and Load set it, and QuickLoad keeps it across its Reset.
        /// </summary>
        [Browsable(false)]
        public string LastUsedFileName
        {
            get
            {
                return lastUsedFileName;
            }
        }

        /// <summary>
        /// Read only by Load, so a change takes effect when the next random scenario is opened.
        /// </summary>
        [DisplayName("Random Seed")]
        [Description("This value only applies if you open a randomized galaxy file. For example if you opened a galaxy file that was generated by the in-game map designer.")]
        [Category("1 - Edit")]
        public int RandomSeed
        {
            get
            {
                return randomSeed;
            }
            set
            {
                randomSeed = value;
            }
        }

        [DisplayName("Is Browsable")]
        [Description("Controls if this map will show up in the in-game galaxy list. This should only be needed for making maps that will only be used by the Front End.")]
        [Category("2 - Display")]
        public bool IsBrowsable
        {
            get
            {
                return isBrowsable;
            }
            set
            {
                isBrowsable = value;
            }
        }

        /// <summary>
        /// The three browse setters raise MinorProperty, while most other settings here change
        /// without any event.
        /// </summary>
        [DisplayName("Browse Name")]
        [Description("The in-game map name that is displayed when the user selects the map.")]
        [Category("2 - Display")]
        public string BrowseName
        {
            get
            {
                return browseName;
            }
            set
            {
                browseName = value;
                OnChanged(GalaxyTemplateChangeType.MinorProperty);
            }
        }

        [DisplayName("Browse Picture")]
        [Description("The in-game picture that is displayed when the user selects the map.")]
        [Category("2 - Display")]
        public string BrowsePictureName
        {
            get
            {
                return browsePictureName;
            }
            set
            {
                browsePictureName = value;
                OnChanged(GalaxyTemplateChangeType.MinorProperty);
            }
        }

        [DisplayName("Browse Description")]
        [Description("The in-game description that is displayed when the user selects the map. Descriptions of the format IDS<xxx> will attempt to load the descrption from the localized strings file.")]
        [Category("2 - Display")]
        public string BrowseDescription
        {
            get
            {
                return browseDescription;
            }
            set
            {
                browseDescription = value;
                OnChanged(GalaxyTemplateChangeType.MinorProperty);
            }
        }

        /// <summary>
        /// Raises Dimensions but does not call FixupGalaxy, so a width smaller than the star layout
        /// is kept until a star is added or moved.
        /// </summary>
        [DisplayName("Scroll Width")]
        [Category("1 - Edit")]
        public float GalaxyWidth
        {
            get
            {
                return galaxyWidth;
            }
            set
            {
                galaxyWidth = value;
                OnChanged(GalaxyTemplateChangeType.Dimensions);
            }
        }

        [DisplayName("Scroll Height")]
        [Category("1 - Edit")]
        public float GalaxyHeight
        {
            get
            {
                return galaxyHeight;
            }
            set
            {
                galaxyHeight = value;
                OnChanged(GalaxyTemplateChangeType.Dimensions);
            }
        }

        [DisplayName("New Star Radius")]
        [Description("Radius of new stars.")]
        [Category("5 - Defaults")]
        public float DefaultStarRadius
        {
            get
            {
                return defaultStarRadius;
            }
            set
            {
                defaultStarRadius = value;
            }
        }

        [DisplayName("New Player Starting Credits")]
        [Description("Starting credits of new players.")]
        [Category("5 - Defaults")]
        public int DefaultPlayerStartingCredits
        {
            get
            {
                return defaultPlayerStartingCredits;
            }
            set
            {
                defaultPlayerStartingCredits = value;
            }
        }

        [DisplayName("New Player Starting Metal")]
        [Description("Starting metal of new players.")]
        [Category("5 - Defaults")]
        public int DefaultPlayerStartingMetal
        {
            get
            {
                return defaultPlayerStartingMetal;
            }
            set
            {
                defaultPlayerStartingMetal = value;
            }
        }

        [DisplayName("New Player Starting Crystal")]
        [Description("Starting crystal of new players.")]
        [Category("5 - Defaults")]
        public int DefaultPlayerStartingCrystal
        {
            get
            {
                return defaultPlayerStartingCrystal;
            }
            set
            {
                defaultPlayerStartingCrystal = value;
            }
        }

        [DisplayName("Infrastructure")]
        [Category("4 - Home Planet")]
        public int HomePlanetsInfrastructure
        {
            get
            {
                return homePlanetInfrastructure;
            }
            set
            {
                homePlanetInfrastructure = value;
            }
        }

        /// <summary>
        /// Shown as Exploration; it goes to slot 4 of the normal level array.
        /// </summary>
        [DisplayName("Exploration")]
        [Category("4 - Home Planet")]
        public int HomePlanetsArtifact
        {
            get
            {
                return homePlanetArtifact;
            }
            set
            {
                homePlanetArtifact = value;
            }
        }

        /// <summary>
        /// Hidden from the grid but still saved to slot 3 of the normal level array and loaded
        /// back.
        /// </summary>
        [Browsable(false)]
        [Category("4 - Home Planet")]
        public int HomePlanetsHome
        {
            get
            {
                return homePlanetHome;
            }
            set
            {
                homePlanetHome = value;
            }
        }

        [DisplayName("Tactical")]
        [Category("4 - Home Planet")]
        public int HomePlanetsTacticalModules
        {
            get
            {
                return homePlanetTacticalModules;
            }
            set
            {
                homePlanetTacticalModules = value;
            }
        }

        /// <summary>
        /// Shown as Logistical; it goes to slot 1 of the normal level array.
        /// </summary>
        [DisplayName("Logistical")]
        [Category("4 - Home Planet")]
        public int HomePlanetsCivilianModules
        {
            get
            {
                return homePlanetCivilianModules;
            }
            set
            {
                homePlanetCivilianModules = value;
            }
        }

        [DisplayName("Population")]
        [Category("4 - Home Planet")]
        public int HomePlanetsPopulation
        {
            get
            {
                return homePlanetPopulation;
            }
            set
            {
                homePlanetPopulation = value;
            }
        }


        /// <summary>
        /// Hidden, yet saved to and loaded from slot 3 of the quick-start array.
        /// </summary>
        [Browsable(false)]
        [Category("4 - Home Planet")]
        public int HomePlanetsQuickStartHome
        {
            get
            {
                return homePlanetQuickStartHome;
            }
            set
            {
                homePlanetQuickStartHome = value;
            }
        }

        [DisplayName("QuickStart Population")]
        [Category("4 - Home Planet")]
        public int HomePlanetsQuickStartPopulation
        {
            get
            {
                return homePlanetQuickStartPopulation;
            }
            set
            {
                homePlanetQuickStartPopulation = value;
            }
        }

        [DisplayName("QuickStart Infrastructure")]
        [Category("4 - Home Planet")]
        public int HomePlanetsQuickStartInfrastructure
        {
            get
            {
                return homePlanetQuickStartInfrastructure;
            }
            set
            {
                homePlanetQuickStartInfrastructure = value;
            }
        }

        [DisplayName("QuickStart TacticalModules")]
        [Category("4 - Home Planet")]
        public int HomePlanetsQuickStartTacticalModules
        {
            get
            {
                return homePlanetQuickStartTacticalModules;
            }
            set
            {
                homePlanetQuickStartTacticalModules = value;
            }
        }

        [DisplayName("QuickStart CivilianModules")]
        [Category("4 - Home Planet")]
        public int HomePlanetsQuickStartCivilianModules
        {
            get
            {
                return homePlanetQuickStartCivilianModules;
            }
            set
            {
                homePlanetQuickStartCivilianModules = value;
            }
        }

        [DisplayName("QuickStart Artifacts")]
        [Category("4 - Home Planet")]
        public int HomePlanetsQuickStartArtifacts
        {
            get
            {
                return homePlanetQuickStartArtifact;
            }
            set
            {
                homePlanetQuickStartArtifact = value;
            }
        }

        /// <summary>
        /// Shown in the grid as whether the first capital ship is free; the value is copied to the
        /// scenario unchanged.
        /// </summary>
        [DisplayName("Is First Capital Ship Free")]
        [Description("Is the first capital ship built by players free to build?")]
        [Category("3 - Galaxy")]
        public bool IsFirstCapitalShipIsFlagship
        {
            get
            {
                return isFirstCapitalShipIsFlagship;
            }
            set
            {
                isFirstCapitalShipIsFlagship = value;
            }
        }

        /// <summary>
        /// Not clamped. CopyPropertiesToScenario divides it by 100, so 15 is saved as 0.15 and 250
        /// would be saved as 2.5.
        /// </summary>
        [DisplayName("Planet Artifact Density")]
        [Description("Value from 0-100. Controls what percentage of planets will have artifacts on them.")]
        [Category("3 - Galaxy")]
        public int ArtifactDensity
        {
            get
            {
                return artifactDensity;
            }
            set
            {
                artifactDensity = value;
            }
        }

        [DisplayName("Planet Bonus Density")]
        [Description("Value from 0-100. Controls what percentage of planets will have planet bonuses on them.")]
        [Category("3 - Galaxy")]
        public int PlanetBonusDensity
        {
            get
            {
                return planetBonusDensity;
            }
            set
            {
                planetBonusDensity = value;
            }
        }

        /// <summary>
        /// Copied unchanged to the scenario; nothing here rescales positions when it changes.
        /// </summary>
        [DisplayName("Scale")]
        [Description("Controls how big the galaxy. Large values will spread out your galaxy.")]
        [Category("3 - Galaxy")]
        public float MetersPerGalaxyUnit
        {
            get
            {
                return metersPerGalaxyUnit;
            }
            set
            {
                metersPerGalaxyUnit = value;
            }
        }

        /// <summary>
        /// Fixed at 10 no matter how many players exist; GetBoundedTeamIndex clamps against it.
        /// </summary>
        [Browsable(false)]
        [Category("3 - Galaxy")]
        public int MaxPossibleHumanPlayerCount
        {
            get
            {
                return 10;
            }
        }

        /// <summary>
        /// Read-only count of the player list, so the grid shows how many players exist rather than
        /// a limit.
        /// </summary>
        [DisplayName("Players")]
        [Description("How many players are setup for this galaxy. Use the Players dialog to edit players.")]
        [Category("3 - Galaxy")]
        public int MaxHumanPlayerCount
        {
            get
            {
                return players.Count;
            }
        }

        [DisplayName("RandomizePositions")]
        [Description("Randomize the starting positions of players.")]
        [Category("3 - Galaxy")]
        public bool RandomizeStartingPositions
        {
            get
            {
                return randomizeStartingSpots;
            }
            set
            {
                randomizeStartingSpots = value;
            }
        }

        /// <summary>
        /// The setter stores the caller's array itself, and save and load pass that same array
        /// reference to and from the scenario.
        /// </summary>
        [DisplayName("Recommended Players")]
        [Description("Shows what player combinations are desired for this galaxy.")]
        [Category("3 - Galaxy")]
        public GalaxyScenarioGameType[] RecommendedGameTypes
        {
            get
            {
                return recommendedGameTypes;
            }
            set
            {
                recommendedGameTypes = value;
            }
        }

        /// <summary>
        /// Supplies the Type of entities made by AddPlacedEntity and AddPlacedAsteroid.
        /// </summary>
        [Browsable(false)]
        public string NextEntity
        {
            get
            {
                return nextEntityTypeToAdd;
            }
            set
            {
                nextEntityTypeToAdd = value;
            }
        }

        /// <summary>
        /// Owner given to entities made by AddPlacedEntity; the grid picks it from the player names
        /// through PlayerNameEditor.
        /// </summary>
        [DisplayName("New Entity Owner")]
        [Description("Who will own the next entity that is placed.")]
        [Editor(typeof(PlayerNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Category("5 - Defaults")]
        public string NextOwner
        {
            get
            {
                return nextPlacedOwner;
            }
            set
            {
                nextPlacedOwner = value;
            }
        }

        /// <summary>
        /// Setting this below a number already in use makes AddStar hand out a name that an
        /// existing star already has.
        /// </summary>
        [Browsable(false)]
        public int NextStarNameUniqueId
        {
            get
            {
                return nextStarNameUniqueId;
            }
            set
            {
                nextStarNameUniqueId = value;
            }
        }

        [Browsable(false)]
        public int NextPlanetNameUniqueId
        {
            get
            {
                return nextPlanetNameUniqueId;
            }
            set
            {
                nextPlanetNameUniqueId = value;
            }
        }

        /// <summary>
        /// Live list. AddTemplate, RemoveTemplate and the load path change it without raising a
        /// change event.
        /// </summary>
        [Browsable(false)]
        public List<GalaxyScenarioPlanetItemsTemplate> Templates
        {
            get
            {
                return templates;
            }
        }

        [Browsable(false)]
        public List<GalaxyConnection> InterstarConnections
        {
            get
            {
                return interstarConnections;
            }
        }

        /// <summary>
        /// Walks each star's Planets and compares Owner with ordinal string equality; placed
        /// entities are not counted. A name that no planet carries gives 0.
        /// </summary>
        public int GetPlayerPlanetCount(string owner)
        {
            int planetCount = 0;
            foreach (GalaxyStar star in stars)
            {
                foreach (GalaxyPlanet planet in star.Planets)
                    if (planet.Owner == owner)
                        planetCount++;
            }

            return planetCount;
        }

        /// <summary>
        /// Clamps a team index into the range -1 to MaxPossibleHumanPlayerCount - 1: -5 becomes -1,
        /// 12 becomes 9, and 3 stays 3.
        /// </summary>
        public int GetBoundedTeamIndex(int value)
        {
            int returnVal = value;

            if (value < -1)
                returnVal = -1;
            else
                if (value >= MaxPossibleHumanPlayerCount)
                    returnVal = MaxPossibleHumanPlayerCount - 1;

            return returnVal;
        }

        /// <summary>
        /// Returns the first player whose DesignName matches, or null.
        /// </summary>
        public GalaxyPlayer GetPlayer(string name)
        {
            foreach (GalaxyPlayer player in players)
            {
                if (player.DesignName == name)
                    return player;
            }

            return null;
        }

        /// <summary>
        /// Appends without checking for another player with the same design name, then raises
        /// Players.
        /// </summary>
        void AddPlayer(GalaxyPlayer player)
        {
            players.Add(player);
            OnChanged(GalaxyTemplateChangeType.Players);
        }

        public void AddPlayer(String designName, string inGameName)
        {
            GalaxyPlayer player = new GalaxyPlayer(this, designName, inGameName);
            AddPlayer(player);
        }

        /// <summary>
        /// Entities are told about the removal by design name even when the player was not in the
        /// list, because the result of List.Remove is ignored.
        /// </summary>
        public void RemovePlayer(GalaxyPlayer player)
        {
            players.Remove(player);
            foreach (GalaxyEntity entity in this.entities)
            {
                entity.HandlePlayerRemoved(player.DesignName);
            }

            OnChanged(GalaxyTemplateChangeType.Players);
        }

        /// <summary>
        /// Clears only the home-planet flag on planets owned by name. Those planets keep their
        /// owner, and no change event is raised.
        /// </summary>
        public void RemovePlayerHomePlanet(string name)
        {
            foreach (GalaxyStar star in stars)
            {
                foreach (GalaxyPlanet planet in star.Planets)
                {
                    if (planet.Owner == name)
                    {
                        if (planet.IsHomePlanet)
                        {
                            planet.IsHomePlanet = false;
                        }   
                    }
                }
            }
        }

        [DisplayName("Zoom Level")]
        [Category("1 - Edit")]
        public float PixelsPerGalaxyUnit
        {
            get
            {
                return pixelsPerGalaxyUnit;
            }
            // The value is stored and then raised to at least 0.2, so 0.1 becomes 0.2. No change
            // event is raised. Loading passes through this clamp.
            set
            {
                pixelsPerGalaxyUnit = value;
                pixelsPerGalaxyUnit = Math.Max(0.2f, pixelsPerGalaxyUnit);
            }
        }

        [Browsable(false)]
        public List<GalaxyPlayer> Players
        {
            get
            {
                return players;
            }
        }

        /// <summary>
        /// Scans the whole list and keeps the last match. With two players sharing a design name it
        /// returns the later one, while GetPlayer returns the earlier one; it returns null when
        /// none match.
        /// </summary>
        public GalaxyPlayer GetPlayerByName(String name)
        {
            GalaxyPlayer player = null;

            for (int playerIndex = 0; playerIndex < players.Count; playerIndex++)
                if (players[playerIndex].DesignName == name)
                    player = players[playerIndex];

            return player;
        }

        [Browsable(false)]
        public List<GalaxyEntity> Entities
        {
            get
            {
                return entities;
            }
        }

        [Browsable(false)]
        public List<GalaxyPosEntity> PosEntities
        {
            get
            {
                return posEntities;
            }
        }

        [Browsable(false)]
        public List<GalaxyStar> Stars
        {
            get
            {
                return stars;
            }
        }

        [Browsable(false)]
        public GalaxyEntity SelectedEntity
        {
            get
            {
                return selectedEntity;
            }
            // Raises SelectedEntity on every assignment, even when the value is unchanged.
            set
            {
                selectedEntity = value;
                OnChanged(GalaxyTemplateChangeType.SelectedEntity);
            }
        }

        [Browsable(false)]
        public List<GalaxyTrigger> Triggers
        {
            get
            {
                return triggers;
            }
        }

        /// <summary>
        /// Renames only the first template carrying the old name. Every entity is then told,
        /// whether or not a template matched.
        /// </summary>
        public void HandleTemplateNameChanged(string old, string newName)
        {
            foreach (GalaxyScenarioPlanetItemsTemplate template in Templates)
            {
                if (template.Name == old)
                {
                    template.Name = newName;
                    break;
                }
            }

            foreach (GalaxyEntity entity in entities)
            {
                entity.HandleTemplateNameChanged(old, newName);
            }
        }

        /// <summary>
        /// The break is needed: removing from templates inside its own foreach would make the
        /// enumerator throw InvalidOperationException on its next step. Entities are told about the
        /// name even if no template had it.
        /// </summary>
        public void HandleTemplateRemoved(string name)
        {
            foreach (GalaxyScenarioPlanetItemsTemplate template in Templates)
            {
                if (template.Name == name)
                {
                    templates.Remove(template);
                    break;
                }
            }

            foreach (GalaxyEntity entity in entities)
            {
                entity.HandleTemplateRemoved(name);
            }
        }


        /// <summary>
        /// Checks membership in entities, which holds every kind of entity, connections included.
        /// </summary>
        public bool HasEntity(GalaxyEntity entity)
        {
            return entities.Contains(entity);
        }
        
        /// <summary>
        /// The star reacts first, then goes into all three lists. FixupGalaxy then moves it inside
        /// the left and top edges and grows the map if needed. While loading, ignoreGalaxyChanges
        /// mutes both FixupGalaxy and the event.
        /// </summary>
        void AddStar(GalaxyStar star)
        {
            star.HandleAddedToGalaxyTemplate();
            entities.Add(star);
            posEntities.Add(star);
            stars.Add(star);

            FixupGalaxy();

            OnChanged(GalaxyTemplateChangeType.Entities);
        }

        /// <summary>
        /// Names the star from the counter: with nextStarNameUniqueId at 3 it becomes Star3 and the
        /// counter moves to 4. The star gets the default radius before it is added.
        /// </summary>
        public GalaxyStar AddStar(string type, Point pos)
        {
            String starName = String.Format("Star{0}", nextStarNameUniqueId);
            nextStarNameUniqueId++;
            GalaxyStar star = new GalaxyStar(this);
            star.DesignName = starName;
            star.Type = type;
            star.Position = pos;
            star.Radius = defaultStarRadius;

            AddStar(star);

            return star;
        }

        /// <summary>
        /// Same sequence as AddStar but without the stars list; the planet is reached later through
        /// its star.
        /// </summary>
        void AddPlanet(GalaxyPlanet planet)
        {
            planet.HandleAddedToGalaxyTemplate();
            entities.Add(planet);
            posEntities.Add(planet);

            FixupGalaxy();

            OnChanged(GalaxyTemplateChangeType.Entities);
        }


        /// <summary>
        /// Links the new planet to the selected entity when that entity's Star is this star, and
        /// otherwise to the star's closest positioned entity. The new planet is then selected, so
        /// placing planets one after another chains each to the previous one.
        /// </summary>
        public GalaxyPlanet AddPlanet(string type, Point pos, GalaxyStar star)
        {
            String planetName = String.Format("Planet{0}", nextPlanetNameUniqueId);
            nextPlanetNameUniqueId++;
            GalaxyPlanet planet = new GalaxyPlanet(this, star);
            planet.DesignName = planetName;
            planet.Type = type;
            planet.Position = pos;

            AddPlanet(planet);

            if (selectedEntity != null && selectedEntity.Star == star)
            {
                // The cast throws InvalidCastException if a selected entity with a matching Star
                // is not a GalaxyPosEntity. AddConnection drops the link unless
                // GetCanAddConnection returns Yes, for example when a placed entity is selected.
                GalaxyPosEntity endPoint = (GalaxyPosEntity)selectedEntity;
                AddConnection(endPoint, planet);
            }
            else
            {
                AddConnection(star.GetClosestPosEntity(planet), planet);
            }

            SelectedEntity = planet;

            return planet;
        }

        /// <summary>
        /// Same sequence as AddStar, without the stars list.
        /// </summary>
        void AddPlacedEntity(GalaxyPlacedEntity entity)
        {
            entity.HandleAddedToGalaxyTemplate();
            entities.Add(entity);
            posEntities.Add(entity);

            FixupGalaxy();

            OnChanged(GalaxyTemplateChangeType.Entities);
        }

        /// <summary>
        /// The entity is parented to planet, which may be any positioned entity, and takes its type
        /// from NextEntity and its owner from NextOwner. X and Y start at 1000 and Z at 0 before
        /// the editor position is set.
        /// </summary>
        public GalaxyPlacedEntity AddPlacedEntity(string type, Point pos, GalaxyPosEntity planet)
        {
            GalaxyPlacedEntity entity = new GalaxyPlacedEntity(this, planet);
            entity.Owner = nextPlacedOwner;
            entity.Type = nextEntityTypeToAdd;
            entity.X = 1000;
            entity.Y = 1000;
            entity.Z = 0;
            entity.Position = pos;

            AddPlacedEntity(entity);
            return entity;
        }

        /// <summary>
        /// Public form of the insertion sequence used by AddStar, for asteroids built by the
        /// caller.
        /// </summary>
        public void AddPlacedAsteroid(GalaxyPlacedAsteroid asteroid)
        {
            asteroid.HandleAddedToGalaxyTemplate();
            entities.Add(asteroid);
            posEntities.Add(asteroid);

            FixupGalaxy();

            OnChanged(GalaxyTemplateChangeType.Entities);
        }

        /// <summary>
        /// The parent is cast to GalaxyPlanet, so passing a star or a placed entity throws
        /// InvalidCastException. Unlike AddPlacedEntity, this sets no owner.
        /// </summary>
        public GalaxyPlacedAsteroid AddPlacedAsteroid(string type, Point pos, GalaxyPosEntity planet)
        {
            GalaxyPlacedAsteroid asteroid = new GalaxyPlacedAsteroid(this, (GalaxyPlanet)planet);
            asteroid.Type = nextEntityTypeToAdd;
            asteroid.X = 1000;
            asteroid.Y = 1000;
            asteroid.Z = 0;
            asteroid.Position = pos;

            AddPlacedAsteroid(asteroid);
            return asteroid;
        }

        /// <summary>
        /// Checks run in order and the first failure wins: identical endpoints, then each
        /// endpoint's exact type, which must be GalaxyStar or GalaxyPlanet (a subclass is
        /// rejected), then an equivalent connection found by endPointA's star. Two null endpoints
        /// count as duplicates; a single null one throws at GetType.
        /// </summary>
        public CanAddConnection GetCanAddConnection(GalaxyPosEntity endPointA, GalaxyPosEntity endPointB)
        {
            CanAddConnection result = CanAddConnection.Yes;

            if (endPointA == endPointB)
            {
                result = CanAddConnection.NoAsDuplicateEndPoints;
            }
            else if (endPointA.GetType() != typeof(GalaxyStar) && endPointA.GetType() != typeof(GalaxyPlanet))
                result = CanAddConnection.NotValidEntity;
            else if (endPointB.GetType() != typeof(GalaxyStar) && endPointB.GetType() != typeof(GalaxyPlanet))
                result = CanAddConnection.NotValidEntity;
            else
            {
                if (endPointA.Star.HasEquivalentConnection(endPointA, endPointB))
                    result = CanAddConnection.NoAsAlreadyExists;
            }

            return result;

	    }

        /// <summary>
        /// Used by the public AddConnection and by loading, so loaded connections skip
        /// GetCanAddConnection. The connection goes into entities only, not posEntities, and
        /// FixupGalaxy is not run.
        /// </summary>
        void AddConnection(GalaxyConnection connection)
        {
            connection.HandleAddedToGalaxyTemplate();
            //Add to beginning because were paranoid of clicking on things another instead of that line due to missing things with our
            //selection method

            entities.Insert(0, connection);

            OnChanged(GalaxyTemplateChangeType.Entities);
        }

        /// <summary>
        /// Does nothing when the check fails. The connection records both endpoints and the star
        /// each endpoint reports.
        /// </summary>
        public void AddConnection(GalaxyPosEntity endPointA, GalaxyPosEntity endPointB)
        {
            if (GetCanAddConnection(endPointA, endPointB) == CanAddConnection.Yes)
            {
                GalaxyConnection connection = new GalaxyConnection(this, endPointA, endPointB, endPointA.Star, endPointB.Star);
                AddConnection(connection);
            }
        }

        /// <summary>
        /// Mirrors the map horizontally across the galaxy width. Stars are flipped first, then each
        /// planet is reflected around its already flipped star, so planets keep their distance from
        /// their star but swap sides. For example, with width 300, a star at X 100 moves to 200,
        /// and a planet 20 units left of it ends up 20 units right of it.
        /// </summary>
        public void FlipMap()
        {
            foreach (GalaxyStar star in stars)
            {
                star.Position = new Point(-star.Position.X + (int)GalaxyWidth, star.Position.Y);
            }

            foreach (GalaxyPosEntity posEntity in posEntities)
            {
                // Only objects whose exact type is GalaxyPlanet are moved here. Placed entities
                // and asteroids in posEntities stay where they are, and FixupGalaxy does not run.
                if (posEntity.GetType() == typeof(GalaxyPlanet))
                {
                    int deltaX = posEntity.Star.Position.X - posEntity.Position.X;

                    posEntity.Position = new Point(posEntity.Star.Position.X + deltaX, posEntity.Position.Y);
                }
            }
        }

        /// <summary>
        /// The entity reacts before it leaves the lists, and posEntities and stars are touched only
        /// for matching types. Clearing the selection goes through the property, so a
        /// SelectedEntity event comes before the Entities event.
        /// </summary>
        public void RemoveEntity(GalaxyEntity entity)
        {
            entity.HandleRemovedFromGalaxyTemplate();
            entities.Remove(entity);
            if (entity is GalaxyPosEntity)
                posEntities.Remove((GalaxyPosEntity)entity);
            if (entity is GalaxyStar)
                stars.Remove((GalaxyStar)entity);

            if (SelectedEntity == entity)
                SelectedEntity = null;

            OnChanged(GalaxyTemplateChangeType.Entities);
        }

        public void EditEntity(GalaxyEntity entity)
        {
            if (entity.GetType() == typeof(GalaxyPlanet))
            {
            }
            else
            {
            }
        }

        /// <summary>
        /// No duplicate-name check and no change event. RemoveTemplate and the rename handler act
        /// only on the first template with a given name.
        /// </summary>
        public void AddTemplate(string name)
        {
            GalaxyScenarioPlanetItemsTemplate template = new GalaxyScenarioPlanetItemsTemplate();
	        template.Name = name;
            templates.Add(template);
        }

        /// <summary>
        /// Removes the first match in the same way as HandleTemplateRemoved, but entities are not
        /// told.
        /// </summary>
        public void RemoveTemplate(string name)
        {
            foreach (GalaxyScenarioPlanetItemsTemplate template in templates)
            {
                if (template.Name == name)
                {
                    templates.Remove(template);
                    break;
                }
            }
        }

        /// <summary>
        /// Appends an empty trigger. Neither overload raises a change event.
        /// </summary>
        public void AddTrigger()
        {
            GalaxyTrigger trigger = new GalaxyTrigger();
            triggers.Add(trigger);
        }

        public void AddTrigger(GalaxyTrigger trigger)
        {
            triggers.Add(trigger);
        }

        public void RemoveTrigger(GalaxyTrigger trigger)
        {
            triggers.Remove(trigger);
        }

        /// <summary>
        /// Copies the map-wide settings, the home planet levels and the templates into the
        /// scenario. Players, triggers and stars are copied by the other CopyTo methods.
        /// </summary>
        void CopyPropertiesToScenario(GalaxyScenario scenario)
        {
            scenario.IsBrowsable = IsBrowsable;
            scenario.RandomizeStartingPositions = RandomizeStartingPositions;
            scenario.BrowseName = BrowseName;
            scenario.BrowsePictureName = BrowsePictureName;
            scenario.BrowseDescription = BrowseDescription;
            scenario.GalaxyWidth = GalaxyWidth;
            scenario.GalaxyHeight = GalaxyHeight;
            scenario.IsFirstCapitalShipIsFlagship = IsFirstCapitalShipIsFlagship;
            // Divides by 100.0 rather than 100 so integer division does not truncate: 15 gives
            // 0.15, where 15 / 100 would give 0.
            scenario.PlanetArtifactDensity = (float)(ArtifactDensity / 100.0);
            scenario.PlanetBonusDensity = (float)(PlanetBonusDensity / 100.0);
            scenario.MetersPerGalaxyUnit = MetersPerGalaxyUnit;
            scenario.PixelsPerGalaxyUnit = PixelsPerGalaxyUnit;
            scenario.NextStarNameUniqueId = NextStarNameUniqueId;
            scenario.NextPlanetNameUniqueId = NextPlanetNameUniqueId;
            scenario.RecommendedGameTypes = RecommendedGameTypes;
            // The first argument is the level slot. CopyPropertiesFromScenario reads back the same
            // slot numbers, so the two must change together.
            scenario.SetNormalStartingHomePlanetLevel(4, HomePlanetsArtifact);
            scenario.SetNormalStartingHomePlanetLevel(1, HomePlanetsCivilianModules);
            scenario.SetNormalStartingHomePlanetLevel(2, HomePlanetsTacticalModules);
            scenario.SetNormalStartingHomePlanetLevel(5, HomePlanetsInfrastructure);
            scenario.SetNormalStartingHomePlanetLevel(3, HomePlanetsHome);
            scenario.SetNormalStartingHomePlanetLevel(0, HomePlanetsPopulation);
            scenario.SetQuickStartingHomePlanetLevel(4, HomePlanetsQuickStartArtifacts);
            scenario.SetQuickStartingHomePlanetLevel(1, HomePlanetsQuickStartCivilianModules);
            scenario.SetQuickStartingHomePlanetLevel(2, HomePlanetsQuickStartTacticalModules);
            scenario.SetQuickStartingHomePlanetLevel(5, HomePlanetsQuickStartInfrastructure);
            scenario.SetQuickStartingHomePlanetLevel(3, HomePlanetsQuickStartHome);
            scenario.SetQuickStartingHomePlanetLevel(0, HomePlanetsQuickStartPopulation);

            // Copied into a new array so later additions to the template list do not change the
            // array held by the scenario.
            GalaxyScenarioPlanetItemsTemplate[] newTemplates = new GalaxyScenarioPlanetItemsTemplate[templates.Count];
            for (int templateIndex = 0; templateIndex < templates.Count; templateIndex++)
                newTemplates[templateIndex] = templates[templateIndex];
            scenario.Templates = newTemplates;
        }

        /// <summary>
        /// Assigns through the properties, so the browse and dimension setters raise events (muted
        /// while loading) and the zoom clamp applies. Both level arrays must hold at least six
        /// entries.
        /// </summary>
        void CopyPropertiesFromScenario(GalaxyScenario scenario)
        {
            IsBrowsable = scenario.IsBrowsable;
            RandomizeStartingPositions = scenario.RandomizeStartingPositions;
            BrowseName = scenario.BrowseName;
            BrowsePictureName = scenario.BrowsePictureName;
            BrowseDescription = scenario.BrowseDescription;
            GalaxyWidth = scenario.GalaxyWidth;
            GalaxyHeight = scenario.GalaxyHeight;
            IsFirstCapitalShipIsFlagship = scenario.IsFirstCapitalShipIsFlagship;
            // Rounded, not truncated, so a stored fraction that falls just below a whole percentage
            // keeps it. For example, 0.53 loads as 53 and 0.157 as 16.
            ArtifactDensity = (int)Math.Round(scenario.PlanetArtifactDensity * 100);
            PlanetBonusDensity = (int)Math.Round(scenario.PlanetBonusDensity * 100);
            MetersPerGalaxyUnit = scenario.MetersPerGalaxyUnit;
            PixelsPerGalaxyUnit = scenario.PixelsPerGalaxyUnit;
            NextStarNameUniqueId = scenario.NextStarNameUniqueId;
            NextPlanetNameUniqueId = scenario.NextPlanetNameUniqueId;
            RecommendedGameTypes = scenario.RecommendedGameTypes;

            HomePlanetsArtifact = scenario.NormalStartingHomePlanetLevels[4];
            HomePlanetsCivilianModules = scenario.NormalStartingHomePlanetLevels[1];
            HomePlanetsTacticalModules = scenario.NormalStartingHomePlanetLevels[2];
            HomePlanetsInfrastructure = scenario.NormalStartingHomePlanetLevels[5];
            HomePlanetsHome = scenario.NormalStartingHomePlanetLevels[3];
            HomePlanetsPopulation = scenario.NormalStartingHomePlanetLevels[0];
            HomePlanetsQuickStartArtifacts = scenario.QuickStartingHomePlanetLevels[4];
            HomePlanetsQuickStartCivilianModules = scenario.QuickStartingHomePlanetLevels[1];
            HomePlanetsQuickStartTacticalModules = scenario.QuickStartingHomePlanetLevels[2];
            HomePlanetsQuickStartInfrastructure = scenario.QuickStartingHomePlanetLevels[5];
            HomePlanetsQuickStartHome = scenario.QuickStartingHomePlanetLevels[3];
            HomePlanetsQuickStartPopulation = scenario.QuickStartingHomePlanetLevels[0];
        }

        void CopyPlayersToScenario(GalaxyScenario scenario)
        {
            foreach (GalaxyPlayer player in players)
                scenario.AddPlayer(GalaxyPlayer.ToScenario(player));
        }

        /// <summary>
        /// Goes through AddPlayer, so each player raises a Players change, which is muted while
        /// loading.
        /// </summary>
        void CopyPlayersFromScenario(GalaxyScenario scenario)
        {
            foreach (GalaxyScenarioPlayer player in scenario.Players)
                AddPlayer(GalaxyPlayer.FromScenario(this, player));
        }

        /// <summary>
        /// Each star is written with its planets, each planet carrying its placed entities, and
        /// then the star's own connections and placed entities. Interstar connections follow once
        /// every star is written. They name their stars by position in stars, which matches the
        /// scenario's star order because stars are written in list order. IndexOf gives -1 for a
        /// star not in the list.
        /// </summary>
        void CopyStarsToScenario(GalaxyScenario scenario)
        {
            foreach (GalaxyStar star in stars)
            {
                GalaxyScenarioStar newStar = GalaxyStar.ToScenario(star);

                foreach (GalaxyPlanet planet in star.Planets)
                {
                    GalaxyScenarioPlanet newPlanet = GalaxyPlanet.ToScenario(planet);

                    foreach (GalaxyPlacedEntity entity in planet.PlacedEntities)
                    {
                        newPlanet.AddEntity(GalaxyPlacedEntity.ToScenario(entity));
                    }

                    newStar.AddPlanet(newPlanet);
                }

                foreach (GalaxyConnection connection in star.Connections)
                {
                    newStar.AddConnection(GalaxyConnection.ToScenario(connection));
                }

                foreach(GalaxyPlacedEntity entity in star.PlacedEntities)
                {
                    newStar.AddEntity(GalaxyPlacedEntity.ToScenario(entity));
                }

                scenario.AddStar(newStar);
            }

            foreach (GalaxyConnection interstarConnection in interstarConnections)
            {
                scenario.AddInterStarConnection(GalaxyConnection.ToScenarioInterstar(interstarConnection, stars.IndexOf((GalaxyStar)interstarConnection.StarA), stars.IndexOf((GalaxyStar)interstarConnection.StarB)));
            }
        }

        /// <summary>
        /// Children are added before their parents: a planet's placed entities, then the planet,
        /// then the star's placed entities, then the star. Only after that come the star's own
        /// connections, with the new star as both ends. FixupGalaxy does nothing here while
        /// ignoreGalaxyChanges is set.
        /// </summary>
        void CopyStarsFromScenario(GalaxyScenario scenario)
        {
            foreach(GalaxyScenarioStar scenarioStar in scenario.Stars)
            {
                GalaxyStar newStar = GalaxyStar.FromScenario(this, scenarioStar);

                foreach(GalaxyScenarioPlanet scenarioPlanet in scenarioStar.Planets)
                {
                    GalaxyPlanet newPlanet = GalaxyPlanet.FromScenario(this, newStar, scenarioPlanet);

                    foreach(GalaxyScenarioEntity scenarioEntity in scenarioPlanet.Entities)
                    {
                        AddPlacedEntity(GalaxyPlacedEntity.FromScenario(this, newPlanet, scenarioEntity));
                    }

                    AddPlanet(newPlanet);
                }

                foreach(GalaxyScenarioEntity scenarioEntity in scenarioStar.Entities)
                {
                    AddPlacedEntity(GalaxyPlacedEntity.FromScenario(this, newStar, scenarioEntity));
                }

                AddStar(newStar);

                foreach (GalaxyScenarioConnection scenarioConnection in scenarioStar.Connections)
                {
                    AddConnection(GalaxyConnection.FromScenario(this, newStar, newStar, scenarioConnection));
                }
            }

            // Stars arrive in scenario order into a list that Reset emptied, so scenario star
            // indices line up with stars. An index outside the list throws
            // ArgumentOutOfRangeException.
            foreach (GalaxyScenarioInterStarConnection scenarioConnection in scenario.InterStarConnections)
            {
                AddConnection(GalaxyConnection.FromScenarioInterstar(this, stars[(int)scenarioConnection.StarIndexA], stars[(int)scenarioConnection.StarIndexB], scenarioConnection));
            }
        }

        /// <summary>
        /// Adds the scenario's template objects themselves; Load and QuickLoad empty the list with
        /// Reset first.
        /// </summary>
        void CopyTemplatesFromScenario(GalaxyScenario scenario)
        {
            foreach(GalaxyScenarioPlanetItemsTemplate scenarioTemplate in scenario.Templates)
            {
                templates.Add(scenarioTemplate);
            }
        }

        void CopyTriggersToScenario(GalaxyScenario scenario)
        {
            foreach (GalaxyTrigger trigger in Triggers)
            {
                scenario.AddTrigger(GalaxyTrigger.ToScenario(trigger));
            }
        }

        void CopyTriggersFromScenario(GalaxyScenario scenario)
        {
            foreach (GalaxyScenarioTrigger scenarioTrigger in scenario.Triggers)
            {
                AddTrigger(GalaxyTrigger.FromScenario(this, scenarioTrigger));
            }
        }

        /// <summary>
        /// Templates travel inside CopyPropertiesToScenario and interstar connections inside
        /// CopyStarsToScenario, so these four calls cover the whole map. lastUsedFileName changes
        /// only after the write returns, so a write that throws leaves the previous name.
        /// </summary>
        public void Save(String fileName)
        {
            GalaxyScenario scenario = new GalaxyScenario();
            CopyPropertiesToScenario(scenario);
            CopyPlayersToScenario(scenario);
            CopyTriggersToScenario(scenario);
            CopyStarsToScenario(scenario);

            FileArchive archive = new FileArchive(fileName, FileArchiveParams.CREATE_NEW);
            scenario.WriteContents(archive);
            archive.Dispose();
            
            lastUsedFileName = fileName;
        }

        /// <summary>
        /// With no file name it writes quicksave_0.galaxy, then quicksave_1.galaxy and so on,
        /// relative to the current directory. Otherwise map.galaxy with counter 0 becomes
        /// map_quicksave_0.galaxy. The counter rises before writing, and lastUsedFileName is not
        /// changed.
        /// </summary>
        public void QuickSave()
        {
            string fileName;
            if (LastUsedFileName == "")
            {
                fileName = "quicksave_" + lastQuickSaveNum.ToString() + ".galaxy";
            }
            else
            {
                // A stored name shorter than seven characters makes Insert throw
                // ArgumentOutOfRangeException.
                fileName = LastUsedFileName.Insert(LastUsedFileName.Length - 7, "_quicksave_" + lastQuickSaveNum.ToString());
            }

            lastQuickSaveNum += 1;

            GalaxyScenario scenario = new GalaxyScenario();
            CopyPropertiesToScenario(scenario);
            CopyPlayersToScenario(scenario);
            CopyTriggersToScenario(scenario);
            CopyStarsToScenario(scenario);

            FileArchive archive = new FileArchive(fileName, FileArchiveParams.CREATE_NEW);
            scenario.WriteContents(archive);
            archive.Dispose();
        }

        /// <summary>
        /// Same naming as QuickSave but with the autosave_ infix and its own counter, so quick and
        /// auto saves number independently.
        /// </summary>
        public void AutoSave()
        {
            string fileName = "";
            if (LastUsedFileName == "")
            {
                fileName = "autosave_" + lastAutoSaveNum.ToString() + ".galaxy";
            }
            else
            {
                fileName = LastUsedFileName.Insert(LastUsedFileName.Length - 7, "_autosave_" + lastAutoSaveNum.ToString());
            }

            lastAutoSaveNum += 1;

            GalaxyScenario scenario = new GalaxyScenario();
            CopyPropertiesToScenario(scenario);
            CopyPlayersToScenario(scenario);
            CopyTriggersToScenario(scenario);
            CopyStarsToScenario(scenario);

            FileArchive archive = new FileArchive(fileName, FileArchiveParams.CREATE_NEW);
            scenario.WriteContents(archive);
            archive.Dispose();
        }

        /// <summary>
        /// The file is read, and a random scenario randomized, before anything is cleared, so a
        /// failing read leaves the current map in place. Reset(false) skips the starter star, and
        /// triggers are copied before stars. FixupGalaxy does not run during or after the copy, so
        /// star positions and map size stay as stored.
        /// </summary>
        public void Load(String fileName)
        {
            GalaxyScenario scenario = new GalaxyScenario();
            FileArchive archive = new FileArchive(fileName, FileArchiveParams.OPEN_EXISTING | FileArchiveParams.READONLY);
            scenario.ReadContents(archive);
            archive.Dispose();

            // Randomized with the current seed, which is then increased so the next random load
            // passes a different seed.
            if (scenario.IsRandom)
            {
                scenario.Randomize(randomSeed);
                randomSeed++;
            }

            // Both flags stay set until every part is copied, so listeners never see a half-built
            // map; OnAllChanged then reports each change type once.
            ignoreGalaxyChanges = true;
            ignoreEntityChanges = true;
            Reset(false);
            CopyPropertiesFromScenario(scenario);
            CopyPlayersFromScenario(scenario);
            CopyTriggersFromScenario(scenario);
            CopyStarsFromScenario(scenario);
            CopyTemplatesFromScenario(scenario);
            ignoreGalaxyChanges = false;
            ignoreEntityChanges = false;

            OnAllChanged();

            lastUsedFileName = fileName;
        }

        /// <summary>
        /// Does nothing if no file has been saved or loaded. It opens the quick save numbered
        /// lastQuickSaveNum - 1, the last one QuickSave wrote: after saves 0 and 1 it reads
        /// map_quicksave_1.galaxy. With no quick save yet, the name ends in _quicksave_-1. Unlike
        /// Load it never randomizes, and it copies stars before triggers.
        /// </summary>
        public void QuickLoad()
        {

            if (LastUsedFileName == "")
            {
                return;
            }

            GalaxyScenario scenario = new GalaxyScenario();
            FileArchive archive = new FileArchive(LastUsedFileName.Insert(LastUsedFileName.Length - 7, "_quicksave_" + (lastQuickSaveNum - 1).ToString()), FileArchiveParams.OPEN_EXISTING | FileArchiveParams.READONLY);
            scenario.ReadContents(archive);
            archive.Dispose();

            ignoreGalaxyChanges = true;
            ignoreEntityChanges = true;
            // Reset empties the file name, which the next quick save and quick load build on.
            string usedFileName = LastUsedFileName;
            Reset(false);
            lastUsedFileName = usedFileName;
            CopyPropertiesFromScenario(scenario);
            CopyPlayersFromScenario(scenario);
            CopyStarsFromScenario(scenario);
            CopyTriggersFromScenario(scenario);
            CopyTemplatesFromScenario(scenario);
            ignoreGalaxyChanges = false;
            ignoreEntityChanges = false;

            OnAllChanged();
        }

        /// <summary>
        /// Raises onTemplateChanged once for every value of GalaxyTemplateChangeType, through
        /// OnChanged so the ignore flag still applies.
        /// </summary>
        protected void OnAllChanged()
        {
            foreach (GalaxyTemplateChangeType changeType in Enum.GetValues(typeof(GalaxyTemplateChangeType)))
            {
                OnChanged(changeType);
            }
        }
        
        /// <summary>
        /// Nothing happens when muted or when no listener is attached.
        /// </summary>
        protected void OnChanged(GalaxyTemplateChangeType changeType)
        {
            if (!ignoreGalaxyChanges)
            {
                if (onTemplateChanged != null)
                    onTemplateChanged(this, changeType);
            }
        }

        /// <summary>
        /// Only entities are told; the players list is not touched here.
        /// </summary>
        public void HandlePlayerNameChanged(String oldName, String newName)
        {
            foreach (GalaxyEntity entity in entities)
            {
                entity.HandlePlayerNameChanged(oldName, newName);
            }
        }

        /// <summary>
        /// A star's position change runs FixupGalaxy before listeners hear of it, so they see the
        /// star already pushed inside the map. FixupGalaxy sets ignoreEntityChanges while it moves
        /// stars, which stops those moves from coming back here and recursing; their own
        /// notifications are dropped.
        /// </summary>
        public void HandleEntityChanged(GalaxyEntity entity, GalaxyEntityChangeType changeType)
        {
            if (!ignoreEntityChanges)
            {
                if (changeType == GalaxyEntityChangeType.Position
                    && entity.GetType() == typeof(GalaxyStar))
                {   
                    FixupGalaxy();
                }

                if (onEntityChanged != null)
                    onEntityChanged(entity, changeType);
            }
        }

        /// <summary>
        /// Always forwarded; the ignore flags do not apply to player changes.
        /// </summary>
        public void HandlePlayerChanged(GalaxyPlayer player, GalaxyPlayerChangeType changeType)
        {
            if (onPlayerChanged != null)
                onPlayerChanged(player, changeType);
        }

        /// <summary>
        /// Searches the planets star by star and returns the first with the given design name, or
        /// null.
        /// </summary>
        public GalaxyPlanet GetPlanet(string name)
        {
            for (int starIndex = 0; starIndex < Stars.Count; starIndex++)
            {
                for (int planetIndex = 0; planetIndex < Stars[starIndex].Planets.Count; planetIndex++)
                {
                    if (Stars[starIndex].Planets[planetIndex].DesignName == name)
                    {
                        return Stars[starIndex].Planets[planetIndex];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Does nothing while ignoreGalaxyChanges is set. Star moves made here are hidden from
        /// HandleEntityChanged by ignoreEntityChanges, which is cleared at the end whatever its
        /// earlier value.
        /// </summary>
        public void FixupGalaxy()
        {
            if (ignoreGalaxyChanges == false)
            {
                ignoreEntityChanges = true;

                foreach (GalaxyStar star in stars)
                {
                    // Pushes each star separately so its left and top edges are at least 0; the
                    // rest of the map does not move with it. A star at X 30 with radius 100 gives
                    // floor(-70) = -70, so deltaX is 70 and X becomes 100. A star at X 150 gives 0
                    // and stays put.
                    int deltaX = -Math.Min(0, (int)Math.Floor(star.Position.X - star.Radius));
                    int deltaY = -Math.Min(0, (int)Math.Floor(star.Position.Y - star.Radius));

                    Size delta = new Size(deltaX, deltaY);
                    star.Position += delta;
                }

                // Starts from the current size, so the map only grows. A star at X 280 with radius
                // 100 needs ceil(380) = 380 and widens a 300-wide map to 380, while stars well
                // inside leave it at 300.
                float width = galaxyWidth;
                float height= galaxyHeight;
                foreach (GalaxyStar star in stars)
                {
                    width = Math.Max(width, (int)Math.Ceiling(star.Position.X + star.Radius));
                    height = Math.Max(height, (int)Math.Ceiling(star.Position.Y + star.Radius));
                }

                // The minimum sizes win when they are larger. The fields are set directly, so a
                // single Dimensions event covers both.
                galaxyWidth = Math.Max(MinGalaxyWidth, width);
                galaxyHeight = Math.Max(MinGalaxyHeight, height);

                OnChanged(GalaxyTemplateChangeType.Dimensions);

                ignoreEntityChanges = false;
            }
        }
    }
}
