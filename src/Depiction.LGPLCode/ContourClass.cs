using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Depiction.API.Interface;

namespace Depiction.LGPLCode
{
    public static class ContourClass
    {
        // Member variables of this class.

        private const int BitsPerChar = 8; // number of bits to a C char

        // The following set of static ints store the position of the scan
        // over the object being contoured. The trace contour method
        // starts from these positions.

        private static int contourNumber;    // contour loop number
        private static int YReferencePoint;  // y ref
        private static int YSubPoint;        // y sub
        private static int XReferencePoint;  // x ref
        private static int XSubPoint;        // x sub


        /*
        C O N T O U R		A method to contour arbitrarily shaped data.
                Given a grid and a value the ContourClass
                method will look for x,y crossings at the specified
                value. These points are joined by straight lines
                which if plotted produced a contour of the
                data at the specified value. The lines are
                returned as lists of points.

                The code makes no assumptions as to the
                direction of contour slopes, it is just looking
                for a z value cutting a grid cell.

                The contour line is followed from cell to cell.

                This code has been optimised for use in a uniform
                grid and may be incorrect for other configurations.
        */
        public static IList<List<Point>> Contour(IGridSpatialData spatialData, float TourValue)
        {
            SpatialDataGrid Zgrid = new SpatialDataGrid(spatialData);
            // Size for use in this method with the SwitchClear method.
            NumberOfX = spatialData.PixelWidth;
            NumberOfY = spatialData.PixelHeight;

            // Clear the switch memory. Needed in case of multiple calls.
            SwitchClear(NumberOfX, NumberOfY);


            // Store the contour value.
            ContourValue = TourValue;

            contourNumber = 0;       //// loop number
            List<List<Point>> contourList = new List<List<Point>>();

            // -- scan for zero crossings on the borders --

            // Scan across the top unless it is all below the contour value.
            // For all points but the left end point.
            YReferencePoint = 0;
            YSubPoint = 0;

            for (XReferencePoint = 1; XReferencePoint < NumberOfX; XReferencePoint++)
            {
                // If not contour material then abandon.
                if (Zgrid.GetValueAtColumnRow(XReferencePoint, 0) <= ContourValue)
                {
                    continue;
                }

                XSubPoint = XReferencePoint - 1;

                // If not contour material then abandon.
                if (Zgrid.GetValueAtColumnRow(XSubPoint, 0) > ContourValue)
                {
                    continue;
                }

                TraceContour(Zgrid, contourList);
            }

            // Scan keeping the last point down the right hand side.
            XReferencePoint = NumberOfX - 1;
            XSubPoint = XReferencePoint;

            for (YReferencePoint = 1; YReferencePoint < NumberOfY; YReferencePoint++)
            {
                // Exclude any part of the contour below the contour value.
                if (Zgrid.GetValueAtColumnRow(NumberOfX - 1, YReferencePoint) <= ContourValue)
                {
                    continue;
                }

                YSubPoint = YReferencePoint - 1;

                // Only start and work at a crossing edge.
                if (Zgrid.GetValueAtColumnRow(NumberOfX - 1, YSubPoint) > ContourValue)
                {
                    continue;
                }

                TraceContour(Zgrid, contourList);
            }

            // Scan the bottom taking care not to sample the last point again.
            YReferencePoint = NumberOfY - 1;
            YSubPoint = YReferencePoint;

            for (XReferencePoint = NumberOfX - 2; XReferencePoint >= 0; XReferencePoint--)
            {
                // Not a contour path below the contour value.
                if (Zgrid.GetValueAtColumnRow(XReferencePoint, NumberOfY - 1) <= ContourValue)
                {
                    continue;
                }

                XSubPoint = XReferencePoint + 1;           // Sample the next point on.

                // Only contours that cross the contour value.
                if (Zgrid.GetValueAtColumnRow(XSubPoint, NumberOfY - 1) > ContourValue)
                {
                    continue;
                }

                TraceContour(Zgrid, contourList);
            }

            // Then scan the left without resampling the first point.
            XReferencePoint = 0;
            XSubPoint = 0;

            for (YReferencePoint = NumberOfY - 2; YReferencePoint >= 0; YReferencePoint--)
            {
                if (Zgrid.GetValueAtColumnRow(0, YReferencePoint) <= ContourValue)
                {
                    continue;
                }

                YSubPoint = YReferencePoint + 1;

                if (Zgrid.GetValueAtColumnRow(0, YSubPoint) > ContourValue)
                {
                    continue;
                }

                TraceContour(Zgrid, contourList);
            }

            // Preliminary scans are over, we are only left with the blocks of
            // contours that are not connected with the border, ( the Zgrid edge, that is ).

            // Now scan remaining ( all but the four borders - one point wide ) points.
            // Changing this condition to y < NumberOfY allows connect to work with
            // the boundary contours ( at risk of problems perhaps )
            for (YReferencePoint = 1; YReferencePoint < NumberOfY - 1; YReferencePoint++)
            {
                for (XReferencePoint = 1; XReferencePoint < NumberOfX; XReferencePoint++)
                {
                    XSubPoint = XReferencePoint - 1;

                    // Pick up remaining z value transitions across the contour value.
                    if ((Zgrid.GetValueAtColumnRow(XReferencePoint, YReferencePoint) > ContourValue) && (Zgrid.GetValueAtColumnRow(XSubPoint, YReferencePoint) <= ContourValue) && !SwitchGet(XReferencePoint, YReferencePoint))
                    {
                        YSubPoint = YReferencePoint;  // Same y begin and end since new scan line.
                        TraceContour(Zgrid, contourList);
                    }
                }
            }

            // Finish by clearing the switches in case we use this again.
            SwitchClear(0, 0);

            return contourList;

        }

