/*
 * Builds the editor window around one GalaxyTemplate, shared by the canvas, the side panel's
 * pickers and combo box, the property grid and the edit dialogs. The creation-type picker sets the
 * template's createType and refills the next-entity picker, whose choice becomes NextEntity;
 * canvas clicks then use both. Template and entity events keep the property grid on the selected
 * entity, or on the template when nothing is selected, and refresh it when the shown object
 * changes. Menu file actions and a five-minute timer all go through RunFileAction, which shows
 * errors in a message box and then restores NextEntity and the title.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Ironclad.Galaxy;

namespace GalaxyForge
{
    /// <summary>
    /// The editor window: the canvas, the pickers for what a click adds, the entity combo box and
    /// the property grid, all on one GalaxyTemplate.
    /// </summary>
    public class MainForm : Form
    {
        const string GalaxyFileFilter = "Galaxy files (*.galaxy)|*.galaxy|All files (*.*)|*.*";

        internal GalaxyTemplate galaxyTemplate;
        internal GalaxyCanvas galaxyCanvas;
        internal GalaxyEntityComboBox entityComboBox;
        internal PropertyGrid propertyGrid;
        internal ComboBox creationTypeComboBox;
        internal ComboBox nextEntityComboBox;
        ToolStripStatusLabel statusLabel;
        Timer autoSaveTimer;

        public MainForm()
        {
            galaxyTemplate = new GalaxyTemplate();
            ClientSize = new Size(1100, 720);

            galaxyCanvas = new GalaxyCanvas(galaxyTemplate);
            galaxyCanvas.Dock = DockStyle.Fill;

            creationTypeComboBox = new ComboBox();
            creationTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            creationTypeComboBox.Dock = DockStyle.Top;
            foreach (CreationType creationType in Enum.GetValues(typeof(CreationType)))
            {
                creationTypeComboBox.Items.Add(creationType);
            }

            nextEntityComboBox = new ComboBox();
            nextEntityComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            nextEntityComboBox.Dock = DockStyle.Top;
            // Both handlers are attached before SelectedIndex is set to 0. That assignment then
            // runs OnCreationTypeChanged, which sets createType and fills and selects the first
            // next-entity name.
            nextEntityComboBox.SelectedIndexChanged += OnNextEntityChanged;
            creationTypeComboBox.SelectedIndexChanged += OnCreationTypeChanged;
            creationTypeComboBox.SelectedIndex = 0;

            entityComboBox = new GalaxyEntityComboBox();
            entityComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            entityComboBox.Dock = DockStyle.Top;
            entityComboBox.GalaxyTemplate = galaxyTemplate;

            propertyGrid = new PropertyGrid();
            propertyGrid.Dock = DockStyle.Fill;
            // The cast to object lets ?? choose between an entity and the template.
            propertyGrid.SelectedObject = (object)galaxyTemplate.SelectedEntity ?? galaxyTemplate;
            // Grid edits can change size, zoom or positions, so the canvas rescales and repaints
            // after each one.
            propertyGrid.PropertyValueChanged += delegate { galaxyCanvas.RefreshGalaxy(); };

            // The combo box subscribes before the form's own handlers, so it is updated first on
            // each event.
            galaxyTemplate.onTemplateChanged += entityComboBox.OnGalaxyTemplateChanged;
            galaxyTemplate.onEntityChanged += entityComboBox.OnGalaxyEntityChanged;
            galaxyTemplate.onTemplateChanged += OnGalaxyTemplateChanged;
            galaxyTemplate.onEntityChanged += OnGalaxyEntityChanged;

            Panel sidePanel = new Panel();
            sidePanel.Dock = DockStyle.Right;
            sidePanel.Width = 340;
            // Docked controls are laid out in reverse order of adding. The last label therefore
            // sits at the very top, the pickers and combo box follow downward, and the property
            // grid, added first, fills what is left.
            sidePanel.Controls.AddRange(new Control[] { propertyGrid, entityComboBox, CreateLabel("Entity"),
                nextEntityComboBox, CreateLabel("Type to add"), creationTypeComboBox, CreateLabel("A click on the map adds") });

            StatusStrip statusStrip = new StatusStrip();
            statusLabel = new ToolStripStatusLabel();
            statusStrip.Items.Add(statusLabel);
            galaxyCanvas.onMessage += delegate(string message) { statusLabel.Text = message; };

            MenuStrip menuStrip = new MenuStrip();
            ToolStripMenuItem fileMenu = new ToolStripMenuItem("&File");
            fileMenu.DropDownItems.Add("&New", null, delegate { RunFileAction(delegate { galaxyTemplate.Reset(true); }); });
            fileMenu.DropDownItems.Add("&Open...", null, OnOpenClicked);
            fileMenu.DropDownItems.Add("&Save", null, OnSaveClicked);
            fileMenu.DropDownItems.Add("Save &As...", null, OnSaveAsClicked);
            fileMenu.DropDownItems.Add("&Quick Save", null, delegate { RunFileAction(galaxyTemplate.QuickSave); });
            fileMenu.DropDownItems.Add("Quick &Load", null, delegate { RunFileAction(galaxyTemplate.QuickLoad); });
            fileMenu.DropDownItems.Add("E&xit", null, delegate { Close(); });
            ToolStripMenuItem editMenu = new ToolStripMenuItem("&Edit");
            editMenu.DropDownItems.Add("&Delete", null, delegate { galaxyCanvas.DeleteSelectedEntity(); });
            editMenu.DropDownItems.Add("&Flip Map", null, delegate { galaxyTemplate.FlipMap(); });
            editMenu.DropDownItems.Add("&Players...", null, delegate { ShowEditDialog(new PlayersDialog(galaxyTemplate)); });
            editMenu.DropDownItems.Add("&Templates...", null, delegate { ShowEditDialog(new TemplatesDialog(galaxyTemplate)); });
            editMenu.DropDownItems.Add("T&riggers...", null, delegate { ShowEditDialog(new TriggersDialog(galaxyTemplate)); });
            menuStrip.Items.Add(fileMenu);
            menuStrip.Items.Add(editMenu);

            // By the same rule, the canvas, added first, fills the space the menu, status strip
            // and side panel leave.
            Controls.AddRange(new Control[] { galaxyCanvas, sidePanel, statusStrip, menuStrip });
            MainMenuStrip = menuStrip;

            autoSaveTimer = new Timer();
            // 5 × 60 × 1000 = 300000 milliseconds.
            autoSaveTimer.Interval = 5 * 60 * 1000;
            // Autosave errors surface as a message box, as for any file action.
            autoSaveTimer.Tick += delegate { RunFileAction(galaxyTemplate.AutoSave); };
            autoSaveTimer.Start();

            UpdateTitle();
        }

        static Label CreateLabel(string text)
        {
            Label label = new Label();
            label.Text = text;
            label.Dock = DockStyle.Top;
            label.Height = 20;
            label.TextAlign = ContentAlignment.BottomLeft;
            return label;
        }

        void OnCreationTypeChanged(object sender, EventArgs e)
        {
            // The item is a boxed CreationType, since the list was filled from Enum.GetValues.
            galaxyTemplate.createType = (CreationType)creationTypeComboBox.SelectedItem;
            nextEntityComboBox.Items.Clear();
            // None and Connection get an empty list, so nothing is selected and NextEntity keeps
            // its last value.
            nextEntityComboBox.Items.AddRange(GetNextEntityNames(galaxyTemplate.createType));
            // Setting SelectedIndex to 0 on an empty list would throw.
            if (nextEntityComboBox.Items.Count > 0)
            {
                nextEntityComboBox.SelectedIndex = 0;
            }
        }

        void OnNextEntityChanged(object sender, EventArgs e)
        {
            // SelectedItem is null after Items.Clear or for an empty list; NextEntity is left
            // unchanged then.
            if (nextEntityComboBox.SelectedItem != null)
            {
                galaxyTemplate.NextEntity = (string)nextEntityComboBox.SelectedItem;
            }
        }

        static string[] GetNextEntityNames(CreationType creationType)
        {
            switch (creationType)
            {
                case CreationType.Star:
                    return GalaxyScenarioDef.StarNames;
                case CreationType.Planet:
                    return GalaxyScenarioDef.PlanetNames;
                case CreationType.Entity:
                    return GalaxyScenarioDef.PlanetItemNames;
                case CreationType.Asteroid:
                    return GalaxyScenarioDef.AsteroidNames;
                default:
                    return new string[0];
            }
        }

        void OnGalaxyTemplateChanged(GalaxyTemplate template, GalaxyTemplateChangeType changeType)
        {
            if (changeType == GalaxyTemplateChangeType.SelectedEntity)
            {
                // A selection change moves the grid. Other template changes only refresh it, and
                // only while it shows the template.
                propertyGrid.SelectedObject = (object)template.SelectedEntity ?? template;
            }
            else if (propertyGrid.SelectedObject == template)
            {
                propertyGrid.Refresh();
            }
        }

        void OnGalaxyEntityChanged(GalaxyEntity entity, GalaxyEntityChangeType changeType)
        {
            // Only the entity the grid shows needs its values reread.
            if (propertyGrid.SelectedObject == entity)
            {
                propertyGrid.Refresh();
            }
        }

        /// <summary>
        /// An error of a file action is shown, and the editor goes on with the map it has.
        /// </summary>
        void RunFileAction(Action fileAction)
        {
            try
            {
                fileAction();
            }
            catch (Exception exception)
            {
                // The template is left as far as the failed action got.
                MessageBox.Show(this, exception.Message, "GalaxyForge", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Reset sets the type to add back to its own default; the picker's choice stays.
            OnNextEntityChanged(this, EventArgs.Empty);
            UpdateTitle();
        }

        void OnOpenClicked(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = GalaxyFileFilter;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // The delegate runs inside the using block, while the dialog is still
                    // undisposed.
                    RunFileAction(delegate { galaxyTemplate.Load(dialog.FileName); });
                }
            }
        }

        void OnSaveClicked(object sender, EventArgs e)
        {
            // An empty LastUsedFileName means the map has no file yet, so Save falls back to Save
            // As.
            if (galaxyTemplate.LastUsedFileName == "")
            {
                OnSaveAsClicked(sender, e);
            }
            else
            {
                RunFileAction(delegate { galaxyTemplate.Save(galaxyTemplate.LastUsedFileName); });
            }
        }

        void OnSaveAsClicked(object sender, EventArgs e)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = GalaxyFileFilter;
                // Adds .galaxy when the typed name has no extension.
                dialog.DefaultExt = "galaxy";
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    RunFileAction(delegate { galaxyTemplate.Save(dialog.FileName); });
                }
            }
        }

        void ShowEditDialog(Form dialog)
        {
            // The dialog is disposed after it closes, however it was closed.
            using (dialog)
            {
                dialog.ShowDialog(this);
            }
            // The dialogs change players, templates and triggers directly, so the grid and the
            // canvas are refreshed afterwards.
            propertyGrid.Refresh();
            galaxyCanvas.RefreshGalaxy();
        }

        void UpdateTitle()
        {
            // Only the last part of the path is shown. For example, a path ending in maps\a.galaxy
            // gives "GalaxyForge - a.galaxy".
            string fileName = galaxyTemplate.LastUsedFileName == "" ? "Untitled" : Path.GetFileName(galaxyTemplate.LastUsedFileName);
            Text = "GalaxyForge - " + fileName;
        }
    }
}
