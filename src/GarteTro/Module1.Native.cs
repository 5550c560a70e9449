/*
 * The other half of Module1's contour search: the state and routines the contour scan uses. The
 * contour trace (TraceContour) is ContourClass.TraceContour, run on the QuikGrid surface with this
 * class's switch table; GetSurfaceValue and SetSurfaceValue read and write the surface. The C++
 * runtime's and VTP's halves are stand-ins under stubs/.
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
    internal static int numberOfX;
    internal static int numberOfY;
    internal static float contourValue;
    internal static int xReferencePoint;
    internal static int xSubPoint;
    internal static int yReferencePoint;
    internal static int ySubPoint;
    internal static int contourNumber;
    internal static int requestedSwitchBytes;
    internal static unsafe byte* switchTable;
    internal static uint switchTableBytes;
    internal static int switchRowWidth;
    internal static int switchIndex;
    internal static int switchByte;
    internal static int switchBit;
    internal static byte switchMask = 1;
    /// <summary>Contour keeps its trace state in statics: one trace at a time.</summary>
    internal static readonly object contourLock = new object();

    internal static unsafe float GetSurfaceValue(SurfaceGrid* grid, int i, int j)
    {
        return grid->z(i, j);
    }

    internal static unsafe void SetSurfaceValue(SurfaceGrid* grid, int i, int j, float value)
    {
        grid->zset(i, j, value);
    }

    /// <summary>
    /// Traces the contour that starts at the pair (xReferencePoint, yReferencePoint), (xSubPoint,
    /// ySubPoint) and appends each traced section to contourList as an ArrayList of PointF.
    /// </summary>
    internal static unsafe void TraceContour(SurfaceGrid* Zgrid, ArrayList contourList)
    {
        List<List<System.Windows.Point>> sections = new List<List<System.Windows.Point>>();
        ContourClass.TraceContour(new SurfaceTrace(Zgrid), numberOfX, numberOfY, contourValue, xReferencePoint, yReferencePoint, xSubPoint, ySubPoint, sections);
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
