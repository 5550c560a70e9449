/*
 * Holds a grid whose z lookup gives zero for every x, y position.
 */
namespace Depiction.LGPLCode
{
    public class SurfGrid
    {
        public float z(int x, int y)
        {
            return 0f;
        }
    }
}
