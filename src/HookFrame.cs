using UnityEngine;
using System.Globalization;

/// <summary>
/// A hook's position and velocity at a time, plus which hook; the field order is shared by every
/// serialised form.
/// </summary>
public struct HookFrame {
    // FLOAT_SIZE = 4 bytes per float
    public const int FLOAT_SIZE = 4;
    // INT_SIZE = 4 bytes per int
    public const int INT_SIZE = 4;

    // t = 1*FLOAT_SIZE (time)
    public float t;
    // x = 1*FLOAT_SIZE (x)
    public float x;
    // y = 1*FLOAT_SIZE (y)
    public float y;
    // vx = 1*FLOAT_SIZE (vx)
    public float vx;
    // vy = 1*FLOAT_SIZE (vy)
    public float vy;
    // whichHook = 1*INT_SIZE
    public int whichHook;

    public HookFrame(int whichHook, Vector3 p, Vector3 v, float t) {
        this.t = t;
        this.whichHook = whichHook;
        this.x = p.x;
        this.y = p.y;
        this.vx = v.x;
        this.vy = v.y;
    }

    // Deserialize from a byte[]
    public HookFrame(byte[] data, int offset) {
        // Reads 24 bytes from offset: five floats, then whichHook as an int.
        this.t = System.BitConverter.ToSingle(data, offset);
        offset += FLOAT_SIZE;
        this.x = System.BitConverter.ToSingle(data, offset);
        offset += FLOAT_SIZE;
        this.y = System.BitConverter.ToSingle(data, offset);
        offset += FLOAT_SIZE;
        this.vx = System.BitConverter.ToSingle(data, offset);
        offset += FLOAT_SIZE;
        this.vy = System.BitConverter.ToSingle(data, offset);
        offset += FLOAT_SIZE;
        this.whichHook = System.BitConverter.ToInt32(data, offset);
        offset += INT_SIZE;
    }

    // Deserialize from a string
    public HookFrame(string serializedData) {
        // Expects six comma-separated values in the order ToString writes them.
        string[] args = serializedData.Split(',');
        this.t = float.Parse(args[0], CultureInfo.InvariantCulture);
        this.x = float.Parse(args[1], CultureInfo.InvariantCulture);
        this.y = float.Parse(args[2], CultureInfo.InvariantCulture);
        this.vx = float.Parse(args[3], CultureInfo.InvariantCulture);
        this.vy = float.Parse(args[4], CultureInfo.InvariantCulture);
        this.whichHook = int.Parse(args[5]);
    }

    // Size in bytes of this struct
    //   snce this has 5 FLOAT_SIZE it is 20 bytes
    //   since this has 1 INT_SIZE it is 4 bytes
    // that brings us to 24 bytes
    // INT_SIZE is 4
    // FLOAT_SIZE is also 4
    public static int BYTE_SIZE = 24;

    // Serialize to string
    public override string ToString() {
        return string.Join(",",
            new string[]{
                this.t.ToString(CultureInfo.InvariantCulture),
                this.x.ToString(CultureInfo.InvariantCulture), this.y.ToString(CultureInfo.InvariantCulture),
                this.vx.ToString(CultureInfo.InvariantCulture), this.vy.ToString(CultureInfo.InvariantCulture),
                this.whichHook.ToString()
            });
    }

    // Serialize to byte[]
    public int copyBytes(ref byte[] bytes, int offset) {
        // The write order mirrors the byte constructor; the return value is the offset of the next
        // frame.
        System.Array.Copy(System.BitConverter.GetBytes(this.t), 0, bytes, offset, FLOAT_SIZE);
        offset += FLOAT_SIZE;
        System.Array.Copy(System.BitConverter.GetBytes(this.x), 0, bytes, offset, FLOAT_SIZE);
        offset += FLOAT_SIZE;
        System.Array.Copy(System.BitConverter.GetBytes(this.y), 0, bytes, offset, FLOAT_SIZE);
        offset += FLOAT_SIZE;
        System.Array.Copy(System.BitConverter.GetBytes(this.vx), 0, bytes, offset, FLOAT_SIZE);
        offset += FLOAT_SIZE;
        System.Array.Copy(System.BitConverter.GetBytes(this.vy), 0, bytes, offset, FLOAT_SIZE);
        offset += FLOAT_SIZE;
        System.Array.Copy(System.BitConverter.GetBytes(this.whichHook), 0, bytes, offset, INT_SIZE);
        offset += INT_SIZE;
        return offset;
    }
}
