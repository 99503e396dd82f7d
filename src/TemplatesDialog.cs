/*
 * Lists the names of the template's planet item templates and copies a selected name into the text
 * box below. There it can be edited for Rename, or replaced for Add. CanUseName checks the typed
 * name before either change and writes the reason for a refusal in the red label. After each
 * change the list is rebuilt from the template's names and the affected name is selected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GalaxyForge
{
    /// <summary>
    /// Adds, renames and removes the template's planet item templates.
    /// </summary>
    public class TemplatesDialog : Form
    {
        GalaxyTemplate galaxyTemplate;
        internal ListBox templateListBox;
        internal TextBox nameTextBox;
        internal Label messageLabel;

        public TemplatesDialog(GalaxyTemplate _galaxyTemplate)
        {
            galaxyTemplate = _galaxyTemplate;
            Text = "Templates";
            ClientSize = new Size(420, 360);
            StartPosition = FormStartPosition.CenterParent;

            templateListBox = PlayersDialog.CreateListBox(DockStyle.Fill);
            templateListBox.SelectedIndexChanged += delegate
            {
                // Null when the list is refilled without a selection; the box then keeps its text.
                if (templateListBox.SelectedItem != null)
                    nameTextBox.Text = (string)templateListBox.SelectedItem;
            };

            nameTextBox = new TextBox();
            nameTextBox.Dock = DockStyle.Bottom;

            messageLabel = new Label();
            messageLabel.Dock = DockStyle.Bottom;
            messageLabel.ForeColor = Color.DarkRed;

            Controls.AddRange(new Control[] { templateListBox, nameTextBox, messageLabel,
                PlayersDialog.CreateButtonPanel(this, new Button[] { PlayersDialog.CreateButton("Add", OnAddClicked),
                    PlayersDialog.CreateButton("Rename", OnRenameClicked), PlayersDialog.CreateButton("Remove", OnRemoveClicked) }) });
            RebuildTemplateList(null);
        }

        internal void OnAddClicked(object sender, EventArgs e)
        {
            string name = nameTextBox.Text;
            // The typed name, not the selection, is what gets added.
            if (CanUseName(name))
            {
                galaxyTemplate.AddTemplate(name);
                RebuildTemplateList(name);
            }
        }

        internal void OnRenameClicked(object sender, EventArgs e)
        {
            string oldName = templateListBox.SelectedItem as string;
            string newName = nameTextBox.Text;
            if (oldName == null)
            {
                messageLabel.Text = "Select the template to rename.";
            }
            else if (CanUseName(newName))
            {
                // Takes the old and new names; a refused new name leaves the template untouched.
                galaxyTemplate.HandleTemplateNameChanged(oldName, newName);
                RebuildTemplateList(newName);
            }
        }

        /// <summary>
        /// HandleTemplateRemoved also tells the planets, which RemoveTemplate does not.
        /// </summary>
        internal void OnRemoveClicked(object sender, EventArgs e)
        {
            string name = templateListBox.SelectedItem as string;
            if (name != null)
            {
                galaxyTemplate.HandleTemplateRemoved(name);
                RebuildTemplateList(null);
            }
        }

        bool CanUseName(string name)
        {
            // Only the empty string is refused here, so a name of spaces passes.
            if (name == "")
            {
                messageLabel.Text = "A template needs a name.";
            }
            else if (galaxyTemplate.Templates.Exists(template => template.Name == name))
            {
                messageLabel.Text = "A template named '" + name + "' exists already.";
            }
            else
            {
                messageLabel.Text = "";
                return true;
            }
            return false;
        }

        void RebuildTemplateList(string selectedName)
        {
            // Selecting by name works because the list compares strings by value.
            PlayersDialog.FillListBox(templateListBox, galaxyTemplate.Templates.ConvertAll(template => template.Name), selectedName);
        }
    }
}
