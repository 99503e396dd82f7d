/*
 * A combo box listing a template's entities that keeps its selection in step with the template's
 * SelectedEntity in both directions. The owner sets the template and then passes in template and
 * entity change callbacks. The combo box rebuilds its list when the entity set changes or an
 * entity is renamed. The ignoreSelectedIndexChanges flag wraps every selection change the control
 * makes itself, so that only a user's choice is written back to the template.
 */
using System;
using System.Windows.Forms;

namespace GalaxyForge
{
	public class GalaxyEntityComboBox : ComboBox
	{
		private GalaxyTemplate galaxyTemplate;
		private bool ignoreSelectedIndexChanges;

		public GalaxyEntityComboBox() : base()
		{
			galaxyTemplate = null;
			ignoreSelectedIndexChanges = false;
		}

		/// <summary>
		/// Setting the template rebuilds the list at once, so it must be given a non-null template
		/// before the control is used.
		/// </summary>
		public GalaxyTemplate GalaxyTemplate
		{
			set 
			{ 
				galaxyTemplate = value;
				RebuildFromGalaxyTemplate();
			}
		}

		/// <summary>
		/// When the user picks an item, the choice is written to the template. The flag stays
		/// raised during that write so that any selection update it causes in this control is not
		/// sent back again. An empty selection clears the template's selection.
		/// </summary>
		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			if (!ignoreSelectedIndexChanges)
			{
				ignoreSelectedIndexChanges = true;
				GalaxyEntity selectedEntity = null;
				if (SelectedItem != null)
				{
					selectedEntity = (GalaxyEntity)SelectedItem;
				}

				galaxyTemplate.SelectedEntity = selectedEntity;
				ignoreSelectedIndexChanges = false;
			}
			base.OnSelectedIndexChanged (e);
		}

		public void OnGalaxyTemplateChanged(GalaxyTemplate template, GalaxyTemplateChangeType changeType)
		{
			if (changeType == GalaxyTemplateChangeType.Entities)
			{
				this.RebuildFromGalaxyTemplate();
			}

			// The control is moved to match the template's selection. Without the flag, the
			// programmatic change would fire OnSelectedIndexChanged and write the same entity back
			// to the template.
			if (changeType == GalaxyTemplateChangeType.SelectedEntity)
			{
				ignoreSelectedIndexChanges = true;
				SelectedItem = galaxyTemplate.SelectedEntity;
				ignoreSelectedIndexChanges = false;
			}
		}

		/// <summary>
		/// Entities are shown through their ToString result, so a name change needs a rebuild
		/// before the new text appears.
		/// </summary>
		public void OnGalaxyEntityChanged(GalaxyEntity entity, GalaxyEntityChangeType changeType)
		{
			if (changeType == GalaxyEntityChangeType.Name)
			{
				this.RebuildFromGalaxyTemplate();
			}
		}

		/// <summary>
		/// The list is refilled in template order. Whichever item equals the template's
		/// SelectedEntity is selected without notifying the template.
		/// </summary>
		private void RebuildFromGalaxyTemplate()
		{
			Items.Clear();

			foreach (GalaxyEntity entity in galaxyTemplate.Entities)
			{
				Items.Add(entity);

				if (entity == galaxyTemplate.SelectedEntity)
				{
					ignoreSelectedIndexChanges = true;
					this.SelectedIndex = Items.Count - 1;
					ignoreSelectedIndexChanges = false;
				}
			}
		}
	}
}
