// Stand-in for the Vectrosity line-drawing library: a line keeps its points, width and material;
// drawing itself is not done.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType { Continuous }

    public class VectorLine
    {
        public List<Vector3> points3;
        public float textureScale;
        public Material material;
        float width;

        public VectorLine(string name, List<Vector3> points, Texture texture, float width, LineType lineType)
        {
            points3 = points;
            this.width = width;
        }

        public void SetWidth(float lineWidth) { width = lineWidth; }

        public void Draw3D() { }
    }
}
