using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

// Abstract generic class PathTrigger that inherits from MonoBehaviour
public abstract class PathTrigger<T> : MonoBehaviour where T : struct
{
	// Use player for calculations
	public bool usePlayer = true;

    // Position of the target, the player by default
    public Transform target;

    // Base distance for the nodes and paths
    public float baseDistance = 3;

    // List of nodes
    public List<Node> nodes = new List<Node>()
        { new Node(new Vector3(-1, 0, 0)), new Node(new Vector3(1, 0, 0)) };

    // List of paths between nodes, represented by Vector2Int
    public List<Vector2Int> lines = new List<Vector2Int>()
        { new Vector2Int(0, 1) };

    // Variable to store selection info for the asset
    public SelectionInfo selectionInfo = new SelectionInfo();

    // Boolean to track whether the target is inside the trigger zone
    private bool insideTrigger;

    // Store the result of the target position check
    public Result result;

    #region Classes

    // Abstract method to lerp between two data
    public abstract T LerpData(T a, T b, float time);

    // Node class
    [Serializable]
    public class Node
    {
        // Position of the node
        public Vector3 position;

        // Scale multiplier for the node
        public float scale;

        // Data associated with the node
        public T data;
        // Constructor for the Node class
        public Node(Vector3? position = null, float scale = 1, T? data = null)
        {
            // Assign default values if parameters are not provided
            this.position = position ?? default;
            // Scale multiplies baseDistance to give the reach of this node and the segments that
            // touch it.
            this.scale = scale;
            this.data = data ?? default;
        }

        // Implicit conversion between Node and Vector3
        public static implicit operator Vector3(Node node)
        {
            return node.position;
        }
    }

    // Struct Result to store position check results
    public struct Result
    {
        // Indices of the nodes used in the result
        public int nodeA;
        public int? nodeB;

        // Time value representing a point between two nodes
        public float time;

        // Constructor to set initial values
        public Result(int nodeA = 0, int? nodeB = null, float time = 0)
        {
            this.nodeA = nodeA;
            this.nodeB = nodeB;
            this.time = time;
        }
    }

    // Class to store information about selected nodes and lines
    public class SelectionInfo
    {
        // Position of the middle point in the selection
        public Vector3 middlePos;

        // List of selected node/line indexes
        public List<int> selectionIndexes = new List<int>();
    }

    #endregion

    #region Methods

    // Property to get the target position
    public Vector3? TargetPosition
    {
        // When usePlayer is set, target is ignored; otherwise a missing target gives null, and no
        // trigger callbacks run.
        get
        {
            if (usePlayer)
            {
                return GameManager.Instance.characterControl.transform.position;
            }
            // Positions are compared with node positions as they are, unlike the gizmo, which
            // converts the target into local space first.
            return target != null ? target.position : null;
        }
    }

    // Virtual method called when the start begin
    public virtual void OnTriggerStart() { }

    // Virtual method called when the target enters the trigger zone
    public virtual void OnTriggerEnter() { }

    // Virtual method called while the target remains inside the trigger zone
    public virtual void OnTriggerStay() { }

    // Virtual method called when the target exits the trigger zone
    public virtual void OnTriggerExit() { }

    // Method called when the script instance is being loaded
    private void Start()
    {
        // Check if the target is inside the trigger zone and call OnTriggerStart if it is
        if (IsInPathSight(out result))
        {
            // A target already inside at start gets OnTriggerStart instead of OnTriggerEnter.
            insideTrigger = true;
            OnTriggerStart();
        }
    }

    // Method called every fixed frame
    void FixedUpdate()
    {
        // Check if the target is inside the trigger zone
        if (IsInPathSight(out result))
        {
            // Enter and Stay never run in the same step; Enter is followed by Stay from the next
            // fixed step on.
            if (insideTrigger)
            {
                // Update inside the trigger zone
                OnTriggerStay();
            }
            else
            {
                // Handle target entering the trigger zone
                insideTrigger = true;
                OnTriggerEnter();
            }
        }
        else
        {
            if (insideTrigger)
            {
                // Handle target leaving the trigger zone
                insideTrigger = false;
                OnTriggerExit();
            }
        }
    }

