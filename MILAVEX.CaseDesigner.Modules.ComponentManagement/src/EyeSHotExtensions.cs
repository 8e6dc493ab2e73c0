/*
 * Helpers for Eyeshot entities: wrapping sequences into an EntityList, rounding points and sizes,
 * finding bounding-box centres, filtering by layer and looking up an entity by an identifier taken
 * from its EntityData.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Modules.ComponentManagement;

public static class EyeShotExtensions
{
    public static EntityList AsEntityList(this IEnumerable<Entity> input)
    {
        var entityList = new EntityList();
        // Arrays are used as they are, and other sequences are enumerated only once.
        var entityArray = input as Entity[] ?? input.ToArray();
        if (entityArray.IsNullOrEmpty())
        {
            return entityList;
        }
        entityList.AddRange(entityArray);
        return entityList;
    }

    public static Point3D Round(this Point3D input, int decimals = 1) => new(
        Math.Round(input.X, decimals),
        Math.Round(input.Y, decimals),
        Math.Round(input.Z, decimals));

    public static Size3D Round(this Size3D input, int decimals = 1) => new(
        Math.Round(input.X, decimals),
        Math.Round(input.Y, decimals),
        Math.Round(input.Z, decimals));

    /// <summary>
    /// Midpoint of the bounding box, rounded to one decimal; BoxMin (0,0,0) and BoxMax (3,5,1) give
    /// (1.5,2.5,0.5).
    /// </summary>
    public static Point3D Center(this Entity entity) => ((entity.BoxMax + entity.BoxMin) / 2d).Round();
    
    public static IEnumerable<Entity> ByLayerName(this IEnumerable<Entity> input, string layerName)
    {
        var entityArray = input as Entity[] ?? input.ToArray();
        // The Where filter is lazy and runs on enumeration; empty input yields a new empty list.
        return!  entityArray.IsNullOrEmpty() ? entityArray.Where(x => x.LayerName == layerName) : new List<Entity>();
    }

    public static IEnumerable<Entity> ByLayerNames(this IEnumerable<Entity> input, params string[] layerNames)
    {
        var list = input.ToList();
        return !list.IsNullOrEmpty() ? list.Where(x => layerNames.Any(s => x.LayerName == s)) : new List<Entity>();
    }

    public static Entity ById(this IEnumerable<Entity> input, string id)
    {
        var list = input.ToList();
        // Gives null both for empty input and when no entity matches.
        return !list.IsNullOrEmpty() ? list.FirstOrDefault(x => x.Id() == id) : null;
    }

    /// <summary>
    /// Block references use the UniqueReference of a CaseComponent in EntityData; other entities
    /// use EntityData as a string, which is null if it isn't one; a null entity gives an empty
    /// string.
    /// </summary>
    private static string Id(this Entity input) => input switch
    {
        BlockReference br => (br.EntityData as CaseComponent)?.UniqueReference,
        _ => input is not null ? input.EntityData as string : ""
    };
}
