/*
 * Builds the cube sphere's texture atlas. Six side textures each write their texels into one
 * shared Texture2D, and strips of padding around each side are then filled with texels copied from
 * the sides that meet it, so sampling near a seam picks up matching colours. The atlas is a grid
 * of three columns by two rows of cells, each SideTextureResolution + 2·Padding texels square,
 * with the side's texels inset by Padding. ApplySideTexture drives this path and ApplyPadding
 * chooses the strips, which three helpers copy straight, mirrored or turned.
 * GetCartesianCoordinate maps an atlas texel back to a point on the sphere.
 */
using UnityEngine;

public class CubeSphereTexturer : SphereMeshTexturer
{
    /// <summary>
    /// Each side is built with its array position, 0 to 5, as its index.
    /// </summary>
    private CubeSphereSideTexture[] sides;

    public CubeSphereTexturer(SphereMesh sphere) : base(sphere)
    {
        sides = new CubeSphereSideTexture[6];
        for (int i = 0; i < sides.Length; i++)
        {
            // With a null sphere the six entries stay null. The sphere is read with `as
            // CubeSphere`, which yields null for any other SphereMesh, so the sphere passed in
            // must be a CubeSphere.
            if (sphere != null)
            {
                sides[i] = new CubeSphereSideTexture(this, i, (sphere as CubeSphere).SideTextureResolution);
            }
        }
    }

    public CubeSphereSideTexture[] Sides { get { return sides; } }
    /// <summary>
    /// Width in texels of the strip around each side inside its cell. It is read from the sphere on
    /// every access.
    /// </summary>
    public int Padding { get { return (sphere as CubeSphere).Padding; } }

    /// <summary>
    /// Writes all four colour channels.
    /// </summary>
    public void ApplySideTexture(int textureIndex, int sideTextureIndex)
    {
        ApplySideTexture(textureIndex, sideTextureIndex, true, true, true, true);
    }

    /// <summary>
    /// textureIndex selects the atlas in the base class's texture list. sideTextureIndex and the
    /// channel flags are handed unchanged to each side's ApplyTexture.
    /// </summary>
    public void ApplySideTexture(int textureIndex, int sideTextureIndex, bool applyRed, bool applyGreen, bool applyBlue, bool applyAlpha)
    {
        foreach (var t in sides)
        {
            t.ApplyTexture(textures[textureIndex], sideTextureIndex, applyRed, applyGreen, applyBlue, applyAlpha);
        }

        // The sides' texels are written before ApplyPadding because the padding is copied out of
        // them. ApplyPadding uploads the texture again once the strips are filled.
        textures[textureIndex].Apply();
        ApplyPadding(textures[textureIndex]);
    }

