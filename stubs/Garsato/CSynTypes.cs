// Stand-in for the Garsato importer SDK: strings, IDs, points, colours, transforms, times and enums.

using System;
using System.Globalization;

/// <summary>Stand-in: an SDK string.</summary>
public class CSynString
{
    private readonly string m_value;

    public CSynString(string value) { m_value = value; }

    public override string ToString() { return m_value; }
}

/// <summary>Stand-in: an object ID; a default one is not valid, one made by the importer is a positive number.</summary>
public class CSynID
{
    internal readonly long m_value;

    public CSynID() { m_value = -1; }

    internal CSynID(long value) { m_value = value; }

    public bool isValid() { return m_value >= 0; }

    public bool isNULL() { return m_value == 0; }

    public int compare(CSynID other) { return m_value.CompareTo(other.m_value); }

    public override string ToString() { return isValid() ? m_value.ToString(CultureInfo.InvariantCulture) : ""; }
}

/// <summary>Stand-in: a 3D point or vector.</summary>
public class CSynPoint3D
{
    internal float m_x, m_y, m_z;

    public CSynPoint3D() { }

    public CSynPoint3D(float x, float y, float z) { set(x, y, z); }

    public void set(float x, float y, float z)
    {
        m_x = x;
        m_y = y;
        m_z = z;
    }

    public float getX() { return m_x; }

    public float getY() { return m_y; }

    public float getZ() { return m_z; }

    /// <summary>The cross product this × other.</summary>
    public CSynPoint3D mult(CSynPoint3D other)
    {
        return new CSynPoint3D(m_y * other.m_z - m_z * other.m_y, m_z * other.m_x - m_x * other.m_z, m_x * other.m_y - m_y * other.m_x);
    }

    public void normalize()
    {
        float length = (float)Math.Sqrt(m_x * m_x + m_y * m_y + m_z * m_z);
        if (length > 0) set(m_x / length, m_y / length, m_z / length);
    }

    /// <summary>"x y z", each rounded to 6 decimals.</summary>
    public override string ToString() { return format(m_x) + " " + format(m_y) + " " + format(m_z); }

    private static string format(double value)
    {
        double rounded = Math.Round(value, 6);
        return (rounded == 0 ? 0 : rounded).ToString("0.######", CultureInfo.InvariantCulture);
    }
}

/// <summary>Stand-in: an RGB colour with components from 0 to 1.</summary>
public class CSynColorRGB
{
    private readonly float m_r, m_g, m_b;

    public CSynColorRGB(float r, float g, float b)
    {
        m_r = r;
        m_g = g;
        m_b = b;
    }

    public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0:R} {1:R} {2:R}", m_r, m_g, m_b); }
}

