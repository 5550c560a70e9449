/*
 * Wraps a native elevation grid held through unmanaged pointers, answering queries about its size,
 * position and heights and changing its cell values. Height extents come from a full scan of every
 * cell that skips cells holding -32767 or -32768, and per-cell additions leave those same cells
 * untouched. Colour-map bounds are kept per instance, but their derived ranges are static, so all
 * layers share the ranges from the latest successful ColourMap call. The grid and the width and
 * height pointers must already point at valid data before the query and edit methods run, since
 * they are used directly.
 */
using System;
using System.Drawing.Imaging;
namespace DradaVex
{
    public partial class TerrainLayer: System.IDisposable
    {
        static bool firstTime = false;
        unsafe private vtElevationGrid* m_pGrid = null;
        unsafe private vtElevationGrid* m_resampledGrid;
        unsafe private vtProjection* m_proj=null;
        unsafe private vtProjection* m_projGeo;
        unsafe private int* m_imageWidth=null;
        unsafe private int* m_imageHeight=null;
        unsafe private int* m_imageWidthR;
        unsafe private int* m_imageHeightR;
        unsafe Point3d* m_scatteredData;
        int m_numScatteredPoints;
        unsafe private SurfaceGrid* m_surfaceGrid;
        bool needRefreshing = true;
        private float m_nodata;
        unsafe private float* m_minHeight;
        unsafe private float* m_maxHeight;
        unsafe private double* m_coords;
        unsafe private DPoint2* m_point;
        private bool m_downSampled = false;
        /// <summary>
        /// These colour settings and the range fields below are static, so one value is shared by
        /// every TerrainLayer instance.
        /// </summary>
        private static int ColourContours = 0;
        private static int BlendedColours = 1;
        private static int ReverseColourMap = 0;
        private double ColourZmin;
        private double ColourZmid;
        private double ColourZmax;
        private float CgridZadjust;
        private int ShadePen = 0;
        private static float ColourTopRange;
        private static float ColourBottomRange;
        private static float ColourRange;
        private static float NewColourTopRange;
        private static float NewColourBottomRange;
        private static float NewColourRange;
        private static float NewColourZmin;
        private static float NewColourZmid;
        private static float NewColourZmax;

        /// <summary>
        /// Rejects with -1 unless min &lt;= mid &lt;= max, which also rejects NaN because the tests
        /// are negated &gt;= comparisons; otherwise stores the bounds and returns 1. For example,
        /// (0, 50, 200) gives a top range of 150, a bottom range of 50 and a full range of 200.
        /// </summary>
        private int ColourMap(double min, double mid, double max)
        {
        
            if (!(mid >= min) || !(max >= mid))
            {
                return (-1);
            }

            ColourZmin = min;
            ColourZmid = mid;
            ColourZmax = max;

            ColourTopRange = (float)(max - mid);
            ColourBottomRange = (float)(mid - min);
            ColourRange = (float)(max - min);
            return (1);
        } // end ColourMap
        unsafe private void GetCurrentCornersAndHeightExtents()
        {
            Module1.ComputeElevationGridHeightExtents(m_pGrid);
            // The last call's buffers are freed and new four-byte buffers, each holding a single
            // float, are taken.
            Module1.free(m_minHeight);
            Module1.free(m_maxHeight);
            m_minHeight = (float*)Module1.malloc(4);
            m_maxHeight = (float*)Module1.malloc(4);
            // Starting the maximum at -32768 and the minimum at 32767 lets the first kept cell
            // replace both. If every cell is skipped, the results stay at these inverted starting
            // values.
            m_maxHeight[0] = (float)(-0.32768E5);
            m_minHeight[0] = (float)(0.32767E5);
            int col;
            int row;
            float ele;
            for (col = 0; col < m_imageWidth[0]; col++)
            {

                for (row = 0; row < m_imageHeight[0]; row++)
                {

                    ele = GetElevationFromGridCoordinates(col, row);
                    // Cells equal to -32767 or -32768 are treated as no-data and are left out of
                    // the extents.
                    if ((ele == (double)(-0.32767E5)) || (ele == (double)(-0.32768E5)))
                    {
                        continue;
                    }

                    if ((double)(ele) > (double)(m_maxHeight[0]))
                    {
                        m_maxHeight[0] = (float)(ele);
                    }

                    if ((double)(ele) < (double)(m_minHeight[0]))
                    {
                        m_minHeight[0] = (float)(ele);
                    }

                }

            }

        } // end GetCurrentCornersAndHeightExtents