    /// <summary>
    /// Fills the padding of each of the six cells with four strips taken from the sides that meet
    /// it, reading and writing the same texture. Coordinates count from the bottom-left. With R =
    /// SideTextureResolution and P = Padding, the cell at column c and row r starts at (c·(R+2P),
    /// r·(R+2P)), and its side's texels start P further in on both axes. Top and bottom strips are
    /// R by P, and left and right strips are P by R. Where a source coordinate carries +1 or −1,
    /// the strip starts one texel inside the neighbour, past its edge row.
    /// </summary>
    private void ApplyPadding(Texture2D texture)
    {
        CubeSphere cubeSphere = sphere as CubeSphere;

        for (int index = 0; index < sides.Length; index++)
        {
            switch (index)
            {
                // Example with R = 64 and P = 2: the Front top strip copies a 64×2 block from
                // (138, 3) to (2, 134). The source is one row above the lowest content row of
                // column 2, row 0. The destination is the padding just above the content of column
                // 0, row 1.
                case 0:
                    // "Front", top edge
                    CopyPixels(texture, (2 * cubeSphere.SideTextureResolution) + (5 * Padding), Padding + 1, Padding, ((2 * cubeSphere.SideTextureResolution) + (3 * Padding)), cubeSphere.SideTextureResolution, Padding);
                    // "Front", bottom edge
                    CopyPixels(texture, (2 * cubeSphere.SideTextureResolution) + (5 * Padding), (2 * cubeSphere.SideTextureResolution) + (2 * Padding) - 1, Padding, (cubeSphere.SideTextureResolution + 2 * Padding), cubeSphere.SideTextureResolution, Padding);
                    // "Front" left edge
                    CopyPixelsRotate(texture, Padding, cubeSphere.SideTextureResolution - 1, 0, (cubeSphere.SideTextureResolution + (3 * Padding)), Padding, cubeSphere.SideTextureResolution, true, false);
                    // "Front" right edge
                    CopyPixelsRotate(texture, (cubeSphere.SideTextureResolution + (3 * Padding)), (2 * cubeSphere.SideTextureResolution) + (2 * Padding) - 1, (cubeSphere.SideTextureResolution + Padding), (cubeSphere.SideTextureResolution + (3 * Padding)), Padding, cubeSphere.SideTextureResolution, false, true);
                    break;
                case 1:
                    // "Right", top edge
                    CopyPixelsRotate(texture, cubeSphere.SideTextureResolution - 1, (cubeSphere.SideTextureResolution + (3 * Padding)), (cubeSphere.SideTextureResolution + (3 * Padding)), (2 * cubeSphere.SideTextureResolution) + (3 * Padding), cubeSphere.SideTextureResolution, Padding, true, false);
                    // "Right", bottom edge
                    CopyPixelsRotate(texture, (2 * cubeSphere.SideTextureResolution) + (2 * Padding) - 1, Padding, (cubeSphere.SideTextureResolution + (3 * Padding)), (cubeSphere.SideTextureResolution + (2 * Padding)), cubeSphere.SideTextureResolution, Padding, false, true);
                    // "Right", left edge
                    CopyPixels(texture, (3 * cubeSphere.SideTextureResolution) + (4 * Padding) - 1, (cubeSphere.SideTextureResolution + (3 * Padding)), (cubeSphere.SideTextureResolution + (2 * Padding)), (cubeSphere.SideTextureResolution + (3 * Padding)), Padding, cubeSphere.SideTextureResolution);
                    // "Right", right edge
                    CopyPixelsInverted(texture, (3 * cubeSphere.SideTextureResolution) + (4 * Padding) - 1, Padding, (2 * cubeSphere.SideTextureResolution) + (3 * Padding), (cubeSphere.SideTextureResolution + (3 * Padding)), Padding, cubeSphere.SideTextureResolution, true, true);
                    break;
                // All four strips of Back are plain block copies with no turn or mirror.
                case 2:
                    // "Back", top edge
                    CopyPixels(texture, Padding, cubeSphere.SideTextureResolution + (3 * Padding) + 1, (2 * cubeSphere.SideTextureResolution) + (5 * Padding), (2 * cubeSphere.SideTextureResolution) + (3 * Padding), cubeSphere.SideTextureResolution, Padding);
                    // "Back", bottom edge
                    CopyPixels(texture, cubeSphere.SideTextureResolution + (3 * Padding), cubeSphere.SideTextureResolution - 1, (2 * cubeSphere.SideTextureResolution) + (5 * Padding), (cubeSphere.SideTextureResolution + (2 * Padding)), cubeSphere.SideTextureResolution, Padding);
                    // "Back", left edge
                    CopyPixels(texture, cubeSphere.SideTextureResolution - 1, Padding, (2 * cubeSphere.SideTextureResolution) + (4 * Padding), (cubeSphere.SideTextureResolution + (3 * Padding)), Padding, cubeSphere.SideTextureResolution);
                    // "Back", right edge
                    CopyPixels(texture, cubeSphere.SideTextureResolution + (3 * Padding) + 1, (cubeSphere.SideTextureResolution + (3 * Padding)), (3 * cubeSphere.SideTextureResolution) + (5 * Padding), (cubeSphere.SideTextureResolution + (3 * Padding)), Padding, cubeSphere.SideTextureResolution);
                    break;
                case 3:
                    // "Left", top edge
                    CopyPixelsRotate(texture, (Padding) + 1, (cubeSphere.SideTextureResolution + (3 * Padding)), Padding, (cubeSphere.SideTextureResolution + (Padding)), cubeSphere.SideTextureResolution, Padding, false, true);
                    // "Left", bottom edge
                    CopyPixelsRotate(texture, (cubeSphere.SideTextureResolution + (3 * Padding)) + 1, Padding, Padding, 0, cubeSphere.SideTextureResolution, Padding, true, false);
                    // "Left", left edge
                    CopyPixels(texture, (2 * cubeSphere.SideTextureResolution) + (5 * Padding) + 1, (cubeSphere.SideTextureResolution + (3 * Padding)), (cubeSphere.SideTextureResolution + (Padding)), Padding, Padding, cubeSphere.SideTextureResolution);
                    // "Left", right edge
                    CopyPixelsInverted(texture, (2 * cubeSphere.SideTextureResolution) + (5 * Padding) + 1, Padding, 0, Padding, Padding, cubeSphere.SideTextureResolution, true, true);
                    break;
                case 4:
                    // "Up", top edge
                    CopyPixels(texture, (2 * cubeSphere.SideTextureResolution) + (5 * Padding), (cubeSphere.SideTextureResolution + (3 * Padding)) + 1, (cubeSphere.SideTextureResolution + (3 * Padding)), (cubeSphere.SideTextureResolution + Padding), cubeSphere.SideTextureResolution, Padding);
                    // "Up", bottom edge
                    CopyPixels(texture, (2 * cubeSphere.SideTextureResolution) + (5 * Padding), cubeSphere.SideTextureResolution - 1, (cubeSphere.SideTextureResolution + (3 * Padding)), 0, cubeSphere.SideTextureResolution, Padding);
                    // "Up", left edge
                    CopyPixelsRotate(texture, Padding, Padding + 1, cubeSphere.SideTextureResolution + (2 * Padding), Padding, Padding, cubeSphere.SideTextureResolution, false, true);
                    // "Up", right edge
                    CopyPixelsRotate(texture, (cubeSphere.SideTextureResolution + (3 * Padding)), (cubeSphere.SideTextureResolution + (3 * Padding)) + 1, (2 * cubeSphere.SideTextureResolution) + (3 * Padding), Padding, Padding, cubeSphere.SideTextureResolution, true, false);
                    break;
                // Down's left and right strips are mirrored on both axes, which is a half turn of
                // the neighbour's block.
                case 5:
                    // "Down", top edge
                    CopyPixels(texture, cubeSphere.SideTextureResolution + (3 * Padding), (Padding) + 1, (2 * cubeSphere.SideTextureResolution) + (5 * Padding), (cubeSphere.SideTextureResolution + Padding), cubeSphere.SideTextureResolution, Padding);
                    // "Down", bottom edge
                    CopyPixels(texture, Padding, (2 * cubeSphere.SideTextureResolution) + (2 * Padding) - 1, (2 * cubeSphere.SideTextureResolution) + (5 * Padding), 0, cubeSphere.SideTextureResolution, Padding);
                    // "Down", left edge
                    CopyPixelsInverted(texture, Padding + 1, Padding, (2 * cubeSphere.SideTextureResolution) + (4 * Padding), Padding, Padding, cubeSphere.SideTextureResolution, true, true);
                    // "Down", right edge
                    CopyPixelsInverted(texture, (2 * cubeSphere.SideTextureResolution) + (2 * Padding) - 1, (cubeSphere.SideTextureResolution + (3 * Padding)), (3 * cubeSphere.SideTextureResolution) + (5 * Padding), Padding, Padding, cubeSphere.SideTextureResolution, true, true);
                    break;
            }
        }

        // One upload after all six cells are padded, since SetPixel changes reach the GPU only on
        // Apply.
        texture.Apply();
    }

