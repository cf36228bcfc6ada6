/*
 * Base for sphere meshes that keep their geometry as Vertex objects and index triangles, and turn
 * them into a Unity Mesh. Initialize creates the empty lists, cache and mesh, which stay null
 * until it runs. The subdivision methods split every triangle, adding midpoints projected onto the
 * sphere through GetMiddlePoint, and then call UpdateMesh. UpdateMesh copies positions, normals,
 * UVs and triangles into the mesh, then derives tangents and bounds. The midpoint cache lives in a
 * field across passes, so an edge shared by two triangles gets a single new vertex.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public abstract class SphereMesh
{
    /// <summary>
    /// Maps an edge's packed vertex-index pair to the index of its midpoint vertex. It is never
    /// cleared here, so it spans every subdivision pass.
    /// </summary>
    protected Dictionary<long, int> MiddlePointIndexCache;
    protected List<Vertex> vertices;
    protected List<TriangleIndices> faces;
    protected SphereMeshTexturer texturer;
    protected int textureWidth;
    protected int textureHeight;
    protected Mesh mesh;

    public abstract void CreateMesh(int textureWidth, int textureHeight);

    /// <summary>
    /// Reads the mesh's vertex array, which lags behind the Vertex list until UpdateMesh runs.
    /// </summary>
    public int VertexCount { get { return mesh.vertices.Length; } }
    public List<Vertex> Vertices { get { return vertices; } }
    public List<TriangleIndices> Faces { get { return faces; } }
    public int TextureWidth { get { return textureWidth; } }
    public int TextureHeight { get { return textureHeight; } }
    public SphereMeshTexturer Texturer { get { return texturer; } }
    public Mesh Mesh { get { return mesh; } }

    public void Initialize()
    {
        vertices = new List<Vertex>();
        faces = new List<TriangleIndices>();
        MiddlePointIndexCache = new Dictionary<long, int>();
        mesh = new Mesh();
    }

    /// <summary>
    /// Returns the index of the vertex halfway along edge p1–p2, creating it on first request. The
    /// vertices and cache parameters shadow the fields, and the subdivision methods pass the fields
    /// themselves.
    /// </summary>
    public int GetMiddlePoint(int p1, int p2, ref List<Vertex> vertices, ref Dictionary<long, int> cache, float radius)
    {
        // first check if we have it already
        bool firstIsSmaller = p1 < p2;
        long smallerIndex = firstIsSmaller ? p1 : p2;
        long greaterIndex = firstIsSmaller ? p2 : p1;
        // Ordering the pair first makes both directions of an edge share one key: (5, 3) and (3,
        // 5) both give 3·2^32 + 5.
        long key = (smallerIndex << 32) + greaterIndex;

        int ret;
        if (cache.TryGetValue(key, out ret))
        {
            return ret;
        }

        // not in cache, calculate it
        Vector3 point1 = vertices[p1].Position;
        Vector3 point2 = vertices[p2].Position;
        Vector3 middle = new Vector3
            (
                (point1.x + point2.x) * 0.5f,
                (point1.y + point2.y) * 0.5f,
                (point1.z + point2.z) * 0.5f
            );

        // add vertex makes sure point is on the sphere
        int i = vertices.Count;

        Vertex vertex = new Vertex(this, i);
        // Normalizing pushes the straight-line midpoint out onto the sphere of the given radius.
        // The UV is averaged without projection, and the normal is the outward direction.
        vertex.Position = middle.normalized * radius;
        vertex.UV = (vertices[p1].UV + vertices[p2].UV) / 2.0f;
        vertex.Normal = vertex.Position.normalized;

        vertices.Add(vertex);

        // store it, return index
        cache.Add(key, i);

        return i;
    }

    /// <summary>
    /// Each pass splits every triangle in two at the midpoint of its v2–v3 edge, so the face count
    /// doubles per pass. Both halves keep the parent's winding order.
    /// </summary>
    public void Subdivide2(int subdivisions)
    {
        for (int i = 0; i < subdivisions; i++)
        {
            var newFaces = new List<TriangleIndices>();
            foreach (var tri in faces)
            {
                // replace triangle by 2
                float radius = 0.5f;
                int a = GetMiddlePoint(tri.v2, tri.v3, ref vertices, ref MiddlePointIndexCache, radius);

                newFaces.Add(new TriangleIndices(this, a, tri.v3, tri.v1));
                newFaces.Add(new TriangleIndices(this, a, tri.v1, tri.v2));
            }
            faces = newFaces;
        }

        UpdateMesh();
    }

    /// <summary>
    /// Each pass splits every triangle into three corner triangles and one middle triangle, so
    /// faces multiply by 4 per pass: 20 faces become 320 after 2 passes. Midpoints sit at radius
    /// 0.5, and new triangles keep the parent's winding order.
    /// </summary>
    public void Subdivide4(int subdivisions)
    {
        for (int i = 0; i < subdivisions; i++)
        {
            var newFaces = new List<TriangleIndices>();
            foreach (var tri in faces)
            {
                // replace triangle by 4
                float radius = 0.5f;
                int a = GetMiddlePoint(tri.v1, tri.v2, ref vertices, ref MiddlePointIndexCache, radius);
                int b = GetMiddlePoint(tri.v2, tri.v3, ref vertices, ref MiddlePointIndexCache, radius);
                int c = GetMiddlePoint(tri.v3, tri.v1, ref vertices, ref MiddlePointIndexCache, radius);

                newFaces.Add(new TriangleIndices(this, tri.v1, a, c));
                newFaces.Add(new TriangleIndices(this, tri.v2, b, a));
                newFaces.Add(new TriangleIndices(this, tri.v3, c, b));
                newFaces.Add(new TriangleIndices(this, a, b, c));
            }
            faces = newFaces;
        }

        UpdateMesh();
    }

    /// <summary>
    /// Derives a tangent per vertex from how position changes with UV across each triangle. The
    /// per-triangle directions are summed over every triangle sharing the vertex, and the sum is
    /// then made perpendicular to the normal. Triangles, positions, UVs and normals are read back
    /// from the mesh, so they must be assigned before this runs.
    /// </summary>
    public void CalculateTangents()
    {
        int[] triangles = mesh.triangles.Clone() as int[];
        Vector3[] vertices = mesh.vertices.Clone() as Vector3[];
        Vector2[] uv = mesh.uv.Clone() as Vector2[];
        Vector3[] normals = mesh.normals.Clone() as Vector3[];

        int triangleCount = triangles.Length;
        int vertexCount = vertices.Length;

        Vector3[] tan1 = new Vector3[vertexCount];
        Vector3[] tan2 = new Vector3[vertexCount];
        Vector4[] tangents = new Vector4[vertexCount];

        for (long a = 0; a < triangleCount; a += 3)
        {
            long i1 = triangles[a + 0];
            long i2 = triangles[a + 1];
            long i3 = triangles[a + 2];

            Vector3 v1 = vertices[i1];
            Vector3 v2 = vertices[i2];
            Vector3 v3 = vertices[i3];

            Vector2 w1 = uv[i1];
            Vector2 w2 = uv[i2];
            Vector2 w3 = uv[i3];

            float x1 = v2.x - v1.x;
            float x2 = v3.x - v1.x;
            float y1 = v2.y - v1.y;
            float y2 = v3.y - v1.y;
            float z1 = v2.z - v1.z;
            float z2 = v3.z - v1.z;

            float s1 = w2.x - w1.x;
            float s2 = w3.x - w1.x;
            float t1 = w2.y - w1.y;
            float t2 = w3.y - w1.y;

            // r is one over the determinant of the UV edge matrix. sdir is the direction in which
            // u increases, and tdir the direction in which v increases.
            float r = 1.0f / (s1 * t2 - s2 * t1);
            Vector3 sdir = new Vector3((t2 * x1 - t1 * x2) * r, (t2 * y1 - t1 * y2) * r,
                                       (t2 * z1 - t1 * z2) * r);
            Vector3 tdir = new Vector3((s1 * x2 - s2 * x1) * r, (s1 * y2 - s2 * y1) * r,
                                       (s1 * z2 - s2 * z1) * r);

            tan1[i1] += sdir;
            tan1[i2] += sdir;
            tan1[i3] += sdir;

            tan2[i1] += tdir;
            tan2[i2] += tdir;
            tan2[i3] += tdir;
        }

        for (long i = 0; i < vertexCount; ++i)
        {
            Vector3 n = normals[i];
            Vector3 t = tan1[i];

            Vector3.OrthoNormalize(ref n, ref t);
            tangents[i].x = t.x;
            tangents[i].y = t.y;
            tangents[i].z = t.z;

            // w holds the handedness: −1 where normal × tangent points against the summed v
            // direction, as happens with mirrored UVs.
            tangents[i].w = (Vector3.Dot(Vector3.Cross(n, t), tan2[i]) < 0.0f) ? -1.0f : 1.0f;
        }

        mesh.tangents = tangents;
    }

    /// <summary>
    /// Positions, normals and UVs are assigned before triangles, since Unity checks triangle
    /// indices against the current vertex count. Tangents and bounds come last because they are
    /// derived from the data just set.
    /// </summary>
    public void UpdateMesh()
    {
        Vector3[] vertexArray = new Vector3[vertices.Count];
        Vector3[] normalArray = new Vector3[vertices.Count];
        Vector2[] uvArray = new Vector2[vertices.Count];

        int i;
        for (i = 0; i < vertices.Count; i++)
        {
            if (vertices[i] == null)
            {
                Debug.Log("Broken Vertex: " + i);
            }

            vertexArray[i] = vertices[i].Position;
            normalArray[i] = vertices[i].Normal;
            uvArray[i] = vertices[i].UV;
        }

        mesh.vertices = vertexArray;
        mesh.normals = normalArray;
        mesh.uv = uvArray;

        List<int> tris = new List<int>();
        for (i = 0; i < faces.Count; i++)
        {
            tris.Add(faces[i].v1);
            tris.Add(faces[i].v2);
            tris.Add(faces[i].v3);

            if (faces[i].v1 >= vertices.Count)
            {
                Debug.Log("Tri Index Out Of Bounds: " + faces[i].v1);
            }

            if (faces[i].v2 >= vertices.Count)
            {
                Debug.Log("Tri Index Out Of Bounds: " + faces[i].v2);
            }

            if (faces[i].v3 >= vertices.Count)
            {
                Debug.Log("Tri Index Out Of Bounds: " + faces[i].v3);
            }
        }

        mesh.triangles = tris.ToArray();
        CalculateTangents();
        mesh.RecalculateBounds();
    }

    private void OnDestroy()
    {
        texturer.OnDestroy();
    }
}
