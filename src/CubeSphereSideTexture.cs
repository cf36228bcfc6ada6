using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Textures of one side of a cube sphere, each resolution by resolution texels, and the copy of
/// one of them into that side's cell of the texturer's atlas. Textures are addressed by list index.
/// </summary>
public class CubeSphereSideTexture
{
    protected CubeSphereTexturer texturer;
    protected int index;
    protected int resolution;
    protected List<Texture2D> textures;

    public CubeSphereSideTexture(CubeSphereTexturer texturer, int index, int resolution)
    {
        this.texturer = texturer;
        this.index = index;
        this.resolution = resolution;
        this.textures = new List<Texture2D>();
    }

    public List<Texture2D> Textures { get { return textures; } }

    /// <summary>
    /// Copies texture sideTextureIndex into the side's inner square of the atlas, Padding in from
    /// its cell at column index % 3 and row 1 - index / 3; only the flagged channels are written.
    /// </summary>
    public void ApplyTexture(Texture2D atlas, int sideTextureIndex, bool applyRed, bool applyGreen, bool applyBlue, bool applyAlpha)
    {
        Texture2D texture = textures[sideTextureIndex];
        int cell = resolution + 2 * texturer.Padding;
        int x0 = (index % 3) * cell + texturer.Padding;
        int y0 = (1 - index / 3) * cell + texturer.Padding;

        for (int h = 0; h < resolution; h++)
        {
            for (int w = 0; w < resolution; w++)
            {
                Color source = texture.GetPixel(w, h);
                Color color = atlas.GetPixel(x0 + w, y0 + h);
                atlas.SetPixel(x0 + w, y0 + h, new Color(
                    applyRed ? source.r : color.r,
                    applyGreen ? source.g : color.g,
                    applyBlue ? source.b : color.b,
                    applyAlpha ? source.a : color.a));
            }
        }
    }
}
