/*
 * Packed so it can sit inside PlacePlatformData. Each constructor sets valid, isPlatform and the
 * live union member together, and getPosition reads them back by those flags.
 */
using System.Runtime.InteropServices;
using UnityEngine;

// an end of a platform segment: an existing platform prop, or a position (grounded or floating)
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public unsafe struct PlatformPointNetworkIdentifier
{
    /// <summary>
    /// platform and position share offset 0, so only the one that isPlatform selects is meaningful.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct Union
    {
        [FieldOffset(0)] public PropNetworkIdentifier platform;
        [FieldOffset(0)] public Vec3f position;
    }

    /// <summary>
    /// default leaves valid false, so INVALID and any zeroed identifier report isInvalid.
    /// </summary>
    public static readonly PlatformPointNetworkIdentifier INVALID = default;

    bool valid;
    public bool isPlatform;
    public bool grounded;
    public Union u;

    public PlatformPointNetworkIdentifier(Prop* platform)
    {
        this.valid = true;
        this.isPlatform = true;
        // The platform's grounded flag is captured at construction time.
        this.grounded = platform->data.platform.grounded;
        this.u.platform = new PropNetworkIdentifier(platform);
    }

    public PlatformPointNetworkIdentifier(Vector3 position, bool grounded)
    {
        this.valid = true;
        this.isPlatform = false;
        this.grounded = grounded;
        this.u.position = position;
    }

    public bool isInvalid() => !valid;

    // Utils.INVALID_VECTOR3 if invalid or the platform is gone
    public Vector3 getPosition(World world)
    {
        if (!valid)
        {
            return Utils.INVALID_VECTOR3;
        }
        if (isPlatform)
        {
            Prop* p = u.platform.tryGet(world);
            return p == null ? Utils.INVALID_VECTOR3 : (Vector3)p->position;
        }
        return u.position;
    }
}
