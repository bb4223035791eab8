/*
 * Controls a physics object, either a corpse or a container, that the player drags. While its
 * rigidbody moves it leaves blood decals spaced by distance travelled. When released, it looks
 * near its drag point for a drop area of its own type, snaps into it, freezes its rigidbody and
 * hands itself over. DraggingManager applies the pulling forces and calls OnDropped.
 */
using System.Linq;
using UnityEngine;

public class DraggableObject : MonoBehaviour
{
    public enum DraggableObjectType
    {
        Corpse,
        Container
    }

    public DraggableObjectType ObjectType;
    public Rigidbody rb;
    public Transform DragPoint; // Offset to the point which we should drag from
    public bool Draggable { get; private set; } = true;
    public BloodDecal DragTrailPrefab;

    [SerializeField] float dragTrailSpawnPerMeter = 0.5f;

    float dragDistanceSinceLastTrail;

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
        // With no drag point assigned, forces and decals use the object's own origin.
        if (DragPoint == null) DragPoint = this.transform;
    }

    void Start()
    {
    }

    void Update()
    {
        // Blood stuff
        if (DragTrailPrefab != null)
        {
            float moveDistance = rb.linearVelocity.magnitude;

            // The small constant keeps the counter growing even at rest, so a still object
            // eventually reaches the threshold as well.
            dragDistanceSinceLastTrail += moveDistance * Time.deltaTime + 0.001f;

            // At the default 0.5 per metre the threshold is 2 m. Past it, each frame has a 50%
            // chance to spawn, and SpawnBlood resets the counter.
            if (dragDistanceSinceLastTrail >= (1f / dragTrailSpawnPerMeter) && Random.Range(0f, 1f) < 0.5f)
            {
                float randomRot = Random.Range(-5f, 5f);
                SpawnBlood(randomRot);
            }
        }
    }

    public void SpawnBlood(float addRotation = 0)
    {
        // Drag trail stuff
        Quaternion spawnRotation = Quaternion.LookRotation(Vector3.down, rb.linearVelocity.normalized);
        spawnRotation *= Quaternion.Euler(0f, 0f, (Random.Range(0f, 1f) < 0.5f ? 45f : -45f) + addRotation); 
        float moveDistance = rb.linearVelocity.magnitude;
        Vector3 direction = default;

        if (moveDistance > 0f)
        {
            direction = rb.linearVelocity / moveDistance;
        }
        // The decal sits one unit behind the drag point, against the motion. At rest the direction
        // stays zero, so it lands right at the drag point.
        BloodDecal trail = Instantiate(DragTrailPrefab, DragPoint.position - direction, spawnRotation);
        trail.SetScale(Random.Range(2.5f, 3.5f));
        trail.transform.position = new Vector3(trail.transform.position.x, 0.1f, trail.transform.position.z);
        // The counter restarts between 0 and half the threshold (0 to 1 m at the default), so gaps
        // between marks vary.
        dragDistanceSinceLastTrail = Random.Range(0f, (1f / dragTrailSpawnPerMeter) / 2f); // randomizes the first spawn
    }

    public void OnDropped()
    {
        DraggableObjectDropArea dropArea = UnityEngine.Physics.OverlapSphere(DragPoint.position, 1f)
                                            .Select(col => col.GetComponent<DraggableObjectDropArea>())
                                            .FirstOrDefault(dropArea => dropArea != null && dropArea.AcceptedObjectType == ObjectType);

        if (dropArea != null)
        {
            Debug.Log($"Dropped {ObjectType} on {dropArea.name}");
            // The object is placed 0.8 above the area with up to 0.5 of sideways jitter, stopped
            // and made kinematic. It is also parented, so it follows the area and can no longer be
            // picked up.
            transform.position = dropArea.transform.position + new Vector3(Random.Range(-0.5f, 0.5f), 0.8f, Random.Range(-0.5f, 0.5f));
            rb.linearVelocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            rb.isKinematic = true;
            transform.parent = dropArea.transform;
            Draggable = false;
            dropArea.OnReceiveDraggableObject(this);
        }
        else
        {
            Debug.Log($"Dropped {ObjectType} on nothing");
        }
    }
}