    // Property to get the data at the current result position
    public T ResultData
    {
        get
        {
            // Reads the result from the latest check, so it is stale between fixed steps.
            T data = nodes[result.nodeA].data;

            // No second node means the target was nearest a node rather than a segment, so that
            // node's data is returned unchanged.
            if (result.nodeB != null)
            {
                T data2 = nodes[result.nodeB.Value].data;

                return LerpData(data, data2, result.time);
            }
            else
            {
                return data;
            }
        }
    }

    // Returns the nearest point on a line between two nodes to a target point
    Vector3 NearestPointOnLine(Node nodeA, Node nodeB, Vector3 targetPoint)
    {
        // Calculate the direction vector from node A to node B
        Vector3 lineDirection = nodeB.position - nodeA.position;

        // Normalize the direction vector
        lineDirection.Normalize();

        // Calculate the dot product of the target point relative to node A with the line direction
        float distanceFromA = Vector3.Dot(targetPoint - nodeA, lineDirection);

        // Calculate the nearest point on the line by adding the line direction scaled by distanceFromA to node A's position
        return nodeA + lineDirection * distanceFromA;
    }

    // Checks if the target point is within the line of sight between two nodes, returning relevant information
    bool IsInLineSight(Node nodeA, Node nodeB, Vector3 targetPoint,
        out Vector3 nearestPointOnLine, out float time, out float distance)
    {
        // Calculate the nearest point on the line between nodeA and nodeB to the targetPoint
        nearestPointOnLine = NearestPointOnLine(nodeA, nodeB, targetPoint);

        // Calculate the normalized position (time) of the nearest point along the line segment between nodeA and nodeB
        time = ExtraMath.Vector3InverseLerp(nodeA, nodeB, nearestPointOnLine);

        // Calculate the distance between the nearest point on the line and the targetPoint
        distance = Vector3.Distance(targetPoint, nearestPointOnLine);

        // Check if the nearest point on the line is within the line segment and within the base distance threshold
        if (time >= 0 && time <= 1 && distance <= baseDistance * Mathf.Lerp(nodeA.scale, nodeB.scale, time))
        {
            // The nearest point on the line is within the line segment and within the base distance threshold, return true
            return true;
        }

        // The nearest point on the line is not within the line segment or outside the base distance threshold, return false
        return false;
    }

    // Returns whether the target is near any of the nodes, and the nearest node
    bool IsInNodeSight(Vector3 target, out int nearestNode, out float distance)
    {
        bool insideNode = false;

        // The outputs stay 0 when no node is in reach; only the return value tells whether they
        // are meaningful.
        nearestNode = 0;
        distance = 0;

        // Uses a strict less-than, so on equal distances the lower index wins.
        for (int i = 0; i < nodes.Count; i++)
        {
            // Calculate the distance from the target to the current node
            float nodeDistance = Vector3.Distance(target, nodes[i].position);

            // Check if the target is within the distance threshold of the current node
            if (nodeDistance <= baseDistance * nodes[i].scale)
            {
                // If it's the first node inside the circle or it's closer than the previously found nearest node
                // update the nearest node and its distance
                if (!insideNode || nodeDistance < distance)
                {
                    insideNode = true;
                    nearestNode = i;
                    distance = nodeDistance;
                }
            }
        }

        return insideNode;
    }

