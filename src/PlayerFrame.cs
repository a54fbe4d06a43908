/*
 * Snapshots one player's pose at a time stamp for recording and playback, and converts it to and
 * from 52 bytes or a comma-separated string. Both forms hold thirteen floats in one order: time,
 * position x and y, rotation z and w, then the red and blue handle and the red and blue gun arm
 * local x and y. The byte constructor and copyBytes must agree on that order, as must the string
 * constructor and ToString. Rotation x and y are never stored and are read back as zero.
 */
using UnityEngine;
using System.Globalization;

public struct PlayerFrame {

    // FLOAT_SIZE = 4 bytes per float
    public const int FLOAT_SIZE = 4;
    // t = 1*FLOAT_SIZE (time)
    public float t;
    // x = 1*FLOAT_SIZE (player x position)
    public float x;
    // y = 1*FLOAT_SIZE (player y position)
    public float y;
    // rotation.quaternion = 2*FLOAT_SIZE (assembled as .z and .w) (rotation as quaternion)
    public Quaternion rotation;
    // redHandleX = 1*FLOAT_SIZE (red handle position.x)
    public float redHandleX;
    // redHandleY = 1*FLOAT_SIZE (red handle position.y)
    public float redHandleY;
    // blueHandleX = 1*FLOAT_SIZE (blue handle position.x)
    public float blueHandleX;
    // blueHandleY = 1*FLOAT_SIZE (blue handle position.y)
    public float blueHandleY;
    // redGunArmX = 1*FLOAT_SIZE (red cannon barrel localPosition.x)
    public float redGunArmX;
    // redGunArmY = 1*FLOAT_SIZE (red cannon barrel localPosition.y)
    public float redGunArmY;
    // blueGunArmX = 1*FLOAT_SIZE (blue cannon barrel localPosition.x)
    public float blueGunArmX;
    // blueGunArmY = 1*FLOAT_SIZE (blue cannon barrel localPosition.y)
    public float blueGunArmY;

    /// <summary>
    /// Position and rotation are world values, while handles and gun arms are local positions
    /// relative to their parents; the player and all four of these parts must be non-null.
    /// </summary>
    public PlayerFrame(Player ghostPlayer, float time) {
        this.t = time;
        this.x = ghostPlayer.transform.position.x;
        this.y = ghostPlayer.transform.position.y;
        this.rotation = ghostPlayer.transform.rotation;
        this.redHandleX = ghostPlayer.redHandle.transform.localPosition.x;
        this.redHandleY = ghostPlayer.redHandle.transform.localPosition.y;
        this.blueHandleX = ghostPlayer.blueHandle.transform.localPosition.x;
        this.blueHandleY = ghostPlayer.blueHandle.transform.localPosition.y;
        this.redGunArmX = ghostPlayer.redGunArm.transform.localPosition.x;
        this.redGunArmY = ghostPlayer.redGunArm.transform.localPosition.y;
        this.blueGunArmX = ghostPlayer.blueGunArm.transform.localPosition.x;
        this.blueGunArmY = ghostPlayer.blueGunArm.transform.localPosition.y;
    }

    /// <summary>
    /// Reads 52 bytes from offset in BitConverter's machine byte order, so data must reach at least
    /// offset + 52; e.g. offset 104 reads the third frame of a packed array.
    /// </summary>
    public PlayerFrame(byte[] data, int offset) {
        this.t = System.BitConverter.ToSingle(data, offset);
        offset += FLOAT_SIZE;
        this.x = System.BitConverter.ToSingle(data, offset);
        offset += FLOAT_SIZE;
        this.y = System.BitConverter.ToSingle(data, offset);
        offset += FLOAT_SIZE;
        // Only z and w are kept, which is enough for a turn about the z axis alone; a rotation
        // tilted about x or y would not come back unchanged.
        this.rotation.x = 0;
        this.rotation.y = 0;
        this.rotation.z = System.BitConverter.ToSingle(data, offset);
        offset += FLOAT_SIZE;
        this.rotation.w = System.BitConverter.ToSingle(data, offset);
        offset += FLOAT_SIZE;
        this.redHandleX = System.BitConverter.ToSingle(data, offset);
        offset += FLOAT_SIZE;
        this.redHandleY = System.BitConverter.ToSingle(data, offset);
        offset += FLOAT_SIZE;
        this.blueHandleX = System.BitConverter.ToSingle(data, offset);
        offset += FLOAT_SIZE;
        this.blueHandleY = System.BitConverter.ToSingle(data, offset);
        offset += FLOAT_SIZE;
        this.redGunArmX = System.BitConverter.ToSingle(data, offset);
        offset += FLOAT_SIZE;
        this.redGunArmY = System.BitConverter.ToSingle(data, offset);
        offset += FLOAT_SIZE;
        this.blueGunArmX = System.BitConverter.ToSingle(data, offset);
        offset += FLOAT_SIZE;
        this.blueGunArmY = System.BitConverter.ToSingle(data, offset);
        offset += FLOAT_SIZE;
    }

