/*
 * Base class for everything that can be placed in a galaxy template. It keeps the owning template,
 * which it uses to answer selection queries and to forward change notifications. Derived entities
 * override the empty virtual hooks to react to being added or removed and to player or template
 * renames, and to paint themselves.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace GalaxyForge
{
	public class GalaxyEntity
	{
		private GalaxyTemplate galaxyTemplate;
		public bool checkFloats;

		public GalaxyEntity(GalaxyTemplate _galaxyTemplate)
		{
			galaxyTemplate = _galaxyTemplate;
			checkFloats = false;
		}

		[Browsable(false)]
		public bool IsSelected
		{
			// An entity counts as selected only when the template's single SelectedEntity refers
			// to this exact instance.
			get { return GalaxyTemplate.SelectedEntity == this; }
		}

		[Browsable(false)]
		public GalaxyTemplate GalaxyTemplate
		{
			get { return galaxyTemplate; }
		}

		public virtual void HandleAddedToGalaxyTemplate()
		{
		}

		/// <summary>
		/// After removal the template reference is null, so later OnChanged calls are silently
		/// dropped.
		/// </summary>
		public virtual void HandleRemovedFromGalaxyTemplate()
		{
			galaxyTemplate = null;
		}

		public virtual void HandlePlayerNameChanged(string oldName, string newName)
		{
		}

		public virtual void HandlePlayerRemoved(string name)
		{
		}

		[Browsable(false)]
		public virtual GalaxyStar Star
		{
			get { return null;  }
		}

		public virtual void PaintAreas(PaintEventArgs pe, ConvertGalaxyEntityPosToPixelPoint convertToPixelPoint)
		{
		}

		public virtual void Paint(PaintEventArgs pe, ConvertGalaxyEntityPosToPixelPoint convertToPixelPoint,
			ConvertGalaxyEntityPosToPixelPointF convertToPixelPointF)
		{
		}

		public virtual void HandleTemplateNameChanged(string oldName, string newName)
		{
		}

		public virtual void HandleTemplateRemoved(string name)
		{
		}

		/// <summary>
		/// Every property change reaches the template through this method. It does nothing while
		/// the entity is not attached to a template.
		/// </summary>
		protected void OnChanged(GalaxyEntityChangeType changeType)
		{
			if (galaxyTemplate != null)
			{
				galaxyTemplate.HandleEntityChanged(this, changeType);
			}

		}
	}
}
