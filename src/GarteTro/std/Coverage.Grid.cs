/*
 * The other half of Coverage: creating the elevation grid, reading it by cell and by position,
 * resampling it, and the steps the contour methods share (copying the grid to a QuikGrid surface,
 * marking the mask, converting mask positions to longitude and latitude), plus the line-of-sight
 * mask. Rows count from the top edge, as callers fill them from their terrain. Cells holding
 * 10000, -32768 or the terrain's -32767 hold no data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using DLine2 = PointList<DPoint2>;
using Point2DList = PointList<DPoint2>;

namespace GarteTro {

/// <summary>Where row 0 of a grid lies.</summary>
public enum ORIGIN {
	UPPER_LEFT,
	LOWER_LEFT
}

public partial class Coverage {
	/// <summary>
	/// Makes a cols by rows grid of floats or shorts over the rectangle. proj names a projection
	/// for it; only geographic grids (an empty proj) are made, and any other gives false. A flag
	/// of 1 fills every cell with nodata; otherwise the cells start without data (-32768).
	/// </summary>
	public unsafe bool Create(double bottom, double top, double right, double left, int cols, int rows, bool floatMode, float nodata, string proj, int flag) {
		if (!string.IsNullOrEmpty(proj) || cols < 1 || rows < 1) {
			return false;
		}
		FreeGrid();
		m_left = left;
		m_right = right;
		m_top = top;
		m_bottom = bottom;
		m_nodata = nodata;
		DRECT area;
		Module1.InitRect(&area, left, top, right, bottom);
		m_pGrid = (vtElevationGrid*)Module1.malloc((uint)sizeof(vtElevationGrid));
		Module1.CreateElevationGrid(m_pGrid, &area, cols, rows, floatMode, m_proj);
		if (flag == 1) {
			Module1.FillElevationGrid(m_pGrid, nodata);
		}
		m_imageWidth = (int*)Module1.malloc(4U);
		m_imageHeight = (int*)Module1.malloc(4U);
		m_imageWidthR = (int*)Module1.malloc(4U);
		m_imageHeightR = (int*)Module1.malloc(4U);
		*m_imageWidth = cols;
		*m_imageHeight = rows;
		m_coords = (double*)Module1.malloc(16U);
		m_point = (DPoint2*)Module1.malloc((uint)sizeof(DPoint2));
		return Module1.HasElevationGridData(m_pGrid);
	}

	static bool IsNoData(float elev) {
		return elev == 10000.0 || elev == -32768.0 || elev == -32767.0;
	}

	unsafe public float GetElevationFromGridCoordinates(int col, int row) {
		return m_pGrid->GetFValue(col, row);
	}

	/// <summary>The height of the cell nearest (lon, lat); NaN off the grid or on a cell without data.</summary>
	unsafe public float GetClosestElevationValue(double lon, double lat) {
		if (m_pGrid == null) {
			return float.NaN;
		}
		m_point->x = lon;
		m_point->y = lat;
		float elev = Module1.GetElevationGridClosestValue(m_pGrid, m_point);
		return IsNoData(elev) ? float.NaN : elev;
	}

	/// <summary>Adds the upper-right longitude and latitude, then the lower-left ones.</summary>
	unsafe public void GetCorners(ArrayList corners, bool geo) {
		DLine2 line = default(DLine2);
		Module1.GetElevationGridCorners(m_pGrid, &line, geo);
		DPoint2* upperRight = Module1.GetPointRef2D((Point2DList*)&line, 2);
		DPoint2* lowerLeft = Module1.GetPointRef2D((Point2DList*)&line, 0);
		corners.Add(upperRight->x);
		corners.Add(upperRight->y);
		corners.Add(lowerLeft->x);
		corners.Add(lowerLeft->y);
		Module1.DestroyLine2D(&line);
	}

	/// <summary>
	/// Replaces the grid with one over the same rectangle whose cells are samplingMeters apart
	/// east to west, and returns the new cells per old cell. A sampling of 0 or less keeps the grid
	/// and returns 1.
	/// </summary>
	unsafe public double ResampleElevationGrid(double samplingMeters) {
		double cellMeters = m_pGrid->GetSpacing().x * EstimateDegreesToMeters((m_top + m_bottom) / 2.0);
		if (samplingMeters <= 0.0 || cellMeters <= 0.0) {
			return 1.0;
		}
		double vscale = cellMeters / samplingMeters;
		*m_imageWidthR = Math.Max(2, (int)(*m_imageWidth * vscale));
		*m_imageHeightR = Math.Max(2, (int)(*m_imageHeight * vscale));
		m_resampledGrid = (vtElevationGrid*)Module1.malloc((uint)sizeof(vtElevationGrid));
		Module1.CreateResampledElevationGrid(m_pGrid, m_resampledGrid, m_left, m_top, m_right, m_bottom, m_imageWidthR, m_imageHeightR, m_pGrid->m_bFloatMode);
		Module1.FreeElevationGridData(m_pGrid);
		Module1.free(m_pGrid);
		m_pGrid = m_resampledGrid;
		m_resampledGrid = null;
		*m_imageWidth = *m_imageWidthR;
		*m_imageHeight = *m_imageHeightR;
		needRefreshing = true;
		return vscale;
	}

	/// <summary>
	/// Outlines the cells an eye height metres above the ground at (lon, lat) can see within
	/// radius pixels and between the arc's angles, given counter-clockwise from east. A cell is
	/// hidden when a cell on the way rises above the sight line by more than heightTolerance. Only
	/// the visible cells joined to the one nearest the eye (blobStartX, blobStartY) are kept, so
	/// the outline is one area, with any hidden patches inside it as holes.
	/// </summary>
	unsafe public void LineOfSightContours(double lon, double lat, double height, double radius, double heightTolerance, ArrayList cList, double startAngle, double stopAngle) {
		float ground = GetClosestElevationValue(lon, lat);
		if (float.IsNaN(ground)) {
			return;
		}
		DPoint2 spacing = m_pGrid->GetSpacing();
		int centerCol = spacing.x == 0.0 ? 0 : (int)Math.Round((lon - m_left) / spacing.x);
		int centerRow = spacing.y == 0.0 ? 0 : (int)Math.Round((m_top - lat) / spacing.y);
		double eye = ground + height;
		double nearest = double.MaxValue;
		GenerateQuikGridFromVTPGrid(m_pGrid, true);
		needRefreshing = true;
		for (int col = 0; col < *m_imageWidth; col++) {
			for (int row = 0; row < *m_imageHeight; row++) {
				// Rows run down the image, so the arc's counter-clockwise angles are mirrored
				// into IsInsideArc's clockwise ones.
				double distance = PixelDistance(centerCol, centerRow, col, row);
				bool visible = distance <= radius
					&& IsInsideArc(centerCol, centerRow, col, row, 360.0 - stopAngle, 360.0 - startAngle)
					&& IsInSight(centerCol, centerRow, eye, col, row, heightTolerance);
				Module1.SetSurfaceValue(m_thresholdedGrid, col + 1, row + 1, visible ? 2f : 0f);
				if (visible && distance < nearest) {
					nearest = distance;
					blobStartX = col + 1;
					blobStartY = row + 1;
				}
			}
		}
		if (nearest == double.MaxValue) {
			return;
		}
		KeepBlob(m_thresholdedGrid, blobStartX, blobStartY);
		lock (Module1.contourLock) Module1.Contour(m_thresholdedGrid, 0f, cList);
		ConvertImageToWorldCoordinates(cList, 1);
	}

	/// <summary>
	/// Turns the cells marked 2 that join (startX, startY) side by side into 1, and the other 2s
	/// into 0.
	/// </summary>
	unsafe void KeepBlob(SurfaceGrid* mask, int startX, int startY) {
		Stack<int> cells = new Stack<int>();
		cells.Push(startY * mask->nx + startX);
		while (cells.Count > 0) {
			int x = cells.Peek() % mask->nx;
			int y = cells.Pop() / mask->nx;
			if (Module1.GetSurfaceValue(mask, x, y) != 2f) {
				continue;
			}
			Module1.SetSurfaceValue(mask, x, y, 1f);
			cells.Push(y * mask->nx + x + 1);
			cells.Push(y * mask->nx + x - 1);
			cells.Push((y + 1) * mask->nx + x);
			cells.Push((y - 1) * mask->nx + x);
		}
		for (int i = 0; i < mask->nx * mask->ny; i++) {
			if (mask->zgrid[i] == 2f) {
				mask->zgrid[i] = 0f;
			}
		}
	}

	unsafe bool IsInSight(int centerCol, int centerRow, double eye, int col, int row, double heightTolerance) {
		float target = Module1.GetSurfaceValue(m_surfaceGrid, col, row);
		if (IsNoData(target)) {
			return false;
		}
		int steps = Math.Max(Math.Abs(col - centerCol), Math.Abs(row - centerRow));
		for (int step = 1; step < steps; step++) {
			double t = (double)step / steps;
			float elev = Module1.GetSurfaceValue(m_surfaceGrid, (int)Math.Round(centerCol + t * (col - centerCol)), (int)Math.Round(centerRow + t * (row - centerRow)));
			if (!IsNoData(elev) && elev > eye + t * (target - eye) + heightTolerance) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Copies the grid into m_surfaceGrid and, with withMask, makes m_thresholdedGrid: a zeroed
	/// mask one cell larger on every side, so that every traced ring closes inside it.
	/// </summary>
	unsafe void GenerateQuikGridFromVTPGrid(vtElevationGrid* grid, bool withMask) {
		FreeSurfaceGrids();
		m_surfaceGrid = SurfaceGrid.New(grid->m_iColumns, grid->m_iRows);
		for (int col = 0; col < grid->m_iColumns; col++) {
			for (int row = 0; row < grid->m_iRows; row++) {
				Module1.SetSurfaceValue(m_surfaceGrid, col, row, grid->GetFValue(col, row));
			}
		}
		if (withMask) {
			m_thresholdedGrid = SurfaceGrid.New(grid->m_iColumns + 2, grid->m_iRows + 2);
		}
	}

	/// <summary>
	/// Marks with 1 the cells holding data at or below level, and the rest with 0. The level-0
	/// contour of this mask runs through the first cells above the level, so the outline already
	/// reaches one cell (the caller's horizontalResolution of about 1.1 pixels) past the water.
	/// </summary>
	unsafe void ThresholdQuikGrid(double level, double horizontalResolution) {
		for (int col = 0; col < m_surfaceGrid->nx; col++) {
			for (int row = 0; row < m_surfaceGrid->ny; row++) {
				float elev = Module1.GetSurfaceValue(m_surfaceGrid, col, row);
				Module1.SetSurfaceValue(m_thresholdedGrid, col + 1, row + 1, !IsNoData(elev) && elev <= level ? 1f : 0f);
			}
		}
	}

	/// <summary>Turns each mask position, offset cells in from the grid's, into longitude and latitude.</summary>
	unsafe void ConvertImageToWorldCoordinates(ArrayList cList, int offset) {
		DPoint2 spacing = m_pGrid->GetSpacing();
		foreach (ArrayList points in cList) {
			for (int i = 0; i < points.Count; i++) {
				PointF p = (PointF)points[i];
				points[i] = new PointF((float)(m_left + (p.X - offset) * spacing.x), (float)(m_top - (p.Y - offset) * spacing.y));
			}
		}
	}

	/// <summary>Longitude and latitude of cell (col, row) of a width by height grid over this rectangle.</summary>
	unsafe double* GetWorldCoordinates(int col, int row, int width, int height, bool geo, ORIGIN origin) {
		double dx = width > 1 ? (m_right - m_left) / (width - 1) : 0.0;
		double dy = height > 1 ? (m_top - m_bottom) / (height - 1) : 0.0;
		m_coords[0] = m_left + col * dx;
		m_coords[1] = origin == ORIGIN.UPPER_LEFT ? m_top - row * dy : m_bottom + row * dy;
		return m_coords;
	}

	unsafe void FreeSurfaceGrids() {
		if (m_surfaceGrid != null) {
			Module1.DestroySurfaceGrid(m_surfaceGrid, 1U);
		}
		if (m_thresholdedGrid != null) {
			Module1.DestroySurfaceGrid(m_thresholdedGrid, 1U);
		}
		m_surfaceGrid = null;
		m_thresholdedGrid = null;
	}

	/// <summary>Frees the grid and every block made for it.</summary>
	unsafe void FreeGrid() {
		FreeSurfaceGrids();
		if (m_pGrid != null) {
			Module1.FreeElevationGridData(m_pGrid);
			Module1.free(m_pGrid);
		}
		Module1.free(m_imageWidth);
		Module1.free(m_imageHeight);
		Module1.free(m_imageWidthR);
		Module1.free(m_imageHeightR);
		Module1.free(m_coords);
		Module1.free(m_point);
		Module1.free(m_minHeight);
		Module1.free(m_maxHeight);
		m_pGrid = null;
		m_imageWidth = m_imageHeight = m_imageWidthR = m_imageHeightR = null;
		m_coords = null;
		m_point = null;
		m_minHeight = m_maxHeight = null;
	}
}
}
