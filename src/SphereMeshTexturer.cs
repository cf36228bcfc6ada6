/*
 * Holds the textures that belong to a sphere mesh and derives normal maps from height maps kept in
 * the same list, addressed by index. Subclasses supply GetCartesianCoordinate, which maps a texel
 * to a point on the sphere for the world-space pass.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public abstract class SphereMeshTexturer
{
    protected SphereMesh sphere;
    /// <summary>
    /// Textures listed here are destroyed by OnDestroy.
    /// </summary>
    protected List<Texture2D> textures;

    public SphereMeshTexturer(SphereMesh sphere)
    {
        this.sphere = sphere;
        this.textures = new List<Texture2D>();
    }

    public List<Texture2D> Textures { get { return textures; } }
    public SphereMesh Sphere { get { return sphere; } }
    public abstract Vector3 GetCartesianCoordinate(int index, int x, int y);

    /// <summary>
    /// Uploads pending pixel changes before binding, so the material samples them.
    /// </summary>
    public virtual void ApplyTexture(Material material, string shaderVariable, int index)
    {
        textures[index].Apply();
        material.SetTexture(shaderVariable, textures[index]);
    }

    public void ProcessHeightMapTangentSpace(int heightMapIndex, int normalMapIndex)
    {
        ProcessHeightMapTangentSpace(textures[heightMapIndex], textures[normalMapIndex]);
    }

    /// <summary>
    /// Central differences of the red channel give the slope on each axis, shifted from −1…1 into
    /// 0…1. With sL = 0.6 and sR = 0.2, x = (0.6 − 0.2 + 1) / 2 = 0.7, and flat ground gives 0.5.
    /// Reads past the border are resolved by the texture's wrap mode.
    /// </summary>
    public void ProcessHeightMapTangentSpace(Texture2D heightMap, Texture2D normalMap)
    {
        for (int h = 0; h < heightMap.height; h++)
        {
            for (int w = 0; w < heightMap.width; w++)
            {
                float sL = heightMap.GetPixel(w - 1, h).r;
                float sR = heightMap.GetPixel(w + 1, h).r;
                float sB = heightMap.GetPixel(w, h - 1).r;
                float sT = heightMap.GetPixel(w, h + 1).r;

                float x = (sL - sR + 1) / 2.0f;
                float y = (sB - sT + 1) / 2.0f;

                normalMap.SetPixel(w, h, new Color(x, y, 1.0f, y));
            }
        }

        normalMap.Apply();
    }

    /// <summary>
    /// Each normal is the mean of the four neighbours' sphere directions, each scaled by that
    /// neighbour's height. Equal heights h give h times the average of the four unit directions.
    /// </summary>
    public void ProcessHeightMapWorldSpace(int heightMapIndex, int normalMapIndex)
    {
        Texture2D heightMap = Textures[heightMapIndex];
        Texture2D normalMap = Textures[normalMapIndex];
        for (int h = 0; h < heightMap.height; h++)
        {
            for (int w = 0; w < heightMap.width; w++)
            {
                float sL = heightMap.GetPixel(w - 1, h).r;
                float sR = heightMap.GetPixel(w + 1, h).r;
                float sT = heightMap.GetPixel(w, h + 1).r;
                float sB = heightMap.GetPixel(w, h - 1).r;

                // At the border these coordinates are −1 or one past the edge, so
                // GetCartesianCoordinate must accept them.
                Vector3 pL = GetCartesianCoordinate(heightMapIndex, w - 1, h);
                Vector3 pR = GetCartesianCoordinate(heightMapIndex, w + 1, h);
                Vector3 pT = GetCartesianCoordinate(heightMapIndex, w, h + 1);
                Vector3 pB = GetCartesianCoordinate(heightMapIndex, w, h - 1);

                Vector3 normal = pL.normalized * sL;
                normal += pR.normalized * sR;
                normal += pT.normalized * sT;
                normal += pB.normalized * sB;
                normal /= 4.0f;

                normalMap.SetPixel(w, h, new Color(normal.x, normal.y, normal.z));
            }
        }

        normalMap.Apply();
    }

    public void OnDestroy()
    {
        for (int i = 0; i < textures.Count; i++)
        {
            UnityEngine.Object.Destroy(textures[i]);
        }
    }
}
