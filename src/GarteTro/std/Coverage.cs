/*
 * Wraps a native elevation grid and its QuikGrid copies behind managed methods that read, set and
 * add cell heights, find the height range and map pixel positions to longitude and latitude. The
 * contour methods first refresh the height extents, then build or reuse a QuikGrid surface from
 * the elevation grid, mark each cell as 1 or 0 against a level, contour that mask at level 0, and
 * convert the resulting polygons in place to world coordinates. needRefreshing and m_surfaceGrid
 * let FloodContours skip rebuilding the surface between calls.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
namespace std {
/// <summary>
/// Each of these three structs forwards its pair of pointers unchanged to one Module1 routine and
/// adds no logic of its own.
/// </summary>
struct NativeSlotA {
	public static unsafe void TransferSlot(NativeSlotA* first, NativeSlotA* second) {
		Module1.AssignBidirectionalGuard(first, second);
	}
}

struct NativeSlotB {
	public static unsafe void ExchangeSlot(NativeSlotB* first, NativeSlotB* second) {
		Module1.AssignNativeSlot(first, second);
	}
}

struct NativeSlotC {
	public static unsafe void CopySlot(NativeSlotC* first, NativeSlotC* second) {
		Module1.AssignEhHandle(first, second);
	}
}

}

namespace GarteTro {

public partial class Coverage : IDisposable {
	static bool firstTime;
	int numRecursions;
	int blobStartX;
	int blobStartY;
	unsafe vtElevationGrid* m_pGrid;
	unsafe vtElevationGrid* m_resampledGrid;
	unsafe vtProjection* m_proj;
	unsafe vtProjection* m_projGeo;
	unsafe int* m_imageWidth;
	unsafe int* m_imageHeight;
	unsafe int* m_imageWidthR;
	unsafe int* m_imageHeightR;
	ArrayList m_contourList;
	unsafe Point3d* m_scatteredData;
	int m_numScatteredPoints;
	unsafe SurfaceGrid* m_surfaceGrid;
	unsafe SurfaceGrid* m_thresholdedGrid;
	unsafe SurfaceGrid* m_backupGrid;
	/// <summary>
	/// When set, the next FloodContours call rebuilds m_surfaceGrid from m_pGrid and then clears
	/// this flag.
	/// </summary>
	bool needRefreshing;
	double m_left;
	double m_right;
	double m_top;
	double m_bottom;
	float m_nodata;
	unsafe float* m_minHeight;
	unsafe float* m_maxHeight;
	unsafe double* m_coords;
	unsafe DPoint2* m_point;
	unsafe DRECT* m_boundingRect;
	unsafe DRECT* m_boundingRectGeo;
	/// <summary>
	/// Scans every column, and every row within it, keeping the highest and lowest heights. Cells
	/// holding 10000, -32768 or the terrain's no-data -32767 are skipped. The starting values 32767
	/// and -32768 are replaced by the first cell that is kept; if no cell is kept they stay as they
	/// are.
	/// </summary>
	unsafe void GetCurrentCornersAndHeightExtents() {
		Module1.ComputeElevationGridHeightExtents(m_pGrid);
		Module1.free(this.m_minHeight);
		Module1.free(this.m_maxHeight);
		this.m_minHeight = (float*)Module1.malloc(4U);
		this.m_maxHeight = (float*)Module1.malloc(4U);
		float elev;
		int row;
		int col;
		*this.m_minHeight = 32767f;
		*this.m_maxHeight = -32768f;
		for (col = 0; col < *this.m_imageWidth; col++) {
			for (row = 0; row < *this.m_imageHeight; row++) {
				elev = GetElevationFromGridCoordinates(col, row);
				if (elev != 10000.0 && elev != -32768.0 && elev != -32767.0) {
					if (elev > *this.m_maxHeight) {
						*this.m_maxHeight = elev;
					}
					if (elev < *this.m_minHeight) {
						*this.m_minHeight = elev;
					}
				}
			}
		}
	}
	/// <summary>
	/// The coordinate differences are squared as integers before the root, so (0,0) to (3,4) gives
	/// sqrt(25) = 5.
	/// </summary>
	double PixelDistance(int x1, int y1, int x2, int y2) {
		double dist;
		dist = Module1.sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2));
		return dist;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	bool IsInsideArc(int centerCol, int centerRow, int col, int row, double startAngle, double stopAngle) {
		double minAngle;
		double maxAngle;
		double angle;
		double p;
		double p2;
		double dx = 0.0;
		double dy;
		double dist;
		double cosine;
		double below;
		double above;
		int x;
		int y;
		double conv;
		p = Module1.fabs(startAngle - stopAngle);
		// A span of exactly 0 or 360 degrees counts as the full circle.
		if (p == 360.0 || p == 0.0) {
			return true;
		}
		conv = 1.0;
		maxAngle = -500.0;
		minAngle = 500.0;
		below = 0.0;
		above = 0.0;
		for (y = 0; y <= 1; y++) {
			for (x = 0; x <= 1; x++) {
				dx = col + x - centerCol;
				dy = row + y - centerRow;
				dist = Module1.sqrt(dx * dx + dy * dy);
				// A corner lying on the center has no direction, so the cell is rejected.
				if (dist <= 1e-06) {
					return false;
				}
				cosine = conv * dx / dist;
				angle = Module1.acos(cosine);
				angle = angle * 57.2957763671875;
				// Angles for negative dy are mirrored into 180–360; for example dx=1, dy=-1 gives
				// acos(0.707) = 45, which becomes 315.
				if (dy < 0.0) {
					angle = 360.0 - angle;
					below = 1.0;
				} else {
					above = 1.0;
				}
				if (angle > maxAngle) {
					maxAngle = angle;
				}
				if (angle < minAngle) {
					minAngle = angle;
				}
			}
		}
		// Corners both above and below the center with a positive dx straddle the 0/360 line, so
		// the minimum and maximum are swapped and each end of the arc is tested against the
		// wrapped range.
		if (dx > 0.0 && above != 0.0 && below != 0.0) {
			p2 = maxAngle;
			maxAngle = minAngle;
			minAngle = p2;
			if (startAngle >= minAngle) {
				return true;
			}
			if (startAngle >= 0.0 && startAngle <= maxAngle) {
				return true;
			}
			if (stopAngle >= minAngle) {
				return true;
			}
			if (stopAngle >= 0.0 && stopAngle <= maxAngle) {
				return true;
			} else {
				return false;
			}
		}
		if (startAngle <= stopAngle) {
			if (startAngle <= minAngle && stopAngle >= maxAngle) {
				return true;
			}
			if (startAngle <= minAngle && stopAngle <= maxAngle && stopAngle >= minAngle) {
				return true;
			}
			if (startAngle >= minAngle && startAngle <= maxAngle && stopAngle >= maxAngle) {
				return true;
			}
			if (startAngle >= minAngle && stopAngle <= maxAngle) {
				return true;
			} else {
				return false;
			}
		} else {
			if (startAngle <= minAngle && 360.0 >= maxAngle) {
				return true;
			}
			if (startAngle <= minAngle && 360.0 <= maxAngle && 360.0 >= minAngle) {
				return true;
			}
			if (startAngle >= minAngle && startAngle <= maxAngle && 360.0 >= maxAngle) {
				return true;
			}
			if (startAngle >= minAngle && 360.0 <= maxAngle) {
				return true;
			}
			if (0.0 <= minAngle && stopAngle >= maxAngle) {
				return true;
			}
			if (0.0 <= minAngle && stopAngle <= maxAngle && stopAngle >= minAngle) {
				return true;
			}
			if (0.0 >= minAngle && 0.0 <= maxAngle && stopAngle >= maxAngle) {
				return true;
			}
			if (0.0 >= minAngle && stopAngle <= maxAngle) {
				return true;
			} else {
				return false;
			}
		}
	}
	[return: MarshalAs(UnmanagedType.U1)]
	unsafe public bool SetElevationValue(int col, int row, float value) {
		bool flag;
		Module1.SetElevationGridValue(m_pGrid, col, row, value);
		needRefreshing = true;
		flag = true;
		return flag;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	unsafe public bool AddElevationValue(int col, int row, float value) {
		float elev;
		bool flag;
		elev = GetElevationFromGridCoordinates(col, row);
		if (elev != 10000.0 && elev != -32768.0 && elev != -32767.0) {
			Module1.SetElevationGridValue(m_pGrid, col, row, (float)(value + elev));
			needRefreshing = true;
		}
		flag = true;
		return flag;
	}
	unsafe public double GetLatitude(int col, int row, int gridWidth, int gridHeight) {
		double result;
		double* p;
		// The returned array holds longitude at index 0 and latitude at index 1, measured from the
		// upper-left origin.
		p = GetWorldCoordinates(col, row, gridWidth, gridHeight, false, ORIGIN.UPPER_LEFT);
		result = p[1];
		return result;
	}
	unsafe public double GetLongitude(int col, int row, int gridWidth, int gridHeight) {
		double result;
		double* p;
		p = GetWorldCoordinates(col, row, gridWidth, gridHeight, false, ORIGIN.UPPER_LEFT);
		result = p[0];
		return result;
	}
	public double EstimateDegreesToMeters(double latitude) {
		double result;
		double v1;
		double v2;
		// Uses a 6378000 m radius scaled by cos(latitude). At 0° one degree is about
		// 2π·6378000/360 ≈ 111317 m; at 60° it is half that, about 55658 m.
		v1 = 6378000.0 * Module1.cos(latitude / 180.0 * 3.141592653589793);
		v2 = 2.0 * v1 * 3.141592653589793;
		result = v2 / 360.0;
		return result;
	}
	unsafe public void ConvertRasterToPolygon(double threshold, ArrayList cList) {
		int row;
		int col;
		float value;
		if (!Module1.HasElevationGridData(m_pGrid)) {
			return;
		}
		// The extents must be refreshed before the surface grid is built from m_pGrid.
		GetCurrentCornersAndHeightExtents();
		GenerateQuikGridFromVTPGrid(m_pGrid, true);
		for (col = 1; col < *m_imageWidth + 1; col++) {
			for (row = 1; row < *m_imageHeight + 1; row++) {
				// The surface grid is read at zero-based positions and the mask is written one
				// place further along, at col and row.
				value = Module1.GetSurfaceValue(m_surfaceGrid, col - 1, row - 1);
				if (value > threshold) {
					Module1.SetSurfaceValue(m_thresholdedGrid, col, row, 1f);
				} else {
					Module1.SetSurfaceValue(m_thresholdedGrid, col, row, 0f);
				}
			}
		}
		// Contouring the 0/1 mask at level 0 produces the outlines of the cells above the
		// threshold.
		lock (Module1.contourLock) Module1.Contour(m_thresholdedGrid, 0f, cList);
		ConvertImageToWorldCoordinates(cList, 1);
	}
	unsafe public void FloodContours(double x, double y, double offset, double horizontalResolution, ArrayList cList) {
		if (!Module1.HasElevationGridData(m_pGrid)) {
			return;
		}
		GetCurrentCornersAndHeightExtents();
		if (!Module1.HasElevationGridData(m_pGrid)) {
			return;
		}
		// The surface grid is rebuilt only on first use or when needRefreshing is set; otherwise
		// the existing copy is thresholded again.
		if (m_surfaceGrid == null || needRefreshing) {
			GenerateQuikGridFromVTPGrid(m_pGrid, true);
			needRefreshing = false;
		}
		ThresholdQuikGrid(offset, horizontalResolution);
		lock (Module1.contourLock) Module1.Contour(m_thresholdedGrid, 0f, cList);
		ConvertImageToWorldCoordinates(cList, 1);
	}
	unsafe public int GetWidthInPixels() {
		int width;
		width = *m_imageWidth;
		return width;
	}
	unsafe public int GetHeightInPixels() {
		int height;
		height = *m_imageHeight;
		return height;
	}
	/// <summary>
	/// Managed clean-up through FreeGrid runs only when disposing is true.
	/// </summary>
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
		if (disposing) {
			this.FreeGrid();
		}
	}
	public void Dispose() {
		this.Dispose(true);
		System.GC.SuppressFinalize(this);
	}
}
}