    /// <summary>
    /// Copies a width × height block unchanged, row by row from its bottom-left corner.
    /// </summary>
    private void CopyPixels(Texture2D texture, int srcX, int srcY, int dstX, int dstY, int width, int height)
    {
        for (int h = 0; h < height; h++)
        {
            for (int w = 0; w < width; w++)
            {
                texture.SetPixel(dstX + w, dstY + h, texture.GetPixel(srcX + w, srcY + h));
            }
        }
    }

    /// <summary>
    /// Copies a width × height block, reversing columns when invertX is set and rows when invertY
    /// is set. Example with width 3 and invertX: destination column 0 reads source column 2, and
    /// column 2 reads column 0.
    /// </summary>
    private void CopyPixelsInverted(Texture2D texture, int srcX, int srcY, int dstX, int dstY, int width, int height, bool invertX, bool invertY)
    {
        for (int h = 0; h < height; h++)
        {
            for (int w = 0; w < width; w++)
            {
                texture.SetPixel(dstX + w, dstY + h,
                    texture.GetPixel(
                        invertX ?
                        srcX + (width - w - 1) :
                        srcX + w,
                        invertY ?
                        srcY + (height - h - 1) :
                        srcY + h
                    )
                );
            }
        }
    }

    /// <summary>
    /// Copies a block with its axes swapped: destination column w comes from source row w, and
    /// destination row h from source column h, so the source block is height wide and width tall.
    /// Swapping alone is a transpose, and adding one flip turns the block a quarter. Example with
    /// width 3, height 2 and invertX only: destination (0, 0) reads source (srcX + 1, srcY), and
    /// (2, 1) reads (srcX, srcY + 2).
    /// </summary>
    private void CopyPixelsRotate(Texture2D texture, int srcX, int srcY, int dstX, int dstY, int width, int height, bool invertX, bool invertY)
    {
        for (int h = 0; h < height; h++)
        {
            for (int w = 0; w < width; w++)
            {
                texture.SetPixel(dstX + w, dstY + h,
                    texture.GetPixel(
                        invertX ?
                        srcX + (height - h - 1) :
                        srcX + h,
                        invertY ?
                        srcY + (width - w - 1) :
                        srcY + w
                    )
                );
            }
        }
    }

