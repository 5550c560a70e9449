/*
 * Stand-in for the native grid code that the mixed-mode images linked in: the VTP (Virtual Terrain
 * Project) elevation grid (short or float heights over a geographic rectangle), its point and rectangle
 * types, and the QuikGrid surface grid that the contour trace walks. The blocks live in unmanaged
 * memory, as they did natively, so the pointer-holding code around them is unchanged. Rows count
 * from the top edge of the rectangle, as the callers fill them from their terrain. Both GarteTro and
 * DradaVex compile this file, each into its own assembly.
 */
using System;
using System.Runtime.InteropServices;

internal struct DPoint2
{
    public double x;
    public double y;

    public DPoint2(double x, double y)
    {
        this.x = x;
        this.y = y;
    }
}

/// <summary>Left, top, right and bottom, in that order.</summary>
internal struct DRECT
{
    public double left;
    public double top;
    public double right;
    public double bottom;
}

/// <summary>A projection; the grids made here are all geographic, so it carries no parameters.</summary>
internal struct vtProjection
{
}

/// <summary>A scattered data point for gridding.</summary>
internal struct Point3d
{
    public float x;
    public float y;
    public float z;
}

internal unsafe struct vtElevationGrid
{
    public const float INVALID_ELEVATION = -32768f;

    public DRECT m_EarthExtents;
    public int m_iColumns;
    public int m_iRows;
    public bool m_bFloatMode;
    public short* m_pData;
    public float* m_pFData;
    public float m_fMinHeight;
    public float m_fMaxHeight;
    public vtProjection m_proj;

    public static vtElevationGrid* Alloc()
    {
        vtElevationGrid* grid = (vtElevationGrid*) Marshal.AllocHGlobal(sizeof(vtElevationGrid));
        *grid = default(vtElevationGrid);
        return grid;
    }

    /// <summary>Sizes the grid over area with every cell set to INVALID_ELEVATION.</summary>
    public void Create(DRECT* area, int cols, int rows, bool bFloat)
    {
        FreeData();
        m_EarthExtents = *area;
        m_iColumns = cols;
        m_iRows = rows;
        m_bFloatMode = bFloat;
        if (bFloat)
            m_pFData = (float*) Marshal.AllocHGlobal(cols * rows * sizeof(float));
        else
            m_pData = (short*) Marshal.AllocHGlobal(cols * rows * sizeof(short));
        FillWithSingleValue(INVALID_ELEVATION);
    }

    public void FreeData()
    {
        if (m_pData != null) Marshal.FreeHGlobal((IntPtr) m_pData);
        if (m_pFData != null) Marshal.FreeHGlobal((IntPtr) m_pFData);
        m_pData = null;
        m_pFData = null;
    }

    int Index(int col, int row)
    {
        if ((uint) col >= (uint) m_iColumns || (uint) row >= (uint) m_iRows)
            throw new IndexOutOfRangeException();
        return row * m_iColumns + col;
    }

    public float GetFValue(int col, int row)
    {
        int i = Index(col, row);
        return m_bFloatMode ? m_pFData[i] : m_pData[i];
    }

    public void SetFValue(int col, int row, float value)
    {
        int i = Index(col, row);
        if (m_bFloatMode)
            m_pFData[i] = value;
        else
            m_pData[i] = (short) Math.Round(value);
    }

    public void FillWithSingleValue(float value)
    {
        for (int row = 0; row < m_iRows; row++)
            for (int col = 0; col < m_iColumns; col++)
                SetFValue(col, row, value);
    }

    /// <summary>Sets m_fMinHeight and m_fMaxHeight from the cells that hold data.</summary>
    public void ComputeHeightExtents()
    {
        m_fMinHeight = 100000f;
        m_fMaxHeight = -100000f;
        for (int row = 0; row < m_iRows; row++)
            for (int col = 0; col < m_iColumns; col++)
            {
                float value = GetFValue(col, row);
                if (value == INVALID_ELEVATION) continue;
                m_fMinHeight = Math.Min(m_fMinHeight, value);
                m_fMaxHeight = Math.Max(m_fMaxHeight, value);
            }
    }

    /// <summary>Distance between neighbouring samples in x and y, in the extents' units.</summary>
    public DPoint2 GetSpacing()
    {
        DPoint2 spacing;
        spacing.x = m_iColumns > 1 ? (m_EarthExtents.right - m_EarthExtents.left) / (m_iColumns - 1) : 0;
        spacing.y = m_iRows > 1 ? (m_EarthExtents.top - m_EarthExtents.bottom) / (m_iRows - 1) : 0;
        return spacing;
    }

    /// <summary>The position of sample (col, row), row 0 being the top edge.</summary>
    public DPoint2 GetEarthLocation(int col, int row)
    {
        DPoint2 spacing = GetSpacing();
        DPoint2 p;
        p.x = m_EarthExtents.left + col * spacing.x;
        p.y = m_EarthExtents.top - row * spacing.y;
        return p;
    }

    /// <summary>The sample nearest p, or INVALID_ELEVATION when p lies outside the grid.</summary>
    public float GetClosestValue(DPoint2 p)
    {
        DPoint2 spacing = GetSpacing();
        int col = spacing.x == 0 ? 0 : (int) Math.Round((p.x - m_EarthExtents.left) / spacing.x);
        int row = spacing.y == 0 ? 0 : (int) Math.Round((m_EarthExtents.top - p.y) / spacing.y);
        if (col < 0 || row < 0 || col >= m_iColumns || row >= m_iRows)
            return INVALID_ELEVATION;
        return GetFValue(col, row);
    }

    /// <summary>Multiplies every height by fScale when bDirect is set.</summary>
    public void Scale(float fScale, bool bDirect, bool bRecomputeExtents)
    {
        if (bDirect)
            for (int row = 0; row < m_iRows; row++)
                for (int col = 0; col < m_iColumns; col++)
                {
                    float value = GetFValue(col, row);
                    if (value != INVALID_ELEVATION) SetFValue(col, row, value * fScale);
                }
        if (bRecomputeExtents) ComputeHeightExtents();
    }
}

/// <summary>
/// QuikGrid's surface grid: nx by ny heights in zgrid, with the x and y position of each column and
/// row in xvect and yvect.
/// </summary>
internal unsafe struct SurfaceGrid
{
    public float* zgrid;
    public float* xvect;
    public float* yvect;
    public int nx;
    public int ny;

    public static SurfaceGrid* New(int nx, int ny)
    {
        SurfaceGrid* grid = (SurfaceGrid*) Marshal.AllocHGlobal(sizeof(SurfaceGrid));
        grid->nx = nx;
        grid->ny = ny;
        grid->zgrid = (float*) Marshal.AllocHGlobal(nx * ny * sizeof(float));
        grid->xvect = (float*) Marshal.AllocHGlobal(nx * sizeof(float));
        grid->yvect = (float*) Marshal.AllocHGlobal(ny * sizeof(float));
        for (int i = 0; i < nx * ny; i++) grid->zgrid[i] = 0f;
        for (int i = 0; i < nx; i++) grid->xvect[i] = i;
        for (int j = 0; j < ny; j++) grid->yvect[j] = j;
        return grid;
    }

    /// <summary>The height at (i, j), or -1 outside the grid.</summary>
    public float z(int i, int j)
    {
        if (i < 0 || j < 0 || i >= nx || j >= ny) return -1f;
        return zgrid[j * nx + i];
    }

    public void zset(int i, int j, float value)
    {
        zgrid[j * nx + i] = value;
    }

    public float x(int i)
    {
        return xvect[i];
    }

    public float y(int j)
    {
        return yvect[j];
    }
}
