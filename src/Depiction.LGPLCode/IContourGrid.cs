namespace Depiction.LGPLCode
{
    /// <summary>
    /// What ContourClass.TraceContour reads while it follows a contour: the cell values, the x and y
    /// position of each column and row, and the switches that mark cells already traced (SwitchSet
    /// returns true when the cell was marked before).
    /// </summary>
    public interface IContourGrid
    {
        float GetValueAtColumnRow(int column, int row);
        float x(int xVal);
        float y(int yVal);
        bool SwitchSet(int column, int row);
    }
}
