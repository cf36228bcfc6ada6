/*
 * Drives a CubeSphere from the command line in an order that later steps rely on. Neighbours are
 * mapped for every vertex before any terrain query, and terrain is set in two whole passes. The
 * three atlas textures and each side's height texture exist before ApplySideTexture and the normal
 * passes read them, and the height atlas is filled before either normal map is made. It then
 * prints counts and sample texels and destroys the textures.
 */
using System;
using UnityEngine;

/// <summary>
/// Does the host's part, as a Unity scene's script would: builds and subdivides a cube sphere,
/// marks its terrain, packs one height texture a side into the atlas, makes its normal maps and
/// hands one to a material. Arguments: side resolution, padding, subdivision passes.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        int resolution = args.Length > 0 ? int.Parse(args[0]) : 16;
        int padding = args.Length > 1 ? int.Parse(args[1]) : 2;
        int passes = args.Length > 2 ? int.Parse(args[2]) : 2;
        // The defaults give 16 + 2 * 2 = 20 texels a cell, so the atlas is 60 x 40, and CreateMesh
        // gets back 60 / 3 - 4 = 16 as the side resolution.
        int cell = resolution + 2 * padding;

        CubeSphere sphere = new CubeSphere(padding);
        sphere.Initialize();
        sphere.CreateMesh(3 * cell, 2 * cell);
        sphere.Subdivide4(passes);

        foreach (var v in sphere.Vertices)
        {
            v.MapNeighbours();
        }

        foreach (var v in sphere.Vertices)
        {
            v.Type = v.Position.y < 0 ? VertexType.Ocean : VertexType.Grass;
        }

        // This is a separate pass, so every Ocean mark is in place first. Turning Grass into Coast
        // adds no Ocean, so the visiting order inside this pass cannot change the result.
        foreach (var v in sphere.Vertices)
        {
            if (v.Type == VertexType.Grass && v.HasNeighbourOfType(VertexType.Ocean))
            {
                v.Type = VertexType.Coast;
            }
        }

        // Texture 0 is the height atlas, 1 the tangent-space and 2 the world-space normal map.
        CubeSphereTexturer texturer = (CubeSphereTexturer)sphere.Texturer;
        for (int i = 0; i < 3; i++)
        {
            texturer.Textures.Add(new Texture2D(sphere.TextureWidth, sphere.TextureHeight));
        }

        for (int side = 0; side < texturer.Sides.Length; side++)
        {
            Texture2D height = new Texture2D(resolution, resolution);
            for (int h = 0; h < resolution; h++)
            {
                for (int w = 0; w < resolution; w++)
                {
                    // Dividing by resolution - 1 puts the first and last texels at side
                    // coordinates 0 and 1, on the side's edges, where CreateMesh puts the corner
                    // UVs. With 16, w = 15 gives 1.
                    Vector3 point = sphere.GetSpherePoint(side, w / (resolution - 1.0f), h / (resolution - 1.0f));
                    // On the sphere of radius 0.5, y lies in -0.5..0.5, so heights run 0..1.
                    float value = 0.5f + point.y;
                    height.SetPixel(w, h, new Color(value, value, value));
                }
            }
            texturer.Sides[side].Textures.Add(height);
        }

        texturer.ApplySideTexture(0, 0);
        texturer.ProcessHeightMapTangentSpace(0, 1);
        texturer.ProcessHeightMapWorldSpace(0, 2);
        Material material = new Material();
        texturer.ApplyTexture(material, "_BumpMap", 1);

        int[] types = new int[4];
        foreach (var v in sphere.Vertices)
        {
            types[(int)v.Type]++;
        }

        Console.WriteLine("Vertices: " + sphere.VertexCount + ", faces: " + sphere.Faces.Count + ", atlas: " + sphere.TextureWidth + " x " + sphere.TextureHeight);
        Console.WriteLine("Ocean: " + types[0] + ", Coast: " + types[1] + ", Grass: " + types[2] + ", Peak: " + types[3]);
        // The defaults give 20 + 2 + 8 = 30 for both, the middle of the Right side's inner square
        // in column 1 of the upper row.
        int x = cell + padding + resolution / 2;
        int y = cell + padding + resolution / 2;
        Console.WriteLine("Right side texel (" + x + ", " + y + "): height " + Format(texturer.Textures[0].GetPixel(x, y)) + ", tangent-space normal " + Format(texturer.Textures[1].GetPixel(x, y)) + ", world-space normal " + Format(texturer.Textures[2].GetPixel(x, y)));
        // Row 2 * cell - 1 (39 by default) is the atlas's last row, which lies in the Right cell's
        // top padding.
        Console.WriteLine("Right top padding texel (" + x + ", " + (2 * cell - 1) + "), from the Front side: height " + Format(texturer.Textures[0].GetPixel(x, 2 * cell - 1)));
        Console.WriteLine("Material _BumpMap is the tangent-space normal map: " + (material.GetTexture("_BumpMap") == texturer.Textures[1]));

        texturer.OnDestroy();
        Console.WriteLine("Textures released: " + texturer.Textures.TrueForAll(t => t == null));
    }

    private static string Format(Color c)
    {
        return string.Format("({0:0.###}, {1:0.###}, {2:0.###}, {3:0.###})", c.r, c.g, c.b, c.a);
    }
}
