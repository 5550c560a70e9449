/*
 * Stand-in for the VTP (Virtual Terrain Project) imports of GarteTro's Module1: the elevation grid
 * calls (create, free, resample, set and read heights, corners), run on the vtElevationGrid of
 * vtdata.cs, the point lists (destroy, set size, set one point) over the VTP point types, the QuikGrid
 * cell index and the OGR spatial-reference types the VTP grid carries, with their constructors.
 * Managed bodies written from Module1's calls.
 */
using System.Runtime.InteropServices;
using Point2DList = PointList<DPoint2>;
using Point2FList = PointList<FPoint2>;
using Point3DList = PointList<DPoint3>;
using Point3FList = PointList<FPoint3>;
using DLine2 = PointList<DPoint2>;

internal partial class Module1
{
    /// <summary>The transformation owns nothing that needs releasing.</summary>
    internal static unsafe void ReleaseCoordTransform(OGRCoordinateTransformation* transform)
    {
    }

    // VTP point lists: destroy, set size and set one point, for each element type.
    static unsafe void DestroyList<T>(PointList<T>* list) where T : unmanaged { free(list->m_Data); *list = default(PointList<T>); }
    static unsafe void SetAt<T>(PointList<T>* list, uint i, T value) where T : unmanaged { list->m_Data[i] = value; }
    internal static unsafe void DestroyPointList(Point2DList* list) => DestroyList(list);
    internal static unsafe void DestroyPointList(Point2FList* list) => DestroyList(list);
    internal static unsafe void DestroyPointList(Point3DList* list) => DestroyList(list);
    internal static unsafe void DestroyPointList(Point3FList* list) => DestroyList(list);
    internal static unsafe void SetPointListSize(Point2DList* list, uint size) { ReserveLine2D(list, size); list->m_Size = (int) size; }
    internal static unsafe void SetPointListSize(Point2FList* list, uint size) { ReserveLine2F(list, size); list->m_Size = (int) size; }
    internal static unsafe void SetPointListSize(Point3DList* list, uint size) { ReserveLine3D(list, size); list->m_Size = (int) size; }
    internal static unsafe void SetPointListSize(Point3FList* list, uint size) { ReserveLine3F(list, size); list->m_Size = (int) size; }
    internal static unsafe void SetPointListAt(Point2DList* list, uint i, DPoint2 value) { if (i >= list->m_Size) SetPointListSize(list, i + 1); SetAt(list, i, value); }
    internal static unsafe void SetPointListAt(Point2FList* list, uint i, FPoint2 value) { if (i >= list->m_Size) SetPointListSize(list, i + 1); SetAt(list, i, value); }
    internal static unsafe void SetPointListAt(Point3DList* list, uint i, DPoint3 value) { if (i >= list->m_Size) SetPointListSize(list, i + 1); SetAt(list, i, value); }
    internal static unsafe void SetPointListAt(Point3FList* list, uint i, FPoint3 value) { if (i >= list->m_Size) SetPointListSize(list, i + 1); SetAt(list, i, value); }

    // VTP elevation grid: construct over an area with its size, free, extents, set, read and fill heights.
    internal static unsafe vtElevationGrid* CreateElevationGrid(vtElevationGrid* grid, DRECT* area, int cols, int rows, [MarshalAs(UnmanagedType.U1)] bool bFloat, vtProjection* proj) { *grid = default(vtElevationGrid); grid->Create(area, cols, rows, bFloat); return grid; }
    internal static unsafe void FreeElevationGridData(vtElevationGrid* grid) => grid->FreeData();
    internal static unsafe void ComputeElevationGridHeightExtents(vtElevationGrid* grid) => grid->ComputeHeightExtents();
    internal static unsafe void SetElevationGridValue(vtElevationGrid* grid, int col, int row, float value) => grid->SetFValue(col, row, value);
    internal static unsafe float GetElevationGridClosestValue(vtElevationGrid* grid, DPoint2* p) => grid->GetClosestValue(*p);
    internal static unsafe void FillElevationGrid(vtElevationGrid* grid, float value) => grid->FillWithSingleValue(value);

