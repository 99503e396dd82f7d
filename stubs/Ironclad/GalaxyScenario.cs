// Stand-in for the map-file library's scenario: the map as the file keeps it. FileArchive writes
// and reads every public field and property below, in the order they are declared.
using System;
using System.Drawing;
using Ironclad.Archive;

namespace Ironclad.Galaxy
{
    public enum PlanetConnectionType
    {
        Standard,
        Wormhole
    }

    /// <summary>
    /// The names the editor offers; index 0 is the default of a new star, planet and asteroid.
    /// </summary>
    public static class GalaxyScenarioDef
    {
        public static string[] StarNames = { "YellowStar", "BlueStar", "RedStar", "WhiteDwarf" };
        public static string[] PlanetNames = { "Terran", "TerranHome", "Desert", "Ice", "Volcanic", "GasGiant", "Random" };
        public static string[] PlayerTypes = { "Human", "Insectoid", "Machine" };
        public static string[] PlanetItemNames = { "Frigate", "Cruiser", "Carrier", "SpaceStation", "Turret" };
        public static string[] AsteroidNames = { "MetalAsteroid", "CrystalAsteroid" };
    }

    /// <summary>
    /// One recommended player combination, such as "2v2".
    /// </summary>
    public class GalaxyScenarioGameType
    {
        public string Name { get; set; } = "";

        public override string ToString()
        {
            return Name;
        }
    }

    public class GalaxyScenarioPlanetItemsTemplate
    {
        public string Name { get; set; } = "";
        public string[] SubTemplates { get; set; } = new string[0];

        public void AddSubTemplate(string name)
        {
            SubTemplates = GalaxyScenario.Append(SubTemplates, name);
        }

        public void RemoveSubTemplate(string name)
        {
            SubTemplates = Array.FindAll(SubTemplates, subTemplate => subTemplate != name);
        }
    }

    public class GalaxyScenarioPlayer
    {
        public string DesignName { get; set; }
        public string InGameName { get; set; }
        public string OverrideRaceName { get; set; }
        public int TeamIndex { get; set; }
        public int StartingCredits { get; set; }
        public int StartingMetal { get; set; }
        public int StartingCrystal { get; set; }
        public bool IsNormalPlayer { get; set; }
        public bool IsPiratePlayer { get; set; }
        public bool IsRebelPlayer { get; set; }
        public bool IsOccupationPlayer { get; set; }
        public bool IsMadVasariPlayer { get; set; }
        public bool IsMilitiaPlayer { get; set; }
        public bool IsMinorFactionPlayer { get; set; }
        public string PictureGroupName { get; set; }
        public int PictureGroupIndex { get; set; }
        public string ThemeGroupName { get; set; }
        public int ThemeGroupIndex { get; set; }
    }

    public class GalaxyScenarioEntity
    {
        public string Type { get; set; }
        public string Owner { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
    }

    public class GalaxyScenarioAsteroid
    {
        public string Type { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
        public int MaxRefineryCount { get; set; }
        public float RefineryRate { get; set; }
        public float ExtractionRate { get; set; }
    }

    /// <summary>
    /// A lane inside one star's system; each end is an index into the star's planets, -1 being
    /// the star itself.
    /// </summary>
    public class GalaxyScenarioConnection
    {
        public int PlanetIndexA { get; set; }
        public int PlanetIndexB { get; set; }
        public PlanetConnectionType ConnectionType { get; set; }
        public float SpawnProbability { get; set; }
    }

    public class GalaxyScenarioInterStarConnection : GalaxyScenarioConnection
    {
        public int StarIndexA { get; set; }
        public int StarIndexB { get; set; }
    }

    public class GalaxyScenarioPlanet
    {
        public Point Pos { get; set; }
        public string Type { get; set; }
        public string Owner { get; set; }
        public bool IsHomePlanet { get; set; }
        public int NormalStartUpgradeLevelForPopulation { get; set; }
        public int NormalStartUpgradeLevelForCivilianModules { get; set; }
        public int NormalStartUpgradeLevelForTacticalModules { get; set; }
        public int NormalStartUpgradeLevelForArtifacts { get; set; }
        public int NormalStartUpgradeLevelForInfrastructure { get; set; }
        public int QuickStartUpgradeLevelForPopulation { get; set; }
        public int QuickStartUpgradeLevelForCivilianModules { get; set; }
        public int QuickStartUpgradeLevelForTacticalModules { get; set; }
        public int QuickStartUpgradeLevelForArtifacts { get; set; }
        public int QuickStartUpgradeLevelForInfrastructure { get; set; }
        public string DesignName { get; set; }
        public string InGameName { get; set; }
        public float SpawnProbability { get; set; }
        public bool UseDefaultTemplate { get; set; }
        public GalaxyScenarioPlanetItemsTemplate ItemsTemplate { get; set; } = new GalaxyScenarioPlanetItemsTemplate();
        public GalaxyScenarioAsteroid[] Asteroids { get; set; } = new GalaxyScenarioAsteroid[0];
        public GalaxyScenarioEntity[] Entities { get; set; } = new GalaxyScenarioEntity[0];

        public void AddAsteroid(GalaxyScenarioAsteroid asteroid)
        {
            Asteroids = GalaxyScenario.Append(Asteroids, asteroid);
        }

        public void AddEntity(GalaxyScenarioEntity entity)
        {
            Entities = GalaxyScenario.Append(Entities, entity);
        }
    }

