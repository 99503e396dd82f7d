/*
 * Models an entity attached to a planet or other positioned body, with a type, an owning player
 * name and an offset, and converts it to and from GalaxyScenarioEntity. Its Type, Owner and
 * OrbitBody properties use the drop-down editors, and setting OrbitBody moves the entity to
 * another body by name. Template add and remove calls register it with its body or detach it.
 * Player rename and removal callbacks keep the owner name in step with the player list. Drawing
 * and hit testing match the asteroid's and are offset from the body's position.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Ironclad.Galaxy;


namespace GalaxyForge
{
    public class GalaxyPlacedEntity : GalaxyPosEntity
    {
        #region Scenario conversions
        /// <summary>
        /// Only a null owner, as left by the parameterless constructor, is replaced with the
        /// literal NoOwner; any other value is written unchanged.
        /// </summary>
        public static GalaxyScenarioEntity ToScenario(GalaxyPlacedEntity entity)
        {

            GalaxyScenarioEntity scenarioEntity = new GalaxyScenarioEntity();
            scenarioEntity.Type = entity.Type;
            scenarioEntity.X = entity.X;
            scenarioEntity.Y = entity.Y;
            scenarioEntity.Z = entity.Z;
            if (entity.owner != null)
            {
                scenarioEntity.Owner = entity.owner;
            }
            else
            {
                scenarioEntity.Owner = "NoOwner";
            }

            return scenarioEntity;
        }

        public static GalaxyPlacedEntity FromScenario(GalaxyTemplate galaxyTemplate, GalaxyPosEntity planet, GalaxyScenarioEntity scenarioEntity)
        {
            // The initializer runs after the constructor, so setting Type raises OnChanged(Type).
            // Setting Owner raises OnChanged(Owner) only when the value read differs from the
            // constructor's default.
            GalaxyPlacedEntity galaxyEntity = new GalaxyPlacedEntity(galaxyTemplate, planet)
            {
                Type = scenarioEntity.Type,
                X = scenarioEntity.X,
                Y = scenarioEntity.Y,
                Z = scenarioEntity.Z,
                Owner = scenarioEntity.Owner
            };
            return galaxyEntity;
        }

        #endregion

        // Members
        private string type;				// The entity type.
        private string owner;				// The player who owns the entity.
        private float posX;					// Offset from the planet.
        private float posY;
        private float posZ;
        /// <summary>
        /// Declared as GalaxyPosEntity, so any positioned entity with AddPlacedEntity and
        /// RemovePlacedEntity can hold this entity. The handlers, OrbitBody and the pixel rectangle
        /// all dereference it.
        /// </summary>
        public GalaxyPosEntity planet;			// The planet the entity is attached to.


        // C'tors

        public GalaxyPlacedEntity(GalaxyTemplate _galaxyTemplate, GalaxyPosEntity _planet)
            : base(_galaxyTemplate)
        {
            type = "";
            owner = "";
            posX = 0;
            posY = 0;
            posZ = 0;
            planet = _planet;
            checkFloats = true;
        }
        public GalaxyPlacedEntity(GalaxyTemplate _galaxyTemplate)
            : base(_galaxyTemplate)
        {
            type = "";
            owner = "";
            posX = 0;
            posY = 0;
            posZ = 0;
            planet = null;
            checkFloats = true;
        }

        /// <summary>
        /// Leaves type, owner and planet null, so ToScenario writes NoOwner for an entity built
        /// this way.
        /// </summary>
        public GalaxyPlacedEntity()
            : base(null)
        { }


        // Properties

        #region Editor Attributes
        [Category("3 - Position"), DescriptionAttribute("OVERRIDES the X position of the entity (relative to the planet)")]
        public float X
        {
            get
            {
                return posX;
            }
            set
            {
                posX = value;
            }
        }

        [Category("3 - Position"), DescriptionAttribute("OVERRIDES the Y position of the entity (relative to the planet)")]
        public float Y
        {
            get
            {
                return posY;
            }
            set
            {
                posY = value;
            }
        }

        [Category("3 - Position"), DescriptionAttribute("OVERRIDES the Z position of the entity (relative to the planet)")]
        public float Z
        {
            get
            {
                return posZ;
            }
            set
            {
                posZ = value;
            }
        }

        [Category("2 - Type"), DescriptionAttribute("This controls the type of star that shows up in game"), Editor(typeof(EntityNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Type
        {
            get { return type; }
            set
            {
                type = value;
                OnChanged(GalaxyEntityChangeType.Type);
            }
        }

        [Category("4 - Ownership"), DescriptionAttribute("Controls which player owns this at the start.  If you want it to be a home planet don't forget to set the home planet to true."), Editor(typeof(PlayerNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Owner
        {
            get
            {
                return owner;
            }
            set
            {
                // Notifies only on a real change, so assigning the same name twice raises a single
                // Owner event.
                if (owner != value)
                {
                    owner = value;
                    OnChanged(GalaxyEntityChangeType.Owner);
                }
            }
        }

        [Category("3 - Position"), DescriptionAttribute("The planet (or star) this object is relative to and attached to."), Editor(typeof(PlanetNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string OrbitBody
        {
            get
            {
                // Reads the attached body's DesignName, so a body must be attached.
                return planet.DesignName;
            }
            set
            {
                // An unknown name is ignored and the entity stays where it is. Otherwise the
                // entity is removed from the old body before being added to the new one. Choosing
                // the current body removes the entity and adds it back to that same body.
                if (GalaxyTemplate.GetPlanet(value) != null)
                {
                    planet.RemovePlacedEntity(this);
                    planet = GalaxyTemplate.GetPlanet(value);
                    planet.AddPlacedEntity(this);
                }
            }
        }


        #endregion Editor Attributes

        // Functions
        /// <summary>
        /// Called when this entity is added to the Galaxy template.
        /// </summary>
        /// 
        public override void HandleAddedToGalaxyTemplate()
        {
            // Registers with the attached body; the body must be set first.
            planet.AddPlacedEntity(this);
        }

        /// <summary>
        /// Called when this entity is removed from the galaxy template.
        /// </summary>
        /// 
        public override void HandleRemovedFromGalaxyTemplate()
        {
            // Detaches from the body before clearing the reference that this call depends on, then
            // runs the base handling.
            planet.RemovePlacedEntity(this);
            planet = null;
            base.HandleRemovedFromGalaxyTemplate();
        }

        /// <summary>
        /// this player handles the problem if the player's name changes on him		
        /// </summary>
        /// <param name="oldName"></param>
        /// <param name="newName"></param>
        public override void HandlePlayerNameChanged(string oldName, string newName)
        {
            // Assigns the field directly, so a rename updates the owner without raising an Owner
            // change notification.
            if (owner == oldName)
            {
                owner = newName;
            }
        }

        /// <summary>
        /// this player handles the problem if the player's got removed		
        /// </summary>
        /// <param name="name"></param>
        public override void HandlePlayerRemoved(string name)
        {
            // Only an entity owned by the removed player is affected; its owner is cleared, again
            // without a change notification.
            if (owner == name)
            {
                owner = "";
            }
        }

        /// <summary>
        /// Renders the entity.
        /// </summary>
        /// <param name="pe">The paint event arguments.</param>
        public override void Paint(PaintEventArgs pe, ConvertGalaxyEntityPosToPixelPoint convertToPixelPoint, ConvertGalaxyEntityPosToPixelPointF convertToPixelPointF)
        {
            RectangleF rect = GetSelectablePixelRectangleF(convertToPixelPointF);
            RenderF(pe, rect, "", "", Type, Brushes.Green);
        }

        public override RectangleF GetSelectablePixelRectangleF(ConvertGalaxyEntityPosToPixelPointF convertToPixelPoint)
        {
            // Uses the same geometry as the asteroid: a square of the last known selection size,
            // centred on the body position times MetersPerGalaxyUnit plus the X and Y offset. Z is
            // ignored.
            SizeF size = new SizeF(lastKnownSelectionSize, lastKnownSelectionSize);
            PointF center = convertToPixelPoint(
                // Insert the offset in pixels
                new PointF(
                    posX + planet.Position.X * GalaxyTemplate.MetersPerGalaxyUnit,
                    posY + planet.Position.Y * GalaxyTemplate.MetersPerGalaxyUnit));
            // For a side of 8 and centre (40, 40), the rectangle runs from (36, 36) to (44, 44).
            RectangleF rect = new RectangleF(center - new SizeF(size.Width / 2, size.Height / 2), size);
            return rect;
        }

    }
}
