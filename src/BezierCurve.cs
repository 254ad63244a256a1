/*
 * Samples quadratic Bezier curves through a sequence of control points.
 */
using UnityEngine;
using System.Collections.Generic;

public class BezierCurve : MonoBehaviour {
    public static List<Vector3> CreateQuadraticCurvePoint(Vector3[] points, int curvature) {
        List<Vector3> curvedPoints = new List<Vector3>();
        // Points are taken as overlapping triples (0,1,2), (2,3,4) and so on, and each gives
        // curvature-1 samples with t strictly between 0 and 1, so the endpoints are left out. For
        // example, 5 points with curvature 4 give two segments at t = 0.25, 0.5 and 0.75, six
        // points in all. Fewer than three points, or a curvature below 2, gives an empty list.
        for (int i = 0; i < points.Length - 2; i += 2) {
            Vector3 p0 = points[i];
            Vector3 p1 = points[i + 1];
            Vector3 p2 = points[i + 2];
            for (int j = 1; j < curvature; j++) {
                float t = (float)j / curvature;
                var point = CalculateQuadraticBezierPoint(t, p0, p1, p2);
                curvedPoints.Add(point);
            }
        }

        return curvedPoints;
    }

    public static Vector3 CalculateQuadraticBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2) {
        float u = 1 - t;
        // Gives u²·p0 + 2ut·p1 + t²·p2.
        float tSquare = t * t;
        float uSquare = u * u;

        Vector3 p = uSquare * p0;
        p += 2 * u * t * p1;
        p += tSquare * p2;

        return p;
    }

}
