/*
 * Holds the path graph as a list of nodes linked by integer ids, and spawns agents onto it. While
 * the game is playing, it releases one agent whenever more than 2 seconds have passed, until the
 * count queued by SpawnAgents runs out. Each agent starts on the first listed node and heads to
 * that node's first neighbour. The class also provides id lookup, nearest-node search, and
 * connection and deletion that keep neighbour lists consistent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DefaultNamespace;
using UnityEngine;

public class PathManager : MonoBehaviour
{
    public PathAgent PathAgentPrefab;
    public List<PathNode> pathNodes = new();
    
    public PathNode startNode;

    [SerializeField] private int SpawnCount = 300;
    private int _agentsToSpawn;
    private float _timeSinceSpawn;

    private void Start()
    {
        SpawnAgents(SpawnCount);
    }

    private void Update()
    {
        if (!GameManager.Instance.IsPlaying)
            return;
        
        _timeSinceSpawn += Time.deltaTime;
        if (_agentsToSpawn > 0 && _timeSinceSpawn > 2)
        {
            _timeSinceSpawn = 0;
            _agentsToSpawn--;
            SpawnAgent();
        }
    }

    public void SpawnAgents(int count)
    {
        // Only queues the count; the agents appear later in Update.
        _agentsToSpawn = count;
    }

    private void SpawnAgent()
    {
        PathNode originNode;
        PathNode targetNode;
        
        if (pathNodes.Count == 0)
            return;
        else
        {
            // The first listed node is used as the start, replacing any startNode set in the
            // inspector.
            startNode = pathNodes[0];
            if (startNode.NextNodeIds.Count == 0)
                return;
            
            originNode = startNode;
            targetNode = GetNodeById(startNode.NextNodeIds[0]);
        }
        
        var pathAgent = Instantiate(PathAgentPrefab, transform);
        pathAgent.Initialize(this, originNode, targetNode);
    }

    public int GetNextNodeUniqueId()
    {
        // Returns one more than the highest id, or 0 for an empty list; ids below the maximum that
        // were freed by deletion are not reused.
        var max = -1;
        foreach (var node in pathNodes)
        {
            if (node.id > max)
            {
                max = node.id;
            }
        }

        return max + 1;
    }

    public PathNode GetNodeById(int id)
    {
        foreach (var node in pathNodes)
        {
            if (node.id == id)
                return node;
        }

        return null;
    }

    public PathNode GetNearestNode(Vector3 worldPosition)
    {
        var localPos = worldPosition - transform.position;
        
        // Compares squared distances in the manager's local space; First throws when the list is
        // empty.
        return pathNodes.OrderBy(node => Vector3.SqrMagnitude(node.localPosition - localPos)).First();
    }

    /// <summary>
    /// Splices around the removed node: every node that pointed at it inherits its neighbours,
    /// skipping self-links and duplicates. Example: with A→B and B→C, deleting B leaves A→C.
    /// </summary>
    public void DeleteNode(PathNode deletedNode)
    {
        pathNodes.Remove(deletedNode);
        foreach (var pathNode in pathNodes)
        {
            if (pathNode.NextNodeIds.Remove(deletedNode.id))
            {
                foreach (var deletedNodeNextNodeId in deletedNode.NextNodeIds)
                {
                    if (pathNode.id != deletedNodeNextNodeId)
                        pathNode.NextNodeIds.AddUnique(deletedNodeNextNodeId);
                }
            }
        }
    }

    public void ConnectNodes(PathNode startNode, PathNode endNode, bool bidirectional)
    {
        startNode.NextNodeIds.AddUnique(endNode.id);
        if (bidirectional)
        {
            endNode.NextNodeIds.AddUnique(startNode.id);
        }
    }
}

[Serializable]
public class PathNode
{
    public Vector3 localPosition;
    public List<int> NextNodeIds;
    public int id;

    /// <summary>
    /// Adds only the manager's position, so rotating or scaling the manager does not move the
    /// nodes.
    /// </summary>
    public Vector3 GlobalPosition(PathManager pm)
    {
        return pm.transform.position + localPosition;
    }

    public PathNode(Vector3 localPosition, int id)
    {
        this.localPosition = localPosition;
        this.NextNodeIds = new List<int>();
        this.id = id;
    }
}
