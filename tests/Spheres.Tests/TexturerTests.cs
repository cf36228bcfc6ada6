/*
 * Checks the texturer on the 18 x 12 atlas from CubeSphereTests.Build. It covers binding a texture
 * to a material, tangent-space normals from small height maps, world-space normals and the
 * texel-to-sphere mapping, side textures copied into their cells with neighbour data in the
 * padding, and release on destroy.
 */
using UnityEngine;
using Xunit;

public class TexturerTests
{
    [Fact]
    public void ApplyTextureHandsTheTextureToTheMaterial()
    {
        SphereMeshTexturer texturer = CubeSphereTests.Build().Texturer;
        texturer.Textures.Add(new Texture2D(18, 12));
        texturer.Textures.Add(new Texture2D(18, 12));
        Material material = new Material();

        // Index 1 selects the second texture added.
        texturer.ApplyTexture(material, "_BumpMap", 1);

        Assert.Same(texturer.Textures[1], material.GetTexture("_BumpMap"));
    }

    [Fact]
    public void TangentSpaceNormalsAreFlatForFlatHeightAndTiltOnASlope()
    {
        SphereMeshTexturer texturer = CubeSphereTests.Build().Texturer;
        texturer.Textures.Add(Fill(new Texture2D(8, 8), (x, y) => 0.3f));
        texturer.Textures.Add(new Texture2D(8, 8));

        texturer.ProcessHeightMapTangentSpace(0, 1);

        // A flat height gives red and green 0.5, meaning no tilt in either texture direction, and
        // blue 1.
        Assert.Equal(new Color(0.5f, 0.5f, 1.0f, 0.5f), texturer.Textures[1].GetPixel(3, 4));

        // A height rising 0.1 a texel along x lowers red from 0.5 to 0.4 and leaves green at 0.5.
        // The same slope along y lowers green instead.
        Texture2D slopeX = Fill(new Texture2D(8, 8), (x, y) => x / 10.0f);
        Texture2D slopeY = Fill(new Texture2D(8, 8), (x, y) => y / 10.0f);
        Texture2D normals = new Texture2D(8, 8);
        texturer.ProcessHeightMapTangentSpace(slopeX, normals);
        Assert.Equal(0.4f, normals.GetPixel(3, 4).r, 5);
        Assert.Equal(0.5f, normals.GetPixel(3, 4).g, 5);
        texturer.ProcessHeightMapTangentSpace(slopeY, normals);
        Assert.Equal(0.5f, normals.GetPixel(3, 4).r, 5);
        Assert.Equal(0.4f, normals.GetPixel(3, 4).g, 5);
    }

    [Fact]
    public void WorldSpaceNormalsPointAlongTheSpherePointOfEachTexel()
    {
        CubeSphere sphere = CubeSphereTests.Build();
        SphereMeshTexturer texturer = sphere.Texturer;
        // The height is constant, so each world-space normal should follow the sphere's own
        // direction at its texel.
        texturer.Textures.Add(Fill(new Texture2D(18, 12), (x, y) => 1.0f));
        texturer.Textures.Add(new Texture2D(18, 12));

        texturer.ProcessHeightMapWorldSpace(0, 1);

        for (int side = 0; side < 6; side++)
        {
            for (int h = 0; h < 4; h++)
            {
                for (int w = 0; w < 4; w++)
                {
                    int x = (side % 3) * 6 + 1 + w, y = (1 - side / 3) * 6 + 1 + h;
                    Color c = texturer.Textures[1].GetPixel(x, y);
                    Vector3 normal = new Vector3(c.r, c.g, c.b).normalized;
                    // Side resolution 4 places the texels at side coordinates 0, 1/3, 2/3 and 1,
                    // inside cells 6 texels wide with padding 1.
                    Vector3 point = sphere.GetSpherePoint(side, w / 3.0f, h / 3.0f);
                    // The equality is exact, so GetCartesianCoordinate must give the very same
                    // float vector as GetSpherePoint.
                    Assert.Equal(point, texturer.GetCartesianCoordinate(0, x, y));
                    Assert.True(Vector3.Dot(normal, point.normalized) > 0.99f);
                }
            }
        }

        // Texels past the atlas count to the nearest cell.
        Assert.Equal(sphere.GetSpherePoint(3, -2 / 3.0f, 0), texturer.GetCartesianCoordinate(0, -1, 1));
        // Past the atlas, side coordinates still come out as (texel - cell origin - Padding) / 3.
        // (-1, 1) goes to Left at origin (0, 0), giving (-1 - 1) / 3 = -2/3 and 0. (18, 10) goes
        // to Back at (12, 6), giving (18 - 13) / 3 = 5/3 and (10 - 7) / 3 = 1.
        Assert.Equal(sphere.GetSpherePoint(2, 5 / 3.0f, 1), texturer.GetCartesianCoordinate(0, 18, 10));
    }

