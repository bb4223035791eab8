/*
 * Keeps a UI element at a world object's screen position and destroys it after about five seconds.
 * Its age only advances while both a main camera and a target exist.
 */
using UnityEngine;

public class ThoughtBubble : MonoBehaviour
{
    public Transform TargetObject;
    public enum ThoughtBubbleType
    {
        Happy,
        Sad,
        Dead,
    }

    private Camera _camera;
    private float age;
    
    void Start()
    {
        _camera = Camera.main;
    }


    void Update()
    {
        if (_camera != null && TargetObject != null)
        {
            age += Time.deltaTime;
            Vector2 screenPos = _camera.WorldToScreenPoint(TargetObject.transform.position);
            transform.position = screenPos;

            if (age > 5f)
            {
                Destroy(gameObject);
            }
        }
    }

    public void Setup(Transform target)
    {
        TargetObject = target;
    }
}
