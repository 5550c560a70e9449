/*
 * The other half of Module1's contour search: the state and routines the visible half names but the
 * image kept elsewhere. The contour trace (sr) is ContourClass.TraceContour, run on the QuikGrid
 * surface with this class's switch table; so and wr read and write the surface. The C++ runtime's
 * and VTP's halves are stand-ins under stubs/.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Depiction.LGPLCode;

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
}