    /// <summary>
    /// Builds target over left, top, right, bottom with cols by rows samples, each taking the
    /// nearest sample of source, and returns target.
    /// </summary>
    internal static unsafe vtElevationGrid* CreateResampledElevationGrid(vtElevationGrid* source, vtElevationGrid* target, double left, double top, double right, double bottom, int* cols, int* rows, [MarshalAs(UnmanagedType.U1)] bool bFloat)
    {
        DRECT area;
        InitRect(&area, left, top, right, bottom);
        CreateElevationGrid(target, &area, *cols, *rows, bFloat, null);
        for (int row = 0; row < *rows; row++)
            for (int col = 0; col < *cols; col++)
                target->SetFValue(col, row, source->GetClosestValue(target->GetEarthLocation(col, row)));
        return target;
    }

    /// <summary>
    /// Puts the four corners in line: lower left, upper left, upper right, lower right. The grids
    /// here are geographic, so bGeo gives the same corners.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetElevationGridCorners(vtElevationGrid* grid, DLine2* line, [MarshalAs(UnmanagedType.U1)] bool bGeo)
    {
        DRECT* e = &grid->m_EarthExtents;
        SetPointListSize((Point2DList*) line, 4);
        SetPointListAt((Point2DList*) line, 0, new DPoint2(e->left, e->bottom));
        SetPointListAt((Point2DList*) line, 1, new DPoint2(e->left, e->top));
        SetPointListAt((Point2DList*) line, 2, new DPoint2(e->right, e->top));
        SetPointListAt((Point2DList*) line, 3, new DPoint2(e->right, e->bottom));
        return true;
    }

    // OGR spatial-reference constructors: a node holding its value, and an empty reference (the one caller passes no text to import).
    internal static unsafe OGR_SRSNode* ConstructSrsNode(OGR_SRSNode* node, sbyte* value) { *node = default(OGR_SRSNode); node->pszValue = value; return node; }
    internal static unsafe OGRSpatialReference* ConstructSpatialReference(OGRSpatialReference* srs, sbyte* wkt) { *srs = default(OGRSpatialReference); srs->nRefCount = 1; srs->dfToMeter = 1.0; srs->dfToDegrees = 1.0; return srs; }
}

internal unsafe struct OGR_SRSNode
{
    public sbyte* pszValue;
    public OGR_SRSNode** papoChildren;
    public OGR_SRSNode* poParent;
    public int nChildren;
}

internal unsafe struct OGRSpatialReference
{
    void* vptr;
    public double dfFromGreenwich;
    public double dfToMeter;
    public double dfToDegrees;
    public OGR_SRSNode* poRoot;
    public int nRefCount;
}

internal unsafe struct OGRCoordinateTransformation
{
    void* vptr;
}

internal struct OGREnvelope
{
    public double MinX;
    public double MaxX;
    public double MinY;
    public double MaxY;
}

internal struct FPoint2
{
    public float x;
    public float y;
}

internal struct FPoint3
{
    public float x;
    public float y;
    public float z;
}

internal struct DPoint3
{
    public double x;
    public double y;
    public double z;
}

internal struct FQuat
{
    public float x;
    public float y;
    public float z;
    public float w;
}

/// <summary>
/// A VTP point list, as Point2DList, Point2FList, Point3DList and Point3FList and the lines
/// DLine2, FLine2, DLine3 and FLine3: the count, the capacity and the data pointer.
/// </summary>
internal unsafe struct PointList<T> where T : unmanaged
{
    void* vptr;
    public int m_Size;
    public int m_MaxSize;
    public T* m_Data;
}

/// <summary>QuikGrid's index from grid cells to the scattered points that fall in them.</summary>
internal unsafe struct GridXType
{
    public LocateStructure* entries;
    public int iSize;
    public int nx;
    public int ny;
    public int* cells;
    public int cellCount;
    public int lastCell;
    public int found;

    internal struct LocateStructure
    {
        public int point;
        public int next;
    }
}
