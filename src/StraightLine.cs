/*
 * Feeds a LineRenderer the world positions of the active transforms below pointContainer, each
 * shifted by offset. This happens on enable and, when autoUpdate is set, every frame.
 */
using UnityEngine;

public class StraightLine : MonoBehaviour
{
    public Transform pointContainer;

    public bool autoUpdate = false;
    public bool loop;
    public Vector3 offset;

    private LineRenderer lineRenderer;
    private Vector3[] points;

    void OnEnable()
    {
        UpdatePosition();
    }

    void Update()
    {
        if (autoUpdate) UpdatePosition();
    }
    
    public void UpdatePosition()
    {


        if (!pointContainer)
        {
            pointContainer = transform;
        }

        if (!lineRenderer)
        {
            lineRenderer = GetComponent<LineRenderer>();
        }

        

        // The container itself comes first in this array and is skipped below, and nested
        // grandchildren are included as points as well.
        Transform[] t = pointContainer.GetComponentsInChildren<Transform>();

        // With no children there is nothing to draw, and the renderer keeps its earlier positions.
        if (t.Length <= 1)
        {
            return;
        }
        // One point per child, plus one to close back to the first when looping; e.g. 3 children
        // with loop give 4 positions.
        points = new Vector3[t.Length-1 + (loop == true ? 1 : 0)];

        lineRenderer.positionCount = points.Length;
        
        for (int i = 1; i < t.Length; i++)
        {
            points[i - 1] = t[i].position;
            points[i - 1] += offset;
        }

        if (loop)
        {
            points[points.Length - 1] = t[1].position;
            points[points.Length - 1] += offset;
        }

        lineRenderer.SetPositions(points);
    }
}