    [Fact]
    public void SideTexturesLandInTheirCellsWithSeamsInThePadding()
    {
        CubeSphereTexturer texturer = (CubeSphereTexturer)CubeSphereTests.Build().Texturer;
        // The atlas is prefilled with alpha 1 and the alpha flag below is false, so copied texels
        // keep alpha 1, as the expected colours show.
        texturer.Textures.Add(Fill(new Texture2D(18, 12), (x, y) => 0.9f));
        for (int side = 0; side < 6; side++)
        {
            Texture2D texture = new Texture2D(4, 4);
            for (int h = 0; h < 4; h++)
            {
                for (int w = 0; w < 4; w++)
                {
                    // Red names the side, and green and blue name its texel, so any atlas texel
                    // shows where it was copied from.
                    texture.SetPixel(w, h, new Color(side / 10.0f, w / 10.0f, h / 10.0f, 0.0f));
                }
            }
            texturer.Sides[side].Textures.Add(texture);
        }

        texturer.ApplySideTexture(0, 0, true, true, true, false);
        Texture2D atlas = texturer.Textures[0];

        // Across each side's top, bottom, left and right edge: Front, Right, Back, Left, Up, Down.
        int[,] across = { { 5, 2, 3, 1 }, { 0, 4, 2, 5 }, { 0, 4, 3, 1 }, { 0, 4, 5, 2 }, { 2, 5, 3, 1 }, { 4, 0, 3, 1 } };
        // The cell's top row y0 + 5, bottom row y0, left column x0 and right column x0 + 5 are
        // padding, and their red must name the side across that edge.
        for (int side = 0; side < 6; side++)
        {
            int x0 = (side % 3) * 6, y0 = (1 - side / 3) * 6;
            // Cell offset (3, 2) is padding 1 plus side texel (2, 1), hence green 0.2 and blue
            // 0.1.
            Assert.Equal(new Color(side / 10.0f, 0.2f, 0.1f, 1.0f), atlas.GetPixel(x0 + 3, y0 + 2));
            Assert.Equal(across[side, 0] / 10.0f, atlas.GetPixel(x0 + 3, y0 + 5).r);
            Assert.Equal(across[side, 1] / 10.0f, atlas.GetPixel(x0 + 3, y0).r);
            Assert.Equal(across[side, 2] / 10.0f, atlas.GetPixel(x0, y0 + 3).r);
            Assert.Equal(across[side, 3] / 10.0f, atlas.GetPixel(x0 + 5, y0 + 3).r);
        }

        // Front's top strip holds Down's row next to their shared edge row: Down's (1, 1).
        Assert.Equal(new Color(0.5f, 0.1f, 0.1f, 1.0f), atlas.GetPixel(2, 11));
    }

    [Fact]
    public void OnDestroyReleasesEveryTexture()
    {
        SphereMeshTexturer texturer = CubeSphereTests.Build().Texturer;
        texturer.Textures.Add(new Texture2D(18, 12));
        texturer.Textures.Add(new Texture2D(18, 12));

        texturer.OnDestroy();

        // The stub's == counts a destroyed texture as null.
        Assert.All(texturer.Textures, t => Assert.True(t == null));
    }

    /// <summary>
    /// Writes the height into red with green and blue 0 and alpha 1, and returns the same texture
    /// so that calls can be nested.
    /// </summary>
    private static Texture2D Fill(Texture2D texture, System.Func<int, int, float> height)
    {
        for (int y = 0; y < texture.height; y++)
        {
            for (int x = 0; x < texture.width; x++)
            {
                texture.SetPixel(x, y, new Color(height(x, y), 0, 0));
            }
        }
        return texture;
    }
}
