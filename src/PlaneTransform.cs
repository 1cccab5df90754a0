/*
 * Bends a road plane mesh vertically to follow a track curve given as ten slopes, or as eleven
 * heights that are first converted to slopes. The center plane registers itself as
 * GameUtilities.planeTransform and is not reshaped in ProcessValues. Side planes may negate and/or
 * reverse their slopes, then TransformShape sums them into eleven heights, shifts them so one
 * sample is zero, halves them, and sets each vertex's height from its x column.
 */
using UnityEngine;

public class PlaneTransform : MonoBehaviour
{
    public MeshFilter mesh;
    public RoadPlane roadPosition;
    bool mainRoad;
    public bool reverse, invert;
    int centerIndex;

    public float[] derivative = new float[10];

    void Start()
    {
        ProcessValues();
    }

    public void ProcessValues()
    {

        // Eleven entries are treated as heights and converted, while ten are used as slopes
        // directly.
        if (derivative.Length == 11)
            derivative = GameUtilities.HeightToDerivative(derivative);

        switch (roadPosition)
        {
            case RoadPlane.Center:
                mainRoad = true;
                centerIndex = 5;
                GameUtilities.planeTransform = this;
                break;
            case RoadPlane.Left:
                mainRoad = false;
                centerIndex = 10;
                break;
            case RoadPlane.Right:
                mainRoad = false;
                centerIndex = 10;
                centerIndex = 0;
                break;
        }

        if (!mainRoad)
            TransformShape();
    }

    public void TransformShape()
    {
        if (invert)
        {
            for (int i = 0; i < 10; i++)
                derivative[i] = -derivative[i];
            
        }

        if (reverse)
            System.Array.Reverse(derivative);

        // Replaces any invert/reverse result above with a copy of the shared track shape.
        if (mainRoad)
            derivative = (float[])GameUtilities.trackShapeDerivative.Clone();

        // For example, ten slopes of 1 give heights 0 to 10; with centerIndex 5 these become -5 to
        // 5, and halving gives -2.5 to 2.5.
        float[] heights = new float[11];
        heights[0] = 0;
        for (int i = 1; i < 11; i++)
        {
            heights[i] = heights[i - 1] + derivative[i - 1];
        }
        float center = heights[centerIndex];
        for (int i = 0; i < 11; i++)
        {
            heights[i] -= center;
            heights[i] /= 2;
        }
        Mesh m = mesh.mesh;
        float boundsCenter = m.bounds.center.x;
        Vector3[] vertices = m.vertices;
        for (int i = 0; i < m.vertexCount; i++)
        {
            // Maps x relative to the bounds centre onto columns 0 to 10 by adding 5 and rounding.
            // An offset of -5 gives index 0 and +5 gives 10, so vertices must lie within that
            // span.
            vertices[i].y = heights[(int)(vertices[i].x-boundsCenter+5+0.5f)];
        }
        m.vertices = vertices;
        m.RecalculateBounds();
        m.RecalculateNormals();

        // Only the main road publishes its heights.
        if (mainRoad)
            GameUtilities.trackShapeValues = heights;
    }
}
