using System.Drawing;

namespace GalaxyForge
{
    /// <summary>
    /// What part of a GalaxyTemplate changed; OnAllChanged raises each value once.
    /// </summary>
    public enum GalaxyTemplateChangeType
    {
        MinorProperty,
        Dimensions,
        Players,
        Entities,
        SelectedEntity
    }

    public enum GalaxyEntityChangeType
    {
        Position,
        Name,
        Type,
        Owner,
        Radius,
        MinorProperty,
        Items
    }

    public enum GalaxyPlayerChangeType
    {
        Name,
        MinorProperty
    }

    /// <summary>
    /// What a left click on the map adds.
    /// </summary>
    public enum CreationType
    {
        None,
        Star,
        Planet,
        Connection,
        Entity,
        Asteroid
    }

    public delegate void GalaxyTemplateChangedEventHandler(GalaxyTemplate template, GalaxyTemplateChangeType changeType);
    public delegate void GalaxyEntityChangedEventHandler(GalaxyEntity entity, GalaxyEntityChangeType changeType);
    public delegate void GalaxyPlayerChangedEventHandler(GalaxyPlayer player, GalaxyPlayerChangeType changeType);

    /// <summary>
    /// Galaxy units to canvas pixels.
    /// </summary>
    public delegate Point ConvertGalaxyEntityPosToPixelPoint(Point galaxyPoint);

    /// <summary>
    /// Meters to canvas pixels.
    /// </summary>
    public delegate PointF ConvertGalaxyEntityPosToPixelPointF(PointF meterPoint);
}
