/*
 * Drives a MainForm through mouse clicks, drags and key presses on its canvas and through its
 * combo boxes and property grid, then checks the galaxy template it edits. Every test starts from
 * the new map the form builds, laid out as in the class comment. At Zoom Level 2 a pixel is half a
 * galaxy unit, so the star's pixel (300, 300) is the point (150, 150). The template, the entity
 * combo box and the property grid share one selection, so a change on any side shows on the
 * others.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace GalaxyForge.Tests
{
    /// <summary>
    /// The window as the program makes it. On the new map, at Zoom Level 2, the star is drawn at
    /// pixel (300, 300) and its home planets at (140, 300) and (460, 300).
    /// </summary>
    public class EditorWindowTests
    {
        [Fact]
        public void AClickInStarModeAddsAStarAtTheConvertedPoint()
        {
            using (MainForm form = new MainForm())
            {
                form.creationTypeComboBox.SelectedItem = CreationType.Star;
                form.nextEntityComboBox.SelectedItem = "RedStar";

                // At Zoom Level 2 the pixel (500, 400) halves to the point (250, 200); the new map
                // has one star, so this one is Stars[1].
                Mouse.Click(form.galaxyCanvas, 500, 400);

                GalaxyStar star = form.galaxyTemplate.Stars[1];
                Assert.Equal(new Point(250, 200), star.Position);
                Assert.Equal("RedStar", star.Type);
                Assert.Contains(star, form.entityComboBox.Items.Cast<object>());
            }
        }

        [Fact]
        public void AClickInNoneModeSelectsWhatIsUnderItAndTheComboBoxFollowsBothWays()
        {
            using (MainForm form = new MainForm())
            {
                GalaxyTemplate template = form.galaxyTemplate;
                GalaxyStar star = template.Stars[0];

                // The star's own pixel selects it; the combo box and grid must follow.
                Mouse.Click(form.galaxyCanvas, 300, 300);
                Assert.Same(star, template.SelectedEntity);
                Assert.Same(star, form.entityComboBox.SelectedItem);
                Assert.Same(star, form.propertyGrid.SelectedObject);

                // (220, 302) lies on the line from the first home planet at (140, 300) to the star
                // at (300, 300), two pixels off it, so a lane with that planet as one end is
                // expected to be picked.
                Mouse.Click(form.galaxyCanvas, 220, 302);
                Assert.True(((GalaxyConnection)template.SelectedEntity).HasEndPoint(star.Planets[0]));

                // A click on empty space clears the selection, and the grid falls back to the
                // template itself.
                Mouse.Click(form.galaxyCanvas, 10, 10);
                Assert.Null(template.SelectedEntity);
                Assert.Null(form.entityComboBox.SelectedItem);
                Assert.Same(template, form.propertyGrid.SelectedObject);

                // Selecting in the combo box must set the template's selection, the reverse way of
                // the clicks above.
                form.entityComboBox.SelectedItem = star.Planets[1];
                Assert.Same(star.Planets[1], template.SelectedEntity);
            }
        }

        [Fact]
        public void DraggingAStarCarriesItsPlanetsAndTheDeleteKeyTakesThemAway()
        {
            using (MainForm form = new MainForm())
            {
                GalaxyStar star = form.galaxyTemplate.Stars[0];

                // The drag moves 40 by 20 pixels, which is 20 by 10 units: the star goes from
                // (150, 150) to (170, 160) and its planets from (70, 150) and (230, 150) to (90,
                // 160) and (250, 160).
                Mouse.Drag(form.galaxyCanvas, 300, 300, 340, 320);
                Assert.Equal(new Point(170, 160), star.Position);
                Assert.Equal(new[] { new Point(90, 160), new Point(250, 160) }, star.Planets.Select(planet => planet.Position));

                // Delete is expected to take the star with its planets and every other entity of
                // the new map, leaving the template and the combo box empty.
                Mouse.PressKey(form.galaxyCanvas, Keys.Delete);
                Assert.Empty(form.galaxyTemplate.Entities);
                Assert.Empty(form.entityComboBox.Items);
            }
        }

        [Fact]
        public void ConnectionModeAddsALaneOnlyBetweenTwoEndsThatCanTakeIt()
        {
            using (MainForm form = new MainForm())
            {
                GalaxyTemplate template = form.galaxyTemplate;
                GalaxyStar star = template.Stars[0];
                // A placed Frigate on the second home planet gives an entity that must not serve
                // as a lane end.
                template.AddPlacedEntity("Frigate", new Point(), star.Planets[1]);
                List<string> messages = new List<string>();
                form.galaxyCanvas.onMessage += messages.Add;
                form.creationTypeComboBox.SelectedItem = CreationType.Connection;

                // Each pair of clicks in connection mode picks two ends, and the canvas reports
                // the outcome through onMessage, collected here in order.
                Mouse.Click(form.galaxyCanvas, 140, 300);
                Mouse.Click(form.galaxyCanvas, 140, 300);
                Assert.Equal("No lane: both ends are the same.", messages.Last());
                // The new map already joins the two home planets and holds two lanes in all, so
                // this pair adds nothing.
                Mouse.Click(form.galaxyCanvas, 140, 300);
                Mouse.Click(form.galaxyCanvas, 460, 300);
                Assert.Equal("No lane: that lane exists already.", messages.Last());
                Assert.Equal(2, star.Connections.Count);

                // The star and the second home planet are not yet joined, so this pair adds a
                // third lane inside the star's system.
                Mouse.Click(form.galaxyCanvas, 300, 300);
                Mouse.Click(form.galaxyCanvas, 460, 300);
                Assert.Equal(3, star.Connections.Count);
                Assert.True(star.HasEquivalentConnection(star, star.Planets[1]));

                // The new star at (400, 150) units is drawn at pixel (800, 300) at this zoom.
                template.AddStar("BlueStar", new Point(400, 150));
                Mouse.Click(form.galaxyCanvas, 140, 300);
                Mouse.Click(form.galaxyCanvas, 800, 300);
                Assert.Equal("Lane added.", messages.Last());
                // The lane between the two stars counts as the same whichever end is clicked
                // first, so both repeats are refused and only one inter-star lane remains.
                Mouse.Click(form.galaxyCanvas, 140, 300);
                Mouse.Click(form.galaxyCanvas, 800, 300);
                Assert.Equal("No lane: that lane exists already.", messages.Last());
                Mouse.Click(form.galaxyCanvas, 800, 300);
                Mouse.Click(form.galaxyCanvas, 140, 300);
                Assert.Equal("No lane: that lane exists already.", messages.Last());
                Assert.Single(template.InterstarConnections);

                template.createType = CreationType.None;
                template.SelectedEntity = template.Entities.OfType<GalaxyPlacedEntity>().Single();
                // The placed Frigate is expected to be refused as a lane end.
                Assert.Equal(GalaxyTemplate.CanAddConnection.NotValidEntity, template.GetCanAddConnection((GalaxyPosEntity)template.SelectedEntity, star));
            }
        }

        [Fact]
        public void PlanetEntityAndAsteroidModesAddOnlyWhereTheyBelong()
        {
            using (MainForm form = new MainForm())
            {
                GalaxyTemplate template = form.galaxyTemplate;
                GalaxyStar star = template.Stars[0];
                GalaxyPlanet homePlanet = star.Planets[1];

                form.creationTypeComboBox.SelectedItem = CreationType.Planet;
                // (300, 140) is the point (150, 70), 80 units above the star, and becomes the new
                // planet; the click at (700, 300) adds nothing, leaving three planets.
                Mouse.Click(form.galaxyCanvas, 300, 140);
                Mouse.Click(form.galaxyCanvas, 700, 300);
                Assert.Equal(new Point(150, 70), star.Planets.Last().Position);
                Assert.Equal(3, star.Planets.Count);

                form.creationTypeComboBox.SelectedItem = CreationType.Entity;
                form.nextEntityComboBox.SelectedItem = "Carrier";
                // In entity mode a click on a planet places the chosen type on it, while the click
                // on empty space places nothing.
                Mouse.Click(form.galaxyCanvas, 460, 300);
                Mouse.Click(form.galaxyCanvas, 10, 10);
                Assert.Equal("Carrier", Assert.Single(homePlanet.PlacedEntities).Type);

                form.creationTypeComboBox.SelectedItem = CreationType.Asteroid;
                // The click on the star adds nothing; only the planet takes an asteroid, of the
                // default type MetalAsteroid.
                Mouse.Click(form.galaxyCanvas, 300, 300);
                Mouse.Click(form.galaxyCanvas, 460, 300);
                GalaxyPlacedAsteroid asteroid = Assert.Single(template.Entities.OfType<GalaxyPlacedAsteroid>());
                Assert.Same(homePlanet, asteroid.planet);
                Assert.Equal("MetalAsteroid", asteroid.Type);
            }
        }

        [Fact]
        public void TheGridEditsTheGalaxyItsPickersListThePlayersAndItsZoomZoomsTheCanvas()
        {
            using (MainForm form = new MainForm())
            {
                form.galaxyTemplate.SelectedEntity = null;
                Assert.Same(form.galaxyTemplate, form.propertyGrid.SelectedObject);
                form.galaxyTemplate.PixelsPerGalaxyUnit = 4;
                // OnPropertyValueChanged is protected, so it is invoked through reflection to
                // raise PropertyValueChanged as if the user had edited the grid, which makes the
                // form rescale the canvas.
                typeof(PropertyGrid).GetMethod("OnPropertyValueChanged", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(form.propertyGrid, new object[] { new PropertyValueChangedEventArgs(null, 2f) });

                // At 4 pixels a unit the expected 1200-pixel scroll area spans 300 units, and the
                // star at (150, 150) moves to pixel (600, 600).
                Assert.Equal(new Size(1200, 1200), form.galaxyCanvas.AutoScrollMinSize);
                Mouse.Click(form.galaxyCanvas, 600, 600);
                Assert.Same(form.galaxyTemplate.Stars[0], form.galaxyTemplate.SelectedEntity);

                // Items is not public, so it is read through reflection; it must list every
                // player's name in order, including one added after the form was built.
                PropertyInfo items = typeof(PlayerNameEditor).GetProperty("Items", BindingFlags.NonPublic | BindingFlags.Instance);
                form.galaxyTemplate.AddPlayer("Raiders", "Raiders");
                Assert.Equal(new[] { "NewPlayer0", "NewPlayer1", "Raiders" }, (string[])items.GetValue(new PlayerNameEditor(), null));
            }
        }
    }
}