        /// <summary>
        /// Traces the contour that starts between the reference and sub points of a numberOfX by
        /// numberOfY grid at contourValue, adding its sections to contourList.
        /// </summary>
        public static void TraceContour(IContourGrid Zgrid, int numberOfX, int numberOfY, float contourValue,
            int xReferencePoint, int yReferencePoint, int xSubPoint, int ySubPoint, List<List<Point>> contourList)
        {
            NumberOfX = numberOfX;
            NumberOfY = numberOfY;
            ContourValue = contourValue;
            XReferencePoint = xReferencePoint;
            YReferencePoint = yReferencePoint;
            XSubPoint = xSubPoint;
            YSubPoint = ySubPoint;
            contourNumber = contourList.Count;
            TraceContour(Zgrid, contourList);
        }

        /*
        T R A C E   C O N T O U R   */
        /** The second contouring method, following and tracing around
            a piece of contour material. Called by the Contour method.
            The trace loops until the end is found either at the exit
            of the contour material from a border, or the reintrance of
            a trace to somewhere it has already been.
        */
        private static void TraceContour(IContourGrid Zgrid, List<List<Point>> contourList)
        {
            // If contour material is found this routine will attempt to
            // trace it round. It does this by walking the isolines until
            // it meets the grid boundary or until it revisits a trace it
            // has already walked, in that case it just gives up since it
            // must have got trapped walking an isolated contour that has
            // got lost and gone into an eternal trapping loop.

            // The first member of this combined table list the next 3x3
            // point to follow starting from the top left. The second
            // member is the next 3x3 point to follow on the isoline
            // we are tracking. The third member controls looking either
            // side of the isoline, allowing us to pick up points
            // that iterate back to our start point.
            int[] GridJumpX = { 0, +1, +1, +0, 9, +0, -1, -1, 0 };
            int[] GridJumpY = { -1, +0, +0, -1, 9, +1, +0, +0, +1 };
            bool[] DiagonalMove = { false, true, false, true, false, true, false, true, false };


            // Trace with local copies of the start cell so the scan position is kept.
            int XTracePoint = XReferencePoint;
            int YTracePoint = YReferencePoint;

            int XTraceSubPoint = XSubPoint;
            int YTraceSubPoint = YSubPoint;

            // Start new section of contour - abandon any previous section.
            Drawing = false;


            // Main loop of the TraceContour method.
            for (; ; )
            {
                // Emit a section from the Interpolate method.
                Interpolate
            (
                Zgrid.x(XTracePoint), Zgrid.y(YTracePoint), Zgrid.GetValueAtColumnRow(XTracePoint, YTracePoint),
                Zgrid.x(XTraceSubPoint), Zgrid.y(YTraceSubPoint), Zgrid.GetValueAtColumnRow(XTraceSubPoint, YTraceSubPoint),
                contourList
            );

                // Obtain the next cell to sample - the 3x3 position for the cell action.
                int adjacentCellOffset = 3 * (YTracePoint - YTraceSubPoint) + XTracePoint - XTraceSubPoint + 4;

                int NewXPoint = XTraceSubPoint + GridJumpX[adjacentCellOffset];
                int NewYPoint = YTraceSubPoint + GridJumpY[adjacentCellOffset];

                // Return if we have gone outside our defined data area.
                if ((NewXPoint >= NumberOfX) || (NewXPoint < 0) || (NewYPoint >= NumberOfY) || (NewYPoint < 0))
                {
                    return;
                }

                // Check we have not been here before - only required in corners.
                if (adjacentCellOffset == 5)
                {
                    if (Zgrid.SwitchSet(XTracePoint, YTracePoint))
                    {
                        return;
                    }
                }


                // Part two dealing with whether we step along our trace track
                // horizontal vertical or diagonally.
                if (!DiagonalMove[adjacentCellOffset])
                {
                    // Not a diagonal move - horizontal or vertical move.

                    // If we have left the contour area find the way back in.
                    if (Zgrid.GetValueAtColumnRow(NewXPoint, NewYPoint) > ContourValue)
                    {
                        XTracePoint = NewXPoint;
                        YTracePoint = NewYPoint;
                    }
                    else
                    {
                        XTraceSubPoint = NewXPoint;
                        YTraceSubPoint = NewYPoint;
                    }
                }
                else
                {
                    // We have had a diagonal move to a corner pointing into the
                    // contour. Determine where we should move to next.
                    float CentreX = (Zgrid.x(XTracePoint) + Zgrid.x(NewXPoint)) * 0.5f;
                    float CentreY = (Zgrid.y(YTracePoint) + Zgrid.y(NewYPoint)) * 0.5f;

                    // Now get the new 3x3 position from above this bit of code
                    adjacentCellOffset = 3 * (YTracePoint - NewYPoint) + XTracePoint - NewXPoint + 4;

                    int NewXSubPoint = NewXPoint + GridJumpX[adjacentCellOffset];
                    int NewYSubPoint = NewYPoint + GridJumpY[adjacentCellOffset];

                    float CentreZ = (Zgrid.GetValueAtColumnRow(XTracePoint, YTracePoint) +
                            Zgrid.GetValueAtColumnRow(XTraceSubPoint, YTraceSubPoint) +
                            Zgrid.GetValueAtColumnRow(NewXPoint, NewYPoint) +
                            Zgrid.GetValueAtColumnRow(NewXSubPoint, NewYSubPoint)) * 0.25f;


                    if (CentreZ <= ContourValue)
                    {
                        // Protrusion into contour away from borders.

                        Interpolate(
                        Zgrid.x(XTracePoint), Zgrid.y(YTracePoint), Zgrid.GetValueAtColumnRow(XTracePoint, YTracePoint),
                        CentreX, CentreY, CentreZ,
                        contourList
                    );

                        // First decide if entry back out into contour
                        if (Zgrid.GetValueAtColumnRow(NewXSubPoint, NewYSubPoint) <= ContourValue)
                        {
                            XTraceSubPoint = NewXSubPoint;
                            YTraceSubPoint = NewYSubPoint;
                        }
                        else
                        {
                            Interpolate(
                            Zgrid.x(NewXSubPoint), Zgrid.y(NewYSubPoint), Zgrid.GetValueAtColumnRow(NewXSubPoint, NewYSubPoint),
                            CentreX, CentreY, CentreZ,
                            contourList
                        );

                            if (Zgrid.GetValueAtColumnRow(NewXPoint, NewYPoint) <= ContourValue)
                            {
                                // NewXPoint, NewYPoint
                                XTracePoint = NewXSubPoint;
                                YTracePoint = NewYSubPoint;
                                XTraceSubPoint = NewXPoint;
                                YTraceSubPoint = NewYPoint;
                            }
                            else
                            {
                                Interpolate(
                                Zgrid.x(NewXPoint), Zgrid.y(NewYPoint), Zgrid.GetValueAtColumnRow(NewXPoint, NewYPoint),
                                CentreX, CentreY, CentreZ,
                                contourList
                            );

                                // Must be fourth case of OldX and OldY still in contour.
                                XTracePoint = NewXPoint;
                                YTracePoint = NewYPoint;
                            }
                        }
                    }
                    else
                    {
                        // Diagonal still in contour, protrusion is away from here.

                        Interpolate(
                        CentreX, CentreY, CentreZ,
                        Zgrid.x(XTraceSubPoint), Zgrid.y(YTraceSubPoint), Zgrid.GetValueAtColumnRow(XTraceSubPoint, YTraceSubPoint),
                        contourList
                        );

                        if (Zgrid.GetValueAtColumnRow(NewXPoint, NewYPoint) > ContourValue)
                        {
                            XTracePoint = NewXPoint;
                            YTracePoint = NewYPoint;
                        }
                        else
                        {
                            Interpolate(
                            CentreX, CentreY, CentreZ,
                            Zgrid.x(NewXPoint), Zgrid.y(NewYPoint), Zgrid.GetValueAtColumnRow(NewXPoint, NewYPoint),
                            contourList
                            );

                            if (Zgrid.GetValueAtColumnRow(NewXSubPoint, NewYSubPoint) > ContourValue)
                            {
                                XTraceSubPoint = NewXPoint;
                                YTraceSubPoint = NewYPoint;
                                XTracePoint = NewXSubPoint;
                                YTracePoint = NewYSubPoint;
                            }
                            else
                            {
                                Interpolate(
                                CentreX, CentreY, CentreZ,
                                Zgrid.x(NewXSubPoint), Zgrid.y(NewYSubPoint), Zgrid.GetValueAtColumnRow(NewXSubPoint, NewYSubPoint),
                                contourList
                            );

                                // Must be fourth case of OldX and OldY still in contour.
                                XTraceSubPoint = NewXSubPoint;
                                YTraceSubPoint = NewYSubPoint;
                            }
                        }
                    }

                }
            } // for (;;)

        } // TraceContour


