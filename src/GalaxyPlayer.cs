/*
 * Holds an editable scenario player (names, team, starting resources, faction flags and picture or
 * theme group choices) and converts it to and from the saved GalaxyScenarioPlayer record. Most
 * setters report changes to the owning template. DesignName also keeps design names unique and
 * tells the template about renames so it can update references. TeamIndex is limited through the
 * template, and PlanetCount is asked of the template by design name.
 */
using System.ComponentModel;
using System.Drawing.Design;

using Ironclad.Galaxy;

namespace GalaxyForge
{
	public class GalaxyPlayer
	{
        /// <summary>
        /// Copies the player field by field into a new scenario record. CanColonizePlanets is not
        /// part of the record.
        /// </summary>
        public static GalaxyScenarioPlayer ToScenario(GalaxyPlayer player)
        {
            GalaxyScenarioPlayer sp = new GalaxyScenarioPlayer();
            sp.DesignName = player.DesignName;
            sp.TeamIndex = player.TeamIndex;
            sp.StartingCredits = player.StartingCredits;
            sp.StartingMetal = player.StartingMetal;
            sp.StartingCrystal = player.StartingCrystal;
            sp.OverrideRaceName = player.OverrideRaceName;
            sp.InGameName = player.InGameName;
            sp.IsNormalPlayer = player.IsNormalPlayer;
            sp.IsPiratePlayer = player.IsPiratePlayer;
            sp.IsRebelPlayer = player.IsRebelPlayer;
            sp.IsOccupationPlayer = player.IsOccupationPlayer;
            sp.IsMadVasariPlayer = player.IsMadVasariPlayer;
            sp.IsMilitiaPlayer = player.IsMilitiaPlayer;
            sp.IsMinorFactionPlayer = player.IsMinorFactionPlayer;
            sp.PictureGroupName = player.PictureGroupName;
            sp.PictureGroupIndex = player.PictureGroupIndex;
            sp.ThemeGroupName = player.ThemeGroupName;
            sp.ThemeGroupIndex = player.ThemeGroupIndex;
            return sp;
        }

        /// <summary>
        /// The constructor takes the design name directly, so the uniqueness check in the
        /// DesignName setter does not run on load. The remaining values go through the setters, so
        /// TeamIndex is bounded by the template and several of them send change notifications.
        /// </summary>
        public static GalaxyPlayer FromScenario(GalaxyTemplate galaxyTemplate, GalaxyScenarioPlayer scenarioPlayer)
        {
            GalaxyPlayer player = new GalaxyPlayer(galaxyTemplate, scenarioPlayer.DesignName, scenarioPlayer.InGameName);
            player.TeamIndex = scenarioPlayer.TeamIndex;
            player.StartingCredits = scenarioPlayer.StartingCredits;
            player.StartingMetal = scenarioPlayer.StartingMetal;
            player.StartingCrystal = scenarioPlayer.StartingCrystal;
            player.OverrideRaceName = scenarioPlayer.OverrideRaceName;
            player.IsNormalPlayer = scenarioPlayer.IsNormalPlayer;
            player.IsPiratePlayer = scenarioPlayer.IsPiratePlayer;
            player.IsRebelPlayer = scenarioPlayer.IsRebelPlayer;
            player.IsOccupationPlayer = scenarioPlayer.IsOccupationPlayer;
            player.IsMadVasariPlayer = scenarioPlayer.IsMadVasariPlayer;
            player.IsMilitiaPlayer = scenarioPlayer.IsMilitiaPlayer;
            player.IsMinorFactionPlayer = scenarioPlayer.IsMinorFactionPlayer;
            
            player.PictureGroupName = scenarioPlayer.PictureGroupName;
            player.PictureGroupIndex = scenarioPlayer.PictureGroupIndex;
            player.ThemeGroupName = scenarioPlayer.ThemeGroupName;
            player.ThemeGroupIndex = scenarioPlayer.ThemeGroupIndex;

            return player;
        }

        private string designName;
        private string inGameName;
        private string overrideRaceName;
        private int teamIndex;
        private int startingCredits;
        private int startingMetal;
        private int startingCrystal;

        private bool isNormalPlayer;
        private bool isPiratePlayer;
        private bool isRebelPlayer;
        private bool isOccupationPlayer;
        private bool isMadVasariPlayer;
        private bool isMilitiaPlayer;
        private bool isMinorFactionPlayer;
        private bool canColonizePlanets;
        private string pictureGroupName;
        private int pictureGroupIndex;
        private string themeGroupName;
        private int themeGroupIndex;

        private GalaxyTemplate galaxyTemplate;

		/// <summary>
		/// New players start with no team (-1), with the template's default starting resources, and
		/// as a normal player that can colonize planets. Group names start empty and group indices
		/// at -1. The template is read for its defaults before it is stored.
		/// </summary>
		public GalaxyPlayer(GalaxyTemplate galaxyTemplate, string designName, string inGameName)
		{
			this.designName = designName;
			this.inGameName = inGameName;
			this.teamIndex = -1;
			this.startingCredits = galaxyTemplate.DefaultPlayerStartingCredits;
			this.startingMetal = galaxyTemplate.DefaultPlayerStartingMetal;
			this.startingCrystal = galaxyTemplate.DefaultPlayerStartingCrystal;
            this.galaxyTemplate = galaxyTemplate;
            this.overrideRaceName = "";

            isNormalPlayer = true;
            isPiratePlayer = false;
            isRebelPlayer = false;
            isOccupationPlayer = false;
            isMadVasariPlayer = false;
            isMilitiaPlayer = false;
            isMinorFactionPlayer = false;
            canColonizePlanets = true;
            pictureGroupName = "";
            pictureGroupIndex = -1;
            themeGroupName = "";
            themeGroupIndex = -1;
		}

