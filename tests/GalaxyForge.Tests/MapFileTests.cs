/*
 * Tests GalaxyTemplate's file handling: a full save and load round trip, random scenarios made
 * concrete on load, failed loads and saves that leave map and file untouched, and the numbering of
 * quick saves and auto saves. Each test writes into a TestFolder that the using block disposes at
 * its end. Most tests first call Save so the template has a map file name, and the quick and auto
 * saves name their files after it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Ironclad.Archive;
using Ironclad.Galaxy;
using Xunit;

namespace GalaxyForge.Tests
{
    public class MapFileTests
    {
        [Fact]
        public void SaveAndLoadKeepEveryPartOfTheMap()
        {
            using (TestFolder folder = new TestFolder())
            {
                GalaxyTemplate template = new GalaxyTemplate();
                GalaxyPlanet homePlanet = template.Stars[0].Planets[0];
                GalaxyStar secondStar = template.AddStar("BlueStar", new Point(400, 150));
                // Gives the map one lane between systems to check after the reload.
                template.AddConnection(homePlanet, secondStar);
                template.NextEntity = "Cruiser";
                template.AddPlacedEntity("Cruiser", new Point(), homePlanet);
                template.NextEntity = "CrystalAsteroid";
                template.AddPlacedAsteroid("CrystalAsteroid", new Point(), homePlanet).RefineryRate = 1.5f;
                template.AddPlayer("Raiders", "The Raiders");
                GalaxyPlayer raiders = template.GetPlayer("Raiders");
                raiders.PictureGroupName = "Portraits";
                raiders.PictureGroupIndex = 3;
                raiders.ThemeGroupName = "Dark";
                raiders.ThemeGroupIndex = 2;
                template.AddTemplate("Defenses");
                template.AddTrigger();
                GalaxyTrigger trigger = template.Triggers[0];
                // The event fills X, Y and A, so the round trip checks every field that ToString
                // shows.
                trigger.events = new TriggerPart { actionConditionEvent = "ON_RESEARCH_X_FINISHED_BY_A", paramX = "Lasers", paramY = "3", targetA = "Raiders" };
                trigger.actions.Add(new TriggerPart { actionConditionEvent = "MESSAGE_ALL_PLAYERS_X", paramX = "Hello" });
                trigger.actions.Add(new TriggerPart { actionConditionEvent = "ADD_BOUNTY_X_TO_PLAYER_A", paramX = "250", targetA = "Raiders" });
                string fileName = folder.File("map.galaxy");
                template.Save(fileName);

                GalaxyTemplate loaded = new GalaxyTemplate();
                loaded.Load(fileName);
                // The file just opened is not held open.
                loaded.Save(fileName);

                Assert.Equal(new[] { "YellowStar", "BlueStar" }, loaded.Stars.Select(star => star.Type));
                Assert.Equal(new Point(400, 150), loaded.Stars[1].Position);
                GalaxyPlanet loadedHome = loaded.Stars[0].Planets[0];
                Assert.Equal("NewPlayer0", loadedHome.Owner);
                Assert.True(loadedHome.IsHomePlanet);
                // The lane between the two home planets must survive the file.
                Assert.True(loaded.Stars[0].HasEquivalentConnection(loadedHome, loaded.Stars[0].Planets[1]));
                GalaxyConnection interstarConnection = Assert.Single(loaded.InterstarConnections);
                // Assert.Same proves that the loaded lane's endpoints are the loaded planet and
                // star objects themselves, not separate copies.
                Assert.Same(loadedHome, interstarConnection.EndPointA);
                Assert.Same(loaded.Stars[1], interstarConnection.EndPointB);
                Assert.Equal("Cruiser", Assert.Single(loadedHome.PlacedEntities).Type);
                GalaxyPlacedAsteroid asteroid = Assert.Single(loaded.Entities.OfType<GalaxyPlacedAsteroid>());
                Assert.Equal("CrystalAsteroid", asteroid.Type);
                Assert.Equal(1.5f, asteroid.RefineryRate);
                // The loaded asteroid must point at the same loaded home planet object.
                Assert.Same(loadedHome, asteroid.planet);
                GalaxyPlayer loadedRaiders = loaded.GetPlayer("Raiders");
                Assert.Equal("The Raiders", loadedRaiders.InGameName);
                Assert.Equal(new object[] { "Portraits", 3, "Dark", 2 },
                    new object[] { loadedRaiders.PictureGroupName, loadedRaiders.PictureGroupIndex, loadedRaiders.ThemeGroupName, loadedRaiders.ThemeGroupIndex });
                Assert.Equal("Defenses", Assert.Single(loaded.Templates).Name);
                GalaxyTrigger loadedTrigger = Assert.Single(loaded.Triggers);
                // ToString puts the event name, target A, an empty field, X and Y in that order,
                // joined by single spaces, so an empty field leaves two spaces in a row.
                Assert.Equal("ON_RESEARCH_X_FINISHED_BY_A Raiders  Lasers 3", loadedTrigger.events.ToString());
                // The message action has no target, so its line keeps the empty A and Y positions
                // as spaces.
                Assert.Equal(new[] { "MESSAGE_ALL_PLAYERS_X   Hello ", "ADD_BOUNTY_X_TO_PLAYER_A Raiders  250 " },
                    loadedTrigger.actions.Select(action => action.ToString()));
            }
        }

        [Fact]
        public void LoadMakesARandomMapConcreteWithAnotherDrawEachTime()
        {
            using (TestFolder folder = new TestFolder())
            {
                // The scenario is written straight into an archive to give a random map that
                // GalaxyTemplate itself cannot save.
                GalaxyScenario scenario = new GalaxyScenario();
                scenario.IsRandom = true;
                scenario.MetersPerGalaxyUnit = 25000;
                GalaxyScenarioStar scenarioStar = new GalaxyScenarioStar { Type = "YellowStar", Pos = new Point(150, 150), Radius = 100 };
                for (int index = 0; index < 8; index++)
                {
                    // Eight planets of type "Random" at distinct positions make it unlikely that
                    // two draws give the same list of types.
                    scenarioStar.AddPlanet(new GalaxyScenarioPlanet { Type = "Random", Pos = new Point(80 + index * 20, 150), Owner = "" });
                }
                scenario.AddStar(scenarioStar);
                string fileName = folder.File("random.galaxy");
                // Disposing the archive closes the file before Load reads it.
                using (FileArchive archive = new FileArchive(fileName, FileArchiveParams.CREATE_NEW))
                {
                    scenario.WriteContents(archive);
                }

                GalaxyTemplate template = new GalaxyTemplate();
                template.Load(fileName);
                string[] firstDraw = template.Stars[0].Planets.Select(planet => planet.Type).ToArray();
                // A second Load of the same file must draw the random planets again.
                template.Load(fileName);
                string[] secondDraw = template.Stars[0].Planets.Select(planet => planet.Type).ToArray();

                // Each drawn type must be a real planet name and never "Random" again.
                Assert.All(firstDraw.Concat(secondDraw), type => Assert.Contains(type, GalaxyScenarioDef.PlanetNames.Where(name => name != "Random")));
                Assert.NotEqual(firstDraw, secondDraw);
            }
        }

        [Fact]
        public void LoadOfAMissingOrBrokenFileThrowsAndKeepsTheMap()
        {
            using (TestFolder folder = new TestFolder())
            {
                GalaxyTemplate template = new GalaxyTemplate();
                string fileName = folder.File("map.galaxy");
                // Saving first creates a valid file and sets LastUsedFileName, and the lines kept
                // here are used to build a truncated copy.
                template.Save(fileName);
                string[] lines = File.ReadAllLines(fileName);
                // A second star marks the current map, so the test can see whether a failed load
                // replaced it.
                template.AddStar("RedStar", new Point(400, 150));

                Assert.Throws<FileNotFoundException>(() => template.Load(folder.File("missing.galaxy")));
                File.WriteAllLines(fileName, lines.Take(20));
                Assert.Contains("Line 21", Assert.Throws<InvalidDataException>(() => template.Load(fileName)).Message);
                File.WriteAllText(fileName, "IsRandom=False\nIsBrowsable=perhaps\n");
                Assert.Contains("Line 2", Assert.Throws<InvalidDataException>(() => template.Load(fileName)).Message);

                // None of the three failed loads replaced the map or the file name.
                Assert.Equal(2, template.Stars.Count);
                Assert.Equal(fileName, template.LastUsedFileName);
            }
        }

        [Fact]
        public void SaveOfATriggerNumberThatDoesNotParseIsRefusedAndLeavesTheFile()
        {
            using (TestFolder folder = new TestFolder())
            {
                GalaxyTemplate template = new GalaxyTemplate();
                string fileName = folder.File("map.galaxy");
                template.Save(fileName);
                string saved = File.ReadAllText(fileName);
                template.AddTrigger();
                // Y is left unset, so the event's number cannot parse when Save writes it.
                template.Triggers[0].events.actionConditionEvent = "ON_RESEARCH_X_FINISHED_BY_A";

                Assert.Throws<FormatException>(() => template.Save(fileName));
                // The refused save must not have overwritten the file saved earlier.
                Assert.Equal(saved, File.ReadAllText(fileName));
            }
        }

        [Fact]
        public void QuickSaveAndQuickLoadWorkAgainAndAgain()
        {
            using (TestFolder folder = new TestFolder())
            {
                string workingFolder = Environment.CurrentDirectory;
                // The working directory is process-wide, so it is moved into the test folder and
                // restored in finally; quick saves made without a map file name end up there.
                Environment.CurrentDirectory = folder.Path;
                try
                {
                    GalaxyTemplate template = new GalaxyTemplate();
                    string fileName = folder.File("map.galaxy");
                    template.Save(fileName);
                    // Each QuickSave takes the next number: 0 here, then 1 with two stars.
                    template.QuickSave();
                    template.AddStar("RedStar", new Point(400, 150));
                    template.QuickSave();
                    template.AddStar("RedStar", new Point(400, 400));

                    // QuickLoad reads the newest quick save, number 1 with two stars, so the third
                    // star is gone, and LastUsedFileName still names the map file.
                    template.QuickLoad();
                    Assert.Equal(2, template.Stars.Count);
                    Assert.Equal(fileName, template.LastUsedFileName);
                    template.Stars[1].Type = "WhiteDwarf";
                    // This save becomes number 2, and the next QuickLoad must restore "WhiteDwarf"
                    // from it.
                    template.QuickSave();
                    template.Stars[1].Type = "BlueStar";
                    template.QuickLoad();
                    Assert.Equal("WhiteDwarf", template.Stars[1].Type);

                    // After Reset(true) the quick saves lose the map-name prefix but keep
                    // counting, so they are numbered 3 and 4 rather than starting again at 0.
                    template.Reset(true);
                    template.QuickSave();
                    template.QuickSave();
                    Assert.Equal(new[] { "map_quicksave_0.galaxy", "map_quicksave_1.galaxy", "map_quicksave_2.galaxy", "quicksave_3.galaxy", "quicksave_4.galaxy" },
                        Directory.GetFiles(folder.Path, "*quicksave_*").Select(Path.GetFileName).OrderBy(name => name));
                }
                finally
                {
                    Environment.CurrentDirectory = workingFolder;
                }
            }
        }

        [Fact]
        public void AutoSaveWritesANewNumberedFileBesideTheMapEachTime()
        {
            using (TestFolder folder = new TestFolder())
            {
                GalaxyTemplate template = new GalaxyTemplate();
                template.Save(folder.File("map.galaxy"));
                // Each AutoSave adds a new file beside map.galaxy, numbered 0 and then 1, without
                // replacing the one before.
                template.AutoSave();
                template.AutoSave();

                Assert.Equal(new[] { "map_autosave_0.galaxy", "map_autosave_1.galaxy" },
                    Directory.GetFiles(folder.Path, "*autosave_*").Select(Path.GetFileName).OrderBy(name => name));
            }
        }
    }
}
