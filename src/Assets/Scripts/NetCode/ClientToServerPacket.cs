/*
 * A packed client packet: its type, player data, a count of actions sent, and room for 15
 * InputActions kept as raw bytes and read or written through the indexer.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public unsafe struct ClientToServerPacket
{
    public const int ActionCount = 15;

    public PacketType packetType;
    public PlayerData playerData;
    public int actionsSentCount;
    fixed byte _actions[ActionCount * InputAction.SizeOf];

    public InputAction this[int i]
    {
        get
        {
            fixed (byte* p = _actions)
            {
                return *slot(p, i);
            }
        }
        set
        {
            fixed (byte* p = _actions)
            {
                *slot(p, i) = value;
            }
        }
    }

    /// <summary>
    /// Asserts that i is in range and that InputAction's real size equals SizeOf, then steps i
    /// whole actions into the buffer; slot 2 starts at byte 68.
    /// </summary>
    static InputAction* slot(byte* actions, int i)
    {
        SUtil.ReleaseAssert(i >= 0 && i < ActionCount && sizeof(InputAction) == InputAction.SizeOf);
        return (InputAction*)actions + i;
    }
}
