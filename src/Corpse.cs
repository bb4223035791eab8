/*
 * Handles a thrown visitor body. DieThrow runs a coroutine that arcs the body from the start to
 * the end point, spawns three blood decals through its DraggableObject, and then reports the death
 * to GameManager. Afterwards, Update counts time only while the game is playing, marks the body a
 * threat once the grace period passes, and holds its height at 1.
 */
using System.Collections;
using UnityEngine;

public class Corpse : MonoBehaviour
{
    [SerializeField] float _throwDuration = 1f;
    [SerializeField] float _throwHeight = 5f;

    [SerializeField] float GracePeriod = 3f;

    private DraggableObject _draggable;
    public bool IsValidThreat { get; private set; }
    private float _timeSinceSpawn;

    void Awake()
    {
        IsValidThreat = false;
        _draggable = GetComponent<DraggableObject>();
    }
    void Start()
    {
    }
    void Update()
    {
        if (!GameManager.Instance.IsPlaying) return;
        _timeSinceSpawn += Time.deltaTime;
        // IsValidThreat is only ever switched on here. With the default of 3, it turns true after
        // three seconds of play time.
        if (_timeSinceSpawn > GracePeriod)
        {
            IsValidThreat = true;
        }

        if (_timeSinceSpawn > 1f)
        {
            transform.position = new Vector3(transform.position.x, 1, transform.position.z);
        }
    }

    public void DieThrow(Vector3 startPos, Vector3 endPos)
    {
        StartCoroutine(ThrowRoutine(startPos, endPos));
    }

    IEnumerator ThrowRoutine(Vector3 startPos, Vector3 endPos)
    {
        float time = 0f;
        transform.position = startPos;

        endPos.y = 1f;

        while (time < _throwDuration)
        {
            time += Time.deltaTime;

            float t = time / _throwDuration;

            // Horizontal motion
            Vector3 pos = Vector3.Lerp(startPos, endPos, t);

            // Vertical arc (parabola)
            float height = Mathf.Sin(t * Mathf.PI) * _throwHeight; // uses Sin to create parabola
            // At t = 0.5 the sine is 1, so the body peaks _throwHeight (5 by default) above the
            // straight line; at t = 0 and t = 1 the offset is zero.
            pos.y += height;                                  // apply height offset

            // Assign final position
            transform.position = pos;

            yield return null;
        }

        // Ensure final position is exact
        transform.position = endPos;

        // Spawn blood stuff
        for (int i = 0; i < 3; ++i)
        {
            _draggable.SpawnBlood(Random.Range(-90f, 90f));
        }

        GameManager.Instance.OnVisitorDied(this);
    }
}
