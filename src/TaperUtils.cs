/*
 * Builds a closed six-faced mesh that tapers along x. The -x side is tapperWidthShortSide wide in
 * z and the +x side is tapperWidthLongSide wide, height runs along y, and every +z corner is
 * raised by shipua. Each face has four vertices of its own, so normals and UVs stay per face. Each
 * face is also its own submesh, so a renderer can give every face a separate material.
 */
using UnityEngine;

public class TaperUtils : MonoBehaviour {

    public enum MovementType
    {
        None,
        UpAndDown,
        Up,
        Down,
        In,
        Right
    }

    public enum MoveDirection
    {
        Up,
        Down,
        In,
        WaitIn,
        Out,
        WaitOut,
        Left,
        Right
    }

    public static Mesh CreateTaper(float shipua, float taperDepth, float taperHeight, float tapperWidthLongSide, float tapperWidthShortSide) {


        Mesh mesh = new Mesh();
        mesh.name = "ScriptedMesh";


        // Example: shipua 0.2, depth 2, height 1, long 4, short 2 gives vbottomlongup = (1, -0.3,
        // 2) and vtopshort = (-1, 0.5, -1).
        Vector3 vbottomshortup = new Vector3(-taperDepth * 0.5f, -taperHeight * 0.5f + shipua, tapperWidthShortSide * 0.5f);
        Vector3 vbottomlongup = new Vector3(taperDepth * 0.5f, -taperHeight * 0.5f + shipua, tapperWidthLongSide * 0.5f);
        Vector3 vbottomlong = new Vector3(taperDepth * 0.5f, -taperHeight * 0.5f, -tapperWidthLongSide * 0.5f);
        Vector3 vbottomshort = new Vector3(-taperDepth * 0.5f, -taperHeight * 0.5f, -tapperWidthShortSide * 0.5f);

        Vector3 vtopshortup = new Vector3(-taperDepth * 0.5f, taperHeight * 0.5f + shipua, tapperWidthShortSide * 0.5f);
        Vector3 vtoplongup = new Vector3(taperDepth * 0.5f, taperHeight * 0.5f + shipua, tapperWidthLongSide * 0.5f);
        Vector3 vtoplong = new Vector3(taperDepth * 0.5f, taperHeight * 0.5f, -tapperWidthLongSide * 0.5f);
        Vector3 vtopshort = new Vector3(-taperDepth * 0.5f, taperHeight * 0.5f, -tapperWidthShortSide * 0.5f);

        // Read in fours, not as the lines are grouped: 0-3 bottom, 4-7 left (-x), 8-11 front (+z),
        // 12-15 back (-z), 16-19 right (+x), 20-23 top. The triangle, normal and UV arrays all
        // depend on this order.
        Vector3[] vertices = new Vector3[]{
        vbottomshortup,
        vbottomlongup,
        vbottomlong,
        vbottomshort,
        vtopshort,
        vtopshortup,

        vbottomshortup,
        vbottomshort,
        vtopshortup,

        vtoplongup,
        vbottomlongup,
        vbottomshortup,

        vtoplong,
        vtopshort,
        vbottomshort,

        vbottomlong,
        vtoplongup,
        vtoplong,

        vbottomlong,
        vbottomlongup,
        vtopshort,

        vtoplong,
        vtoplongup,
        vtopshortup
    };


        Vector3 ndybottom = Vector3.down;
        Vector3 ndytop = Vector3.up;
        Vector3 ndzfront = Vector3.forward;
        Vector3 ndzback = Vector3.back;
        Vector3 ndxleft = Vector3.left;
        Vector3 ndxright = Vector3.right;

        // One axis direction per group of four, matching the face order of the vertices. Left and
        // right are always exact; front and back are exact only when the two widths are equal, and
        // top and bottom only when shipua is zero.
        Vector3[] normales = new Vector3[]{
        ndybottom,
        ndybottom,
        ndybottom,
        ndybottom,

        ndxleft,
        ndxleft,
        ndxleft,
        ndxleft,

        ndzfront,
        ndzfront,
        ndzfront,
        ndzfront,

        ndzback,
        ndzback,
        ndzback,
        ndzback,

        ndxright,
        ndxright,
        ndxright,
        ndxright,

        ndytop,
        ndytop,
        ndytop,
        ndytop
    };



        Vector2 uv00 = new Vector2(0f, 0f);
        Vector2 uv10 = new Vector2(1f, 0f);
        Vector2 uv01 = new Vector2(0f, 1f);
        Vector2 uv11 = new Vector2(1f, 1f);

        // Every face uses the same pattern of corners, so each face shows the whole texture once.
        Vector2[] uvs = new Vector2[]{
        uv11,
        uv01,
        uv00,
        uv10,
        uv11,
        uv01,
        uv00,
        uv10,
        uv11,
        uv01,
        uv00,
        uv10,
        uv11,
        uv01,
        uv00,
        uv10,

        uv11,
        uv01,
        uv00,
        uv10,
        uv11,
        uv01,
        uv00,
        uv10
    };


        // Indices are offset by 4 per face. Each pair is wound so that the cross product of (b -
        // a) and (c - a) points along that face's normal, for example (0, -1, 0) for the bottom.
        // This keeps every face visible from outside.
        int[] botomisframetriangles = { 3, 1, 0,
                              3, 2, 1 };

        int[] leftisframetriangles = { 7, 5, 4,
                                    7, 6, 5 };

        int[] frontisframetriangles = { 11, 9, 8,
                                        11, 10, 9 };

        int[] backisframetriangles = { 15, 13, 12,
                                       15, 14, 13 };

        int[] rightisframetriangles = { 19, 17, 16,
                                       19, 18, 17 };

        int[] topisframetriangles = { 23, 21, 20,
                                    23, 22, 21 };

        // Vertices go in first because the normals and UVs must match their count of 24, and
        // triangle indices must fall within it.
        mesh.vertices = vertices;

        mesh.normals = normales;
        mesh.uv = uvs;
        // Submesh order is bottom, left, front, back, right, top, which is the order a renderer's
        // materials are applied in.
        mesh.subMeshCount = 6;

        mesh.SetTriangles(botomisframetriangles, 0);
        mesh.SetTriangles(leftisframetriangles, 1);
        mesh.SetTriangles(frontisframetriangles, 2);
        mesh.SetTriangles(backisframetriangles, 3);
        mesh.SetTriangles(rightisframetriangles, 4);
        mesh.SetTriangles(topisframetriangles, 5);

        // Fits the bounds to the final vertices, so culling uses the real extent.
        mesh.RecalculateBounds();

        return mesh;
    }
}
