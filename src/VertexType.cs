/// <summary>
/// Terrain type of a vertex; Vertex.Type writes it into the colour's alpha.
/// </summary>
public enum VertexType
{
    Ocean,
    Coast,
    Grass,
    Peak
}
