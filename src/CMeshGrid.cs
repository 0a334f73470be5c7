/*
 * Builds a flat procedural grid mesh in the XY plane. Generate creates the Mesh and fills it, and
 * Resize refills that same Mesh with new cell sizes while keeping the cell counts. Every fill
 * rebuilds vertices, UVs spanning 0 to 1, constant tangents, white colors and two triangles per
 * cell.
 */
using UnityEngine;

[System.Serializable]
public class CMeshGrid {

    private int _xSize;
    private int _ySize;
    private float _cellWidth;
    private float _cellHeight;

    private Vector3[] _vertices;
    private Mesh _mesh;

    public CMeshGrid(int aXSize, int aYSize, float aCellWidth, float aCellHeight) {
        _xSize = aXSize;
        _ySize = aYSize;
        _cellHeight = aCellHeight;
        _cellWidth = aCellWidth;
    }

    public void Generate() {
        _mesh = new Mesh();
        _mesh.name = "Procedural Grid";

        GenerateVertexArray();
    }

    private void GenerateVertexArray() {
        // Each axis has one more vertex than cells, so 2 by 1 cells need 3 · 2 = 6 vertices,
        // stored row by row with vertex (x, y) at index y · (_xSize + 1) + x.
        _vertices = new Vector3[(_xSize + 1) * (_ySize + 1)];

        Vector2[] uv = new Vector2[_vertices.Length];
        Vector4[] tangents = new Vector4[_vertices.Length];
        Color[] colors = new Color[_vertices.Length];

        var tangent = new Vector4(1f, 0f, 0f, -1f);

        for (int i = 0, y = 0; y <= _ySize; y++) {
            for (int x = 0; x <= _xSize; x++, i ++) {
                float gx = x * _cellWidth;
                float gy = y * _cellHeight;
                _vertices[i] = new Vector3(gx, gy);
                uv[i] = new Vector2(gx / (_xSize * _cellWidth), gy / (_ySize * _cellHeight));
                tangents[i] = tangent;
                colors[i] = Color.white;
            }
        }

        _mesh.vertices = _vertices;
        _mesh.uv = uv;
        _mesh.tangents = tangents;
        _mesh.colors = colors;

        int[] triangles = new int[_xSize * _ySize * 6];
        // v is the cell's lower-left vertex, and the outer v++ skips each row's last vertex, which
        // starts no cell. Each cell forms triangles (v, v+_xSize+1, v+1) and (v+1, v+_xSize+1,
        // v+_xSize+2); with _xSize 2 the first cell gives 0,3,1 and 1,3,4.
        for(int v = 0, t = 0, y = 0; y < _ySize; y++, v++) {
            for(int x = 0; x < _xSize; x++, v++, t += 6) {
                triangles[t] = v;
                triangles[t + 3] = triangles[t + 2] = v + 1;
                triangles[t + 4] = triangles[t + 1] = v + _xSize + 1;
                triangles[t + 5] = v + _xSize + 2;
            }
        }
        _mesh.triangles = triangles;
        _mesh.RecalculateNormals();
    }

    public void Resize(float aCellSizeX, float aCellSizeY) {
        // Has no effect until Generate has created the mesh.
        if(_mesh == null) {
            return;
        }

        _cellWidth = aCellSizeX;
        _cellHeight = aCellSizeY;

        GenerateVertexArray();
    }

    public void Resize(Vector2 aCellSize) {
        Resize(aCellSize.x, aCellSize.y);
    }

    public Mesh GetMesh() {
        return _mesh;
    }
}
