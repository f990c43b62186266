/*
 * Draws a line from this object's position. ResetLine shows a two-point guide down to the first
 * surface hit, ClearLine empties the line, and AddPoint appends one vertex per call, which
 * BallControl uses to trace the ball's path.
 */
using UnityEngine;

public class BallDropGuide : MonoBehaviour
{

    private LineRenderer line;
    public LayerMask oNoCoinsLayerMask;
    private Transform tThisTransform;
    /// <summary>
    /// Vertex count kept in step with the line. AddPoint writes at iPositions - 1, so after
    /// ClearLine the first point lands at index 0.
    /// </summary>
    private int iPositions = 2;
    // Use this for initialization
    void Awake()
    {
        line = gameObject.GetComponent<LineRenderer>();
        tThisTransform = gameObject.transform;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void AddPoint(Vector3 a_vPoint)
    {
        iPositions++;
        line.SetVertexCount(iPositions);
        line.SetPosition(iPositions - 1, a_vPoint);
    }

    public void ClearLine()
    {
        iPositions = 0;
        line.SetVertexCount(iPositions);
    }

    public void ResetLine()
    {
        iPositions = 2;
        line.SetVertexCount(iPositions);
        line.SetPosition(0, tThisTransform.position);
        RaycastDown();
    }

    void RaycastDown()
    {
        RaycastHit hit;

        // Raycasts straight down against oNoCoinsLayerMask only, and if nothing is hit the guide
        // ends 10 units below.
        if (Physics.Raycast(transform.position, Vector3.down, out hit, Mathf.Infinity, oNoCoinsLayerMask.value))
        {
            line.SetPosition(1, hit.point);
        }
        else
        {
            line.SetPosition(1, new Vector3(tThisTransform.position.x,
                                            tThisTransform.position.y - 10,
                                            tThisTransform.position.z));
        }
    }
}
