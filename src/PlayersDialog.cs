using System;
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
        bool rebuildingList;
        internal ListBox playerListBox;
        internal PropertyGrid playerPropertyGrid;

        public PlayersDialog(GalaxyTemplate _galaxyTemplate)
        {
            galaxyTemplate = _galaxyTemplate;
            Text = "Players";
            ClientSize = new Size(600, 420);
            StartPosition = FormStartPosition.CenterParent;

            playerListBox = new ListBox();
            playerListBox.Dock = DockStyle.Left;
            playerListBox.Width = 180;
            playerListBox.IntegralHeight = false;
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
            FormClosed += delegate { galaxyTemplate.onPlayerChanged -= OnPlayerChanged; };
            RebuildPlayerList(null);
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
            while (galaxyTemplate.GetPlayer("NewPlayer" + index) != null)
            {
                index++;
            }
            string name = "NewPlayer" + index;
            galaxyTemplate.AddPlayer(name, name);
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
            if (changeType == GalaxyPlayerChangeType.Name)
            {
                RebuildPlayerList(player);
            }
        }

        void RebuildPlayerList(GalaxyPlayer selectedPlayer)
        {
            rebuildingList = true;
            playerListBox.Items.Clear();
            foreach (GalaxyPlayer player in galaxyTemplate.Players)
            {
                playerListBox.Items.Add(player);
            }
            playerListBox.SelectedItem = selectedPlayer;
            rebuildingList = false;
            if (playerPropertyGrid.SelectedObject != selectedPlayer)
            {
                playerPropertyGrid.SelectedObject = selectedPlayer;
            }
        }
    }
}
