/*
 * Supplies drop-down pickers for string properties in a Windows Forms property grid.
 * EntityTypeEditor asks for drop-down style, then in EditValue fills a nested ListBox with the
 * strings from the virtual Items property, preselects the current value, shows the list through
 * the editor service and returns whatever is selected when the drop-down closes. Each subclass
 * overrides only Items, either returning a name array from GalaxyScenarioDef or building one from
 * the current galaxy template. Properties use a picker by naming the subclass in an Editor
 * attribute.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;

namespace GalaxyForge
{
    #region Class Defenitions
    class EntityTypeEditor : UITypeEditor
    {

        /// <summary>
        /// Drop-down style makes the property grid show an arrow button and call EditValue when it
        /// is pressed.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without the editor service no list can be shown, so the incoming value is returned
            // untouched.
            IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            if (service != null)
            {
                SelectionControl selectionControl = new SelectionControl(service);

                // Items is read afresh on every open, so lists built from the template show the
                // players and planets as they are at that moment.
                foreach (string s in Items)
                {
                    selectionControl.Items.Add(s);
                }

                //original value
                selectionControl.SelectedItem = value;
                // DropDownControl blocks until CloseDropDown is called or the user dismisses the
                // drop-down; SelectedItem then holds the clicked item, or the selection set before
                // opening if nothing was clicked.
                service.DropDownControl(selectionControl);
                value = selectionControl.SelectedItem;
            }

            return value;
        }

        /// <summary>
        /// The base list is empty, so this editor offers nothing to choose until a subclass
        /// supplies names.
        /// </summary>
        protected virtual string[] Items
        {
            get
            {
                return new string[0];
            }
        }

        #region Selection Control
        /// <summary>
        /// The ListBox shown inside the drop-down keeps the editor service so that a click can
        /// close its own host.
        /// </summary>
        class SelectionControl : ListBox
        {
            IWindowsFormsEditorService service;

            public SelectionControl(IWindowsFormsEditorService service)
            {
                this.service = service;
                // A single click both selects an item and closes the drop-down, so EditValue
                // resumes right after the choice.
                Click += new EventHandler(SelectionControl_Click);
                Height = 300;
            }

            void SelectionControl_Click(object sender, EventArgs e)
            {

                service.CloseDropDown();
            }
        }
        #endregion
    }
    #endregion
    #region star and planet types
    class PlanetTypeEditor : EntityTypeEditor
    {
        protected override string[] Items
        {
            get
            {
                return Ironclad.Galaxy.GalaxyScenarioDef.PlanetNames;
            }
        }
    }

    class StarTypeEditor : EntityTypeEditor
    {
        protected override string[] Items
        {
            get
            {
                return Ironclad.Galaxy.GalaxyScenarioDef.StarNames;
            }
        }
    }
    #endregion
    #region Player Stuff
    class PlayerRaceNameEditor : EntityTypeEditor
    {
        protected override string[] Items
        {
            get
            {
                return Ironclad.Galaxy.GalaxyScenarioDef.PlayerTypes;
            }
        }
    }

    class PlayerNameEditor : EntityTypeEditor
    {
        protected override string[] Items
        {
            get
            {
                // Takes each player's DesignName from the current template, in list order.
                List<GalaxyPlayer> galaxyPlayers = GalaxyCanvas.GetGalaxyTemplate().Players;
                string[] names = new string[galaxyPlayers.Count];
                for (int i = 0; i < galaxyPlayers.Count; i++)
                {
                    names[i] = galaxyPlayers[i].DesignName;
                }
                return names;
            }
        }
    }
    #endregion
    #region Planet and Entity Stuff
    class PlanetNameEditor : EntityTypeEditor
    {
        protected override string[] Items
        {
            get
            {
                // Flattens planets star by star. With two stars holding three and one planets, the
                // array has four names, with the first star's three coming first. Star names are
                // not added.
                List<GalaxyStar> stars = GalaxyCanvas.GetGalaxyTemplate().Stars;
                List<string> names = new List<string>();
                for (int i = 0; i < stars.Count; i++)
                {
                    List<GalaxyPlanet> planets = stars[i].Planets;
                    for (int j = 0; j < planets.Count; j++)
                    {
                        names.Add(planets[j].DesignName);
                    }
                }
                string[] returnNames = new string[names.Count];
                for (int i = 0; i < names.Count; i++)
                {
                    returnNames[i] = names[i];
                }
                return returnNames;
            }
        }
    }
    class EntityNameEditor : EntityTypeEditor
    {
        protected override string[] Items
        {
            get
            {
                return Ironclad.Galaxy.GalaxyScenarioDef.PlanetItemNames;
            }
        }
    }
    class AsteroidNameEditor : EntityTypeEditor
    {
        protected override string[] Items
        {
            get
            {
                return Ironclad.Galaxy.GalaxyScenarioDef.AsteroidNames;
            }
        }
    }
    #endregion Planet and Entity Stuff
}
