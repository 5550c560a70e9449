/*
 * The other half of Module1: the state and routines the visible half names but the image kept
 * elsewhere. The contour trace (sr) is ContourClass.TraceContour, run on the QuikGrid surface with
 * this class's switch table; so and wr read and write the surface. The rest is the C++ runtime's
 * start-up and exit lists, the locale facet list and the VTP point lists, kept small.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Depiction.LGPLCode;
using Point2DList = PointList<DPoint2>;
using Point2FList = PointList<FPoint2>;
using Point3DList = PointList<DPoint3>;
using Point3FList = PointList<FPoint3>;

internal partial class Module1
{
    // Contour state: grid size, level, the current pair of cells and the switch table.
    internal static int lg;
    internal static int kq;
    internal static float lr;
    internal static int kh;
    internal static int lf;
    internal static int ky;
    internal static int kp;
    internal static int contourNumber;
    internal static int le;
    internal static unsafe byte* lc;
    internal static uint kw;
    internal static int ku;
    internal static int ln;
    internal static int la;
    internal static int kl;
    internal static byte lo = 1;

    // Start-up state of the module.
    internal static bool gd;
    internal static bool gf;
    internal static bool ge;
    internal static bool go;
    internal static int gg;
    internal static uint __native_dllmain_reason = uint.MaxValue;
    internal static uint __native_vcclrit_reason = uint.MaxValue;
    internal static __enative_startup_state __native_startup_state;
    internal static unsafe std._Fac_node* im;
    internal static unsafe delegate*<void>* kb;
    internal static unsafe delegate*<void>* kc;
    internal static uint ka;
    static readonly object lockit = new object();
    /// <summary>Contour keeps its trace state in statics: one trace at a time.</summary>
    internal static readonly object contourLock = new object();

    internal static unsafe float so(SurfaceGrid* grid, int i, int j)
    {
        return grid->z(i, j);
    }

    internal static unsafe void wr(SurfaceGrid* grid, int i, int j, float value)
    {
        grid->zset(i, j, value);
    }

    /// <summary>
    /// Traces the contour that starts at the pair (kh, ky), (lf, kp) and appends each traced
    /// section to contourList as an ArrayList of PointF.
    /// </summary>
    internal static unsafe void sr(SurfaceGrid* Zgrid, ArrayList contourList)
    {
        List<List<System.Windows.Point>> sections = new List<List<System.Windows.Point>>();
        ContourClass.TraceContour(new SurfaceTrace(Zgrid), lg, kq, lr, kh, ky, lf, kp, sections);
        foreach (List<System.Windows.Point> section in sections)
        {
            ArrayList points = new ArrayList();
            foreach (System.Windows.Point point in section)
                points.Add(new PointF((float) point.X, (float) point.Y));
            contourList.Add(points);
            contourNumber++;
        }
    }

    /// <summary>The surface as ContourClass reads it, marking cells in Module1's switch table.</summary>
    unsafe class SurfaceTrace : IContourGrid
    {
        readonly SurfaceGrid* grid;

        public SurfaceTrace(SurfaceGrid* grid)
        {
            this.grid = grid;
        }

        public float GetValueAtColumnRow(int column, int row)
        {
            return grid->z(column, row);
        }

        public float x(int xVal)
        {
            return grid->x(xVal);
        }

        public float y(int yVal)
        {
            return grid->y(yVal);
        }

        public bool SwitchSet(int column, int row)
        {
            return Module1.SwitchSet(column, row) != 0;
        }
    }

    /// <summary>The image has no native per-process or native data to set up.</summary>
    internal static bool ps()
    {
        return false;
    }

    internal static bool pt()
    {
        return false;
    }

    internal static void pw()
    {
        gd = true;
    }

    /// <summary>Sets up the exit list and the unload handler, then marks the module initialized.</summary>
    internal static unsafe void qk(d.LanguageSupport* support)
    {
        if (IsStartupPending())
        {
            ReportAppDomainLoadFailure(support);
        }
        _initatexit_app_domain();
        ReportUnloadRegistrationFailure(support);
        exitEnabled = 1;
        ge = true;
    }

    internal static unsafe void qn()
    {
        RunDomainShutdown(null);
    }

    internal static unsafe void _app_exit_callback()
    {
        RunExitList(ref __onexitbegin_app_domain, ref __onexitend_app_domain);
    }

    internal static unsafe void _exit_callback()
    {
        RunExitList(ref kb, ref kc);
    }

    /// <summary>Runs the list's entries last first, then frees it.</summary>
    static unsafe void RunExitList(ref delegate*<void>* begin, ref delegate*<void>* end)
    {
        if (begin == null)
        {
            return;
        }
        for (delegate*<void>* p = end - 1; p >= begin; p--)
        {
            (*p)();
        }
        Marshal.FreeHGlobal((IntPtr) begin);
        begin = null;
        end = null;
    }

    /// <summary>Appends pf to the app-domain exit list; -1 when the list is full.</summary>
    internal static unsafe int _atexit_m_appdomain(delegate*<void> pf)
    {
        if (__onexitbegin_app_domain == null)
        {
            _initatexit_app_domain();
        }
        if (__onexitbegin_app_domain == null || __onexitend_app_domain - __onexitbegin_app_domain >= __exit_list_size_app_domain)
        {
            return -1;
        }
        *__onexitend_app_domain++ = pf;
        return 0;
    }

    /// <summary>Drops the node's hold on its facet, deleting the facet with the last hold.</summary>
    internal static unsafe void rq(std._Fac_node* node)
    {
        std.locale.facet* facet = node->_Facptr;
        if (facet != null && --facet->_Refs == 0)
        {
            delete(facet);
        }
    }

    internal static unsafe void rx(object value)
    {
        managedHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
    }

    internal static unsafe object ry()
    {
        return managedHandle == null ? null : GCHandle.FromIntPtr(new IntPtr(managedHandle)).Target;
    }

    internal static unsafe void rz()
    {
        if (managedHandle != null)
        {
            GCHandle.FromIntPtr(new IntPtr(managedHandle)).Free();
            managedHandle = null;
        }
    }

    /// <summary>The transformation owns nothing that needs releasing.</summary>
    internal static unsafe void uj(OGRCoordinateTransformation* transform)
    {
    }

    // VTP point lists: destroy, set size and set one point, for each element type.
    static unsafe void DestroyList<T>(PointList<T>* list) where T : unmanaged { free(list->m_Data); *list = default(PointList<T>); }
    static unsafe void SetAt<T>(PointList<T>* list, uint i, T value) where T : unmanaged { list->m_Data[i] = value; }
    internal static unsafe void uy(Point2DList* list) => DestroyList(list);
    internal static unsafe void vg(Point2FList* list) => DestroyList(list);
    internal static unsafe void vo(Point3DList* list) => DestroyList(list);
    internal static unsafe void vw(Point3FList* list) => DestroyList(list);
    internal static unsafe void va(Point2DList* list, uint size) { ReserveLine2D(list, size); list->m_Size = (int) size; }
    internal static unsafe void vi(Point2FList* list, uint size) { ReserveLine2F(list, size); list->m_Size = (int) size; }
    internal static unsafe void vq(Point3DList* list, uint size) { ReserveLine3D(list, size); list->m_Size = (int) size; }
    internal static unsafe void vy(Point3FList* list, uint size) { ReserveLine3F(list, size); list->m_Size = (int) size; }
    internal static unsafe void vc(Point2DList* list, uint i, DPoint2 value) { if (i >= list->m_Size) va(list, i + 1); SetAt(list, i, value); }
    internal static unsafe void vk(Point2FList* list, uint i, FPoint2 value) { if (i >= list->m_Size) vi(list, i + 1); SetAt(list, i, value); }
    internal static unsafe void vs(Point3DList* list, uint i, DPoint3 value) { if (i >= list->m_Size) vq(list, i + 1); SetAt(list, i, value); }
    internal static unsafe void wa(Point3FList* list, uint i, FPoint3 value) { if (i >= list->m_Size) vy(list, i + 1); SetAt(list, i, value); }
}

internal enum __enative_startup_state
{
    __uninitialized,
    __initializing,
    __initialized
}

internal struct NativeHandleRef
{
    public IntPtr handle;
}

namespace d
{
    internal struct LanguageSupport
    {
        public NativeHandleRef handle;
    }

    internal static class Progress
    {
        internal enum State
        {
            Never
        }
    }

    internal class ThisModule
    {
    }
}

namespace std
{
    internal struct locale
    {
        internal unsafe struct facet
        {
            void* vptr;
            public uint _Refs;
        }
    }

    internal unsafe struct _Fac_node
    {
        public _Fac_node* _Next;
        public locale.facet* _Facptr;
    }

    /// <summary>A std::string; _Ptr holds its text.</summary>
    internal unsafe struct Allocator
    {
        public sbyte* _Ptr;
        public uint _Mysize;
    }

    internal unsafe struct logic_error
    {
        void* vptr;
        sbyte* _Mywhat;
        bool _Mydofree;
        public Allocator _Str;
    }

    internal unsafe struct runtime_error
    {
        void* vptr;
        sbyte* _Mywhat;
        bool _Mydofree;
        public Allocator _Str;
    }

    internal struct _Container_base_aux
    {
    }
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