    public class GalaxyScenarioStar
    {
        public string Type { get; set; }
        public Point Pos { get; set; }
        public float Radius { get; set; }
        public float SpawnProbability { get; set; }
        public string DesignName { get; set; }
        public string InGameName { get; set; }
        public GalaxyScenarioPlanet[] Planets { get; set; } = new GalaxyScenarioPlanet[0];
        public GalaxyScenarioConnection[] Connections { get; set; } = new GalaxyScenarioConnection[0];
        public GalaxyScenarioEntity[] Entities { get; set; } = new GalaxyScenarioEntity[0];

        public void AddPlanet(GalaxyScenarioPlanet planet)
        {
            Planets = GalaxyScenario.Append(Planets, planet);
        }

        public void AddConnection(GalaxyScenarioConnection connection)
        {
            Connections = GalaxyScenario.Append(Connections, connection);
        }

        public void AddEntity(GalaxyScenarioEntity entity)
        {
            Entities = GalaxyScenario.Append(Entities, entity);
        }
    }

    public class GalaxyScenarioEvent
    {
        public string typeWrite;
        public string paramStdFxdString;
        public string paramStdFxdString_2nd;
        public int paramInt_2;
    }

    public class GalaxyScenarioAction
    {
        public string typeWrite;
        public string paramStdFxdString;
        public string paramStdFxdString_2nd;
        public string paramStdFxdString_3rd;
        public float paramFloat;
    }

    /// <summary>
    /// One event and its actions.
    /// </summary>
    public class GalaxyScenarioTrigger
    {
        public GalaxyScenarioEvent events = new GalaxyScenarioEvent();
        public GalaxyScenarioAction[] actions = new GalaxyScenarioAction[0];

        public void AddEvent(GalaxyScenarioEvent scenarioEvent)
        {
            events = scenarioEvent;
        }

        public void AddAction(GalaxyScenarioAction action)
        {
            actions = GalaxyScenario.Append(actions, action);
        }
    }

    public class GalaxyScenario
    {
        /// <summary>
        /// A random map holds planets of type "Random" that Randomize makes concrete.
        /// </summary>
        public bool IsRandom { get; set; }
        public bool IsBrowsable { get; set; }
        public bool RandomizeStartingPositions { get; set; }
        public string BrowseName { get; set; }
        public string BrowsePictureName { get; set; }
        public string BrowseDescription { get; set; }
        public float GalaxyWidth { get; set; }
        public float GalaxyHeight { get; set; }
        public bool IsFirstCapitalShipIsFlagship { get; set; }
        public float PlanetArtifactDensity { get; set; }
        public float PlanetBonusDensity { get; set; }
        public float MetersPerGalaxyUnit { get; set; }
        public float PixelsPerGalaxyUnit { get; set; }
        public int NextStarNameUniqueId { get; set; }
        public int NextPlanetNameUniqueId { get; set; }
        public GalaxyScenarioGameType[] RecommendedGameTypes { get; set; } = new GalaxyScenarioGameType[0];
        public int[] NormalStartingHomePlanetLevels { get; set; } = new int[6];
        public int[] QuickStartingHomePlanetLevels { get; set; } = new int[6];
        public GalaxyScenarioPlanetItemsTemplate[] Templates { get; set; } = new GalaxyScenarioPlanetItemsTemplate[0];
        public GalaxyScenarioPlayer[] Players { get; set; } = new GalaxyScenarioPlayer[0];
        public GalaxyScenarioTrigger[] Triggers { get; set; } = new GalaxyScenarioTrigger[0];
        public GalaxyScenarioStar[] Stars { get; set; } = new GalaxyScenarioStar[0];
        public GalaxyScenarioInterStarConnection[] InterStarConnections { get; set; } = new GalaxyScenarioInterStarConnection[0];

        public void SetNormalStartingHomePlanetLevel(int index, int value)
        {
            NormalStartingHomePlanetLevels[index] = value;
        }

        public void SetQuickStartingHomePlanetLevel(int index, int value)
        {
            QuickStartingHomePlanetLevels[index] = value;
        }

        public void AddPlayer(GalaxyScenarioPlayer player)
        {
            Players = Append(Players, player);
        }

        public void AddStar(GalaxyScenarioStar star)
        {
            Stars = Append(Stars, star);
        }

        public void AddInterStarConnection(GalaxyScenarioInterStarConnection connection)
        {
            InterStarConnections = Append(InterStarConnections, connection);
        }

        public void AddTrigger(GalaxyScenarioTrigger trigger)
        {
            Triggers = Append(Triggers, trigger);
        }

        /// <summary>
        /// Gives each planet of type "Random" a type drawn with the seed from the other planet
        /// names, so the map is no longer random.
        /// </summary>
        public void Randomize(int seed)
        {
            Random random = new Random(seed);
            string[] concreteNames = Array.FindAll(GalaxyScenarioDef.PlanetNames, name => name != "Random");
            foreach (GalaxyScenarioStar star in Stars)
            {
                foreach (GalaxyScenarioPlanet planet in star.Planets)
                {
                    if (planet.Type == "Random")
                    {
                        planet.Type = concreteNames[random.Next(concreteNames.Length)];
                    }
                }
            }
            IsRandom = false;
        }

        public void WriteContents(FileArchive archive)
        {
            archive.WriteObject(this);
        }

        public void ReadContents(FileArchive archive)
        {
            archive.ReadObject(this);
        }

        internal static T[] Append<T>(T[] items, T item)
        {
            Array.Resize(ref items, items.Length + 1);
            items[items.Length - 1] = item;
            return items;
        }
    }
}
