/*
 * A triangle of three vertex indices into its owning sphere's vertex list, with membership tests.
 */
using System;
public struct TriangleIndices
{
    public SphereMesh sphere;
    public int v1;
    public int v2;
    public int v3;

    public TriangleIndices(SphereMesh sphere, int v1, int v2, int v3)
    {
        this.v1 = v1;
        this.v2 = v2;
        this.v3 = v3;
        this.sphere = sphere;
    }

    public bool Contains(int index)
    {
        return v1 == index || v2 == index || v3 == index;
    }

    /// <summary>
    /// A vertex missing from the owner's list is never contained.
    /// </summary>
    public bool Contains(Vertex vertex)
    {
        int index = sphere.Vertices.IndexOf(vertex);
        if (index < 0)
        {
            return false;
        }

        return Contains(index);
    }
}
