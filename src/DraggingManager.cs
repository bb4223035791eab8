/*
 * Turns mouse input into world actions every frame. The cursor is projected onto a flat plane at
 * height 0.5. Holding the right button cleans blood decals within 2 units of that point. Holding
 * the left button picks a draggable object and pulls it toward the point with capped force, while
 * a line renderer shows the pull. The held object is released through OnDropped when the button
 * lifts or the cursor gets too far away.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.EnhancedTouch;
using Plane = UnityEngine.Plane;
using Touch = UnityEngine.InputSystem.EnhancedTouch.Touch;

public class DraggingManager : MonoBehaviour
{
    LineRenderer _lineRenderer;

    [SerializeField] ParticleSystem _mouseParticles;
    ParticleSystem.EmissionModule _mouseParticlesEmission;

    DraggableObject _draggedObject;

    Camera _mainCamera;

    public float MaxForce = 10f;
    public float MaxSpeed = 10f;
    public float DragInterruptDistance = 5f; // disconnected by this distance

    

    void Awake()
    {
        _lineRenderer = GetComponent<LineRenderer>();
        _mainCamera = Camera.main;

    }

    void Start()
    {
        _mouseParticlesEmission = _mouseParticles.emission;
        _mouseParticlesEmission.enabled = false;
    }

    void Update()
    {


        Ray ray = _mainCamera.ScreenPointToRay(Mouse.current.position.ReadValue());


        // This is an upward-facing plane through y = 0.5. A ray that is parallel to it or points
        // away misses, and the target falls back to the world origin.
        Plane plane = new Plane(Vector3.up, Vector3.up * 0.5f);
        Vector3 endingPos;
        if (plane.Raycast(ray, out float distance))
        {
            endingPos = ray.GetPoint(distance);
        }
        else
        {
            endingPos = Vector3.zero;
        }

        _mouseParticles.transform.position = endingPos;

        if (Mouse.current.rightButton.isPressed)
        {
            _mouseParticlesEmission.enabled = true;
            // CLEANING STUFF
            BloodDecal[] overlap = UnityEngine.Physics.OverlapSphere(endingPos, 2f, UnityEngine.Physics.AllLayers, QueryTriggerInteraction.Collide)
                .Select(col => col.GetComponent<BloodDecal>())
                .Where(d => d != null)
                .ToArray();

            foreach (BloodDecal decal in overlap)
            {
                decal.Clean(4f);
            }
        }
        else
        {
            _mouseParticlesEmission.enabled = false;
        }




        // Only one object is held at a time. A pick is tried only while nothing is held; the
        // raycast ignores triggers and also checks the hit's parent.
        if (_draggedObject == null && Mouse.current.leftButton.isPressed && UnityEngine.Physics.Raycast(ray, out RaycastHit hit, 500f, UnityEngine.Physics.AllLayers, QueryTriggerInteraction.Ignore))
        {
            DraggableObject hitDraggableObject = hit.transform.GetComponent<DraggableObject>();
            if (hitDraggableObject == null && hit.transform.parent != null)
            {
                hitDraggableObject = hit.transform.parent.GetComponent<DraggableObject>();
            }

            if (hitDraggableObject != null && hitDraggableObject.Draggable)
            {
                _draggedObject = hitDraggableObject;
            }
        }

        if (_draggedObject != null)
        {
            _lineRenderer.enabled = true;
            _lineRenderer.SetPosition(0, _draggedObject.transform.position);
            _lineRenderer.SetPosition(1, endingPos);

            Vector3 diff = endingPos - _draggedObject.DragPoint.position;
            float mag = diff.magnitude;
            Vector3 dir = diff / mag;

            // Force grows by 800 per unit of distance but stops at MaxForce. With the default of
            // 10, any gap over 0.0125 units pulls at full strength.
            float scalarForce = Mathf.Min(mag * 800f, MaxForce);

            _draggedObject.rb.AddForceAtPosition(dir * scalarForce, _draggedObject.DragPoint.position, ForceMode.Force);
            // This clamps the current velocity to MaxSpeed every frame; the force added above is
            // applied later by the physics step.
            _draggedObject.rb.linearVelocity = Vector3.ClampMagnitude(_draggedObject.rb.linearVelocity, MaxSpeed);

            // Release happens in the same frame as the pull, either when the button is up or when
            // the drag point is more than DragInterruptDistance (5 by default) from the cursor
            // target.
            if (!Mouse.current.leftButton.isPressed || mag > DragInterruptDistance)
            {
                _draggedObject.OnDropped();
                _draggedObject = null;
                _lineRenderer.enabled = false;
            }
        }
        else
        {
            _lineRenderer.enabled = false;
        }




    }


}
