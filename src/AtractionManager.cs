using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds visitors that enter its trigger and hides them for _duration seconds. Each then either
/// leaves alive at _aliveExit or is destroyed while a corpse is thrown from _deadExit.
/// </summary>
public class AtractionManager : MonoBehaviour
{
    [Header("Atraction")]
    [SerializeField] GameObject _enterPoint;
    [SerializeField] Transform _aliveExit;
    [SerializeField] Transform _deadExit;
    [SerializeField][Range(1f, 50f)] float _duration = 5f;
    [SerializeField][Range(0f, 1f)] float _deadChance = 0.5f;

    [Header("Dying")]
    [SerializeField] Corpse _deadPlayerPrefab;

    [Header("Random Values")]
    [SerializeField] float _minValueX;
    [SerializeField] float _maxValueX;
    [SerializeField] float _minValueZ;
    [SerializeField] float _maxValueZ;
    [SerializeField] float _points = 30;

    Animator animator;
    /// <summary>
    /// Starts true so that the first StopAnim call with an empty queue really disables the
    /// animator.
    /// </summary>
    bool isAnimating = true;


    [SerializeField] PathManager _pathManager; // Reference to path script
    List<PathAgent> _visitors = new List<PathAgent>(); // Visitors

    /// <summary>
    /// Describes how long we should wait before the next corpse disposal
    /// </summary>
    private float corpseCooldown = 0;

    private PathNode exitNode;
    void Awake()
    {
        // The animator is searched among the parent's children, and Update also drives the
        // parent's scale, so this component must sit on a child of the ride object.
        animator = transform.parent.GetComponentInChildren<Animator>();

        if (_pathManager == null) return; // Safety, in case we don't have a pathManager setup

        // Where we will hard exit the attraction, will always be forced onto the nearest PathNode
        // This prevents the player from teleporting all over the map if the exit point is far
        exitNode = _pathManager.pathNodes
            .OrderBy(node => Vector3.SqrMagnitude(node.GlobalPosition(_pathManager) - _aliveExit.position)) // prevents ties from causing a mismatch, by always getting the nearest. 
            .First(); // Get the nearest result as the exit path


    }

    void Start()
    {

    }

    void OnTriggerEnter(Collider collision)
    {
        PathAgent vis = collision.GetComponent<PathAgent>();
        if (vis == null && collision.transform.parent != null)
        {
            vis = collision.transform.parent.GetComponent<PathAgent>();
        }
        // Logic to detect the PathAgent
        if (vis != null && vis.AttractionTimer == 0)
        {
            // Score is added once per entry. Because the visitor is deactivated below, it cannot
            // trigger again while it is queued.
            GameManager.Instance.UpdateScore(_points, transform.position);
            // Add to the query
            if (_visitors.Count == 0)
            {
                // Animation starts only when the first visitor enters an empty queue.
                StartAnim();
            }
            _visitors.Add(vis);
            // The hidden visitor stays in _visitors until its timer reaches _duration.
            vis.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (_visitors.Count == 0)
            StopAnim();
        // Validate corpse cooldown, for this
        corpseCooldown -= Time.deltaTime;
        // Iterate all player, it can have multiple at once, maybe
        for (int i = 0; i < _visitors.Count; i++)
        {
            PathAgent visitor = _visitors[i];

            // Add up the time of use
            visitor.AttractionTimer += Time.deltaTime;

            // If attraction timer is up
            if (visitor.AttractionTimer >= _duration)
            {
                // ForceDeath makes the roll always count as slaughtered, but a death still needs
                // the cooldown and AllowDeath below.
                bool isSlaughtered = Random.Range(0f, 1f) < _deadChance || GameManager.Instance.ForceDeath;
                // Get back is the cooldown is 0, the random "decision" is successful and the AllowDeath flag is set
                if (corpseCooldown <= 0 && isSlaughtered && GameManager.Instance.AllowDeath)
                {
                    // At most one corpse every 5 seconds per attraction. Visitors whose death
                    // falls in this window leave alive instead.
                    corpseCooldown = 5f;
                    ExecuteDeadBack(visitor);
                    _visitors.Remove(visitor);
                    // Removal shifts later entries down by one, so i steps back to avoid skipping
                    // the next visitor.
                    i--;
                }
                else
                {
                    // No corpse, just return
                    ExecuteGetBack(visitor);
                    visitor.gameObject.SetActive(true);
                    _visitors.Remove(visitor);
                    if (_visitors.Count == 0)
                    {
                        StopAnim();
                    }
                    i--;
                }
            }
        }

        if (isAnimating)
        {
            // Squash and stretch: sinY is in [-1, 1] and amplitude is 0.1, so Y scale swings
            // 0.9..1.1 while X and Z move the opposite way. One cycle takes about 1.05 s (2π/6).
            float sinY = Mathf.Sin(Time.time * 6);
            float amplitude = 0.1f;
            transform.parent.localScale = new Vector3(1 - (sinY * amplitude), 1 + (sinY * amplitude), 1 - (sinY * amplitude));
        }
        else
        {
            transform.parent.localScale = Vector3.one;
        }
    }

    void StartAnim()
    {
        if (!isAnimating)
        {
            animator.enabled = true;
            isAnimating = true;
        }
    }

    void StopAnim()
    {
        if (isAnimating)
        {
            isAnimating = false;
            animator.enabled = false;
        }

    }

    // Get back to the queue
    void ExecuteGetBack(PathAgent vis)
    {
        if (vis == null) return;

        // Get back
        Vector3 exitPos = _aliveExit.transform.position;
        vis.transform.position = exitPos;
        vis.AttractionTimer = 0;
        // exitNode stays null when no _pathManager is set, and then the visitor is only placed at
        // the exit.
        if (exitNode != null) vis.NavigateFromNode(exitNode);

        UIManager.Instance.AddThoughtBubble(vis.transform, ThoughtBubble.ThoughtBubbleType.Happy);
    }

    // Speed back to the slaughterhouse
    void ExecuteDeadBack(PathAgent vis)
    {
        // Kill
        if (vis != null)
        {
            Destroy(vis.gameObject);
        }

        // Spawn effect
        Corpse corpse = Instantiate(_deadPlayerPrefab, _deadExit.position, Quaternion.identity);

        if (corpse != null)
        {
            // Calculate random positions. So it can have a small random
            float randomNegativeX = Random.value < 0.5f ? -1 : 1;
            float randomNegativeZ = Random.value < 0.5f ? -1 : 1;

            // Each axis gets an offset whose size lies in [min, max] with a random sign. For
            // example, min 2 and max 4 give X in [-4, -2] or [2, 4].
            Vector3 exitPos = _deadExit.position + new Vector3(Random.Range(_minValueX, _maxValueX) * randomNegativeX, 0, Random.Range(_minValueZ, _maxValueZ) * randomNegativeZ);
            exitPos.y = _deadExit.position.y; // compatible with incline

            // Our corpse to be thrown
            corpse.DieThrow(_deadExit.position, exitPos);

            UIManager.Instance.AddThoughtBubble(corpse.transform, ThoughtBubble.ThoughtBubbleType.Dead);
        }
    }
}
