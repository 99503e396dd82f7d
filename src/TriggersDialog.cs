/*
 * Lists the template's triggers and rebuilds the right-hand panel from scratch for the selected
 * one. The panel holds a name box, a header row, a five-box row for the event, a row and a Remove
 * button for each action, and an Add Action button. Every box writes into the trigger on each
 * keystroke. Adding or removing an action changes the trigger's action list and rebuilds the
 * panel. shownTrigger and rebuildingList keep list refills from rebuilding the panel, which
 * matters while the name box is being typed in.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GalaxyForge
{
    /// <summary>
    /// Adds and removes the template's triggers and edits the name, the event and the actions of
    /// the selected one; what is typed goes straight into the trigger.
    /// </summary>
    public class TriggersDialog : Form
    {
        /// <summary>
        /// Headers are matched by index with PartFieldWidths and with the five values in AddPartRow
        /// and SetPartField, so all four must keep the same order and length.
        /// </summary>
        static readonly string[] PartFieldNames = { "Type", "Target A", "Target B", "Param X", "Param Y" };
        static readonly int[] PartFieldWidths = { 230, 110, 110, 110, 110 };

        GalaxyTemplate galaxyTemplate;
        /// <summary>
        /// The trigger whose controls fill the panel, or null when the panel is empty.
        /// </summary>
        GalaxyTrigger shownTrigger;
        bool rebuildingList;
        internal ListBox triggerListBox;
        internal Panel triggerPanel;

        public TriggersDialog(GalaxyTemplate _galaxyTemplate)
        {
            galaxyTemplate = _galaxyTemplate;
            Text = "Triggers";
            ClientSize = new Size(1080, 460);
            StartPosition = FormStartPosition.CenterParent;

            triggerListBox = PlayersDialog.CreateListBox(DockStyle.Left);
            triggerListBox.SelectedIndexChanged += delegate
            {
                if (!rebuildingList)
                    ShowTrigger(triggerListBox.SelectedItem as GalaxyTrigger);
            };

            triggerPanel = new Panel();
            triggerPanel.Dock = DockStyle.Fill;
            triggerPanel.AutoScroll = true;

            Controls.AddRange(new Control[] { triggerPanel, triggerListBox,
                PlayersDialog.CreateButtonPanel(this, new Button[] { PlayersDialog.CreateButton("Add", OnAddClicked), PlayersDialog.CreateButton("Remove", OnRemoveClicked) }) });
            RebuildTriggerList(null);
        }

        internal void OnAddClicked(object sender, EventArgs e)
        {
            galaxyTemplate.AddTrigger();
            // Selects the last trigger in the list.
            RebuildTriggerList(galaxyTemplate.Triggers[galaxyTemplate.Triggers.Count - 1]);
        }

        internal void OnRemoveClicked(object sender, EventArgs e)
        {
            GalaxyTrigger trigger = triggerListBox.SelectedItem as GalaxyTrigger;
            if (trigger != null)
            {
                galaxyTemplate.RemoveTrigger(trigger);
                RebuildTriggerList(null);
            }
        }

        void RebuildTriggerList(GalaxyTrigger selectedTrigger)
        {
            rebuildingList = true;
            PlayersDialog.FillListBox(triggerListBox, galaxyTemplate.Triggers, selectedTrigger);
            rebuildingList = false;
            // When the name box relists the trigger already shown, the panel is not rebuilt. The
            // box being typed in therefore stays in place with its focus.
            if (selectedTrigger != shownTrigger)
            {
                ShowTrigger(selectedTrigger);
            }
        }

        /// <summary>
        /// Lays out the trigger's name, its event and one row an action, each row with the five
        /// fields of a TriggerPart.
        /// </summary>
        void ShowTrigger(GalaxyTrigger trigger)
        {
            shownTrigger = trigger;
            triggerPanel.Controls.Clear();
            if (trigger == null)
            {
                return;
            }

            AddLabel("Name", 8, 12);
            TextBox nameTextBox = new TextBox();
            nameTextBox.Name = "name";
            nameTextBox.Text = trigger.name;
            nameTextBox.SetBounds(90, 8, 230, 20);
            // Each keystroke renames and relists the trigger so the list shows the new name.
            // Passing the same trigger keeps it selected and leaves the panel alone.
            nameTextBox.TextChanged += delegate
            {
                trigger.name = nameTextBox.Text;
                RebuildTriggerList(trigger);
            };
            triggerPanel.Controls.Add(nameTextBox);

            // After the loop, left is 90 + 235 + 4 × 115 = 785, just past the last column, where
            // the Remove buttons go.
            int left = 90;
            for (int field = 0; field < PartFieldNames.Length; field++)
            {
                AddLabel(PartFieldNames[field], left, 44);
                left += PartFieldWidths[field] + 5;
            }
            AddLabel("Event", 8, 68);
            AddPartRow(trigger.events, "event", 64);

            AddLabel("Actions", 8, 104);
            // Action rows start at 100, below the event row at 64, and step down 28 pixels each.
            int top = 100;
            for (int index = 0; index < trigger.actions.Count; index++)
            {
                TriggerPart action = trigger.actions[index];
                // Rows are named action0, action1 and so on, by their index in the list.
                AddPartRow(action, "action" + index, top);
                Button removeButton = PlayersDialog.CreateButton("Remove", delegate
                {
                    // Removes the captured part by reference. The panel is rebuilt because the
                    // later rows' indices shift.
                    trigger.actions.Remove(action);
                    ShowTrigger(trigger);
                });
                removeButton.Name = "removeAction" + index;
                // top - 1 lines the 23-pixel button up with the 20-pixel boxes.
                removeButton.SetBounds(left, top - 1, 70, 23);
                triggerPanel.Controls.Add(removeButton);
                top += 28;
            }

            Button addButton = PlayersDialog.CreateButton("Add Action", delegate
            {
                trigger.actions.Add(new TriggerPart());
                ShowTrigger(trigger);
            });
            addButton.Name = "addAction";
            // Placed 4 pixels below the last action row, or at 104 when there are no actions.
            addButton.SetBounds(90, top + 4, 100, 23);
            triggerPanel.Controls.Add(addButton);
        }

        void AddLabel(string text, int left, int top)
        {
            Label label = new Label();
            label.Text = text;
            label.AutoSize = true;
            label.Location = new Point(left, top);
            triggerPanel.Controls.Add(label);
        }

        /// <summary>
        /// Five boxes named rowName.0 to rowName.4, one for each field of the part.
        /// </summary>
        void AddPartRow(TriggerPart part, string rowName, int top)
        {
            // Values are read once. After that, the boxes only write back through SetPartField.
            string[] values = { part.actionConditionEvent, part.targetA, part.targetB, part.paramX, part.paramY };
            int left = 90;
            for (int field = 0; field < values.Length; field++)
            {
                TextBox fieldTextBox = new TextBox();
                fieldTextBox.Name = rowName + "." + field;
                fieldTextBox.Text = values[field];
                fieldTextBox.SetBounds(left, top, PartFieldWidths[field], 20);
                // A per-iteration copy: a for loop shares one variable, so handlers capturing
                // field would all see 5, which SetPartField ignores.
                int fieldIndex = field;
                // Writes into the captured part, which is the object held by the trigger.
                fieldTextBox.TextChanged += delegate { SetPartField(part, fieldIndex, fieldTextBox.Text); };
                triggerPanel.Controls.Add(fieldTextBox);
                left += PartFieldWidths[field] + 5;
            }
        }

        static void SetPartField(TriggerPart part, int field, string value)
        {
            // Indices follow the order of values in AddPartRow; any other index changes nothing.
            switch (field)
            {
                case 0:
                    part.actionConditionEvent = value;
                    break;
                case 1:
                    part.targetA = value;
                    break;
                case 2:
                    part.targetB = value;
                    break;
                case 3:
                    part.paramX = value;
                    break;
                case 4:
                    part.paramY = value;
                    break;
            }
        }
    }
}