        unsafe public void Scale(float myscale)
        {

            // Does nothing when no grid is loaded; otherwise passes the factor on with both flags
            // set to true.
            if (m_pGrid != null) Module1.ScaleElevationGrid(m_pGrid, myscale, true, true);

        } // end Scale

        /**
        * Function for returning the value of the m_downSampled attribute,
        * which indicates whether the grid was size-reduces as it was originally
        * loaded.
        *
        * @return true if the grid was size-reduced, otherwise returns false.
        */
        public bool HasBeenDownSampled()
        {
            return m_downSampled;
        }//end HasBeenDownSampled

        /**
        * Takes the (x, y) coordinates of a point on the current grid and a new
        * elevation value, and sets the grid elevation value at those coordinates
        * to the new value given.
        *
        * @param col The x coordinate of the point in the current grid image.
        * @param row The y coordinate of the point in the current grid image.
        * @param value The new elevation value for that point.
        * @return true if the value was successfully set, otherwise returns false.
        */
        unsafe public bool SetElevationValue(int col, int row, float value)
        {
            // Always reports success, whatever the native call did.
            Module1.SetElevationGridValue(m_pGrid, col, row, value);
            return (true);
        } // end SetElevationValue

        /**
        * Similar to the setElevationValue methods, but adds the value given to
        * the current value at the given point.
        *
        * @param col The x coordinate of the point in the current grid image.
        * @param row The y coordinate of the point in the current grid image.
        * @param value The value to add to the current value at that point.
        * @return true if the value was successfully changed, otherwise false.
        */
        unsafe public bool AddElevationValue(int col, int row, float value)
        {
            float ele = GetElevationFromGridCoordinates(col, row);
            // Marker cells are left unchanged, so adding to them never turns a no-data cell into a
            // real height.
            if ((ele != (double)(-0.32767E5)) && (ele != (double)(-0.32768E5)))
            {

                // The sum is formed in double and narrowed back to float. For example, a cell at
                // 100.5 with value 2 becomes 102.5.
                Module1.SetElevationGridValue(m_pGrid, col, row, (float)((double)(value) + (double)(ele)));
            }

            return true;
        } // end AddElevationValue

        /** Takes a row in the current grid and returns the latitude of that row. */

        unsafe public double GetLatitude(int row)
        {
            double* dwCoords;
            // Column 0 is passed because only the second element, read as latitude, is used here.
            dwCoords = (double*)GetWorldCoordinates(0, row);

            return (dwCoords[1]);
        }
        /** Takes a column in the current grid and returns the longitude of that
        *   column. */

        unsafe public double GetLongitude(int col)
        {
            double* dwCoords;
            // Row 0 is passed because only the first element, read as longitude, is used here.
            dwCoords = (double*)GetWorldCoordinates(col, 0);
            return (dwCoords[0]);
        }
        /** Returns the current grid width in pixels*/
        unsafe public int GetWidthInPixels()
        {

            return (m_imageWidth[0]);
        } // end GetWidthInPixelss

        /** Returns the current grid height in pixels*/
        unsafe public int GetHeightInPixels()
        {
            return (m_imageHeight[0]);
        } // end GetHeightInPixels
        /**
        * Returns true if the current grid is in float mode, otherwise returns
        * false.
        * @return the current grid is in float mode, otherwise returns false.
        */
        unsafe public bool IsFloatMode()
        {
            return Module1.IsElevationGridFloatMode(m_pGrid);
        } // end IsFloatMode
        protected virtual void Dispose(bool disposing)
        {
            // Cleanup happens only on an explicit Dispose; a call with false does nothing here.
            if (disposing)
            {
                HandleDispose();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed because HandleDispose has already run by this point.
            GC.SuppressFinalize(this);
        }
    }
}
