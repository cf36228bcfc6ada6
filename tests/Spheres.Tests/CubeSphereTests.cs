/*
 * Checks CubeSphere's mesh and subdivision on one small sphere, which Build also supplies to the
 * texturer and vertex tests. The checks cover counts, radius, texel placement of the UVs, outward
 * winding, shared midpoints and unit tangents.
 */
using System;
using UnityEngine;
using Xunit;

public class CubeSphereTests
{
    // Side resolution 4 and padding 1: cells of 6 texels, an atlas of 18 x 12.
    internal static CubeSphere Build()
    {
        CubeSphere sphere = new CubeSphere(1);
        sphere.Initialize();
        sphere.CreateMesh(18, 12);
        return sphere;
    }

    [Fact]
    public void CreateMeshBuildsSixOutwardSidesInsideTheirCells()
    {
        CubeSphere sphere = Build();

        Assert.Equal(4, sphere.SideTextureResolution);
        // Six sides of 4 vertices and 2 faces each give 24 vertices, 12 faces and 36 triangle
        // indices.
        Assert.Equal(24, sphere.VertexCount);
        Assert.Equal(12, sphere.Faces.Count);
        Assert.Equal(36, sphere.Mesh.triangles.Length);
        Assert.Equal(24, sphere.Mesh.normals.Length);
        Assert.Equal(24, sphere.Mesh.uv.Length);
        Assert.Equal(24, sphere.Mesh.tangents.Length);
        for (int i = 0; i < 24; i++)
        {
            Vertex v = sphere.Vertices[i];
            int side = i / 4;
            Assert.Equal(0.5f, v.Position.magnitude, 4);
            // Turns the UV back into texels from the side's cell origin. Corners sit at padding +
            // 0.5 = 1.5 and at 1.5 + 3 = 4.5, both inside 1..5.
            float x = v.UV.x * 18 - (side % 3) * 6;
            float y = v.UV.y * 12 - (1 - side / 3) * 6;
            Assert.InRange(x, 1, 5);
            Assert.InRange(y, 1, 5);
        }

        foreach (var f in sphere.Faces)
        {
            Vector3 a = sphere.Vertices[f.v1].Position, b = sphere.Vertices[f.v2].Position, c = sphere.Vertices[f.v3].Position;
            // The cross product of the edges must point the same way as the centroid, which is
            // away from the sphere's centre.
            Assert.True(Vector3.Dot(Vector3.Cross(b - a, c - a), a + b + c) > 0);
        }

        CubeSphereTexturer texturer = Assert.IsType<CubeSphereTexturer>(sphere.Texturer);
        Assert.Equal(6, texturer.Sides.Length);
        Assert.All(texturer.Sides, Assert.NotNull);
    }

    [Fact]
    public void SubdivisionSharesMidpointsOnTheSphere()
    {
        CubeSphere sphere = Build();
        Vertex first = sphere.Vertices[sphere.Faces[0].v1], second = sphere.Vertices[sphere.Faces[0].v2];

        sphere.Subdivide4(1);

        // Each side gains the midpoints of its 4 edges and of its diagonal, which both faces share.
        Assert.Equal(48, sphere.Faces.Count);
        Assert.Equal(24 + 6 * 5, sphere.VertexCount);
        // Index 24 is the first vertex the pass adds, and it must be the midpoint of face 0's
        // first edge, lifted onto the sphere.
        Vertex middle = sphere.Vertices[24];
        Assert.Equal(0.5f, middle.Position.magnitude, 4);
        Assert.Equal((first.UV.x + second.UV.x) / 2, middle.UV.x, 5);
        Assert.Equal((first.UV.y + second.UV.y) / 2, middle.UV.y, 5);

        sphere.Subdivide2(2);

        // Each of the two Subdivide2 passes doubles the faces: 48 * 2 * 2 = 192.
        Assert.Equal(192, sphere.Faces.Count);
        Assert.Equal(sphere.Vertices.Count, sphere.VertexCount);
    }

    [Fact]
    public void TangentsAreUnitAndPerpendicularToTheNormals()
    {
        CubeSphere sphere = Build();
        sphere.Subdivide4(1);

        for (int i = 0; i < sphere.VertexCount; i++)
        {
            Vector4 t = sphere.Mesh.tangents[i];
            Vector3 tangent = new Vector3(t.x, t.y, t.z);
            Assert.Equal(1, tangent.magnitude, 4);
            Assert.Equal(0, Vector3.Dot(tangent, sphere.Mesh.normals[i]), 4);
            // The fourth component carries only a handedness sign.
            Assert.True(t.w == 1 || t.w == -1);
        }
    }
}