    // Checks if the target is within the path sight and returns the result
    bool IsInPathSight(Vector3 target, out Result result)
    {
        // Nodes are checked first, then segments. A segment replaces the node result only when it
        // is strictly closer, so its time is always inside 0 to 1.
        bool inSight = false;
        result = default;

        // Check if the target is within sight range of any node
        if (IsInNodeSight(target, out int nearestNode, out float nodeDistance))
        {
            // Set the flag to indicate that the target is within sight
            inSight = true;

            // Set the first node index in the result
            result.nodeA = nearestNode;
        }

        // Iterate through each line defined by a pair of nodes
        for (int i = 0; i < lines.Count; i++)
        {
            // Get the first node of the line
            Vector2Int line = lines[i];
            // Line indices must be valid entries of nodes, or the lookup throws.
            Node nodeA = nodes[line.x];

            // Get the second node of the line
            Node nodeB = nodes[line.y];

            // Check if the target is within sight range of this line
            if (IsInLineSight(nodeA, nodeB, target,
                out Vector3 nearestPoint, out float time, out float distance))
            {
                // If this is the first intersection point found or the distance to the target is smaller than the previous found distance
                // Update the flag the target is in sight, the distance and the result
                if (!inSight || distance < nodeDistance)
                {
                    // Update the flag the target is in sight
                    inSight = true;

                    // Set the distance to nearest node
                    nodeDistance = distance;

                    // Update the result with the index of the first node index and the time
                    result = new Result(line.x, line.y, time);
                }
            }
        }

        return inSight;
    }

    // Checks if the target is within the path sight using the provided target position or the default target position
    bool IsInPathSight(Vector3? target = null)
    {
        // If no target position is provided, use the default target position
        target ??= TargetPosition;

        // A null target counts as outside.
        if(target == null)
            return false;

        return IsInPathSight(target.Value, out _);
    }

    // Checks if the target is within the path sight and returns the result
    bool IsInPathSight(out Result result)
    {
        result = default;

        // Check if there is a valid target position
        if (TargetPosition == null)
            return false;

        // Check if the target is within the path sight using the target position
        return IsInPathSight(TargetPosition.Value, out result);
    }

    // This method is called when drawing the gizmos in the editor
    void OnDrawGizmos()
    {
        // Nodes are drawn in this object's local space.
        Gizmos.matrix = transform.localToWorldMatrix;
        // Draw spheres around each node
        Gizmos.color = new Color(1, 1, 0, 0.5f);

        foreach (Node node in nodes)
        {
            Gizmos.DrawWireSphere(node.position, baseDistance * node.scale);
        }

        // Iterate through each line connecting the nodes
        foreach (Vector2Int line in lines)
        {
            // Set the color for the line connecting nodes
            Gizmos.color = new Color(1, 1, 0, 0.5f);

            // Draw a cone between the nodes connected by the line
            CustomGizmos.DrawCone(
                nodes[line.x].position, baseDistance * nodes[line.x].scale,
                nodes[line.y].position, baseDistance * nodes[line.y].scale);

            // Set the color for the line connecting nodes
            Gizmos.color = Color.white;

            // Draw a line between the two nodes
            Gizmos.DrawLine(nodes[line.x].position, nodes[line.y].position);
        }

        // Check if the target exists
        if (target != null)
        {
            // Transform the target position locally
            Vector3 localTarget = transform.InverseTransformPoint(target.position);

            // Check if the target is within path sight
            if (IsInPathSight(localTarget, out Result result))
            {
                // Calculate the closest point on the path from the target
                Vector3 closestPoint = Vector3.zero;

                // If there is no second node, use the position of the first node
                if (result.nodeB == null)
                {
                    closestPoint = nodes[result.nodeA].position;
                }
                else // Otherwise, interpolate between the two nodes based on the time value
                {
                    // Time gives the point along the segment: 0.25 is a quarter of the way from
                    // nodeA to nodeB.
                    closestPoint = Vector3.Lerp(nodes[result.nodeA].position, nodes[result.nodeB.Value].position, result.time);
                }

                // Set the color for drawing the closest point to red
                Gizmos.color = Color.red;

                // Draw a sphere at the closest point on the path
                Gizmos.DrawWireSphere(closestPoint, 0.25f);

                // Draw a line from the closest point to the target point
                Gizmos.DrawLine(closestPoint, localTarget);
            }
        }
    }

    #endregion
}
