/*
 * Lists the template's players on the left and edits the selected one in a property grid. Add and
 * Remove change the template and then rebuild the list. While the list is refilled, the
 * rebuildingList flag stops its SelectedIndexChanged from pushing passing selections into the
 * grid, and RebuildPlayerList sets the grid once afterwards. The dialog listens to player events
 * while it is open, so a renamed player is relisted, and unsubscribes on close. Its static list,
 * button and button-panel helpers are also used by the templates and triggers dialogs.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace GalaxyForge
{
    /// <summary>
    /// Adds, edits and removes the template's players.
    /// </summary>
    public class PlayersDialog : Form
    {
        GalaxyTemplate galaxyTemplate;
        /// <summary>
        /// True only while RebuildPlayerList refills the list.
        /// </summary>
        bool rebuildingList;
        internal ListBox playerListBox;
        internal PropertyGrid playerPropertyGrid;

        public PlayersDialog(GalaxyTemplate _galaxyTemplate)
        {
            galaxyTemplate = _galaxyTemplate;
            Text = "Players";
            ClientSize = new Size(600, 420);
            StartPosition = FormStartPosition.CenterParent;

            playerListBox = CreateListBox(DockStyle.Left);
            playerListBox.SelectedIndexChanged += delegate
            {
                if (!rebuildingList)
                    playerPropertyGrid.SelectedObject = playerListBox.SelectedItem;
            };

            playerPropertyGrid = new PropertyGrid();
            playerPropertyGrid.Dock = DockStyle.Fill;

            Controls.AddRange(new Control[] { playerPropertyGrid, playerListBox,
                CreateButtonPanel(this, new Button[] { CreateButton("Add", OnAddClicked), CreateButton("Remove", OnRemoveClicked) }) });

            galaxyTemplate.onPlayerChanged += OnPlayerChanged;
            // Without this, the template would keep calling the handler of a closed dialog and
            // rebuild its disposed list.
            FormClosed += delegate { galaxyTemplate.onPlayerChanged -= OnPlayerChanged; };
            RebuildPlayerList(null);
        }

        internal static ListBox CreateListBox(DockStyle dock)
        {
            ListBox listBox = new ListBox();
            listBox.Dock = dock;
            listBox.Width = 180;
            // False lets a docked list fill its height exactly instead of snapping to whole rows.
            listBox.IntegralHeight = false;
            return listBox;
        }

        /// <summary>
        /// Lists the items anew and selects the one given, or none.
        /// </summary>
        internal static void FillListBox(ListBox listBox, IEnumerable items, object selectedItem)
        {
            listBox.Items.Clear();
            foreach (object item in items)
            {
                listBox.Items.Add(item);
            }
            // A null selectedItem leaves nothing selected.
            listBox.SelectedItem = selectedItem;
        }

        internal static Button CreateButton(string text, EventHandler onClick)
        {
            Button button = new Button();
            button.Text = text;
            button.Click += onClick;
            return button;
        }

        /// <summary>
        /// The dialog's buttons, then a Close button that Escape presses too.
        /// </summary>
        internal static FlowLayoutPanel CreateButtonPanel(Form dialog, Button[] buttons)
        {
            FlowLayoutPanel buttonPanel = new FlowLayoutPanel();
            buttonPanel.Dock = DockStyle.Bottom;
            buttonPanel.Height = 34;
            buttonPanel.Controls.AddRange(buttons);
            Button closeButton = new Button();
            closeButton.Text = "Close";
            // A Cancel result closes a modal dialog when the button is clicked.
            closeButton.DialogResult = DialogResult.Cancel;
            buttonPanel.Controls.Add(closeButton);
            dialog.CancelButton = closeButton;
            return buttonPanel;
        }

        /// <summary>
        /// The new player gets the first design name NewPlayer0, NewPlayer1, ... that no player has.
        /// </summary>
        internal void OnAddClicked(object sender, EventArgs e)
        {
            int index = 0;
            // For example, with NewPlayer0 and NewPlayer2 taken, the loop stops at index 1.
            while (galaxyTemplate.GetPlayer("NewPlayer" + index) != null)
            {
                index++;
            }
            string name = "NewPlayer" + index;
            galaxyTemplate.AddPlayer(name, name);
            // The player is fetched back by name, so the list selects the object the template
            // holds.
            RebuildPlayerList(galaxyTemplate.GetPlayer(name));
        }

        /// <summary>
        /// The home flags go first: RemovePlayer clears the owners that RemovePlayerHomePlanet
        /// looks for.
        /// </summary>
        internal void OnRemoveClicked(object sender, EventArgs e)
        {
            GalaxyPlayer player = playerListBox.SelectedItem as GalaxyPlayer;
            if (player != null)
            {
                galaxyTemplate.RemovePlayerHomePlanet(player.DesignName);
                galaxyTemplate.RemovePlayer(player);
                RebuildPlayerList(null);
            }
        }

        void OnPlayerChanged(GalaxyPlayer player, GalaxyPlayerChangeType changeType)
        {
            // Only a rename changes the text the list shows; other edits show in the grid.
            if (changeType == GalaxyPlayerChangeType.Name)
            {
                RebuildPlayerList(player);
            }
        }

        void RebuildPlayerList(GalaxyPlayer selectedPlayer)
        {
            rebuildingList = true;
            FillListBox(playerListBox, galaxyTemplate.Players, selectedPlayer);
            rebuildingList = false;
            // The grid is only reassigned when it shows a different object.
            if (playerPropertyGrid.SelectedObject != selectedPlayer)
            {
                playerPropertyGrid.SelectedObject = selectedPlayer;
            }
        }
    }
}
