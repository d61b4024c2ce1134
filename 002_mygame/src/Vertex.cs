/*
 * One vertex: x, y, z floats, a uint color, then u, v.
 */
namespace mygame
{
    struct Vertex
    {
        public float x, y, z;
        public uint Color;
        public float u, v;
    }
}