        /*
        I N T E R P O L A T E      Generate a drawing.
        **
        */
        private static void Interpolate(float XRef, float YRef, float ZRef, float XSub, float YSub, float ZSub, List<List<Point>> contourList)
        {
            if (ZSub < 0.0f)
            {
                // Points out of bounds are set to -1 by Zgrid method.
                // Points outside of found display area are -1.
                Drawing = false;
                return;
            }

            float OldDiffX = XRef - XSub;
            float OldDiffY = YRef - YSub;
            float ZSection = ZRef - ZSub;

            float Fraction;

            if (ZSection > 0.0f)
                Fraction = (ZRef - ContourValue) / ZSection;
            else
                Fraction = 0.0f;

            if (Fraction > 1.0f)
                Fraction = 1.0f;

            float PointX = XRef - Fraction * OldDiffX;
            float PointY = YRef - Fraction * OldDiffY;

            if (Drawing)
            {
                if ((prevX != PointX) || (prevY != PointY))
                {
                    contourList[contourNumber - 1].Add(new Point(PointX, PointY));
                }
                prevX = PointX;
                prevY = PointY;
            }
            else
            {
                contourList.Add(new List<Point>());

                contourNumber++;

                contourList[contourNumber - 1].Add(new Point(PointX, PointY));
                prevX = PointX;
                prevY = PointY;
            }

            Drawing = true;

        }


