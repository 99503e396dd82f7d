/*
 * Tests GalaxyTemplate's in-memory editing: the default map, the lanes added automatically with
 * new planets, mirroring of the map and removal of lanes along with their endpoints. Each test
 * starts from a fresh template and checks its stars, planets and connections after calling its
 * edit methods.
 */
using System.Drawing;
using System.Linq;
using Xunit;

namespace GalaxyForge.Tests
{
    public class GalaxyTemplateTests
    {
        [Fact]
        public void ANewMapHasAStarAndTwoHomePlanetsJoinedByLanes()
        {
            GalaxyTemplate template = new GalaxyTemplate();

            GalaxyStar star = Assert.Single(template.Stars);
            Assert.Equal(new Point(150, 150), star.Position);
            Assert.Equal(new[] { "NewPlayer0", "NewPlayer1" }, template.Players.Select(player => player.DesignName));
            Assert.Equal(new[] { "NewPlayer0-Home", "NewPlayer1-Home" }, star.Planets.Select(planet => planet.PaintCaption));
            // One lane joins the star to its first home planet and one joins the two home planets,
            // so a new map holds exactly two.
            Assert.Equal(2, star.Connections.Count);
            Assert.True(star.HasEquivalentConnection(star, star.Planets[0]));
            // The first home planet was selected when the second was added.
            Assert.True(star.HasEquivalentConnection(star.Planets[0], star.Planets[1]));
        }

        [Fact]
        public void ANewPlanetWithNothingOfItsSystemSelectedGetsItsLaneToTheNearest()
        {
            GalaxyTemplate template = new GalaxyTemplate();
            GalaxyStar star = template.Stars[0];
            // Without a selection, AddPlanet has to choose the planet's lane partner itself, and
            // the test expects the planet nearest to (220, 200).
            template.SelectedEntity = null;

            GalaxyPlanet planet = template.AddPlanet("Ice", new Point(220, 200), star);

            Assert.True(star.HasEquivalentConnection(star.Planets[1], planet));
            // The two default lanes plus the new one make three.
            Assert.Equal(3, star.Connections.Count);
        }

        [Fact]
        public void FlipMapMirrorsStarsAndPutsPlanetsOnTheOtherSideOfTheirStar()
        {
            GalaxyTemplate template = new GalaxyTemplate();
            GalaxyStar star = template.Stars[0];
            // Moving the star off the map's middle lets the flip show up: 120 is mirrored to 180,
            // which is 300 minus 120, so the mirror line is at 150.
            star.Position = new Point(120, 150);
            GalaxyPlanet planet = star.Planets[0];
            // An entity and an asteroid are placed on the planet so the flip must carry them along
            // with it.
            GalaxyPlacedEntity entity = template.AddPlacedEntity("Frigate", new Point(), planet);
            template.AddPlacedAsteroid("MetalAsteroid", new Point(), planet);

            template.FlipMap();

            Assert.Equal(new Point(180, 150), star.Position);
            // The two home planets trade sides around the star and end up at 260 and 100.
            Assert.Equal(new[] { new Point(260, 150), new Point(100, 150) }, star.Planets.Select(p => p.Position));
            // The identity scale function leaves the rectangle in meters.
            RectangleF entityArea = entity.GetSelectablePixelRectangleF(meters => meters);
            // The entity's centre follows its planet to x = 260 galaxy units, converted with
            // MetersPerGalaxyUnit and offset by 1000.
            Assert.Equal(1000 + 260 * template.MetersPerGalaxyUnit, entityArea.X + entityArea.Width / 2);
        }

        [Fact]
        public void ARemovedStarOrPlanetTakesItsInterstarLanesAndTheMapStillOpens()
        {
            GalaxyTemplate template = new GalaxyTemplate();
            GalaxyStar firstStar = template.Stars[0];
            GalaxyStar secondStar = template.AddStar("BlueStar", new Point(400, 150));
            // Clearing the selection keeps farPlanet's automatic lane inside the second star's
            // system rather than tying it to the selected entity.
            template.SelectedEntity = null;
            GalaxyPlanet farPlanet = template.AddPlanet("Ice", new Point(420, 150), secondStar);
            // These three lanes cross between systems: planet to planet, star to star and planet
            // to star.
            template.AddConnection(firstStar.Planets[1], farPlanet);
            template.AddConnection(firstStar, secondStar);
            template.AddConnection(firstStar.Planets[0], secondStar);

            template.RemoveEntity(firstStar.Planets[0]);
            // Only the lane that ended at the removed home planet goes, and two remain.
            Assert.Equal(2, template.InterstarConnections.Count);
            // Both remaining lanes touch the second star or its planet, so removing the star must
            // take them too.
            template.RemoveEntity(secondStar);

            Assert.Empty(template.InterstarConnections);
            // The removed lanes must also be gone from the general entity list, not only from
            // InterstarConnections.
            Assert.Empty(template.Entities.OfType<GalaxyConnection>());
            using (TestFolder folder = new TestFolder())
            {
                // A reload of the saved map must succeed, which fails if any lane still points at
                // a removed endpoint.
                template.Save(folder.File("map.galaxy"));
                new GalaxyTemplate().Load(folder.File("map.galaxy"));
            }
        }
    }
}
