/*
 * Builds a lookup table of fluid prototypes indexed by FluidPrototypeId. Each prototype holds a
 * lowercase display name, a colour and an icon sprite loaded from Resources. The FluidPrototypes
 * constructor creates every prototype and places it in the array slot equal to its enum value. It
 * asserts that no id is registered twice and that every defined id has an entry, so the indexer
 * can read the array directly. The static instance field is where the shared table is meant to be
 * stored, but nothing here assigns it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FluidPrototype
{
    public FluidPrototypeId id;
    public string englishName;
    public Vec3f color;
    public Sprite sprite;

    public FluidPrototype(FluidPrototypeId id, Vec3f color = default)
    {
        this.id = id;
        // The name comes from the enum name, so FluidPrototypeId.DataT1 becomes "datat1", and the
        // same lowercase string gives the icon path "Sprites/icon-datat1".
        this.englishName = id.ToString().ToLower();
        this.color = color;
        this.sprite = Resources.Load<Sprite>("Sprites/icon-" + this.id.ToString().ToLower());
        // Construction fails through the release assert when no sprite exists at that path, so
        // every listed fluid needs a matching icon under Resources/Sprites.
        SUtil.ReleaseAssert(sprite != null, "Can't find icon-" + this.id.ToString().ToLower());
    }
}

public class FluidPrototypes
{
    public static FluidPrototypes instance;
    private readonly FluidPrototype[] fluidPrototypes;

    /// <summary>
    /// The id is cast straight to an array slot with no check, so an id above the largest enum
    /// value throws.
    /// </summary>
    public FluidPrototype this[FluidPrototypeId id]
    {
        get { return this.fluidPrototypes[(int)id]; }
    }

    public FluidPrototypes()
    {
        var arr = new FluidPrototype[] {
            new FluidPrototype(FluidPrototypeId.None, new Vec3f(0, 0, 0)),
            new FluidPrototype(FluidPrototypeId.Aether, new Vec3f(1, 1, 1)),
            new FluidPrototype(FluidPrototypeId.Drift, new Vec3f(1, 1, 1)),
            new FluidPrototype(FluidPrototypeId.Echo, new Vec3f(1, 1, 1)),
            new FluidPrototype(FluidPrototypeId.Flux, new Vec3f(204/255f, 42/255f, 215/255f)),
            new FluidPrototype(FluidPrototypeId.Glimmer, new Vec3f(1, 1, 1)),
            new FluidPrototype(FluidPrototypeId.Neurogel, new Vec3f(1, 1, 1 )),
            new FluidPrototype(FluidPrototypeId.Spark, new Vec3f(39/255f, 212/255f, 188/255f)),
            new FluidPrototype(FluidPrototypeId.Void, new Vec3f(1, 1, 1)),
            new FluidPrototype(FluidPrototypeId.Matter, new Vec3f(211/255f, 248/255f, 0/255f)),
            new FluidPrototype(FluidPrototypeId.Sludge, new Vec3f(165/255f, 88/255f, 0/255f)),
            new FluidPrototype(FluidPrototypeId.Chunks, new Vec3f(255/255f, 137/255f, 0/255f)),
            new FluidPrototype(FluidPrototypeId.Gel, new Vec3f(1, 167/255f, 0/255f)),
            new FluidPrototype(FluidPrototypeId.Filament, new Vec3f(255/255f, 183/255f, 47/255f)),
            new FluidPrototype(FluidPrototypeId.Nanites, new Vec3f(0/255f, 209/255f, 0.05f)),
            new FluidPrototype(FluidPrototypeId.Endo, new Vec3f(10/255f, 0.07f, 189/255f)),
            new FluidPrototype(FluidPrototypeId.Exo, new Vec3f(255/255f, 7/255f, 0)),
            new FluidPrototype(FluidPrototypeId.DataT1, new Vec3f(0.5f, 0.9f, 1f)),
            new FluidPrototype(FluidPrototypeId.DataT2, new Vec3f(1, 0.5f, 0.9f)),
            new FluidPrototype(FluidPrototypeId.DataT3, new Vec3f(1f, 0.9f, 0.5f)),
            new FluidPrototype(FluidPrototypeId.DataT4, new Vec3f(1f, 1f, 1f)),
            new FluidPrototype(FluidPrototypeId.DataT5, new Vec3f(1f, 1f, 1f)),
            new FluidPrototype(FluidPrototypeId.FixFoam, new Vec3f(1f, 1f, 1f))
        };

        // The array length comes from the largest enum value, not from the number of entries, so
        // gaps in the enum leave null slots; for example, a largest value of 22 gives 23 slots.
        int maxId = Enum.GetValues(typeof(FluidPrototypeId)).Cast<FluidPrototypeId>().Select(x => (int)x).Max();

        this.fluidPrototypes = new FluidPrototype[maxId + 1];

        foreach (var item in arr)
        {
            // Fails at startup if two entries in the list share an id.
            SUtil.ReleaseAssert(this.fluidPrototypes[(int)item.id] == null, "");
            this.fluidPrototypes[(int)item.id] = item;
        }

        // Every defined enum value, None included, must have an entry, while undefined values
        // inside the range may stay null.
        for (byte i = 0; i <= maxId; i++)
        {
            if (Enum.IsDefined(typeof(FluidPrototypeId), i))
            {
                SUtil.ReleaseAssert(this.fluidPrototypes[i] != null, "");
            }
        }
    }
}
