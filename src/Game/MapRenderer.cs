/*
 * Renders a byte heightmap as a terrain mesh. Each grid cell becomes four triangles fanning around
 * an extra center vertex, placed at the average of the cell's corners. The first DrawMap builds
 * the mesh; later calls only rewrite vertex heights in place, which relies on the heightmap
 * keeping the same dimensions.
 */
using UnityEngine;

namespace Elbevo.Game
{
    public class MapRenderer : MonoBehaviour
    {
        [SerializeField] private MeshRenderer meshRenderer;
        [SerializeField] private MeshFilter meshFilter;

        private bool _mapCreated;

        public void DrawMap(byte[,] heightMap)
        {
            if (!_mapCreated)
            {
                var mesh = BuildMesh(heightMap);
                meshFilter.mesh = mesh;
                _mapCreated = true;
            }
            else
            {
                UpdateMesh(meshFilter.mesh, heightMap);
            }
        }

        private void UpdateMesh(Mesh mesh, byte[,] heightMap)
        {
            var xMax = heightMap.GetLength(0);
            var zMax = heightMap.GetLength(1);
            // World heights array -> vertices
            var w = xMax - 1;
            var h = zMax - 1;

            // Reading vertices returns a copy, so the edited array is written back through
            // mesh.vertices below.
            var v = mesh.vertices;

            for (var z = 0; z < zMax; ++z)
            for (var x = 0; x < xMax; ++x)
            {
                // Corner vertices are stored row by row at index z * xMax + x; for example, x=2,
                // z=1 on a 5-wide map is index 7.
                var vi = z * xMax + x;
                v[vi].y = heightMap[x, z];
            }

            // Center vertices follow all corners, one per cell, so on a 5×4 map the corners use
            // 0–19 and the centers start at 20.
            var centerStart = xMax * zMax;

            for (var z = 0; z < h; ++z)
            for (var x = 0; x < w; ++x)
            {
                var i = z * xMax + x;
                var ip = i + 1;
                var ip1 = (z + 1) * xMax + x;
                var ip1p = ip1 + 1;

                var ci = centerStart + z * w + x;
                // Centers are re-averaged from the new corner heights so each cell stays
                // consistent with its corners.
                v[ci].y = (v[i].y + v[ip].y + v[ip1].y + v[ip1p].y) * 0.25f;
            }

            mesh.vertices = v;
            mesh.RecalculateNormals();
        }


        private Mesh BuildMesh(byte[,] heightMap)
        {
            var xMax = heightMap.GetLength(0);
            var zMax = heightMap.GetLength(1);

            // World heights array -> vertices
            var w = xMax - 1;
            var h = zMax - 1;

            var centerStart = xMax * zMax;

            // A 5×4 heightmap gives 20 corners plus 4×3 = 12 centers, for 32 vertices, and 12
            // cells × 12 = 144 triangle indices.
            var vertices = new Vector3[xMax * zMax + w * h];
            var uvs = new Vector2[vertices.Length];
            var meshTriangles = new int[w * h * 4 * 3]; // 4 tris * 3 indices

            for (var z = 0; z < zMax; ++z)
            for (var x = 0; x < xMax; ++x)
            {
                var vi = z * xMax + x;
                // The height byte maps directly to y at one world unit per step, with x and z
                // taken as grid coordinates.
                vertices[vi] = new Vector3(x, heightMap[x, z], z);
                // UVs span 0 to 1 across the whole map.
                uvs[vi] = new Vector2((float)x / (xMax - 1), (float)z / (zMax - 1));
            }

            // CENTER MIDPOINTS (each quad has its own center)
            for (var z = 0; z < h; ++z)
            for (var x = 0; x < w; ++x)
            {
                var i = z * xMax + x;
                var ip = i + 1;
                var ip1 = (z + 1) * xMax + x;
                var ip1p = ip1 + 1;

                var ci = centerStart + z * w + x;

                vertices[ci] = (vertices[i] + vertices[ip] + vertices[ip1] + vertices[ip1p]) * 0.25f;
                uvs[ci] = (uvs[i] + uvs[ip] + uvs[ip1] + uvs[ip1p]) * 0.25f;
            }

            // TRIANGLES
            var t = 0;
            for (var z = 0; z < h; ++z)
            for (var x = 0; x < w; ++x)
            {
                var i = z * xMax + x;
                var ip = i + 1;
                var ip1 = (z + 1) * xMax + x;
                var ip1p = ip1 + 1;
                var ci = centerStart + z * w + x;

                // The four triangles share the center and go around it through i, ip, ip1p, ip1 in
                // order, which gives consistently oriented faces.
                meshTriangles[t++] = i;
                meshTriangles[t++] = ci;
                meshTriangles[t++] = ip;

                meshTriangles[t++] = ip;
                meshTriangles[t++] = ci;
                meshTriangles[t++] = ip1p;

                meshTriangles[t++] = ip1p;
                meshTriangles[t++] = ci;
                meshTriangles[t++] = ip1;

                meshTriangles[t++] = ip1;
                meshTriangles[t++] = ci;
                meshTriangles[t++] = i;
            }

            var mesh = new Mesh
            {
                vertices = vertices,
                triangles = meshTriangles,
                uv = uvs
            };
            mesh.RecalculateNormals();
            return mesh;
        }
    }
}
