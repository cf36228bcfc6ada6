using UnityEngine;

/// <summary>
/// Sphere mesh built from the six sides of a cube, 4 vertices and 2 faces a side, projected onto a
/// sphere of radius 0.5. Each side is textured from its own cell of an atlas of three columns and
/// two rows: 0 Front, 1 Right, 2 Back in the upper row, 3 Left, 4 Up, 5 Down in the lower row.
/// </summary>
public class CubeSphere : SphereMesh
{
    // Per side: the outward direction N and the directions U and V in which texture x and y grow.
    // These are the frames that CubeSphereTexturer.ApplyPadding assumes.
    private static readonly Vector3[] sideNormals =
    {
        new Vector3(0, -1, 0), new Vector3(1, 0, 0), new Vector3(0, 0, 1),
        new Vector3(-1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 0, -1)
    };
    private static readonly Vector3[] sideUs =
    {
        new Vector3(1, 0, 0), new Vector3(0, 0, -1), new Vector3(1, 0, 0),
        new Vector3(0, 0, 1), new Vector3(1, 0, 0), new Vector3(1, 0, 0)
    };
    private static readonly Vector3[] sideVs =
    {
        new Vector3(0, 0, -1), new Vector3(0, -1, 0), new Vector3(0, -1, 0),
        new Vector3(0, -1, 0), new Vector3(0, 0, 1), new Vector3(0, 1, 0)
    };

    private int sideTextureResolution;
    private int padding;

    public CubeSphere(int padding)
    {
        this.padding = padding;
    }

    public int SideTextureResolution { get { return sideTextureResolution; } }
    public int Padding { get { return padding; } }

    /// <summary>
    /// Returns the point of side coordinates (a, b), each 0..1 across the side, on the sphere of
    /// radius 0.5; a runs with texture x and b with texture y.
    /// </summary>
    public Vector3 GetSpherePoint(int side, float a, float b)
    {
        Vector3 point = sideNormals[side] + sideUs[side] * (2 * a - 1) + sideVs[side] * (2 * b - 1);
        return point.normalized * 0.5f;
    }

    /// <summary>
    /// Each side of the atlas is SideTextureResolution texels wide with Padding on every edge, so
    /// textureWidth should be 3 and textureHeight 2 times (SideTextureResolution + 2 * Padding).
    /// </summary>
    public override void CreateMesh(int textureWidth, int textureHeight)
    {
        this.textureWidth = textureWidth;
        this.textureHeight = textureHeight;
        sideTextureResolution = textureWidth / 3 - 2 * padding;
        int cell = sideTextureResolution + 2 * padding;

        for (int side = 0; side < 6; side++)
        {
            int first = vertices.Count;
            // The side's first and last texels lie on its edges, shared with the sides across them,
            // so the corners sit at their centres and ApplyPadding copies from the next ones in.
            float x = (side % 3) * cell + padding + 0.5f;
            float y = (1 - side / 3) * cell + padding + 0.5f;

            // Corners 0 (0, 0), 1 (1, 0), 2 (0, 1), 3 (1, 1) in side coordinates.
            for (int corner = 0; corner < 4; corner++)
            {
                int a = corner % 2;
                int b = corner / 2;
                Vertex vertex = new Vertex(this, first + corner);
                vertex.Position = GetSpherePoint(side, a, b);
                vertex.Normal = vertex.Position.normalized;
                vertex.UV = new Vector2((x + a * (sideTextureResolution - 1)) / textureWidth, (y + b * (sideTextureResolution - 1)) / textureHeight);
                vertices.Add(vertex);
            }

            // Clockwise seen from outside, the engine's front face.
            faces.Add(new TriangleIndices(this, first, first + 3, first + 1));
            faces.Add(new TriangleIndices(this, first + 3, first, first + 2));
        }

        texturer = new CubeSphereTexturer(this);
        UpdateMesh();
    }
}