    /// <summary>
    /// Returns the point on the sphere of atlas texel (x, y); a side's first and last texels lie on
    /// its edges. A texel in a padding strip or just outside the atlas counts to the nearest cell.
    /// </summary>
    public override Vector3 GetCartesianCoordinate(int index, int x, int y)
    {
        CubeSphere cubeSphere = sphere as CubeSphere;
        // Width of one cell: the side's texels plus padding on both sides.
        int cell = cubeSphere.SideTextureResolution + 2 * Padding;
        // Clamping keeps coordinates just past the atlas edge, such as x = −1 or x = atlas width,
        // in the outer cells. Integer division truncates toward zero, so x = −1 also lands in
        // column 0.
        int column = System.Math.Min(System.Math.Max(x / cell, 0), 2);
        int row = System.Math.Min(System.Math.Max(y / cell, 0), 1);

        // a and b run from 0 at the side's first texel to 1 at its last, and fall below 0 or above
        // 1 in padding. Example with R = 64, P = 2 and x = 70: column 1, so a = (70 − 68 − 2) / 63
        // = 0.
        float a = (x - column * cell - Padding) / (cubeSphere.SideTextureResolution - 1.0f);
        float b = (y - row * cell - Padding) / (cubeSphere.SideTextureResolution - 1.0f);
        // Row 1 holds sides 0 to 2 and row 0 holds sides 3 to 5, left to right, so column 1 of row
        // 0 is side 4.
        return cubeSphere.GetSpherePoint((1 - row) * 3 + column, a, b);
    }
}
