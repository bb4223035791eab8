/*
 * Moves an agent along a graph of path nodes owned by a PathManager, in its own lane beside the
 * centre line, and diverts it toward nearby blood decals. Update does nothing until Initialize has
 * run and while the game is not playing. After that, each frame the agent walks either toward the
 * followed decal or toward the next node, and SelectNewNode chooses a new segment on arrival.
 * Every BloodCheckInterval seconds it scans a sphere: a close enough valid corpse ends the game,
 * and a decal newer than any seen before becomes the target. While it follows blood it
 * periodically shows a sad bubble and changes the score.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

[SelectionBase]
public class PathAgent : MonoBehaviour
{
    private PathNode _originNode;
    private PathNode _targetNode;
    [SerializeField] private float MoveSpeed;
    /// <summary>
    /// Sideways offset from the centre line; Initialize overwrites it with a value in [-2, 2], so
    /// the inspector value is replaced.
    /// </summary>
    [SerializeField] private float NormalOffset;
    private float _randomSpeedMultiplier;
    private PathManager _pathManager;
    private bool _initialized;
    
    private static readonly int BaseColor = Shader.PropertyToID("_BaseColor");
    
    [Header("Blood Behaviour")]
    [SerializeField]
    private float BloodCheckInterval = 1f;
    [SerializeField] private float BloodCheckRadius = 2f;
    private BloodDecal _followedBlood;

    /// <summary>
    /// Score change applied after each BloodScoreHurtInterval seconds spent following blood; it is
    /// negative by default, so points are subtracted.
    /// </summary>
    [SerializeField] private float _pointsPerBloodAnnoyance = -1f;
    [SerializeField] private float BloodScoreHurtInterval = 5f;

    /// <summary>
    /// Highest SpawnTime seen so far. Only a strictly greater value replaces the followed decal, so
    /// a decal that has been superseded can never be followed again.
    /// </summary>
    private float _newestBloodAge;
    private float _timeSinceBloodIncrease;
    private float _timeSinceBloodCheck;
    
    [SerializeField] private Transform visual;

    private void Start()
    {
        GetComponentInChildren<MeshRenderer>();
        // A random starting phase staggers the blood scans, so agents spawned together do not all
        // query physics on the same frame.
        _timeSinceBloodCheck = Random.Range(0f, BloodCheckInterval);
        _bloodAnnoyanceTimer = 0f;
    }
    
    public float AttractionTimer;
    private float _bloodAnnoyanceTimer;

    // Update is called once per frame
    private void Update()
    {
        if (!GameManager.Instance.IsPlaying)
            return;
        
        if (!_initialized)
            return;

        _timeSinceBloodCheck += Time.deltaTime;
        _bloodAnnoyanceTimer += Time.deltaTime;
        _timeSinceBloodIncrease += Time.deltaTime;
        if (_timeSinceBloodCheck >= BloodCheckInterval)
        {
            _timeSinceBloodCheck = 0f;

            // A followed decal is dropped when no newer decal has appeared for more than 3
            // seconds, and the agent rejoins the graph at the node nearest to it.
            if (_followedBlood != null && _timeSinceBloodIncrease > 3f)
            {
                _followedBlood = null;
                Debug.Log("time since blood increase");
                NavigateFromNearestNode();
            }
            var nearbyColliders = Physics.OverlapSphere(transform.position, BloodCheckRadius, Physics.AllLayers, QueryTriggerInteraction.Collide);
            
            var bloodDecals = nearbyColliders.Select(collider => collider.GetComponent<BloodDecal>()).Where(blood => blood != null).ToArray();
            // Corpses are looked up on each collider's parent, not on the collider itself, and
            // only those reporting IsValidThreat count.
            var corpses = nearbyColliders.Select(collider => collider.transform.parent).Where(c => c != null).Select(c => c.GetComponent<Corpse>()).Where(corpse => corpse != null).Where(corpse => corpse.IsValidThreat).ToArray();

            foreach (var c in corpses)
            {
                // The corpse must lie within 80% of the scan radius, which is 1.6 units with the
                // default radius of 2. Ending the game returns before any blood is processed.
                if (Vector3.Distance(transform.position, c.transform.position) < BloodCheckRadius * 0.8f)
                {
                    GameManager.Instance.EndGame(c.transform.position);
                    return;
                }
            }
            
            foreach (var bloodDecal in bloodDecals)
            {
                // The comparison treats a larger SpawnTime as newer, so the newest decal in range
                // wins regardless of its distance.
                var age = bloodDecal.SpawnTime;
                if (age > _newestBloodAge)
                {
                    _timeSinceBloodIncrease = 0f;
                    _newestBloodAge = age;
                    _followedBlood = bloodDecal;
                }
            }
        }
        
        if (_followedBlood != null)
        {
            var direction = _followedBlood.transform.position - transform.position;
            // MoveTowards never overshoots, so the agent lands exactly on the decal and the 0.001
            // distance check below can succeed.
            transform.position = Vector3.MoveTowards(transform.position, _followedBlood.transform.position, MoveSpeed * _randomSpeedMultiplier * Time.deltaTime);
            transform.rotation = Quaternion.LookRotation(direction, Vector3.up);
            if (Vector3.Distance(transform.position, _followedBlood.transform.position) < 0.001f)
            {
                _followedBlood = null;
                Debug.Log("reached target blood");
                NavigateFromNearestNode();
            }
            else if (_bloodAnnoyanceTimer >= BloodScoreHurtInterval)
            {
                // Subtracting the interval keeps any leftover time. The timer is zeroed whenever
                // no blood is being followed, so only continuous following counts toward the
                // penalty.
                _bloodAnnoyanceTimer -= BloodScoreHurtInterval;
                UIManager.Instance.AddThoughtBubble(transform, ThoughtBubble.ThoughtBubbleType.Sad);
                GameManager.Instance.UpdateScore(_pointsPerBloodAnnoyance, _followedBlood.transform.position);
            }
        }
        else
        {
            if (_targetNode != null && _originNode != null)
            {
                var direction = _targetNode.GlobalPosition(_pathManager) - _originNode.GlobalPosition(_pathManager);
                // The cross product with up gives a horizontal perpendicular to the segment.
                // Scaled by NormalOffset, it keeps each agent in its own lane parallel to the
                // path.
                var normalLeft = Vector3.Cross(direction.normalized, Vector3.up);
                var target = _targetNode.GlobalPosition(_pathManager) + normalLeft * NormalOffset;
                transform.position = Vector3.MoveTowards(transform.position, target, MoveSpeed * _randomSpeedMultiplier * Time.deltaTime);
                transform.rotation = Quaternion.LookRotation(direction, Vector3.up);
                // On reaching the offset target, the agent picks the next segment. If no
                // connection exists, _targetNode becomes null and the agent stands still.
                if (Vector3.Distance(transform.position, target) < 0.001f)
                {
                    SelectNewNode();
                }
            }
            _bloodAnnoyanceTimer = 0f;
        }

        // The bob is driven by Time.time scaled by speed: the visual rocks ±30 degrees and hops by
        // |sin|, so its height stays between 0 and 1.
        visual.localEulerAngles = new Vector3(Mathf.Sin(Time.time * MoveSpeed * _randomSpeedMultiplier * 2) * 30,
            90, 0);
        visual.localPosition = new Vector3(0,
            Mathf.Abs(Mathf.Sin(Time.time * MoveSpeed * _randomSpeedMultiplier * 2)), 0);
    }

    /// <summary>
    /// Places the agent on the origin node, shifted along the segment's normal, and unlocks Update.
    /// </summary>
    public void Initialize(PathManager pathManager, PathNode originNode, PathNode targetNode)
    {
        NormalOffset = UnityEngine.Random.Range(-1f, 1f) * 2f;
        _randomSpeedMultiplier = UnityEngine.Random.Range(0.8f, 1.2f);
        _pathManager = pathManager;
        _originNode = originNode;
        _targetNode = targetNode;

        var direction = _targetNode.GlobalPosition(_pathManager) - _originNode.GlobalPosition(_pathManager);
        var normalLeft = Vector3.Cross(direction.normalized, Vector3.up);
        transform.position = originNode.GlobalPosition(_pathManager) + normalLeft * NormalOffset;
        _initialized = true;
    }

    public void NavigateFromNearestNode()
    {
        NavigateFromNode(_pathManager.GetNearestNode(transform.position));
    }
    
    /// <summary>
    /// Treats the given node as already reached. It becomes the target, so SelectNewNode turns it
    /// into the origin and picks one of its neighbours.
    /// </summary>
    public void NavigateFromNode(PathNode originNode)
    {
        _targetNode = originNode;
        SelectNewNode();
    }

    /// <summary>
    /// The reached target becomes the origin and a random neighbour becomes the new target. The
    /// node just left is excluded unless it is the only neighbour, so agents turn back only at dead
    /// ends. Example: arriving from node 3 at a node with neighbours 3 and 7, only 7 qualifies;
    /// with neighbour 3 alone, 3 is chosen.
    /// </summary>
    private void SelectNewNode()
    {
        var possibleConnections = new List<PathNode>();
        for (var i = 0; i < _targetNode.NextNodeIds.Count; i++)
        {
            var nodeId = _targetNode.NextNodeIds[i];
            if (nodeId != _originNode.id || _targetNode.NextNodeIds.Count == 1)
            {
                possibleConnections.Add(_pathManager.GetNodeById(nodeId));
            }
        }

        _originNode = _targetNode;
        
        if (possibleConnections.Count > 0)
        {
            _targetNode = possibleConnections[UnityEngine.Random.Range(0, possibleConnections.Count)];
        }
        else
        {
            _targetNode = null;
        }
    }

    /// <summary>
    /// Draws the scan radius in yellow, then either a red line to the followed decal or a green
    /// line along the current segment.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, BloodCheckRadius);
        
        if (_followedBlood != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawLine(transform.position, _followedBlood.transform.position);
        }
        else if (_originNode != null && _targetNode != null && _pathManager != null)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawLine(_originNode.GlobalPosition(_pathManager), _targetNode.GlobalPosition(_pathManager));
        }
    }
}
