/*
 * Converts between a System.Guid and the 16 bytes in data, copied one by one in Guid.ToByteArray
 * order, so toGuid gives back the Guid the value was built from. Equality compares those bytes,
 * while hashing and text go through the rebuilt Guid, so equal values hash alike.
 */
using System;

public unsafe partial struct NetUid
{
    public NetUid(Guid guid)
    {
        byte[] bytes = guid.ToByteArray();
        for (int i = 0; i < 16; i++)
        {
            data[i] = bytes[i];
        }
    }

    public Guid toGuid()
    {
        byte[] bytes = new byte[16];
        for (int i = 0; i < 16; i++)
        {
            bytes[i] = data[i];
        }
        return new Guid(bytes);
    }

    public bool Equals(NetUid other)
    {
        for (int i = 0; i < 16; i++)
        {
            if (data[i] != other.data[i])
            {
                return false;
            }
        }
        return true;
    }

    public override bool Equals(object obj) => obj is NetUid other && Equals(other);

    public override int GetHashCode() => toGuid().GetHashCode();

    public override string ToString() => toGuid().ToString();
}
