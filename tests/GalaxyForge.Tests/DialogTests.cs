/*
 * Drives the players, templates and triggers dialogs on a fresh GalaxyTemplate, through their
 * click handlers and named controls, and checks that each change reaches the template and the
 * planets that refer to it. Each test builds its own template, so its starting players, star and
 * home planets come from the GalaxyTemplate constructor. The handlers are called directly with a
 * null sender, so they must not depend on which control raised them.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace GalaxyForge.Tests
{
    public class DialogTests
    {
        /// <summary>
        /// A new template already holds NewPlayer0 and NewPlayer1, so the first added player is
        /// NewPlayer2, and the grid is expected to show it at once.
        /// </summary>
        [Fact]
        public void ThePlayersDialogAddsRenamesAndRemovesPlayers()
        {
            GalaxyTemplate template = new GalaxyTemplate();
            GalaxyPlanet homePlanet = template.Stars[0].Planets[0];
            using (PlayersDialog dialog = new PlayersDialog(template))
            {
                dialog.OnAddClicked(null, EventArgs.Empty);
                Assert.Same(template.GetPlayer("NewPlayer2"), dialog.playerPropertyGrid.SelectedObject);

                dialog.playerListBox.SelectedItem = template.Players[0];
                GalaxyPlayer player = (GalaxyPlayer)dialog.playerPropertyGrid.SelectedObject;
                // The second assignment reuses another player's name; the list at the end still
                // shows Blue, so the test expects a taken name to be refused and the first rename
                // to stand.
                player.DesignName = "Blue";
                player.DesignName = "NewPlayer1";
                // The first home planet belongs to Players[0], and its caption follows the rename
                // as the owner's name plus "-Home".
                Assert.Equal("Blue-Home", homePlanet.PaintCaption);
                Assert.Equal(new[] { "Blue", "NewPlayer1", "NewPlayer2" }, dialog.playerListBox.Items.Cast<object>().Select(item => item.ToString()));

                // Remove acts on the selected player, Blue, and the test expects its planet to
                // lose both owner and home flag and the grid to be cleared.
                dialog.OnRemoveClicked(null, EventArgs.Empty);
                Assert.Equal(new[] { "NewPlayer1", "NewPlayer2" }, template.Players.Select(p => p.DesignName));
                Assert.Equal("", homePlanet.Owner);
                Assert.False(homePlanet.IsHomePlanet);
                Assert.Null(dialog.playerPropertyGrid.SelectedObject);
            }
        }

        [Fact]
        public void TheTemplatesDialogAddsRenamesAndRemovesTemplatesAndPlanetsFollow()
        {
            GalaxyTemplate template = new GalaxyTemplate();
            GalaxyPlanet planet = template.Stars[0].Planets[0];
            // The planet refers to "Guards" before any such template exists, so the rename and
            // remove below must reach references made outside the dialog.
            planet.ItemsTemplate.AddSubTemplate("Guards");
            using (TemplatesDialog dialog = new TemplatesDialog(template))
            {
                // The second "Guards" is a duplicate and "" is empty, so only two templates are
                // kept; the message left shown is the one for the last, empty name.
                foreach (string name in new[] { "Guards", "Mines", "Guards", "" })
                {
                    dialog.nameTextBox.Text = name;
                    dialog.OnAddClicked(null, EventArgs.Empty);
                }
                Assert.Equal("A template needs a name.", dialog.messageLabel.Text);
                Assert.Equal(new[] { "Guards", "Mines" }, template.Templates.Select(t => t.Name));

                dialog.templateListBox.SelectedItem = "Guards";
                dialog.nameTextBox.Text = "Mines";
                // A rename onto an existing name is refused with a message, while the rename to
                // "Patrols" is expected to rewrite the planet's reference.
                dialog.OnRenameClicked(null, EventArgs.Empty);
                Assert.Equal("A template named 'Mines' exists already.", dialog.messageLabel.Text);
                dialog.nameTextBox.Text = "Patrols";
                dialog.OnRenameClicked(null, EventArgs.Empty);
                Assert.Equal(new[] { "Patrols" }, planet.ItemsTemplate.SubTemplates);

                dialog.templateListBox.SelectedItem = "Patrols";
                // Removing the template also drops it from the planet's sub-templates, so no
                // planet keeps a name with no template behind it.
                dialog.OnRemoveClicked(null, EventArgs.Empty);
                Assert.Equal("Mines", Assert.Single(template.Templates).Name);
                Assert.Empty(planet.ItemsTemplate.SubTemplates);
            }
        }

        [Fact]
        public void TheTriggersDialogAddsEditsAndRemovesTriggers()
        {
            GalaxyTemplate template = new GalaxyTemplate();
            using (TriggersDialog dialog = new TriggersDialog(template))
            {
                // Button.PerformClick raises Click only when the button can be selected, which
                // needs a visible form, so the dialog is shown before the Click helper is used.
                dialog.Show();
                dialog.OnAddClicked(null, EventArgs.Empty);
                dialog.OnAddClicked(null, EventArgs.Empty);
                // The trigger added last is taken to be the selected one, since the boxes typed
                // into below edit it and the list shows its new name.
                GalaxyTrigger trigger = template.Triggers[1];

                Type(dialog, "name", "Bounty");
                Type(dialog, "event.0", "ON_RESEARCH_X_FINISHED_BY_A");
                Type(dialog, "event.1", "NewPlayer0");
                // The event boxes event.0 to event.4 are joined with single spaces, so with
                // event.2 and event.3 left empty the text reads "NewPlayer0", three spaces, then
                // "3".
                Type(dialog, "event.4", "3");
                Click(dialog, "addAction");
                Click(dialog, "addAction");
                Type(dialog, "action0.0", "MESSAGE_ALL_PLAYERS_X");
                Type(dialog, "action1.0", "ADD_BOUNTY_X_TO_PLAYER_A");
                // The action boxes work the same way over action1.0 to action1.4: type, two empty
                // fields, "250", then an empty last field, which leaves the trailing space in the
                // text below.
                Type(dialog, "action1.3", "250");
                Assert.Equal("Bounty", dialog.triggerListBox.SelectedItem.ToString());
                Assert.Equal("ON_RESEARCH_X_FINISHED_BY_A NewPlayer0   3", trigger.events.ToString());

                // Removing the first action must leave the second intact, including the values
                // typed into it.
                Click(dialog, "removeAction0");
                Assert.Equal("ADD_BOUNTY_X_TO_PLAYER_A   250 ", Assert.Single(trigger.actions).ToString());

                // Remove takes the selected second trigger, so the first, still under its default
                // name "Trigger", stays, and the editing panel is emptied.
                dialog.OnRemoveClicked(null, EventArgs.Empty);
                Assert.Equal("Trigger", Assert.Single(template.Triggers).name);
                Assert.Empty(dialog.triggerPanel.Controls);
            }
        }

        /// <summary>
        /// Controls.Find searches nested controls by Name, and Single throws unless exactly one
        /// control has that name.
        /// </summary>
        static void Type(Form dialog, string boxName, string text)
        {
            dialog.Controls.Find(boxName, true).Single().Text = text;
        }

        /// <summary>
        /// Same lookup as Type; the control found must be a Button, or the cast throws.
        /// </summary>
        static void Click(Form dialog, string buttonName)
        {
            ((Button)dialog.Controls.Find(buttonName, true).Single()).PerformClick();
        }
    }
}
