/*
 * Receives objects that DraggableObject.OnDropped hands over. It either destroys them at once or
 * keeps them in a list, depending on ShouldDestroyContents.
 */
using System.Collections.Generic;
using UnityEngine;

public class DraggableObjectDropArea : MonoBehaviour
{
    private List<DraggableObject> _containedObjects = new List<DraggableObject>();
    public DraggableObject.DraggableObjectType AcceptedObjectType;
    public bool ShouldDestroyContents = false;

    void Start()
    {
    }

    void Update()
    {
    }

    public void OnReceiveDraggableObject(DraggableObject draggableObject)
    {

        if (ShouldDestroyContents)
        {
            Destroy(draggableObject.gameObject);
        }
        else
        {
            _containedObjects.Add(draggableObject);
        }
    }
}
