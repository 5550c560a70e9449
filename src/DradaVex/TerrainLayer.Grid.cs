/*
 * The other half of TerrainLayer: making its elevation grid, reading it by cell and position, and
 * the ITerrain members through which elevation elements hand it to the behaviours. Rows count from
 * the top edge. The visual is the grid drawn through the colour map into an image file placed
 * between the grid's corners.
 */
using System;
using System.Drawing;
using System.IO;
using Depiction.API.Entity;
using Depiction.API.Interface;
using Depiction.API.ValueObject;

namespace DradaVex
{
    public partial class TerrainLayer : ITerrain
    {
        const string GeographicWkt = "GEOGCS[\"WGS 84\",DATUM[\"WGS_1984\",SPHEROID[\"WGS 84\",6378137,298.257223563]],PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]]";

        private ImageObjectMetadata visual;

        /// <summary>
        /// Makes a cols by rows grid over the rectangle, every cell starting at nodata.
        /// </summary>
        unsafe public bool Create(double bottom, double top, double right, double left, int cols, int rows, bool floatMode, float nodata)
        {
            if (cols < 1 || rows < 1)
            {
                return false;
            }
            HandleDispose();
            DRECT area;
            area.left = left;
            area.top = top;
            area.right = right;
            area.bottom = bottom;
            m_nodata = nodata;
            m_pGrid = vtElevationGrid.Alloc();
            m_pGrid->Create(&area, cols, rows, floatMode);
            m_pGrid->FillWithSingleValue(nodata);
            m_imageWidth = (int*)Module1.malloc(4);
            m_imageHeight = (int*)Module1.malloc(4);
            m_imageWidth[0] = cols;
            m_imageHeight[0] = rows;
            m_coords = (double*)Module1.malloc(16);
            needRefreshing = true;
            return true;
        }

        unsafe public float GetElevationFromGridCoordinates(int col, int row)
        {
            return m_pGrid->GetFValue(col, row);
        }

        /// <summary>Longitude and latitude of cell (col, row).</summary>
        unsafe private double* GetWorldCoordinates(int col, int row)
        {
            DPoint2 p = m_pGrid->GetEarthLocation(col, row);
            m_coords[0] = p.x;
            m_coords[1] = p.y;
            return m_coords;
        }

        unsafe private void HandleDispose()
        {
            if (m_pGrid != null)
            {
                m_pGrid->FreeData();
                Module1.free(m_pGrid);
            }
            Module1.free(m_imageWidth);
            Module1.free(m_imageHeight);
            Module1.free(m_coords);
            Module1.free(m_minHeight);
            Module1.free(m_maxHeight);
            m_pGrid = null;
            m_imageWidth = m_imageHeight = null;
            m_coords = null;
            m_minHeight = m_maxHeight = null;
        }

        public int GetGridWidthInPixels()
        {
            return GetWidthInPixels();
        }

        public int GetGridHeightInPixels()
        {
            return GetHeightInPixels();
        }

        /// <summary>The row nearest lat; it lies outside 0..height-1 when lat is off the grid.</summary>
        unsafe public int GetRow(double lat)
        {
            DPoint2 spacing = m_pGrid->GetSpacing();
            return spacing.y == 0 ? 0 : (int)Math.Round((m_pGrid->m_EarthExtents.top - lat) / spacing.y);
        }

        unsafe public int GetColumn(double lon)
        {
            DPoint2 spacing = m_pGrid->GetSpacing();
            return spacing.x == 0 ? 0 : (int)Math.Round((lon - m_pGrid->m_EarthExtents.left) / spacing.x);
        }

        public float GetValueAtGridCoordinate(int col, int row)
        {
            return GetElevationFromGridCoordinates(col, row);
        }

        public void SetValueAtGridCoordinate(int col, int row, float value)
        {
            SetElevationValue(col, row, value);
        }

        /// <summary>
        /// The mean height of the cells with data in the kernel by kernel square centred on
        /// (col, row); the no-data value when there are none.
        /// </summary>
        public float GetConvolvedValue(int col, int row, int kernel)
        {
            double sum = 0;
            int count = 0;
            for (int c = col - kernel / 2; c <= col + kernel / 2; c++)
            {
                for (int r = row - kernel / 2; r <= row + kernel / 2; r++)
                {
                    if (c < 0 || r < 0 || c >= GetWidthInPixels() || r >= GetHeightInPixels())
                    {
                        continue;
                    }
                    float ele = GetElevationFromGridCoordinates(c, r);
                    if (ele != -32767f && ele != -32768f)
                    {
                        sum += ele;
                        count++;
                    }
                }
            }
            return count == 0 ? m_nodata : (float)(sum / count);
        }

        unsafe public LatitudeLongitude GetTopLeftPosition()
        {
            return new LatitudeLongitude(m_pGrid->m_EarthExtents.top, m_pGrid->m_EarthExtents.left);
        }

        unsafe public LatitudeLongitude GetBottomRightPosition()
        {
            return new LatitudeLongitude(m_pGrid->m_EarthExtents.bottom, m_pGrid->m_EarthExtents.right);
        }

        /// <summary>The grids are geographic, on WGS 84.</summary>
        public string GetProjectionInWkt()
        {
            return GeographicWkt;
        }

        /// <summary>
        /// Distance between neighbouring columns in meters, at the grid's middle latitude: the flood
        /// behaviours turn it into pixels and cell areas as meters.
        /// </summary>
        unsafe public double GetGridResolution()
        {
            double latitude = (GetTopLeftPosition().Latitude + GetBottomRightPosition().Latitude) / 2;
            return new LatitudeLongitude(latitude, 0).DistanceTo(new LatitudeLongitude(latitude, m_pGrid->GetSpacing().x), Depiction.API.Enums.MeasurementSystemAndScale.Metric);
        }

        public ImageObjectMetadata Visual
        {
            get { return visual; }
        }

        /// <summary>
        /// Draws the grid into a PNG file, low ground dark and high ground light between the
        /// height extents (the other way round with ReverseColourMap), cells without data clear.
        /// </summary>
        unsafe public void UpdateVisual()
        {
            GetCurrentCornersAndHeightExtents();
            if (ColourMap(m_minHeight[0], (m_minHeight[0] + m_maxHeight[0]) / 2.0, m_maxHeight[0]) < 0)
            {
                return;
            }
            string file = Path.Combine(Path.GetTempPath(), "terrain" + Guid.NewGuid().ToString("N") + ".png");
            using (Bitmap bitmap = new Bitmap(GetWidthInPixels(), GetHeightInPixels()))
            {
                for (int col = 0; col < GetWidthInPixels(); col++)
                {
                    for (int row = 0; row < GetHeightInPixels(); row++)
                    {
                        float ele = GetElevationFromGridCoordinates(col, row);
                        if (ele == -32767f || ele == -32768f)
                        {
                            bitmap.SetPixel(col, row, Color.Transparent);
                            continue;
                        }
                        double fraction = ColourRange > 0 ? (ele - ColourZmin) / ColourRange : 0.5;
                        if (ReverseColourMap != 0)
                        {
                            fraction = 1 - fraction;
                        }
                        int shade = (int)(255 * fraction);
                        bitmap.SetPixel(col, row, Color.FromArgb(shade, shade, shade));
                    }
                }
                bitmap.Save(file, System.Drawing.Imaging.ImageFormat.Png);
            }
            visual = new ImageObjectMetadata(file, GetTopLeftPosition(), GetBottomRightPosition(), "Elevation data");
        }
    }
}