        /// <summary>Reads an IGridSpatialData for the trace, marking cells in this class's switches.</summary>
        private class SpatialDataGrid : IContourGrid
        {
            private readonly IGridSpatialData data;

            public SpatialDataGrid(IGridSpatialData data)
            {
                this.data = data;
            }

            public float GetValueAtColumnRow(int column, int row)
            {
                return data.GetValueAtColumnRow(column, row);
            }

            public float x(int xVal)
            {
                return data.x(xVal);
            }

            public float y(int yVal)
            {
                return data.y(yVal);
            }

            public bool SwitchSet(int column, int row)
            {
                return ContourClass.SwitchSet(column, row);
            }
        }

        /** Bit used to mark a switch */
        private static byte
            ON = 0x01;

        /* Static variables for storing the switches
        */
        private static int CharPosition,
            BitOffset,
            NumberOfX,
            NumberOfY;

        private static byte[] BitArray;


        private static float ContourValue,
            prevX;

        private static bool Drawing;

        private static float prevY;


        private static int SizeOfBitArray,
            FirstDimension;

        /* SwitchClear method
            Set aside enough memory to flag the presence of a
            valid cell.

            Perhaps the most expensive part of the algorithm.

            These values are kept as static memory. The array is
            only reallocated when the requested size differs from
            the size held; a request of nothing releases the size.
        */
        private static void SwitchClear(int I, int J)
        {
            int used = (I * J) / BitsPerChar + 1;

            if (I * J == 0)
            {
                SizeOfBitArray = 0;
                return;
            }

            FirstDimension = I;

            if (used != SizeOfBitArray)
            {
                BitArray = new byte[used];
                SizeOfBitArray = used;
            }
        }


        /* SwitchPosn
            Memory address lookup for the Switch methods, which
            have been reduced to unique one dimensional ordinance.
        */
        private static void SwitchPosn(int I, int J)
        {
            int here = J * FirstDimension + I;
            CharPosition = here / BitsPerChar;
            BitOffset = here - CharPosition * BitsPerChar;
        }


        /* Switch have been set */
        private static bool SwitchSet(int I, int J)
        {
            SwitchPosn(I, J);

            byte localByte = BitArray[CharPosition];

            if (((localByte & (ON << BitOffset)) > 0))
            {
                return true;
            }

            localByte |= (byte)(ON << BitOffset);

            BitArray[CharPosition] = localByte;

            return false;
        }

        /* SwitchGet method
            Similar to SwitchSet, but no manipulation of the byte if
            not set.

            Position is not adjusted for UP and DOWN because
            this is only concerned with crossing detection of
            points.
        */
        private static bool SwitchGet(int I, int J)
        {
            SwitchPosn(I, J);

            if (((BitArray[CharPosition] & (ON << BitOffset)) > 0))
            {
                return true;
            }

            return false;
        }
    }
}
