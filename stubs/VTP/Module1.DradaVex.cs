/*
 * Stand-in for DradaVex's native imports: its Module1 holds the VTP (Virtual Terrain Project)
 * elevation grid calls TerrainLayer makes, run on the vtElevationGrid of vtdata.cs, and the C
 * runtime's malloc and free on the process heap.
 */
using System;
using System.Runtime.InteropServices;

internal class Module1
{
    internal static unsafe void ComputeElevationGridHeightExtents(vtElevationGrid* grid) => grid->ComputeHeightExtents();

    internal static unsafe void ScaleElevationGrid(vtElevationGrid* grid, float fScale, bool bDirect, bool bRecomputeExtents) => grid->Scale(fScale, bDirect, bRecomputeExtents);

    internal static unsafe void SetElevationGridValue(vtElevationGrid* grid, int col, int row, float value) => grid->SetFValue(col, row, value);

    internal static unsafe bool IsElevationGridFloatMode(vtElevationGrid* grid) => grid->m_bFloatMode;

    internal static unsafe void* malloc(uint size) => (void*) Marshal.AllocHGlobal((IntPtr) size);

    internal static unsafe void free(void* block) => Marshal.FreeHGlobal((IntPtr) block);
}
