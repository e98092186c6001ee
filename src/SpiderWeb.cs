/*
 * Collects the wall contacts and strings from the ball into parallel lists and records a segment
 * between each new point and the one before it. While WebAttacking is false, it also reshapes this
 * object's polygon collider to pass through all points in order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class SpiderWeb : MonoBehaviour
{
    [SerializeField]
    public List<Vector2> ContactPoints = new List<Vector2>();
    [SerializeField]
    public List< LineSegment> lineSegments = new List<LineSegment>();
    public List<GameObject> lineRenderers = new List<GameObject>();
    private Vector2[] PointsArray;
    private PolygonCollider2D polygonCollider;
    private bool WebAttacking;
    private void Start()
    {
        polygonCollider = GetComponent<PolygonCollider2D>();
    }
    private void Update()
    {

    }
    public void UpdateContactPoints( Vector2 newPoint,GameObject newString)
    {
        ContactPoints.Add(newPoint);
        lineRenderers.Add(newString);
        if (ContactPoints.Count > 1)
        {
            // Example: after points A, B and C the segments are AB and BC, and the collider path
            // is A, B, C; polygonCollider is only set in Start, so calls must come after it.
            LineSegment curLine = new LineSegment(ContactPoints[ContactPoints.Count-2], newPoint);
            lineSegments.Add(curLine);
            Debug.Log("new Line pointA =" + curLine.startPoint.ToString());
            Debug.Log("new Line pointB =" + curLine.endPoint.ToString());
    
        }
        if (!WebAttacking)
        {
            PointsArray = ContactPoints.ToArray();
            if (PointsArray != null)
            {
                polygonCollider.SetPath(0, PointsArray);
            }
                
        }
    }



}
