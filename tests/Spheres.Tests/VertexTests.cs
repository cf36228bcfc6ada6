/*
 * Checks Vertex on the mapped Build sphere. It covers a cube-corner vertex's copies on other sides
 * and its neighbour set, writes and SetPosition reaching every copy, and Type setting the colour's
 * alpha on each copy.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class VertexTests
{
    // A cube sphere whose every vertex has mapped its copies and neighbours, as the example does.
    private static CubeSphere BuildMapped()
    {
        CubeSphere sphere = CubeSphereTests.Build();
        foreach (var v in sphere.Vertices)
        {
            // Every vertex is mapped before any is inspected, as Program does before its terrain
            // passes.
            v.MapNeighbours();
        }
        return sphere;
    }

    [Fact]
    public void CornerCopiesShareWritesAndNeighbours()
    {
        CubeSphere sphere = BuildMapped();

        Vertex corner = sphere.Vertices[0];
        // Vertex 0 is Front's corner (0, 0), a cube corner that two other sides also hold, hence
        // two copies.
        Assert.Equal(2, corner.Identical.Count);
        Assert.DoesNotContain(corner, corner.Identical);
        Assert.DoesNotContain(corner, corner.Neighbours);
        foreach (var copy in corner.Identical)
        {
            Assert.DoesNotContain(copy, corner.Neighbours);
        }

        // Front's corners 1, 2 and 3, and the corners of the faces of Left and Back at this one.
        Assert.Contains(sphere.Vertices[1], corner.Neighbours);
        Assert.Contains(sphere.Vertices[2], corner.Neighbours);
        Assert.Contains(sphere.Vertices[3], corner.Neighbours);
        Assert.Equal(8, corner.Neighbours.Count);
        foreach (var n in corner.Neighbours)
        {
            // Each neighbour must share a face with the corner or with one of its copies.
            Assert.Contains(sphere.Faces, f => f.Contains(n) && (f.Contains(corner) || corner.Identical.Any(c => f.Contains(c))));
        }
        // Face 0 is (0, 3, 1), so Front's corner 2 is a neighbour only through face 1.
        Assert.False(sphere.Faces[0].Contains(sphere.Vertices[2]));

        corner.Position = new Vector3(1, 2, 3);
        corner.Normal = new Vector3(0, 1, 0);
        corner.Color = new Color(0.1f, 0.2f, 0.3f);
        corner.UV = new Vector2(0.25f, 0.75f);
        corner.UV2 = new Vector2(0.5f, 0.5f);
        foreach (var copy in corner.Identical)
        {
            Assert.Equal(corner.Position, copy.Position);
            Assert.Equal(corner.Normal, copy.Normal);
            Assert.Equal(corner.Color, copy.Color);
            Assert.Equal(corner.UV, copy.UV);
            Assert.Equal(corner.UV2, copy.UV2);
        }

        HashSet<Vertex> alreadySet = new HashSet<Vertex>();
        corner.SetPosition(new Vector3(4, 5, 6), alreadySet);
        // The set gathers the corner and both of its copies, 3 vertices in all.
        Assert.Equal(3, alreadySet.Count);
        Assert.All(corner.Identical, copy => Assert.Equal(new Vector3(4, 5, 6), copy.Position));
    }

    [Fact]
    public void TypeIsWrittenToTheAlphaOfEveryCopy()
    {
        CubeSphere sphere = BuildMapped();

        Vertex corner = sphere.Vertices[0];
        VertexType[] types = { VertexType.Ocean, VertexType.Coast, VertexType.Grass };
        float[] alphas = { 0.0f, 0.05f, 0.5f };
        for (int i = 0; i < types.Length; i++)
        {
            corner.Type = types[i];
            Assert.Equal(alphas[i], corner.Color.a);
            Assert.All(corner.Identical, copy => Assert.Equal(types[i], copy.Type));
            Assert.All(corner.Identical, copy => Assert.Equal(alphas[i], copy.Color.a));
        }

        // Peak draws its alpha at random; the copies of one point must still agree.
        for (int i = 0; i < 20; i++)
        {
            // Repeated so that random draws made separately for each copy would very likely
            // disagree at least once.
            corner.Type = VertexType.Peak;
            Assert.Contains(corner.Color.a, new[] { 0.8f, 1.0f });
            Assert.All(corner.Identical, copy => Assert.Equal(corner.Color.a, copy.Color.a));
        }

        Vertex neighbour = sphere.Vertices[1];
        // Vertex 1 neighbours the corner, which is now Peak. No Ocean neighbour is found, although
        // only the corner and its copies were ever given a type.
        Assert.True(neighbour.HasNeighbourOfType(VertexType.Peak));
        Assert.False(neighbour.HasNeighbourOfType(VertexType.Ocean));
    }
}
