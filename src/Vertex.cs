/*
 * Per-vertex data for a sphere mesh: position, normal, colour, two UVs, a terrain type and links
 * to other vertices. MapNeighbours gathers vertices at the same position into an identical set.
 * After that, every setter writes the same value into each of them. MapNeighbours also collects
 * every vertex that shares a triangle with this vertex or any of its copies. Setting the type sets
 * the colour's alpha.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Vertex
{
    private SphereMesh sphere;
    private Vector3 position;
    private Vector3 normal;
    private Color color;
    private Vector2 uv;
    private Vector2 uv2;
    private HashSet<Vertex> neighbours;
    /// <summary>
    /// Other vertices at this position, excluding this one. The set is empty until MapNeighbours
    /// runs.
    /// </summary>
    private HashSet<Vertex> identicalVertices;
    private VertexType type;

    public Vertex(SphereMesh sphere, int index)
    {
        this.neighbours = new HashSet<Vertex>();
        this.identicalVertices = new HashSet<Vertex>();
        this.sphere = sphere;
        // Every vertex starts as Grass, without the alpha that SetType would give it.
        this.type = VertexType.Grass;

        float h = (position.magnitude - 1) / (1.07f - 1.0f);
        color = new Color(0, 0, 0, h);
    }

    public Vector3 Position
    {
        get { return position; }
        set
        {
            position = value;

            // Copies are written through their fields, not their setters, so the change goes one
            // step and does not spread through the copies' own sets.
            foreach (var v in identicalVertices)
            {
                v.position = value;
            }
        }
    }

    public Vector3 Normal
    {
        get { return normal; }
        set
        {
            normal = value;

            foreach (var v in identicalVertices)
            {
                v.normal = value;
            }
        }
    }

    public Color Color
    {
        get { return color; }
        set
        {
            color = value;

            foreach (var v in identicalVertices)
            {
                v.color = value;
            }
        }
    }

    public Vector2 UV
    {
        get { return uv; }
        set
        {
            uv = value;

            foreach (var v in identicalVertices)
            {
                v.uv = value;
            }
        }
    }

    public Vector2 UV2
    {
        get { return uv2; }
        set
        {
            uv2 = value;

            foreach (var v in identicalVertices)
            {
                v.uv2 = value;
            }
        }
    }

    public HashSet<Vertex> Neighbours { get { return neighbours; } }
    public HashSet<Vertex> Identical { get { return identicalVertices; } }

    public VertexType Type
    {
        get { return type; }
        set
        {
            // SetType draws Peak's alpha once, for this vertex; every copy then takes this vertex's
            // colour, so all copies carry the caller's colour channels and the same alpha.
            SetType(this, value);

            foreach (var v in identicalVertices)
            {
                v.type = value;
                v.color = color;
            }
        }
    }

    /// <summary>
    /// Sets this vertex and the copies not yet in alreadySet, adding each to the set, so a caller
    /// placing many vertices in one pass skips those already placed. A copy already in the set
    /// keeps its position.
    /// </summary>
    public void SetPosition(Vector3 position, HashSet<Vertex> alreadySet)
    {
        this.position = position;

        foreach (var v in identicalVertices)
        {
            if (!alreadySet.Contains(v))
            {
                v.position = position;
                alreadySet.Add(v);
            }
        }

        alreadySet.Add(this);
    }

    /// <summary>
    /// Keeps the colour's RGB and sets alpha by type: Ocean 0, Coast 0.05, Grass 0.5. Peak gets 1.0
    /// when Random.Range returns above 0.6 and 0.8 otherwise. Any other type changes only the type.
    /// </summary>
    private void SetType(Vertex vertex, VertexType type)
    {
        vertex.type = type;
        switch (type)
        {
            case VertexType.Ocean:
                vertex.color = new Color(color.r, color.g, color.b, 0.0f);
                break;
            case VertexType.Grass:
                vertex.color = new Color(color.r, color.g, color.b, 0.5f);
                break;
            case VertexType.Peak:
                if (UnityEngine.Random.Range(0.0f, 1.0f) > 0.6f)
                {
                    vertex.color = new Color(color.r, color.g, color.b, 1.0f);
                }
                else
                {
                    vertex.color = new Color(color.r, color.g, color.b, 0.8f);
                }
                break;
            case VertexType.Coast:
                vertex.color = new Color(color.r, color.g, color.b, 0.05f);
                break;
        }
    }

    /// <summary>
    /// Each call scans every vertex and every face, so mapping all vertices takes time that grows
    /// with the square of the mesh size.
    /// </summary>
    public void MapNeighbours()
    {
        // Adding this vertex first lets the face scan count triangles that use this vertex itself.
        // It is removed again once neighbours are gathered.
        identicalVertices.Add(this);
        foreach (var v in sphere.Vertices)
        {
            if (v.Position.Approximately(position, 0.01f))
            {
                identicalVertices.Add(v);
            }
        }

        foreach (var t in sphere.Faces)
        {
            foreach (var iv in identicalVertices)
            {
                if (t.Contains(iv))
                {
                    neighbours.Add(sphere.Vertices[t.v1]);
                    neighbours.Add(sphere.Vertices[t.v2]);
                    neighbours.Add(sphere.Vertices[t.v3]);
                }

                // Removing each copy after every face keeps the vertex and its copies out of their
                // own neighbour set.
                neighbours.Remove(iv);
            }
        }
        identicalVertices.Remove(this);

        // Copies mapped earlier contribute their neighbour sets too, while a copy not yet mapped
        // adds nothing.
        foreach (var iv in identicalVertices)
        {
            foreach (var n in iv.neighbours)
            {
                neighbours.Add(n);
            }
        }
    }

    /// <summary>
    /// Returns false for an empty neighbour set, so it is meaningful only after MapNeighbours.
    /// </summary>
    public bool HasNeighbourOfType(VertexType type)
    {
        foreach (var n in Neighbours)
        {
            if (n.type == type)
            {
                return true;
            }
        }

        return false;
    }
}