    /// <summary>
    /// Expects at least thirteen comma-separated fields in ToString's order; fewer throws
    /// IndexOutOfRangeException, a malformed number throws FormatException, and extra fields are
    /// ignored.
    /// </summary>
    public PlayerFrame(string serializedData) {
        string[] args = serializedData.Split(',');
        int argIndex = 0;
        // Read with the invariant culture, as ToString writes, whatever the machine's locale.
        this.t = float.Parse(args[argIndex], CultureInfo.InvariantCulture); argIndex++;
        this.x = float.Parse(args[argIndex], CultureInfo.InvariantCulture); argIndex++;
        this.y = float.Parse(args[argIndex], CultureInfo.InvariantCulture); argIndex++;
        this.rotation.x = 0;
        this.rotation.y = 0;
        this.rotation.z = float.Parse(args[argIndex], CultureInfo.InvariantCulture); argIndex++;
        this.rotation.w = float.Parse(args[argIndex], CultureInfo.InvariantCulture); argIndex++;
        this.redHandleX = float.Parse(args[argIndex], CultureInfo.InvariantCulture); argIndex++;
        this.redHandleY = float.Parse(args[argIndex], CultureInfo.InvariantCulture); argIndex++;
        this.blueHandleX = float.Parse(args[argIndex], CultureInfo.InvariantCulture); argIndex++;
        this.blueHandleY = float.Parse(args[argIndex], CultureInfo.InvariantCulture); argIndex++;
        this.redGunArmX = float.Parse(args[argIndex], CultureInfo.InvariantCulture); argIndex++;
        this.redGunArmY = float.Parse(args[argIndex], CultureInfo.InvariantCulture); argIndex++;
        this.blueGunArmX = float.Parse(args[argIndex], CultureInfo.InvariantCulture); argIndex++;
        this.blueGunArmY = float.Parse(args[argIndex], CultureInfo.InvariantCulture); argIndex++;
    }

    // FLOAT_SIZE is 4
    //  13 FLOAT_SIZEs
    public static int BYTE_SIZE = 52;
    /// <summary>
    /// Writes the same 52 bytes the byte constructor reads and returns the offset just past them,
    /// so frames can be packed back to back: offset 0 returns 52, where the next frame starts. The
    /// array must already hold offset + 52 bytes.
    /// </summary>
    public int copyBytes(ref byte[] bytes, int offset) {
        System.Array.Copy(System.BitConverter.GetBytes(this.t), 0, bytes, offset, FLOAT_SIZE);
        offset += FLOAT_SIZE;
        System.Array.Copy(System.BitConverter.GetBytes(this.x), 0, bytes, offset, FLOAT_SIZE);
        offset += FLOAT_SIZE;
        System.Array.Copy(System.BitConverter.GetBytes(this.y), 0, bytes, offset, FLOAT_SIZE);
        offset += FLOAT_SIZE;
        // Rotation x and y are dropped here, matching the zeros both readers put back.
        System.Array.Copy(System.BitConverter.GetBytes(this.rotation.z), 0, bytes, offset, FLOAT_SIZE);
        offset += FLOAT_SIZE;
        System.Array.Copy(System.BitConverter.GetBytes(this.rotation.w), 0, bytes, offset, FLOAT_SIZE);
        offset += FLOAT_SIZE;
        System.Array.Copy(System.BitConverter.GetBytes(this.redHandleX), 0, bytes, offset, FLOAT_SIZE);
        offset += FLOAT_SIZE;
        System.Array.Copy(System.BitConverter.GetBytes(this.redHandleY), 0, bytes, offset, FLOAT_SIZE);
        offset += FLOAT_SIZE;
        System.Array.Copy(System.BitConverter.GetBytes(this.blueHandleX), 0, bytes, offset, FLOAT_SIZE);
        offset += FLOAT_SIZE;
        System.Array.Copy(System.BitConverter.GetBytes(this.blueHandleY), 0, bytes, offset, FLOAT_SIZE);
        offset += FLOAT_SIZE;
        System.Array.Copy(System.BitConverter.GetBytes(this.redGunArmX), 0, bytes, offset, FLOAT_SIZE);
        offset += FLOAT_SIZE;
        System.Array.Copy(System.BitConverter.GetBytes(this.redGunArmY), 0, bytes, offset, FLOAT_SIZE);
        offset += FLOAT_SIZE;
        System.Array.Copy(System.BitConverter.GetBytes(this.blueGunArmX), 0, bytes, offset, FLOAT_SIZE);
        offset += FLOAT_SIZE;
        System.Array.Copy(System.BitConverter.GetBytes(this.blueGunArmY), 0, bytes, offset, FLOAT_SIZE);
        offset += FLOAT_SIZE;
        return offset;
    }

    /// <summary>
    /// Invariant culture keeps a period as decimal mark: 1.5 is written 1.5 rather than 1,5, which
    /// would add a field when the string constructor splits on commas.
    /// </summary>
    public override string ToString() {
        return string.Join(",",
            new string[]{
                this.t.ToString(CultureInfo.InvariantCulture),
                this.x.ToString(CultureInfo.InvariantCulture), this.y.ToString(CultureInfo.InvariantCulture),
                this.rotation.z.ToString(CultureInfo.InvariantCulture), this.rotation.w.ToString(CultureInfo.InvariantCulture),
                this.redHandleX.ToString(CultureInfo.InvariantCulture), this.redHandleY.ToString(CultureInfo.InvariantCulture),
                this.blueHandleX.ToString(CultureInfo.InvariantCulture), this.blueHandleY.ToString(CultureInfo.InvariantCulture),
                this.redGunArmX.ToString(CultureInfo.InvariantCulture), this.redGunArmY.ToString(CultureInfo.InvariantCulture),
                this.blueGunArmX.ToString(CultureInfo.InvariantCulture), this.blueGunArmY.ToString(CultureInfo.InvariantCulture)
            });
    }
}