		public string DesignName
		{
			get { return designName; }
			// An empty name, or a name any listed player already has, is ignored without error. If
			// this player is in the template's list, assigning its current name is also ignored.
			// On a rename the new name is stored first. The template then gets the old and new
			// names so it can update anything that refers to the player by name, and is then told
			// the player changed.
			set 
			{ 
				if (value != "")
				{
					bool nameAlreadyExists = false;

					foreach (GalaxyPlayer player in galaxyTemplate.Players)
					{
						if (player.DesignName == value)
						{
							nameAlreadyExists = true;
						}
					}

					if (!nameAlreadyExists)
					{
						string oldName = designName;
                        designName = value;

                        galaxyTemplate.HandlePlayerNameChanged(oldName, value);      
                        galaxyTemplate.HandlePlayerChanged(this, GalaxyPlayerChangeType.Name);
					}
				}
			}
		}

		public string InGameName
		{
			get { return inGameName; }
            set
            {
                inGameName = value;
                galaxyTemplate.HandlePlayerChanged(this, GalaxyPlayerChangeType.Name);
            }
		}

        public string PictureGroupName
        {
            get { return pictureGroupName; }
            set 
            {
                pictureGroupName = value;
                galaxyTemplate.HandlePlayerChanged(this, GalaxyPlayerChangeType.MinorProperty);
            }
        }

        public int PictureGroupIndex
        {
            get { return pictureGroupIndex; }
            set 
            {
                pictureGroupIndex = value;
                galaxyTemplate.HandlePlayerChanged(this, GalaxyPlayerChangeType.MinorProperty);
            }
        }

        public int ThemeGroupIndex
        {
            get { return themeGroupIndex; }
            set 
            {
                themeGroupIndex = value;
                galaxyTemplate.HandlePlayerChanged(this, GalaxyPlayerChangeType.MinorProperty);
            }
        }

        public string ThemeGroupName
        {
            get { return themeGroupName; }
            set
            {
                themeGroupName = value;
                galaxyTemplate.HandlePlayerChanged(this, GalaxyPlayerChangeType.MinorProperty);
            }
        }

        /// <summary>
        /// The faction flags, CanColonizePlanets, the starting resources and OverrideRaceName are
        /// stored without notifying the template, unlike the name, group and team setters.
        /// </summary>
        [Browsable(false)]
        public bool IsNormalPlayer
        {
            get {  return isNormalPlayer; }
            set { isNormalPlayer = value; }
        }

        [Browsable(false)]
        public bool IsPiratePlayer
        {
            get { return isPiratePlayer; }
            set { isPiratePlayer = value; }
        }

        [Browsable(false)]
        public bool IsRebelPlayer
        {
            get { return isRebelPlayer; }
            set { isRebelPlayer = value; }
        }

        [Browsable(false)]
        public bool IsOccupationPlayer
        {
            get { return isOccupationPlayer; }
            set { isOccupationPlayer = value; }
        }

        [Browsable(false)]
        public bool IsMadVasariPlayer
        {
            get { return isMadVasariPlayer; }
            set { isMadVasariPlayer = value; }
        }

        [Browsable(false)]
        public bool IsMilitiaPlayer
        {
            get { return isMilitiaPlayer; }
            set { isMilitiaPlayer = value; }
        }

        [Browsable(false)]
        public bool IsMinorFactionPlayer
        {
            get { return isMinorFactionPlayer; }
            set { isMinorFactionPlayer = value; }
        }

        [Browsable(false)]
        public bool CanColonizePlanets
        {
            get { return canColonizePlanets; }
            set { canColonizePlanets = value; }
        }

        public int TeamIndex
		{
			get { return teamIndex; }
			// The requested value is passed through GetBoundedTeamIndex, so the stored index may
			// differ from what was assigned.
			set 
			{ 
				teamIndex = galaxyTemplate.GetBoundedTeamIndex(value);
                galaxyTemplate.HandlePlayerChanged(this, GalaxyPlayerChangeType.MinorProperty);
			}
		}

		/// <summary>
		/// The count is looked up by design name each time, so it follows renames made through
		/// DesignName.
		/// </summary>
		public int PlanetCount
		{
			get { return galaxyTemplate.GetPlayerPlanetCount(designName); }
		}

		public int StartingCredits
		{
			get { return startingCredits; }
			set { startingCredits = value; }
		}

		public int StartingMetal
		{
			get { return startingMetal; }
			set { startingMetal = value; }
		}

		public int StartingCrystal
		{
			get { return startingCrystal; }
			set { startingCrystal = value; }
		}

		[Editor(typeof(PlayerRaceNameEditor), typeof(UITypeEditor))]
		public string OverrideRaceName
		{
			get { return overrideRaceName; }
			set { overrideRaceName = value; }
		}

        public override string ToString()
        {
            return designName;
        }
	}
}