/// <summary>
/// Stand-in: a 4×4 transform for row vectors (a point p maps to p·M); the 16 elements are row-major,
/// the translation in elements 12, 13 and 14.
/// </summary>
public class CSynTransform
{
    internal readonly double[] m_m = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };

    public CSynTransform() { }

    public CSynTransform(float m00, float m01, float m02, float m03, float m10, float m11, float m12, float m13,
                         float m20, float m21, float m22, float m23, float m30, float m31, float m32, float m33)
    {
        setMatrix(m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33);
    }

    public void setMatrix(float m00, float m01, float m02, float m03, float m10, float m11, float m12, float m13,
                          float m20, float m21, float m22, float m23, float m30, float m31, float m32, float m33)
    {
        float[] values = { m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33 };
        Array.Copy(values, m_m, 16);
    }

    public void setAsScale(CSynPoint3D scale)
    {
        Array.Clear(m_m, 0, 16);
        m_m[0] = scale.m_x;
        m_m[5] = scale.m_y;
        m_m[10] = scale.m_z;
        m_m[15] = 1;
    }

    /// <summary>a·b: applies a first, then b.</summary>
    public static CSynTransform mult(CSynTransform a, CSynTransform b)
    {
        CSynTransform result = new CSynTransform();
        for (int i = 0; i < 16; ++i)
        {
            int row = i / 4 * 4, column = i % 4;
            result.m_m[i] = a.m_m[row] * b.m_m[column] + a.m_m[row + 1] * b.m_m[4 + column] + a.m_m[row + 2] * b.m_m[8 + column] + a.m_m[row + 3] * b.m_m[12 + column];
        }
        return result;
    }

    /// <summary>The inverse, by Gauss-Jordan elimination with partial pivoting.</summary>
    public CSynTransform getInverse()
    {
        double[] a = (double[])m_m.Clone();
        CSynTransform result = new CSynTransform();
        double[] b = result.m_m;
        for (int c = 0; c < 4; ++c)
        {
            int pivot = c;
            for (int r = c + 1; r < 4; ++r) if (Math.Abs(a[r * 4 + c]) > Math.Abs(a[pivot * 4 + c])) pivot = r;
            for (int k = 0; k < 4; ++k)
            {
                (a[c * 4 + k], a[pivot * 4 + k]) = (a[pivot * 4 + k], a[c * 4 + k]);
                (b[c * 4 + k], b[pivot * 4 + k]) = (b[pivot * 4 + k], b[c * 4 + k]);
            }
            double d = a[c * 4 + c];
            for (int k = 0; k < 4; ++k)
            {
                a[c * 4 + k] /= d;
                b[c * 4 + k] /= d;
            }
            for (int r = 0; r < 4; ++r)
            {
                double f = a[r * 4 + c];
                if (r == c || f == 0) continue;
                for (int k = 0; k < 4; ++k)
                {
                    a[r * 4 + k] -= f * a[c * 4 + k];
                    b[r * 4 + k] -= f * b[c * 4 + k];
                }
            }
        }
        return result;
    }

    /// <summary>Maps a point (p·M), or a normal by the 3×3 part, renormalized.</summary>
    internal CSynPoint3D apply(CSynPoint3D p, bool normal)
    {
        double w = normal ? 0 : 1;
        CSynPoint3D result = new CSynPoint3D((float)(p.m_x * m_m[0] + p.m_y * m_m[4] + p.m_z * m_m[8] + w * m_m[12]),
                                             (float)(p.m_x * m_m[1] + p.m_y * m_m[5] + p.m_z * m_m[9] + w * m_m[13]),
                                             (float)(p.m_x * m_m[2] + p.m_y * m_m[6] + p.m_z * m_m[10] + w * m_m[14]));
        if (normal) result.normalize();
        return result;
    }
}

/// <summary>Stand-in: a point in time, in seconds since 1970-01-01.</summary>
public class CSynProjectTime
{
    private readonly long m_seconds;

    public CSynProjectTime(long seconds) { m_seconds = seconds; }

    public CSynProjectDuration sub(CSynProjectTime other) { return new CSynProjectDuration(0, m_seconds - other.m_seconds); }

    /// <summary>ISO 8601, e.g. "2024-01-10T08:00:00Z".</summary>
    public override string ToString()
    {
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(m_seconds).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
    }
}

/// <summary>Stand-in: a duration of days and seconds.</summary>
public class CSynProjectDuration
{
    private readonly long m_seconds;

    public CSynProjectDuration(long days, long seconds) { m_seconds = days * 86400 + seconds; }

    public bool eq(CSynProjectDuration other) { return m_seconds == other.m_seconds; }

    /// <summary>The total in seconds.</summary>
    public override string ToString() { return m_seconds.ToString(CultureInfo.InvariantCulture); }
}

/// <summary>Stand-in: the units of the importer's output.</summary>
public enum CSynExternalDistanceUnitType { EXTERNAL_DISTANCE_UNIT_TYPE_METER }

/// <summary>Stand-in: the type of an entity user field.</summary>
public enum CSynUserFieldType { USER_FIELD_TYPE_BOOL, USER_FIELD_TYPE_STRING, USER_FIELD_TYPE_INTEGER, USER_FIELD_TYPE_NUMERIC }

/// <summary>Stand-in: the polarity of a filter.</summary>
public enum CSynFilterPolarity { FILTER_POLARITY_POSITIVE }

/// <summary>Stand-in: the type of a use profile.</summary>
public enum CSynResourceProfileType { RESOURCE_PROFILE_TYPE_CONSTRUCT, RESOURCE_PROFILE_TYPE_RESTORE, RESOURCE_PROFILE_TYPE_CONSTRUCT_AND_RESTORE }

/// <summary>Stand-in: the type of a resource.</summary>
public enum CSynResourceType { RESOURCE_TYPE_VIRTUAL_RESOURCE }

/// <summary>Stand-in: the type of a task.</summary>
public enum CSynTaskType { TASK_TYPE_CONSTRUCT, TASK_TYPE_HOLD_POINT }

/// <summary>Stand-in: how a task's progress is given.</summary>
public enum CSynProgressType { PROGRESS_OVERRIDE }

/// <summary>Stand-in: the type of a task cost.</summary>
public enum CSynCostType { COST_AMOUNT }
